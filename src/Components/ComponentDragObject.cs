/*
 * A value type holding only the Guid tag of a dragged component; assigning it copies the struct.
 */
using System;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.Components
{
    public struct ComponentDragObject
    {
        public Guid ComponentTag;

        public ComponentDragObject(Guid componentTag)
        {
            ComponentTag = componentTag;
        }
    }
}
