/*
 * Defines class-level attributes that describe a component: an icon file, a preferences flag, an
 * initial height and a title. The icon attribute loads its file once, in its constructor, from
 * under Core.ImagesPath. It chooses by extension: .ico becomes an Icon and the other handled
 * formats become a Bitmap. It also records the matching ImageFormat, so a reader of Value can tell
 * which type it holds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.Components.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ComponentIconAttribute : System.Attribute
    {
        private System.Drawing.Imaging.ImageFormat format;
        private Bitmap bmpIcon = null;
        private Icon icoIcon = null;

        public ComponentIconAttribute(string strIconFile)
        {
            // If the file is missing, construction stops here and leaves Value and Format both
            // null.
            if (!System.IO.File.Exists(Core.ImagesPath + "\\" + strIconFile)) return;

            // The extensions are compared with ordinal ==, so ".PNG" or any unlisted extension
            // matches no branch and also leaves both fields null.
            if(System.IO.Path.GetExtension(strIconFile) == ".bmp")
            {
                bmpIcon = new Bitmap(System.IO.Path.Combine(Core.ImagesPath, strIconFile));
                format = System.Drawing.Imaging.ImageFormat.Bmp;
            }
            else if (System.IO.Path.GetExtension(strIconFile) == ".ico")
            {
                // This is the only branch that fills icoIcon; every other branch fills bmpIcon.
                icoIcon = new Icon(Core.ImagesPath + "\\" + strIconFile);
                format = System.Drawing.Imaging.ImageFormat.Icon;
            }
            else if (System.IO.Path.GetExtension(strIconFile) == ".png")
            {
                bmpIcon = new Bitmap(System.IO.Path.Combine(Core.ImagesPath, strIconFile));
                format = System.Drawing.Imaging.ImageFormat.Png;
            }
            else if (System.IO.Path.GetExtension(strIconFile) == ".gif")
            {
                bmpIcon = new Bitmap(System.IO.Path.Combine(Core.ImagesPath, strIconFile));
                format = System.Drawing.Imaging.ImageFormat.Gif;
            }
            else if (System.IO.Path.GetExtension(strIconFile) == ".jpg" | System.IO.Path.GetExtension(strIconFile) == ".jpeg")
            {
                bmpIcon = new Bitmap(System.IO.Path.Combine(Core.ImagesPath, strIconFile));
                format = System.Drawing.Imaging.ImageFormat.Jpeg;
            }
        }

        public System.Drawing.Imaging.ImageFormat Format
        {
            get
            {
                return format;
            }
        }

        /// <summary>
        /// Returns the Bitmap when one was loaded, otherwise the Icon, which may itself be null.
        /// Callers cast according to Format.
        /// </summary>
        public Object Value
        {
            get
            {
                if (bmpIcon == null)
                    return icoIcon;
                else
                    return bmpIcon;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class HasPrefsAttribute : System.Attribute
    {
        private bool bValue = false;

        public HasPrefsAttribute()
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
    public class InitialHeightAttribute : System.Attribute
    {
        /// <summary>
        /// The only constructor overwrites this field, so the default of 100 is never returned.
        /// </summary>
        private int nInitialHeight = 100;

        public InitialHeightAttribute(int Value)
        {
            nInitialHeight = Value;
        }
        
        public int Value
        {
            get
            {
                return nInitialHeight;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ComponentTitleAttribute : System.Attribute
    {
        /// <summary>
        /// The only constructor always replaces this empty default.
        /// </summary>
        private string strComponentTitle = "";

        public ComponentTitleAttribute(string Value)
        {
            strComponentTitle = Value;
        }

        public string Value
        {
            get
            {
                return strComponentTitle;
            }
        }
    }
}
