using System;

namespace QuaviLor.Dashboard
{
    /// <summary>
    /// Custom exception thrown when a default theme will not load.
    /// </summary>
    public class DashboardThemeException : System.ApplicationException
    {
        ///<summary>
        ///Creates a DashboardThemeException
        ///</summary>
        public DashboardThemeException()
        {
        }

        ///<summary>
        ///Creates a DashboardThemeException with a given message to the user
        ///</summary>
        ///<param name="Message">Message to provide to user</param>
        public DashboardThemeException(string Message): base(Message){}

    }
}
