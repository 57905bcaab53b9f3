using System;
using System.Reflection;

namespace QuaviLor.Dashboard
{
    /// <summary>
    /// Exception thrown when application security credentials fail
    /// </summary>
    public class DashboardSecurityException : System.ApplicationException
    {
        /// <summary>
        /// Holds the assembly that failed the check; it is set only by the constructor.
        /// </summary>
        private Assembly assembly;

        /// <summary>
        /// The calling assembly that is not the official Dashboard assembly.
        /// </summary>
        public Assembly Assembly
        {
            get { return assembly; }
        }

        /// <summary>
        /// Creates a new instance of the exception when the credentials don't match.
        /// </summary>
        /// <param name="callingAssembly">The assembly in question.</param>
        public DashboardSecurityException(Assembly callingAssembly)
            : base()
        {
            // No message is passed to the base, so the assembly is the only detail carried.
            this.assembly = callingAssembly;
        }
    }
}
