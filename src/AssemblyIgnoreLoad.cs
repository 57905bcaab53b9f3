using System.Windows.Forms;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Components.Attributes;

namespace QuaviLor.Dashboard
{
    /// <summary>
    /// Represents an assembly that is malformed or cannot be loaded for some reason.
    /// </summary>
    public class AssemblyIgnoreLoad
    {
        // values
        bool bUninstalled = false;
        /// <summary>
        /// Fields start empty rather than null, so the properties return empty text until the
        /// constructor sets them.
        /// </summary>
        string strException = "";
        string strMessage = "";
        string strDll = "";

        public string ExceptionName
        {
            get { return strException; }
        }

        public string Message
        {
            get { return strMessage; }
        }

        public string DllName
        {
            get { return strDll; }
        }

        public bool UnInstalled
        {
            get { return bUninstalled; }
        }


        /// <summary>
        /// Arguments are stored without checks; null values pass straight through to the
        /// properties.
        /// </summary>
        public AssemblyIgnoreLoad(string Exc, string Msg, string DLL, bool Uninstalled)
        {
            strException = Exc;
            strMessage = Msg;
            strDll = DLL;
            bUninstalled = Uninstalled;
        }


        /// <summary>
        /// Returns a string representing the object. Used by the prefs editor, etc.
        /// </summary>
        /// <returns>A string representing an ignoreLoad object.</returns>
        public override string ToString()
        {
            // The list shows the library name only, so two entries for the same library look
            // identical.
            return this.strDll;
        }
    }
}
