/*
 * Tags a component class with a single install category string, which the constructor stores and
 * Value returns unchanged.
 */
using System;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.Components.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class InstallCategoryAttribute : System.Attribute
    {
        private string strCategory = "";

        public InstallCategoryAttribute(string Category)
        {
            strCategory = Category;
        }

        public string Value
        {
            get
            {
                return strCategory;
            }
        }
    }
}
