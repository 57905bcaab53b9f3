/*
 * Reads descriptive metadata from DLL files inside a temporary application domain and wraps each
 * result in an AssemblyObject for display. Both methods build the same AppDomainSetup rooted at
 * the startup folder, create a domain, obtain an AssemblyLoader proxy from it and call
 * GetAssemblyInformation once per file path, filling ref locals. The domain is unloaded in a
 * finally block, then the collected ArrayList is copied into a typed array. The folder scan uses
 * the loader's technical name as the first AssemblyObject argument, while the installed list
 * passes the file path itself.
 */
namespace QuaviLor.Dashboard
{
	using System;
	using QuaviLor.Dashboard.UI.AssemblyEnumerator;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;

	public class AssemblyEnumerator
	{
		public AssemblyEnumerator()
		{
		}

		/// <summary>
		/// Matches files named *.dll directly inside strPath, not in subfolders, and returns one
		/// entry per file in the order Directory.GetFiles gives them; an empty folder yields an
		/// empty array.
		/// </summary>
		public AssemblyObject[] GetAssembliesFromPath(string strPath)
		{
			// The new domain reads the program's own config file and probes from the startup
			// folder, so the loader type and its dependencies bind as they do in the main domain.
			AppDomainSetup objSetup=new AppDomainSetup();
			objSetup.ConfigurationFile = Application.StartupPath+"\\dashboard.exe.config";
			objSetup.DisallowBindingRedirects=false;
			objSetup.DisallowPublisherPolicy=false;
			objSetup.LoaderOptimization=LoaderOptimization.NotSpecified;
			objSetup.ApplicationBase=Application.StartupPath;

			// Assemblies cannot be unloaded from a running domain, so inspecting them in a
			// separate one lets them be released by the Unload call below.
			AppDomain objAppDomain=AppDomain.CreateDomain("dbdisco",null,objSetup);
			ArrayList arrReturnValue=new ArrayList();

			try
			{
				string[] arrAssemblies = Directory.GetFiles(strPath,"*.dll");
				if ( arrAssemblies == null )
					return null;
			
				// The loader type lives in the "dashboard" assembly, resolved from the startup folder
				// set as ApplicationBase above; the returned object is a proxy, so every out value
				// crosses the domain boundary.
				AssemblyLoader objLoader=(AssemblyLoader) objAppDomain.CreateInstanceAndUnwrap("dashboard","QuaviLor.Dashboard.AssemblyLoader");

				foreach ( string strDLL in arrAssemblies )
				{
					// The locals are reset on each pass, so a value the loader leaves unchanged
					// stays empty or null instead of carrying over from the previous file.
					string strComponentTitle="";
					string strTechnicalName="";
					string strPublisher="";
					string strEmail="";
					string strUrl="";
					Bitmap bitBitmapIcon=null;
					Icon icoIconIcon=null;
					bool bRestartRequired=false;
				
					objLoader.GetAssemblyInformation(strDLL,ref bRestartRequired,ref strComponentTitle,ref strTechnicalName,ref strEmail,ref strUrl,ref strPublisher,ref bitBitmapIcon,ref icoIconIcon);
				
					arrReturnValue.Add(new AssemblyObject(strTechnicalName,strComponentTitle,strPublisher,strEmail,strUrl,bitBitmapIcon,icoIconIcon));
				}
			}
			finally
			{
				// The domain is unloaded even when an entry fails to load.
				AppDomain.Unload(objAppDomain);
			}
			
			// The copy keeps the order in which items were added.
			AssemblyObject[] arrResults=new AssemblyObject[arrReturnValue.Count];

			for ( int i=0; i < arrReturnValue.Count; ++i )
				arrResults[i]=(AssemblyObject) arrReturnValue[i];
			
			return arrResults;
		}

		/// <summary>
		/// Queries the main file recorded in each Core.Preferences entry, in index order, giving
		/// exactly one result per entry.
		/// </summary>
		public AssemblyObject[] GetInstalledAssemblies()
		{
			ArrayList arrReturnValue = new ArrayList();
			StringCollection strMainFiles = new StringCollection();
			
			// StringCollection keeps duplicates, so two entries naming the same file yield two
			// results.
			for( int i=0; i < Core.Preferences.Count; ++i )
				strMainFiles.Add(Core.Preferences[i].ComponentMainFile);
						
			AppDomainSetup objSetup=new AppDomainSetup();
			objSetup.ConfigurationFile = Application.StartupPath+"\\dashboard.exe.config";
			objSetup.DisallowBindingRedirects=false;
			objSetup.DisallowPublisherPolicy=false;
			objSetup.LoaderOptimization=LoaderOptimization.NotSpecified;
			objSetup.ApplicationBase=Application.StartupPath;

			AppDomain objAppDomain=AppDomain.CreateDomain("dbdisco",null,objSetup);

			try
			{
				AssemblyLoader objLoader=(AssemblyLoader) objAppDomain.CreateInstanceAndUnwrap("dashboard","QuaviLor.Dashboard.AssemblyLoader");

				foreach ( string strDLL in strMainFiles )
				{
					string strComponentTitle="";
					string strTechnicalName="";
					string strPublisher="";
					string strEmail="";
					string strUrl="";
					Bitmap bitBitmapIcon=null;
					Icon icoIconIcon=null;
					bool bRestartRequired=false;
				 
					objLoader.GetAssemblyInformation(strDLL,ref bRestartRequired,ref strComponentTitle,ref strTechnicalName,ref strEmail,ref strUrl,ref strPublisher,ref bitBitmapIcon,ref icoIconIcon);
				
					arrReturnValue.Add(new AssemblyObject(strDLL,strComponentTitle,strPublisher,strEmail,strUrl,bitBitmapIcon,icoIconIcon));
				}
			}
			finally
			{
				// Runs even if creating the loader or reading a file throws.
				AppDomain.Unload(objAppDomain);
			}
			
			AssemblyObject[] arrResults=new AssemblyObject[arrReturnValue.Count];

			for ( int i=0; i < arrReturnValue.Count; ++i )
				arrResults[i]=(AssemblyObject) arrReturnValue[i];
						
			return arrResults;
		}

	}
}
