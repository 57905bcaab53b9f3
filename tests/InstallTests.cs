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

        private static void Send(MainForm bar, int nMessage, int nLParam)
        {
            Sandbox.Call(bar, "WndProc", Message.Create(bar.Handle, nMessage, IntPtr.Zero, (IntPtr)nLParam));
        }

        [Fact]
        public void GetNewComponentsListsThePackagesAndInstallsOneThatTheBarThenLoads()
        {
            box.AddComponent("One", PinLocation.None);
            MainForm bar = box.OpenBar();
            box.Package("Fresh");
            box.Package("Other");
            Core.Preferences.UpdateServer = new Uri(box.Repository).AbsoluteUri;
            List<string> listed = new List<string>();
            box.Answer(delegate(Form form)
            {
                if (!(form is RepoForm))
                    return DialogResult.OK;
                if (listed.Count > 0)
                    return null;
                foreach (ListViewItem item in ((ListView)Sandbox.Get(form, "lvComponents")).Items)
                    listed.Add(item.SubItems[0].Text + "|" + item.SubItems[1].Text + "|" + item.SubItems[2].Text);
                ((ListView)Sandbox.Get(form, "lvComponents")).Items[0].Selected = true;
                form.BeginInvoke(new MethodInvoker(delegate
                {
                    Sandbox.Click(form, "btnInstall_Click");
                    form.DialogResult = DialogResult.OK;
                }));
                return null;
            });

            Sandbox.Click(bar, "menuItem1_Click");

            Assert.Equal(new string[] { "Fresh Component|Tests|The sample as Fresh", "Other Component|Tests|The sample as Other" }, listed.ToArray());
            Assert.True(File.Exists(Path.Combine(Core.ComponentsPath, "Fresh.dll.extra")));
            Assert.True(File.Exists(Path.Combine(Core.ImagesPath, "SampleComponent.png")));
            Core.DeserializePrefs();
            PrefsComponent entry = Core.Preferences[Core.Preferences.Count - 1];
            Assert.Equal("Fresh.dll", entry.ComponentMainFile);
            Assert.Equal(DependencyFolder.Images, entry.FindDependency("SampleComponent.png").Folder);
            Assert.Equal(DependencyFolder.Components, entry.FindDependency("Fresh.dll").Folder);
            Assert.Same(Sandbox.Get(bar, "componentContainer3"), ((Control)Sandbox.Component("Fresh")).Parent);
            Assert.Equal(new string[] { "Install Done" }, box.Dialogs.ToArray());
        }

        [Fact]
        public void AnInstallThatNeedsARestartRestartsWithWaitforitAndRecordsIgnoreRemoting()
        {
            MainForm bar = box.OpenBar();
            Core.Preferences.UseRemotePrefs = true;
            string strPackage = box.Package("Fresh", true);

            string strRestart = Sandbox.StartedDashboard(delegate { ComponentInstall.Install(strPackage); });

            Assert.EndsWith("dashboard.exe /waitforit ", strRestart);
            Assert.True(bar.IsDisposed);
            Assert.Equal(new string[] { "Restart Required" }, box.Dialogs.ToArray());
            Assert.Equal("true", Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\QuaviLor Productions\Dashboard").GetValue("IgnoreRemoting"));
        }

        [Fact]
        public void APackageWhoseMainFileIsInUseGives1025AndTheBarRestartsToTryAgainButAMouseEnterDoesNot()
        {
            box.AddComponent("Busy", PinLocation.None);
            MainForm bar = box.OpenBar();
            string strPackage = box.Package("Busy");
            Send(bar, 1025, 0);
            Assert.False(bar.IsDisposed);

            string strRestart = Sandbox.StartedDashboard(delegate { ComponentInstall.Install(strPackage); });

            Assert.EndsWith("dashboard.exe /tryagaininstall " + strPackage + " ", strRestart);
            Assert.True(bar.IsDisposed);
        }

        [Fact]
        public void TheStartWithTryagaininstallInstallsThePackageBeforeTheComponentsLoad()
        {
            string strPackage = box.Package("Later");
            bool bLoaded = false;
            Timer look = new Timer();
            look.Interval = 1500;
            look.Tick += delegate
            {
                look.Stop();
                bLoaded = Sandbox.Component("Later") != null;
                foreach (Form form in Sandbox.OpenForms())
                    if (form is MainForm)
                        form.Close();
            };
            look.Start();

            Program.Start(new string[] { "/tryagaininstall", strPackage });

            Assert.True(bLoaded);
        }

        [Fact]
        public void AFileThatIsNoPackageGives1026AndInstallsNothing()
        {
            MainForm bar = box.OpenBar();
            string strFile = Path.Combine(Core.AppDataPath, "notes.pimsxml");
            File.WriteAllText(strFile, "not a package");

            ComponentInstall.Install(strFile);

            Assert.Equal(0, Core.Preferences.Count);
            Assert.Equal(new string[] { "Dashboard Failure" }, box.Dialogs.ToArray());
        }

        [Fact]
        public void ProgramPreferencesListsTheInstalledComponentsAndRemoveUninstallsOneUntilTheNextStartDeletesItsFiles()
        {
            ComponentInstall.Install(box.Package("Fresh"));
            box.AddComponent("One", PinLocation.None);
            MainForm bar = box.OpenBar();
            List<string> listed = new List<string>();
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

            Sandbox.Click(bar, "menuItem8_Click");

            Assert.Equal(new string[] { "Sample Component", "Sample Component", "1" }, listed.ToArray());
            Assert.Null(Sandbox.Component("Fresh"));
            Assert.Equal(0, ((Control)Sandbox.Component("One")).Top);
            Assert.DoesNotContain("Fresh.dll", File.ReadAllText(Path.Combine(Core.AppDataPath, "prefs.xml")));
            string strDerelict = Path.Combine(Core.AppDataPath, "derelict.txt");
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
