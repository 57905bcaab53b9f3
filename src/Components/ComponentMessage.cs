/*
 * A mutable title and payload pair of the type that ReceiveMessage and RelayMessage carry. Title
 * starts empty and Payload starts null. Payload is typed Object, so receivers must cast it
 * themselves.
 */
using System;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.Components
{
    public class ComponentMessage
    {
        private string strMessageTitle = "";
        private Object objMessagePayload = null;

        public ComponentMessage()
        {
        }

        public string Title
        {
            get
            {
                return strMessageTitle;
            }
            set
            {
                strMessageTitle = value;
            }
        }

        public Object Payload
        {
            get
            {
                return objMessagePayload;
            }
            set
            {
                objMessagePayload = value;
            }
        }
    }
}
