using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using QuaviLor.Dashboard.Installer;
using QuaviLor.Dashboard.UI;
using QuaviLor.Dashboard.UserService;

namespace QuaviLor.Dashboard
{
	/// <summary>
	/// The start of Codename: Dashboard.
	/// </summary>
	public static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			// This version stops working at its expiry date.
			if(DateTime.Now > Core.ExpiryDate)
			{
				MessageBox.Show("This version of Codename: Dashboard has expired. Please download a new version.", "Version Expired", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}

			Start(args);
		}

		/// <summary>
		/// Everything after the expiry check: wait for a restarting instance, prepare the data
		/// folders, finish a pending install, offer the remote preferences, then run the bar.
		/// </summary>
		public static void Start(string[] args)
		{
			if(args.Length > 0 && (args[0] == "/waitforit" || args[0] == "/tryagaininstall"))
				WaitForOldInstance();

			PrepareFolders();

			if(args.Length > 1 && args[0] == "/tryagaininstall")
				ComponentInstall.Install(String.Join(" ", args, 1, args.Length - 1));

			if(Core.Preferences.UseRemotePrefs)
			{
				RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\QuaviLor Productions\\Dashboard");
				if(!"true".Equals(key.GetValue("IgnoreRemoting")) && MessageBox.Show("Do you want to download your components and data from the Preferences server?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					Synch.PullData();
				key.SetValue("IgnoreRemoting", "false");
				key.Close();
			}

			Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

			SplashScreen splash = new SplashScreen();
			if(Core.Preferences.ShowSplash)
			{
				splash.Show();
				splash.Refresh();
			}
			Application.Run(new MainForm(splash));
		}

		/// <summary>
		/// Waits until the other running instance, the one that restarted, has ended.
		/// </summary>
		internal static void WaitForOldInstance()
		{
			Process current = Process.GetCurrentProcess();
			foreach(Process process in Process.GetProcessesByName(current.ProcessName))
				if(process.Id != current.Id)
					process.WaitForExit();
		}

		/// <summary>
		/// Creates the data folders, puts the shipped default theme in place, and deletes the
		/// files of uninstalled components that derelict.txt lists.
		/// </summary>
		internal static void PrepareFolders()
		{
			Directory.CreateDirectory(Core.AppDataPath);
			Directory.CreateDirectory(Core.ComponentsPath);
			Directory.CreateDirectory(Core.ComponentPrefsPath);
			Directory.CreateDirectory(Core.ImagesPath);
			Directory.CreateDirectory(Core.ThemesPath);

			string strDefaultTheme = Path.Combine(Core.ThemesPath, "V12");
			if(!Directory.Exists(strDefaultTheme))
			{
				Directory.CreateDirectory(strDefaultTheme);
				foreach(string strFile in Directory.GetFiles(Path.Combine(Path.Combine(Application.StartupPath, "Themes"), "V12")))
					File.Copy(strFile, Path.Combine(strDefaultTheme, Path.GetFileName(strFile)));
			}

			string strDerelict = Path.Combine(Core.AppDataPath, "derelict.txt");
			if(File.Exists(strDerelict))
			{
				foreach(string strFile in File.ReadAllLines(strDerelict))
					if(strFile != "")
						File.Delete(strFile);
				File.Delete(strDerelict);
			}
		}

		/// <summary>
		/// A theme failure restarts with the default theme; any other error is reported as the
		/// fault of the component it came from, or of the program itself.
		/// </summary>
		internal static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			if(e.Exception is DashboardThemeException)
			{
				ThemeExceptionHandler.HandleThemeException();
				return;
			}

			Type throwingType = e.Exception.TargetSite.DeclaringType;
			string strDll = "";
			if(ErrorHandler.IsThisFromAComponent(throwingType.Assembly.Location, ref strDll))
			{
				ComponentLoadFailureForm form = new ComponentLoadFailureForm();
				form.ExceptionText = "The component " + ErrorHandler.GetComponentFromAssembly(throwingType, throwingType.Assembly) + " (" + strDll + ") caused an error:\r\n\r\n" + e.Exception.ToString();
				form.ShowDialog();
			}
			else
			{
				string strModule = "Codename: Dashboard";
				ErrorHandler.IsThisAProgramModule(throwingType.Assembly.Location, ref strModule);
				MessageBox.Show("An error occurred in " + strModule + ":\r\n\r\n" + e.Exception.ToString(), "Dashboard Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
