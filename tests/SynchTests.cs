/*
 * Tests the preferences sync: signup, login retries, uploading with Synch.SaveData, the size
 * limit, downloading with Synch.PullData, and the questions asked at exit and at start. xUnit
 * builds a new instance for each test, so every test gets its own Sandbox and user name, and
 * Dispose runs after each one. Dialogs are answered through box.Answer, and their titles are read
 * back from box.Dialogs. SignupAndLogin must run before a save or pull, because it creates the
 * account and sets up the AuthForm answers.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.UI;
using QuaviLor.Dashboard.UserService;
using QuaviLor.Dashboard.UserService.us.onlinehome.pelvaro;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Signing up, storing and downloading preferences through the preferences service
    /// stand-in that make test starts.
    /// </summary>
    public class SynchTests : IDisposable
    {
        private Sandbox box = new Sandbox();
        /// <summary>
        /// Adding a 32-hex-digit GUID keeps each test's account name apart from names used by
        /// earlier runs.
        /// </summary>
        private string strUser = "user" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            box.Dispose();
        }

        /// <summary>
        /// Signs a new user up with the password "secret", then answers AuthForm with the given
        /// passwords in turn (null cancels) and every other dialog with OK.
        /// </summary>
        private void SignupAndLogin(params string[] passwords)
        {
            // Creates the account directly through the service, sending the password as the Base64
            // of its MD5 hash, the same form that GetUserData takes below.
            new DBService().AddUser(strUser, Convert.ToBase64String(new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(System.Text.Encoding.UTF8.GetBytes("secret"))));
            int nTry = 0;
            box.Answer(delegate(Form form)
            {
                if (form is ProgressForm)
                    return null;
                if (!(form is AuthForm))
                    return DialogResult.OK;
                // Attempts past the end of the list reuse the last password. With ("wrong"), every
                // attempt is wrong. With ("wrong", null), the second and later attempts cancel.
                string strPassword = passwords[Math.Min(nTry++, passwords.Length - 1)];
                ((AuthForm)form).Username = strUser;
                ((AuthForm)form).Password = strPassword;
                // A null password cancels instead of sending, which SaveData reports as
                // UserCancel.
                return strPassword == null ? DialogResult.Cancel : DialogResult.OK;
            });
        }

        /// <summary>
        /// prefs.xml listing a component with a dependency in each folder, and a component
        /// prefs file of the given size.
        /// </summary>
        private void LocalData(int nPrefsSize)
        {
            // One component, One.dll, with one dependency in Components and one in Images, so the
            // stored file records cover both folders.
            PrefsComponent component = new PrefsComponent("One", "One.dll", PinLocation.None, false);
            component.AddDependency("One.dll", DependencyFolder.Components);
            component.AddDependency("one.png", DependencyFolder.Images);
            Core.Preferences.AddComponent(component);
            Core.SerializePrefs();
            File.WriteAllBytes(Path.Combine(Core.ComponentsPath, "One.dll"), new byte[] { 1, 2, 3 });
            File.WriteAllBytes(Path.Combine(Core.ImagesPath, "one.png"), new byte[] { 4, 5 });
            byte[] prefs = new byte[nPrefsSize];
            // A fixed seed gives the same prefs bytes on every run.
            new Random(1).NextBytes(prefs);
            File.WriteAllBytes(Path.Combine(Core.ComponentPrefsPath, "One.dll.txt"), prefs);
        }

        [Fact]
        public void SignupCreatesANewAccountAndATakenNameGetsItsMessageAndTheFormAgain()
        {
            int nForms = 0;
            box.Answer(delegate(Form form)
            {
                if (!(form is SignupForm))
                    return DialogResult.OK;
                ((SignupForm)form).UserName = strUser;
                ((SignupForm)form).Password = "secret";
                // The first OK completes the first signup, which is followed by Done. The second
                // submits the taken name, which is followed by User Already Exists and the form
                // again. That third showing is cancelled, giving the five recorded titles.
                return ++nForms <= 2 ? DialogResult.OK : DialogResult.Cancel;
            });

            Synch.Signup();
            Synch.Signup();

            Assert.Equal(new string[] { "Preferences Service Signup", "Done", "Preferences Service Signup", "User Already Exists", "Preferences Service Signup" }, box.Dialogs.ToArray());
        }

        [Fact]
        public void LoginFailsAfterThreeWrongPasswordsAndCancelEndsIt()
        {
            SignupAndLogin("wrong");
            // With only wrong passwords, the login ends in InvalidUP after three dialogs in all.
            Assert.Equal(SyncResult.InvalidUP, Synch.SaveData());
            Assert.Equal(3, box.Dialogs.Count);

            SignupAndLogin("wrong", null);
            // The second answer cancels, which ends the login with UserCancel rather than another
            // failed attempt.
            Assert.Equal(SyncResult.UserCancel, Synch.SaveData());
        }

        [Fact]
        public void StoringSendsPrefsXmlTheEncryptedComponentPrefsAndTheDependenciesAndTurnsOnRemotePrefs()
        {
            LocalData(100);
            // A wrong password followed by the right one shows that a retry after a failure still
            // logs in.
            SignupAndLogin("wrong", "secret");

            Assert.Equal(SyncResult.Success, Synch.SaveData());

            // A successful save turns on remote prefs.
            Assert.True(Core.Preferences.UseRemotePrefs);
            byte[] prefsFile;
            DBComponent[] components;
            DBComponentFile[] files;
            Assert.Equal(ReturnValue.Success, new DBService().GetUserData(strUser, Convert.ToBase64String(new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(System.Text.Encoding.UTF8.GetBytes("secret"))), out prefsFile, out components, out files));
            Assert.Equal(File.ReadAllBytes(Path.Combine(Core.AppDataPath, "prefs.xml")), prefsFile);
            Assert.Equal("One.dll.txt", components[0].PrefsFileName);
            // The stored component prefs differ from the local file's bytes because they are
            // encrypted before upload.
            Assert.NotEqual(File.ReadAllBytes(Path.Combine(Core.ComponentPrefsPath, "One.dll.txt")), components[0].PrefsData);
            // Dependencies come back in the order they were added, each with its folder.
            Assert.Equal("One.dll|Components one.png|Images", files[0].FileName + "|" + files[0].Folder + " " + files[1].FileName + "|" + files[1].Folder);
        }

        [Fact]
        public void MoreThanOneMegabyteIsRefusedWithItsMessage()
        {
            // 1100 × 1024 = 1,126,400 bytes of component prefs alone, which is over one megabyte
            // whether a megabyte is counted as 1,000,000 or 1,048,576 bytes.
            LocalData(1100 * 1024);
            SignupAndLogin("secret");

            Assert.Equal(SyncResult.ExceededStorageLimit, Synch.SaveData());
            Assert.Contains("Too Much Data", box.Dialogs);
        }

        [Fact]
        public void DownloadingGivesBackPrefsXmlTheDependenciesAndTheComponentPrefsAsTheyWereStored()
        {
            LocalData(1000);
            SignupAndLogin("secret");
            Assert.Equal(SyncResult.Success, Synch.SaveData());
            string[] files = { Path.Combine(Core.AppDataPath, "prefs.xml"), Path.Combine(Core.ComponentsPath, "One.dll"), Path.Combine(Core.ImagesPath, "one.png"), Path.Combine(Core.ComponentPrefsPath, "One.dll.txt") };
            byte[][] stored = Array.ConvertAll(files, File.ReadAllBytes);
            // Deleting all four local files lets the assert below prove that PullData restores
            // each one byte for byte.
            Array.ForEach(files, File.Delete);

            Assert.Equal(SyncResult.Success, Synch.PullData());

            Assert.Equal(stored, Array.ConvertAll(files, File.ReadAllBytes));
            // PullData also reloads the preferences, so the component list names One.dll again.
            Assert.Equal("One.dll", Core.Preferences[0].ComponentMainFile);
        }

        [Fact]
        public void AnInstalledComponentStoredAndDownloadedOnAFreshProfileIsListedByItsName()
        {
            // Installing the Fresh package adds a component for SaveData to upload.
            QuaviLor.Dashboard.Installer.ComponentInstall.Install(box.Package("Fresh"));
            SignupAndLogin("secret");
            Assert.Equal(SyncResult.Success, Synch.SaveData());
            // Removing the whole app data folder and recreating the folders makes the pull run on
            // a fresh profile.
            Directory.Delete(Core.AppDataPath, true);
            Program.PrepareFolders();

            Assert.Equal(SyncResult.Success, Synch.PullData());

            // The downloaded assembly must be found and must report its ComponentTitle attribute,
            // "Sample Component".
            Assert.Equal("Sample Component", Assert.Single(new AssemblyEnumerator().GetInstalledAssemblies()).ComponentTitle);
        }

        [Fact]
        public void ExitWithRemotePrefsAsksToUpload()
        {
            MainForm bar = box.OpenBar();
            Core.Preferences.UseRemotePrefs = true;
            // Every dialog is answered No, and the close must record exactly one dialog, the
            // Question.
            box.Answer(delegate(Form form) { return DialogResult.No; });

            bar.Close();

            Assert.Equal(new string[] { "Question" }, box.Dialogs.ToArray());
        }

        [Fact]
        public void TheStartAsksToDownloadUnlessARestartForAnInstallationRecordedIgnoreRemoting()
        {
            Core.Preferences.UseRemotePrefs = true;
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\QuaviLor Productions\Dashboard");
            // This value must make the first start skip the download question, and that start must
            // reset it to "false".
            key.SetValue("IgnoreRemoting", "true");
            // The bar itself gets null, and every other dialog gets No.
            box.Answer(delegate(Form form) { return form is MainForm ? (DialogResult?)null : DialogResult.No; });

            Sandbox.Start(delegate(MainForm bar) { bar.Close(); });
            Assert.Equal("false", Registry.CurrentUser.OpenSubKey(@"Software\QuaviLor Productions\Dashboard").GetValue("IgnoreRemoting"));
            // The last recorded dialog is left out of this check. None of the earlier ones may be
            // the Question.
            Assert.DoesNotContain("Question", box.Dialogs.GetRange(0, box.Dialogs.Count - 1));

            box.Dialogs.Clear();
            // With the flag now "false", the second start asks the Question first.
            Sandbox.Start(delegate(MainForm bar) { bar.Close(); });
            Assert.Equal("Question", box.Dialogs[0]);
        }
    }
}
