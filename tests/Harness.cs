using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.PimsxmlCreator;
using QuaviLor.Dashboard.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Test helper: the data folder (Mono's ApplicationData, at XDG_CONFIG_HOME) made anew for
    /// each test, the sample component installed or packed under given names, the bar opened as
    /// the start opens it, and dialogs answered as a user would.
    /// </summary>
    public class Sandbox : IDisposable
    {
        public static readonly string Bin = Path.GetDirectoryName(typeof(Sandbox).Assembly.Location);
        public readonly List<string> Dialogs = new List<string>();
        public readonly string Repository = Path.Combine(Path.GetTempPath(), "repository-" + Guid.NewGuid().ToString("N"));
        private Timer answerer = new Timer();
        private List<Form> answered = new List<Form>();
        private Func<Form, DialogResult?> answer = delegate(Form form) { return DialogResult.OK; };

        public Sandbox()
        {
            // One folder for the whole run: a component DLL loaded once keeps its first path.
            if (Directory.Exists(Core.AppDataPath))
                Directory.Delete(Core.AppDataPath, true);
            Program.PrepareFolders();
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\QuaviLor Productions", false);
            ComponentWrangler._components.Clear();
            ComponentWrangler.currentTheme = null;
            QuaviLor.Dashboard.Installer.ComponentInstall.InstallingComponent = "";
            Core.DeserializePrefs();
            answerer.Interval = 50;
            answerer.Tick += delegate { AnswerDialogs(); };
            answerer.Start();
        }

        /// <summary>
        /// Each modal dialog that opens is noted by its caption and closed with what the
        /// handler returns for it (OK unless the test says otherwise; null leaves it open).
        /// </summary>
        public void Answer(Func<Form, DialogResult?> handler)
        {
            answer = handler;
        }

        private void AnswerDialogs()
        {
            foreach (Form form in OpenForms())
            {
                if (!form.Modal || !form.Visible || answered.Contains(form))
                    continue;
                DialogResult? result = answer(form);
                if (result == null)
                    continue;
                Dialogs.Add(form.Text);
                // Mono keeps the result of a dialog shown before: it is cleared first.
                answered.Add(form);
                form.VisibleChanged += delegate { if (!form.Visible) answered.Remove(form); };
                form.DialogResult = DialogResult.None;
                form.DialogResult = result.Value;
            }
        }

        public static IEnumerable<Form> OpenForms()
        {
            List<Form> forms = new List<Form>();
            foreach (Form form in Application.OpenForms)
                forms.Add(form);
            return forms;
        }

        /// <summary>
        /// Copies the sample component in as Components/name.dll, with the installer's .extra
        /// marker, and lists it in prefs.xml.
        /// </summary>
        public void AddComponent(string name, PinLocation location)
        {
            File.Copy(Path.Combine(Bin, "SampleComponent.dll"), Path.Combine(Core.ComponentsPath, name + ".dll"), true);
            File.Create(Path.Combine(Core.ComponentsPath, name + ".dll.extra")).Close();
            Core.Preferences.AddComponent(name, name + ".dll", location, false);
            Core.SerializePrefs();
        }

        /// <summary>
        /// Packs the sample component as name.dll, with its icon for the Images folder, into
        /// the Repository, and lists it in components.txt.
        /// </summary>
        public string Package(string name, bool bRestart = false)
        {
            Directory.CreateDirectory(Repository);
            string strDll = Path.Combine(Repository, name + ".dll");
            File.Copy(Path.Combine(Bin, "SampleComponent.dll"), strDll, true);
            Pimsxml package = new Pimsxml();
            package.ComponentName = name + " Component";
            package.Publisher = "Tests";
            package.Description = "The sample as " + name;
            package.MainFile = name + ".dll";
            package.RestartRequired = bRestart;
            package.AddFile(strDll);
            package.AddFile(Path.Combine(Bin, "SampleComponent.png"), "Images");
            string strPackage = Path.Combine(Repository, name + ".pimsxml");
            package.Serialize(strPackage);
            File.AppendAllText(Path.Combine(Repository, "components.txt"), name + ".pimsxml\n");
            return strPackage;
        }

        public MainForm OpenBar()
        {
            MainForm bar = new MainForm(new SplashScreen());
            bar.Show();
            Pump(300);
            return bar;
        }

        /// <summary>
        /// Runs the program from its start and takes the step on its bar once that shows. True
        /// when the program's loop then ends by itself; after ten seconds a timer's exception
        /// unwinds it. The thread exception handler that each start adds is taken off again.
        /// </summary>
        public static bool Start(Action<MainForm> step, params string[] args)
        {
            bool bEnded = true;
            Timer look = new Timer(), watchdog = new Timer();
            look.Interval = 1500;
            look.Tick += delegate
            {
                look.Stop();
                foreach (Form form in OpenForms())
                    if (form is MainForm)
                        step((MainForm)form);
            };
            watchdog.Interval = 10000;
            watchdog.Tick += delegate
            {
                watchdog.Stop();
                throw new TimeoutException("The program's loop has not ended.");
            };
            look.Start();
            watchdog.Start();
            try
            {
                Program.Start(args);
            }
            catch (TimeoutException)
            {
                bEnded = false;
            }
            look.Stop();
            watchdog.Stop();
            Application.ThreadException -= Program.Application_ThreadException;
            return bEnded;
        }

        /// <summary>
        /// Lets the message loop run for a while, as a user waiting would.
        /// </summary>
        public static void Pump(int milliseconds)
        {
            DateTime until = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        public static IComponentInterface Component(string name)
        {
            foreach (IComponentInterface comp in ComponentWrangler._components)
                if (comp.ComponentMainFile == name + ".dll")
                    return comp;
            return null;
        }

        public static object Get(object obj, string name)
        {
            Type type = obj.GetType();
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            if (field != null)
                return field.GetValue(obj);
            return type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj, null);
        }

        /// <summary>
        /// Calls a private handler of a form, such as a button's click.
        /// </summary>
        public static object Call(object obj, string name, params object[] args)
        {
            return obj.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(obj, args);
        }

        public static void Click(object form, string handler)
        {
            Call(form, handler, form, EventArgs.Empty);
        }

        public void Dispose()
        {
            answerer.Stop();
            Pump(50);
            foreach (Form form in OpenForms())
                if (!form.IsDisposed)
                    form.Dispose();
            ComponentWrangler._components.Clear();
        }

        /// <summary>
        /// Runs the action and gives the command line of the dashboard.exe it started, which is
        /// then ended: past its expiry date it would only wait at its notice.
        /// </summary>
        public static string StartedDashboard(Action action)
        {
            List<int> before = new List<int>(DashboardProcesses().Keys);
            action();
            for (int i = 0; i < 100; i++, System.Threading.Thread.Sleep(50))
                foreach (KeyValuePair<int, string> process in DashboardProcesses())
                    if (!before.Contains(process.Key))
                    {
                        System.Diagnostics.Process.GetProcessById(process.Key).Kill();
                        return process.Value;
                    }
            return null;
        }

        private static Dictionary<int, string> DashboardProcesses()
        {
            Dictionary<int, string> processes = new Dictionary<int, string>();
            foreach (string strProcess in Directory.GetDirectories("/proc"))
                try
                {
                    string strCommandLine = File.ReadAllText(Path.Combine(strProcess, "cmdline")).Replace('\0', ' ');
                    if (strCommandLine.Contains("dashboard.exe"))
                        processes[Convert.ToInt32(Path.GetFileName(strProcess))] = strCommandLine;
                }
                catch (Exception) { }
            return processes;
        }

        [DllImport("libc")] private static extern int dup(int fd);
        [DllImport("libc")] private static extern int dup2(int oldfd, int newfd);
        [DllImport("libc")] private static extern int open(string path, int flags, int mode);
        [DllImport("libc")] private static extern int close(int fd);

        /// <summary>
        /// What the win32 stand-in says on stderr while the action runs.
        /// </summary>
        public static string NativeStderr(Action action)
        {
            string file = Path.GetTempFileName();
            int saved = dup(2);
            int fd = open(file, 0x241, 420);
            dup2(fd, 2);
            close(fd);
            try { action(); }
            finally { dup2(saved, 2); close(saved); }
            return File.ReadAllText(file);
        }
    }
}
