/*
 * Installs components from .pimsxml packages and removes them again. Sandbox.Package puts packages
 * and components.txt into a temporary repository folder that UpdateServer is pointed at, and the
 * Get New Components window is worked through the Sandbox's dialog answerer. Where the program has
 * to start or restart itself, Sandbox.Start runs Program.Start with a step on the shown bar.
 * Sandbox.StartedDashboard kills the dashboard.exe it launches and returns its command line, whose
 * NUL separators turn into spaces, hence the trailing space in the expected lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.Installer;
using QuaviLor.Dashboard.PimsxmlCreator;
using QuaviLor.Dashboard.Repository;
using QuaviLor.Dashboard.UI;
using QuaviLor.Dashboard.UI.AssemblyEnumerator;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Installing components from a repository folder of packages, and uninstalling them.
    /// </summary>
    public class InstallTests : IDisposable
    {
        private Sandbox box = new Sandbox();

        public void Dispose()
        {
            box.Dispose();
        }

        /// <summary>
        /// Calls WndProc directly with a built Message and a wParam of zero, so nothing goes
        /// through the window's queue.
        /// </summary>
        private static void Send(MainForm bar, int nMessage, int nLParam)
        {
            Sandbox.Call(bar, "WndProc", Message.Create(bar.Handle, nMessage, IntPtr.Zero, (IntPtr)nLParam));
        }

        /// <summary>
        /// Answers Get New Components as a user does: notes the packages listed, installs the
        /// first and closes the window; every other dialog gets OK.
        /// </summary>
        private List<string> InstallTheFirstPackage()
        {
            // A file URI for the repository folder.
            Core.Preferences.UpdateServer = new Uri(box.Repository).AbsoluteUri;
            List<string> listed = new List<string>();
            box.Answer(delegate(Form form)
            {
                if (!(form is RepoForm))
                    return DialogResult.OK;
                // The answerer calls again every 50 ms while the window stays open. Once the list
                // is taken, null leaves the window be, so Install is clicked only once.
                if (listed.Count > 0)
                    return null;
                // Columns 0 to 2 joined by bars, for example "Fresh Component|Tests|The sample as
                // Fresh".
                foreach (ListViewItem item in ((ListView)Sandbox.Get(form, "lvComponents")).Items)
                    listed.Add(item.SubItems[0].Text + "|" + item.SubItems[1].Text + "|" + item.SubItems[2].Text);
                ((ListView)Sandbox.Get(form, "lvComponents")).Items[0].Selected = true;
                // Runs after this handler has returned; setting DialogResult to OK then closes the
                // window.
                form.BeginInvoke(new MethodInvoker(delegate
                {
                    Sandbox.Click(form, "btnInstall_Click");
                    form.DialogResult = DialogResult.OK;
                }));
                // Null also keeps the window's caption out of Dialogs, which is why only "Install
                // Done" is noted.
                return null;
            });
            return listed;
        }

        [Fact]
        public void GetNewComponentsListsThePackagesAndInstallsOneThatTheBarThenLoads()
        {
            box.AddComponent("One", PinLocation.None);
            MainForm bar = box.OpenBar();
            box.Package("Fresh");
            box.Package("Other");
            List<string> listed = InstallTheFirstPackage();

            Sandbox.Click(bar, "GetComponentsClick");

            Assert.Equal(new string[] { "Fresh Component|Tests|The sample as Fresh", "Other Component|Tests|The sample as Other" }, listed.ToArray());
            Assert.True(File.Exists(Path.Combine(Core.ComponentsPath, "Fresh.dll.extra")));
            Assert.True(File.Exists(Path.Combine(Core.ImagesPath, "SampleComponent.png")));
            // Reloads prefs from disk so the entry checked is the one the install saved, last in
            // the list.
            Core.DeserializePrefs();
            PrefsComponent entry = Core.Preferences[Core.Preferences.Count - 1];
            Assert.Equal("Fresh.dll", entry.ComponentMainFile);
            Assert.Equal(DependencyFolder.Images, entry.FindDependency("SampleComponent.png").Folder);
            Assert.Equal(DependencyFolder.Components, entry.FindDependency("Fresh.dll").Folder);
            // The bar already open loads the new component into its centre container without a
            // restart.
            Assert.Same(Sandbox.Get(bar, "centerContainer"), ((Control)Sandbox.Component("Fresh")).Parent);
            Assert.Equal(new string[] { "Install Done" }, box.Dialogs.ToArray());
        }

        [Fact]
        public void AnInstallThatNeedsARestartEndsGetNewComponentsAndTheBarWhichSavesAndRestartsWithWaitforit()
        {
            box.AddComponent("One", PinLocation.None);
            box.Package("Fresh", true);
            InstallTheFirstPackage();
            Core.Preferences.UseRemotePrefs = true;
            Core.SerializePrefs();
            bool bEnded = false;

            string strRestart = Sandbox.StartedDashboard(delegate
            {
                // True when the program's loop ends by itself within ten seconds of its start,
                // after the step clicks Get New Components.
                bEnded = Sandbox.Start(delegate(MainForm bar) { Sandbox.Click(bar, "GetComponentsClick"); });
            });

            Assert.True(bEnded);
            Assert.EndsWith("dashboard.exe /waitforit ", strRestart);
            // Before the restart, the components were closed and saved (One.dll.txt) and prefs.xml
            // lists Fresh.dll.
            Assert.True(File.Exists(Path.Combine(Core.ComponentPrefsPath, "One.dll.txt")));
            Assert.Contains("Fresh.dll", File.ReadAllText(Path.Combine(Core.AppDataPath, "prefs.xml")));
            Assert.Equal(new string[] { "Question", "Restart Required" }, box.Dialogs.ToArray());
            // Each Sandbox deletes this registry key at the start, so the "true" is written during
            // this run, with remote prefs switched on above.
            Assert.Equal("true", Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\QuaviLor Productions\Dashboard").GetValue("IgnoreRemoting"));
        }

        [Fact]
        public void InstallingALoadedComponentEndsGetNewComponentsAndTheBarWhichRestartsToTryAgainButAMouseEnterDoesNot()
        {
            box.AddComponent("Busy", PinLocation.None);
            // Busy is loaded and also packaged as Busy.dll, so the install meets a component file
            // that the bar has loaded.
            box.Package("Busy");
            InstallTheFirstPackage();
            bool bEnded = false, bStayed = false;

            string strRestart = Sandbox.StartedDashboard(delegate
            {
                bEnded = Sandbox.Start(delegate(MainForm bar)
                {
                    // Message 1025 comes first; bStayed records that the bar is not disposed by
                    // it, unlike the install after it.
                    Send(bar, 1025, 0);
                    bStayed = !bar.IsDisposed;
                    Sandbox.Click(bar, "GetComponentsClick");
                });
            });

            Assert.True(bStayed);
            Assert.True(bEnded);
            // The restart names the package to install again, ending with its .pimsxml path.
            Assert.Matches("dashboard.exe /tryagaininstall .*\\.pimsxml $", strRestart);
            Assert.True(File.Exists(Path.Combine(Core.ComponentPrefsPath, "Busy.dll.txt")));
        }

        [Fact]
        public void TheStartWithTryagaininstallInstallsThePackageBeforeTheComponentsLoad()
        {
            // The package is only packed, not installed, so Later being loaded when the bar first
            // shows means the start installed it before loading components. Closing the bar then
            // ends the loop.
            string strPackage = box.Package("Later");
            bool bLoaded = false;

            Sandbox.Start(delegate(MainForm bar)
            {
                bLoaded = Sandbox.Component("Later") != null;
                bar.Close();
            }, "/tryagaininstall", strPackage);

            Assert.True(bLoaded);
        }

        [Fact]
        public void AFileThatIsNoPackageGives1026AndInstallsNothing()
        {
            MainForm bar = box.OpenBar();
            string strFile = Path.Combine(Core.AppDataPath, "notes.pimsxml");
            File.WriteAllText(strFile, "not a package");

            // A .pimsxml name with no package inside gives a "Dashboard Failure" dialog and no
            // prefs entry.
            ComponentInstall.Install(strFile);

            Assert.Equal(0, Core.Preferences.Count);
            Assert.Equal(new string[] { "Dashboard Failure" }, box.Dialogs.ToArray());
        }

        [Fact]
        public void ProgramPreferencesListsTheInstalledComponentsAndRemoveUninstallsOneUntilTheNextStartDeletesItsFiles()
        {
            // Installed before One is added, so Fresh is the first entry in Program Preferences.
            ComponentInstall.Install(box.Package("Fresh"));
            box.AddComponent("One", PinLocation.None);
            MainForm bar = box.OpenBar();
            List<string> listed = new List<string>();
            // All the work is done in the answer: list the titles, remove the first entry, count
            // what is left, then close the window with Cancel.
            box.Answer(delegate(Form form)
            {
                AssemblyListBox list = (AssemblyListBox)Sandbox.Get(form, "lstComponents");
                foreach (AssemblyObject obj in list.Items)
                    listed.Add(obj.ComponentTitle);
                list.SelectedIndex = 0;
                ((AssemblyObject)list.Items[0]).RemoveButton.PerformClick();
                listed.Add(list.Items.Count.ToString());
                return DialogResult.Cancel;
            });

            Sandbox.Click(bar, "PreferencesClick");

            Assert.Equal(new string[] { "Sample Component", "Sample Component", "1" }, listed.ToArray());
            Assert.Null(Sandbox.Component("Fresh"));
            Assert.Equal(0, ((Control)Sandbox.Component("One")).Top);
            Assert.DoesNotContain("Fresh.dll", File.ReadAllText(Path.Combine(Core.AppDataPath, "prefs.xml")));
            string strDerelict = Path.Combine(Core.AppDataPath, "derelict.txt");
            // The uninstall lists Fresh's files in derelict.txt, joined with a backslash.
            // PrepareFolders then deletes the listed files, Fresh's .extra marker and derelict.txt
            // itself, and keeps One.dll.
            Assert.Contains(Core.ImagesPath + "\\SampleComponent.png", File.ReadAllText(strDerelict));

            Program.PrepareFolders();

            Assert.False(File.Exists(strDerelict));
            Assert.False(File.Exists(Path.Combine(Core.ComponentsPath, "Fresh.dll")));
            Assert.False(File.Exists(Path.Combine(Core.ImagesPath, "SampleComponent.png")));
            Assert.False(File.Exists(Path.Combine(Core.ComponentsPath, "Fresh.dll.extra")));
            Assert.True(File.Exists(Path.Combine(Core.ComponentsPath, "One.dll")));
        }

        [Fact]
        public void GetAssembliesFromPathListsTheComponentDllsOfAFolderWithTheirTitles()
        {
            box.AddComponent("One", PinLocation.None);
            box.AddComponent("Two", PinLocation.None);
            // A .dll that is no assembly is listed as "General Load Error" rather than skipped.
            // The titles are sorted before comparing, so the listing order does not matter.
            File.WriteAllText(Path.Combine(Core.ComponentsPath, "Helper.dll"), "no assembly");

            AssemblyObject[] found = new QuaviLor.Dashboard.AssemblyEnumerator().GetAssembliesFromPath(Core.ComponentsPath);

            List<string> titles = new List<string>();
            foreach (AssemblyObject obj in found)
                titles.Add(obj.ComponentTitle);
            titles.Sort();
            Assert.Equal(new string[] { "General Load Error", "Sample Component", "Sample Component" }, titles.ToArray());
        }
    }
}
