using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using QuaviLor.Dashboard.Components.Attributes;

namespace QuaviLor.Dashboard
{
    /// <summary>
    /// A class that handles loading assemblies into Dashboard.
    /// </summary>
    [Serializable()]
    public class AssemblyLoader
     {
        /// <summary>
        /// Gets the assembly info for a given Dashboard component assembly. Simpler usage than the other method.
        /// </summary>
        /// <param name="strDll">The assembly to attempt to load.</param>
        /// <param name="ComponentName">The listview name for the component.</param>
        /// <param name="ComponentFile">The file name to load the component from.</param>
        /// <returns>True if loaded, false if not.</returns>
        public bool GetAssemblyInformation(string strDll, ref string ComponentName, ref string ComponentFile)
        {
            // Holders for the extra details the longer overload fills; this overload discards them
            // after the call.
            Bitmap icon = null;
            System.Drawing.Icon wicon = null;
            string SupportEmail = null;
            string SupportUrl = null;
            string InstallCategory = null;

            bool bRestartRequired = false;

            return GetAssemblyInformation(strDll, ref bRestartRequired, ref ComponentName, ref ComponentFile, ref SupportEmail, ref SupportUrl, ref InstallCategory, ref icon, ref wicon);
        }

        /// <summary>
        /// Gets the assembly info for a given Dashboard component assembly. More complex but provides more information.
        /// </summary>
        /// <param name="strDll">The assembly to attempt to load.</param>
        /// <param name="ComponentName">The listview name for the component.</param>
        /// <param name="ComponentFile">The file name to load the component from.</param>
        /// <returns>True if loaded, false if not.</returns>
        public bool GetAssemblyInformation(string strDll, ref bool bRestartRequired, ref string ComponentName, ref string ComponentFile, ref string SupportEmail, ref string SupportUrl, ref string InstallCategory, ref Bitmap ComponentBitmap, ref System.Drawing.Icon ComponentIcon)
        {
            // Set first so callers see this name whenever loading fails before a title is found.
            ComponentName = "General Load Error";

            // DUL is no longer supported
            if (Path.GetExtension(strDll) == ".dul")
            {
                // The extension match is case-sensitive, so ".DUL" skips this notice and goes on
                // to the normal load.
                MessageBox.Show("Dashboard attempted to load a DUL component. DUL components are no longer supported in version 2.1.", "Unsupported Component", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            // check for dll existence
            Assembly asm;
            try
            {
                // Rooted paths are used as given; relative names are resolved against the
                // components folder.
                if (Path.IsPathRooted(strDll))
                {
                    // A library loads only if a matching ".extra" file sits beside it; without it
                    // false is returned and nothing is loaded.
                    if (!File.Exists(strDll + ".extra"))
                        return false;
                    asm = Assembly.LoadFrom(strDll);
                }
                else
                {
                    if (!File.Exists(Core.ComponentsPath + "\\" + strDll + ".extra"))
                        return false;
                    asm = Assembly.LoadFrom(Core.ComponentsPath + "\\" + strDll);
                }
            }
            catch (Exception)
            {
                return false;
            }
            //loop through classes until we find one that implements IComponentInterface
            Type[] types = null;
            // Type loading fails if a dependency of the library is missing, which counts as a
            // failed load.
            try
            {
                types = asm.GetTypes();
            }
            catch (Exception) { return false; }
            if (types == null)
            {
                ComponentName = "Cannot Get Type";
                ComponentFile = "Error";
                return false;
            }

            foreach (Type type in types)
            {
                Type[] interfaces = type.GetInterfaces();
                if (interfaces == null)
                    continue;

                foreach (Type intface in interfaces)
                {
                    // Compared by full name because a library built against another copy of the
                    // interface yields a different Type object.
                    if (intface.FullName == typeof(Components.IComponentInterface).FullName)
                    {
                        object[] attrs = type.GetCustomAttributes(false);
                        // A type without attributes is skipped, and the search continues with the
                        // next type.
                        if (attrs == null)
                            continue;

                        foreach (object attr in attrs)
                        {
                            // Attributes are read in order, so when one repeats, the last value
                            // wins.
                            if (attr is ComponentTitleAttribute) 
                                ComponentName = ((ComponentTitleAttribute)attr).Value;

                            if (attr is RestartRequiredOnInstallAttribute)
                                bRestartRequired = true;

                            if (attr is ComponentIconAttribute)
                            {
                                // Only one of bitmap and icon is kept; whichever is read last
                                // replaces the other.
                                if (((ComponentIconAttribute)attr).Value is Bitmap)
                                {
                                    ComponentBitmap = ((Bitmap)((ComponentIconAttribute)attr).Value);
                                    ComponentIcon = null;   // null out other icon if defined
                                }
                                else
                                {
                                    ComponentIcon = ((Icon)((ComponentIconAttribute)attr).Value);
                                    ComponentBitmap = null; // null out other icon if defined
                                }
                            }

                            if (attr is InstallCategoryAttribute)
                                InstallCategory = ((InstallCategoryAttribute)attr).Value;
                        }
                        // Record the filename
                        ComponentFile = Path.GetFileName(strDll);
                        // Only the first matching type is read; later component types in the same
                        // library are ignored.
                        return true;
                    }
                }
            }
            // No type implements the interface, so the name stays at the general error text.
            return false;
        }
    }
}
