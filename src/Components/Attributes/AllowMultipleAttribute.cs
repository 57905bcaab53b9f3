/*
 * Defines attributes that a component class can carry. The boolean ones take no arguments and
 * their constructors always store true, so Value reads true wherever the attribute is applied.
 * FixedLocation stores a location string that defaults to "Top". AllowMultipleAttribute has no
 * AttributeUsage, so the language defaults apply to it.
 */
using System;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.Components.Attributes
{
    public class AllowMultipleAttribute : System.Attribute
    {
        /// <summary>
        /// Only the parameterless constructor writes this field, and it writes true, so the false
        /// initializer is never seen through Value.
        /// </summary>
        private bool bAllow = false;

        public AllowMultipleAttribute()
        {
            bAllow = true;
        }

        public bool Value
        {
            get
            {
                return bAllow;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class RestartRequiredOnInstallAttribute : System.Attribute
    {
        private bool bValue = false;

        public RestartRequiredOnInstallAttribute()
        {
            bValue = true;
        }

        public bool Value
        {
            get
            {
                return bValue;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class CanSuspendAttribute : System.Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class FixedLocationAttribute : System.Attribute
    {
        private string strLocation = "Top";

        /// <summary>
        /// The given string replaces the "Top" default unchanged; no check is made on its content
        /// or on null.
        /// </summary>
        public FixedLocationAttribute(string Location)
        {
            strLocation = Location;
        }

        public FixedLocationAttribute()
        {
        }

        /// <summary>
        /// Returns "Top" when the parameterless constructor was used.
        /// </summary>
        public string Data
        {
            get
            {
                return strLocation;
            }
        }
    }
}
