/*
 * Drives the main bar as a user would, through its menu, buttons and dialogs, and checks both the
 * visible result and what is saved in prefs.xml or the registry. Each MenuTests instance gets a
 * fresh sandbox with one sample component added before the bar is opened. A dialog is answered by
 * a delegate registered with box.Answer before the click that opens it. Handlers and private
 * fields are reached by name through Sandbox.Click and Field<T>. Power buttons are checked through
 * the text Sandbox.NativeStderr captures, and restarts through the command line
 * Sandbox.StartedDashboard returns. ErrorTests uses the same sandbox to feed exceptions to the
 * program's thread-exception handler.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Components.Controls;
using QuaviLor.Dashboard.Themer;
using QuaviLor.Dashboard.UI;
using QuaviLor.Dashboard.UI.Controls.Menus;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The bar's menu, buttons and dialogs, each used as a user would.
    /// </summary>
    public class MenuTests : IDisposable
    {
        private Sandbox box = new Sandbox();
        private MainForm bar;

        /// <summary>
        /// The component must be added before OpenBar; later tests reach it through
        /// Sandbox.Component.
        /// </summary>
        public MenuTests()
        {
            box.AddComponent("One", PinLocation.None);
            bar = box.OpenBar();
        }

        public void Dispose()
        {
            box.Dispose();
        }

        /// <summary>
        /// Reads a private member by name and casts it; a wrong T throws InvalidCastException.
        /// </summary>
        private static T Field<T>(object obj, string name)
        {
            return (T)Sandbox.Get(obj, name);
        }

        [Fact]
        public void TheStartButtonOpensTheThemedMenuWithAllItsItems()
        {
            MELLANOContextMenu menu = Field<MELLANOContextMenu>(bar, "mainMenu");
            bool bShown = false;
            menu.Popup += delegate { bShown = true; };
            // InvokeClick opens the menu and does not return until it is dismissed. This
            // background thread waits 1.5 seconds and then runs an external tool that presses
            // Escape, moves the mouse and clicks, so the menu closes and the test can go on.
            new Thread(delegate() { Thread.Sleep(1500); Process.Start("xdotool", "key Escape mousemove 10 10 click 1").WaitForExit(); }).Start();

            Field<ComponentButton>(bar, "startButton").InvokeClick();

            Assert.True(bShown);
            string strItems = "";
            foreach (MELLANOMenuItem item in menu.MenuItems)
                strItems += item.Text + "|";
            // The order of items is fixed, with "-" entries as separators between groups.
            Assert.Equal("Change Theme|Switch Side|Restart|-|Program Preferences|Get New Components|-|Prefs Service Signup|Store My Preferences|-|About...|Exit|", strItems);
            // The menu takes its font colour, white, from the V12 theme.
            Assert.Equal(Color.White.ToArgb(), menu.FontColor.ToArgb());
        }

        [Fact]
        public void ChangeThemeListsTheThemesAndAppliesAnotherToTheBarTheMenuAndTheComponents()
        {
            // Night is a copy of V12 whose only change is a font colour of (1, 2, 3).
            string strNight = Path.Combine(Core.ThemesPath, "Night");
            Directory.CreateDirectory(strNight);
            foreach (string strFile in Directory.GetFiles(Path.Combine(Core.ThemesPath, "V12")))
                File.Copy(strFile, Path.Combine(strNight, Path.GetFileName(strFile)));
            File.WriteAllText(Path.Combine(strNight, "theme.xml"), File.ReadAllText(Path.Combine(strNight, "theme.xml")).Replace("<ThemeFont red=\"255\" green=\"255\" blue=\"255\">", "<ThemeFont red=\"1\" green=\"2\" blue=\"3\">"));
            object themes = null;
            // The answer records the theme list, selects Night, presses Apply and returns OK.
            box.Answer(delegate(Form form)
            {
                themes = Sandbox.Get(Sandbox.Get(form, "lstThemes"), "Items");
                ((ChangeThemeForm)form).CurrentTheme = "Night";
                Sandbox.Click(form, "btnApply_Click");
                return DialogResult.OK;
            });

            Sandbox.Click(bar, "ChangeThemeClick");

            // Both theme folders are offered, Night first and V12 second.
            Assert.Equal(new object[] { "Night", "V12" }, (System.Collections.IEnumerable)themes);
            Color night = Color.FromArgb(1, 2, 3);
            // The new colour must reach the bar's theme, its menu and the loaded component; the
            // choice must also be written to prefs.xml.
            Assert.Equal(night, Field<ThemeClass>(bar, "currentTheme").V2FontColor);
            Assert.Equal(night, Field<MELLANOContextMenu>(bar, "mainMenu").FontColor);
            Assert.Equal(night, Sandbox.Component("One").ComponentTextColor);
            Core.DeserializePrefs();
            Assert.Equal("Night", Core.Preferences.CurrentTheme);
        }

        [Fact]
        public void SwitchSideMovesTheBarToTheLeftEdgeAndSavesTheSide()
        {
            // One switch from the default side moves the bar to the primary working area's left
            // edge and saves Left.
            Sandbox.Click(bar, "SwitchSideClick");

            Assert.Equal(Screen.PrimaryScreen.WorkingArea.Left, bar.Left);
            Core.DeserializePrefs();
            Assert.Equal(ScreenSide.Left, Core.Preferences.ScreenSide);
        }

        [Fact]
        public void ProgramPreferencesSavesEachSettingAndTheBarActsOnThem()
        {
            // Each box is set to the opposite of its default and the dock screen is set to Screen
            // 0, then OK is pressed.
            box.Answer(delegate(Form form)
            {
                ((CheckBox)Sandbox.Get(form, "chkStartWithWindows")).Checked = true;
                ((CheckBox)Sandbox.Get(form, "chkShowSplash")).Checked = false;
                ((CheckBox)Sandbox.Get(form, "chkAutoHide")).Checked = true;
                ((CheckBox)Sandbox.Get(form, "chkShowSystemButtons")).Checked = false;
                ((CheckBox)Sandbox.Get(form, "chkAlwaysOnTop")).Checked = false;
                ((ComboBox)Sandbox.Get(form, "cmbDockScreen")).SelectedItem = "Screen 0";
                Sandbox.Click(form, "btnOK_Click");
                return DialogResult.OK;
            });

            Sandbox.Click(bar, "PreferencesClick");

            // Every setting takes effect at once: the bar is no longer topmost, system buttons are
            // hidden, the hide timer runs, and with auto-hide on the app bar is unregistered.
            Assert.False(bar.TopMost);
            Assert.False(Field<Panel>(bar, "systemButtonsPanel").Visible);
            Assert.True(Field<System.Windows.Forms.Timer>(bar, "hideTimer").Enabled);
            Assert.False(bar.IsAppBarRegistered());
            // The bar sits 156 pixels left of screen 0's right edge.
            Assert.Equal(Screen.AllScreens[0].Bounds.Right - 156, bar.Left);
            // Start-with-Windows writes the application path under the current user's Run key as
            // the value Dashboard2.
            Assert.Equal(Core.ApplicationPath, Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").GetValue("Dashboard2"));
            Core.DeserializePrefs();
            Assert.False(Core.Preferences.ShowSplash);
            Assert.True(Core.Preferences.AutoHide);
            Assert.Equal("Screen 0", Core.Preferences.DockScreen);
        }

        [Fact]
        public void TheMinimiseButtonHidesTheBarToTheTrayAndAClickOnTheIconRestoresIt()
        {
            // Minimising hides the bar, gives up the app bar registration and shows the tray icon.
            Sandbox.Click(bar, "minimizeButton_Click");
            Assert.False(bar.Visible);
            Assert.False(bar.IsAppBarRegistered());
            Assert.True(Field<JCMLib.NotifyIconEx>(bar, "hideIcon").Visible);

            // Clicking the tray icon reverses all three, and the bar is back against the working
            // area's right edge.
            Sandbox.Click(bar, "hideIcon_Click");
            Assert.True(bar.Visible);
            Assert.True(bar.IsAppBarRegistered());
            Assert.Equal(Screen.PrimaryScreen.WorkingArea.Right, bar.Right);
            Assert.False(Field<JCMLib.NotifyIconEx>(bar, "hideIcon").Visible);
        }

        [Fact]
        public void WithAutoHideTheBarHidesItself5SecondsAfterItLosesFocusWithTheNoteOnce()
        {
            // AutoHide is set directly in memory; two side switches then leave the bar on its
            // original right side.
            Core.Preferences.AutoHide = true;
            Sandbox.Click(bar, "SwitchSideClick");
            Sandbox.Click(bar, "SwitchSideClick");
            System.Windows.Forms.Timer timer = Field<System.Windows.Forms.Timer>(bar, "hideTimer");

            // Losing focus starts the hide timer at 5000 ms; the tick is then fired by hand
            // instead of waiting.
            bar.MainForm_Deactivate(bar, EventArgs.Empty);
            Assert.True(timer.Enabled);
            Assert.Equal(5000, timer.Interval);
            Sandbox.Click(bar, "hideTimer_Tick");

            Assert.False(bar.Visible);
            Assert.False(timer.Enabled);
            // After hiding, the bar records HideNoteShown as "true" under the current user's key,
            // so the note is shown only once.
            Assert.Equal("true", Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\QuaviLor Productions\Dashboard").GetValue("HideNoteShown"));
        }

        [Fact]
        public void AboutShowsTheProgramsNameAndVersion()
        {
            string strText = null;
            box.Answer(delegate(Form form)
            {
                // The name and version labels are joined with a space, matching the expected text
                // below.
                strText = ((Label)Sandbox.Get(form, "lblName")).Text + " " + ((Label)Sandbox.Get(form, "lblVersion")).Text;
                return DialogResult.OK;
            });

            Sandbox.Click(bar, "AboutClick");

            Assert.Equal("Codename: Dashboard Version 2.1.0.0", strText);
        }

        [Fact]
        public void RestartStartsDashboardWithWaitforitAndCloses()
        {
            // Restart launches a new dashboard.exe with a trailing "/waitforit " argument, then
            // disposes this bar.
            string strRestart = Sandbox.StartedDashboard(delegate { Sandbox.Click(bar, "RestartClick"); });

            Assert.True(bar.IsDisposed);
            Assert.EndsWith("dashboard.exe /waitforit ", strRestart);
        }

        [Fact]
        public void AStartWithWaitforitWaitsForTheOldInstanceToEnd()
        {
            // Fakes an old instance by copying the sleep program under this process's name and
            // running it for one second. WaitForOldInstance must block until it exits; the 200 ms
            // pause lets it start first.
            string strOld = Path.Combine(Core.AppDataPath, Process.GetCurrentProcess().ProcessName);
            File.Copy("/bin/sleep", strOld);
            Process old = Process.Start(strOld, "1");
            Thread.Sleep(200);

            Program.WaitForOldInstance();

            Assert.True(old.HasExited);
        }

        [Fact]
        public void TheCloseButtonClosesTheComponentsAndSavesPrefsXml()
        {
            // Closing saves a per-component prefs file named after the DLL and writes the
            // component into prefs.xml.
            Sandbox.Click(bar, "closeButton_Click");

            Assert.True(bar.IsDisposed);
            Assert.True(File.Exists(Path.Combine(Core.ComponentPrefsPath, "One.dll.txt")));
            Assert.Contains("One.dll", File.ReadAllText(Path.Combine(Core.AppDataPath, "prefs.xml")));
        }

        /// <summary>
        /// Registers an answer that returns the given result for the confirmation dialog, presses
        /// the button, and returns the native stderr text written during the click.
        /// </summary>
        private string Press(string strButton, DialogResult answer)
        {
            box.Answer(delegate(Form form) { return answer; });
            return Sandbox.NativeStderr(delegate { Sandbox.Click(bar, strButton); });
        }

        [Fact]
        public void ShutdownAndRestartAskThenReachWindowsWithTheirFlagsAndCancelDoesNothing()
        {
            // Cancel reaches no Windows call and leaves the bar open.
            Assert.DoesNotContain("ExitWindowsEx", Press("shutdownButton_Click", DialogResult.Cancel));
            Assert.False(bar.IsDisposed);
            // Yes on restart records ExitWindowsEx with the flags shown and closes the bar.
            Assert.Contains("ExitWindowsEx(0x2, 0x80000000): Windows would restart the computer", Press("restartButton_Click", DialogResult.Yes));
            Assert.True(bar.IsDisposed);
        }

        [Fact]
        public void ShutdownYesShutsTheComputerDown()
        {
            Assert.Contains("ExitWindowsEx(0x1, 0x80000000): Windows would shut down the computer", Press("shutdownButton_Click", DialogResult.Yes));
        }

        [Fact]
        public void StandbyYesStandsByAndNoHibernates()
        {
            // Yes stands by, No hibernates (the first argument becomes 1), and Cancel makes no
            // call.
            Assert.Contains("SetSuspendState(0, 0, 0): Windows would stand by", Press("standbyButton_Click", DialogResult.Yes));
            Assert.Contains("SetSuspendState(1, 0, 0): Windows would hibernate", Press("standbyButton_Click", DialogResult.No));
            Assert.DoesNotContain("SetSuspendState", Press("standbyButton_Click", DialogResult.Cancel));
        }

        [Fact]
        public void LogoffYesLogsTheUserOff()
        {
            Assert.Contains("ExitWindowsEx(0x0, 0x80000000): Windows would log the user off", Press("logoffButton_Click", DialogResult.Yes));
        }
    }
}

namespace Tests
{
    /// <summary>
    /// The start's handler of errors that reach the message loop.
    /// </summary>
    public class ErrorTests : IDisposable
    {
        /// <summary>
        /// Each ErrorTests instance gets its own sandbox, disposed after the test.
        /// </summary>
        private Sandbox box = new Sandbox();

        public void Dispose()
        {
            box.Dispose();
        }

        [Fact]
        public void AThemeThatCannotLoadRestartsWithV12AndAFailingV12SaysSoAndEnds()
        {
            // The Broken theme has a theme.xml but none of its images, so constructing it throws.
            // That exception is captured to feed to the handler.
            string strBroken = Path.Combine(Core.ThemesPath, "Broken");
            Directory.CreateDirectory(strBroken);
            File.Copy(Path.Combine(Path.Combine(Core.ThemesPath, "V12"), "theme.xml"), Path.Combine(strBroken, "theme.xml"));
            Core.Preferences.CurrentTheme = "Broken";
            DashboardThemeException ex = Assert.Throws<DashboardThemeException>(delegate { new ThemeClass("Broken", false); });
            // Handed this theme error while the preference names Broken, the handler restarts the
            // program with /waitforit and saves V12 as the current theme.
            string strRestart = Sandbox.StartedDashboard(delegate { Program.Application_ThreadException(null, new ThreadExceptionEventArgs(ex)); });

            Assert.EndsWith("dashboard.exe /waitforit ", strRestart);
            Core.DeserializePrefs();
            Assert.Equal("V12", Core.Preferences.CurrentTheme);
            Sandbox.Pump(100);

            // With the preference already V12, the same error shows one "Critical Theme Error"
            // dialog instead.
            Program.Application_ThreadException(null, new ThreadExceptionEventArgs(ex));
            Assert.Equal(new string[] { "Critical Theme Error" }, box.Dialogs.ToArray());
        }

        [Fact]
        public void AnErrorFromAComponentIsReportedNamingItAndTheBarKeepsRunning()
        {
            box.AddComponent("One", PinLocation.None);
            MainForm bar = box.OpenBar();
            string strReport = null;
            // The answer keeps the report text from the component failure dialog and returns OK.
            box.Answer(delegate(Form form)
            {
                strReport = ((ComponentLoadFailureForm)form).ExceptionText;
                return DialogResult.OK;
            });
            ComponentMessage fail = new ComponentMessage();
            // A message titled "Throw" makes the sample component raise InvalidOperationException,
            // which is captured for the handler.
            fail.Title = "Throw";
            Exception ex = Assert.Throws<InvalidOperationException>(delegate { Sandbox.Component("One").ReceiveMessage("Test", fail); });

            Program.Application_ThreadException(null, new ThreadExceptionEventArgs(ex));

            // The report names the component by its title and includes the exception's message,
            // and the bar stays visible.
            Assert.StartsWith("The component Sample Component (", strReport);
            Assert.Contains("The sample component failed.", strReport);
            Assert.True(bar.Visible);
        }
    }
}
