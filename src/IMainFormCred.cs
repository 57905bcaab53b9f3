using System;
using System.Reflection;

namespace QuaviLor.Dashboard
{
	/// <summary>
	/// Enforces usage of the IMainForm interface.
	/// </summary>
	public sealed class IMainFormCred
	{
		/// <summary>
		/// Checks for proper credentials given. Throws exception
		/// if incorrect.
		/// </summary>
		/// <param name="callingAssembly">The calling assembly.</param>
		/// <param name="referenceAssembly">The current executing assembly.</param>
		public static void CheckCredentials(Assembly callingAssembly, Assembly referenceAssembly)
		{
			// A caller that is the reference assembly itself passes without any token comparison.
			if (referenceAssembly == callingAssembly)
				return;

			// get security token
			byte[] callingToken=callingAssembly.GetName().GetPublicKeyToken();
            // The token is read from the assembly running this code, not from referenceAssembly,
            // so the two may differ.
            byte[] myToken = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();

			// check that the assembly we are referencing is actually Dashboard.
			if (myToken==null || callingToken==null)
				throw new DashboardSecurityException(callingAssembly);

			// convert tokens to strings
			string stringTokenCalling = System.Convert.ToBase64String(callingToken);
			// Base64 strings are compared because byte arrays compare by reference; equal text
			// means equal bytes.
			string stringTokenCurrent = System.Convert.ToBase64String(myToken);

			// do security checking
			if (stringTokenCalling!=stringTokenCurrent)
				throw new DashboardSecurityException(callingAssembly);
		}
	}
}
