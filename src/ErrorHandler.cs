/*
 * Maps a failing assembly or code location back to a Dashboard component or program module.
 * GetComponentFromAssembly looks up a component title inside a loaded assembly. The other two
 * methods turn a file URI into a Windows path and decide by its folder whether it lies under
 * application data, the components path or the startup path. Names come back through ref
 * parameters, which are left unchanged when nothing matches.
 */
using System;
using System.Windows.Forms;
using System.IO;
using QuaviLor.Dashboard.Components;
using System.Reflection;
using System.Security.Policy;
using QuaviLor.Dashboard.Components.Attributes;

namespace QuaviLor.Dashboard
{
    /// <summary>
    /// A static class providing various error handling functions.
    /// </summary>
    public static class ErrorHandler
    {
        public static string GetComponentFromAssembly(Type throwingType, Assembly asm)
        {
            Type[] types = asm.GetTypes();
            foreach(Type t in types)
            {
                Type[] interfaces = t.GetInterfaces();
                foreach (Type inter in interfaces)
                {
                    // Matching by full name string means a type counts even when the interface
                    // comes from a different loaded copy of the assembly.
                    if (inter.FullName == "QuaviLor.Dashboard.Components.IComponentInterface")
                    {
                        object[] attrs = t.GetCustomAttributes(false);
                        if (attrs == null)
                            return throwingType.FullName;

                        // A component type without a title attribute does not end the search;
                        // later types are still checked before falling back to the throwing type's
                        // name.
                        foreach (object attr in attrs)
                        {
                            if (attr is ComponentTitleAttribute)
                                return ((ComponentTitleAttribute)attr).Value;
                        }
                    }
                }
            }
            return throwingType.FullName;
        }

        public static bool IsThisFromAComponent(string AssemblyLocation, ref string strDllName)
        {
            bool bRVal = false;
            // The longer prefix is removed first, and slashes are then flipped so the Path calls
            // below see a Windows path.
            string strTemp = AssemblyLocation.Replace("file:///", "");
            strTemp = strTemp.Replace("file://", "");
            strTemp = strTemp.Replace("/", "\\");
            string appdataLocation = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            // check if in application data components directory
            if (Path.GetDirectoryName(strTemp).IndexOf(appdataLocation) != -1)
            {
                bRVal = true;
                // This gives the name of the folder above the file's own folder; for ...\A\B\x.dll
                // the reported name is A.
                string strDll = Path.GetDirectoryName(strTemp);
                strDll = Path.GetDirectoryName(strDll);
                strDllName = Path.GetFileName(strDll);
            }
            // check if in components directory
            if (Path.GetDirectoryName(strTemp).IndexOf(Core.ComponentsPath) != -1)
            {
                if (Core.Preferences.FindComponentByFileName(Path.GetFileName(strTemp)) != null)
                {
                    bRVal = true;
                    strDllName = Path.GetFileName(strTemp);
                }
                // If neither check has matched, a file in the components path is still treated as
                // a component, unless preferences list it as a dependency, in which case false is
                // returned; strDllName stays unchanged either way.
                if (!bRVal)
                {
                    if (Core.Preferences.FindComponentByDependency(Path.GetFileName(strTemp)) != null)
                        return false;
                    else
                        return true;
                }
            }
            return bRVal;
        }
        // module check
        public static bool IsThisAProgramModule(string AssemblyLocation, ref string ModuleName)
        {
            bool bRVal = false;
            string strTemp = AssemblyLocation.Replace("file:///", "");
            strTemp = strTemp.Replace("file://", "");
            strTemp = strTemp.Replace("/", "\\");
            if (Path.GetDirectoryName(strTemp).IndexOf(Application.StartupPath) != -1)
            {
                bRVal = true;
                // For ...\Foo.dll the module name is Foo.
                ModuleName = Path.GetFileNameWithoutExtension(strTemp);
            }
            return bRVal;
        }
    }
}
