using System.Windows.Forms;
using System.Diagnostics;

namespace QuaviLor.Dashboard
{
    public class ThemeExceptionHandler
    {
        /// <summary>
        /// Reverts to the default theme and closes/restarts Dashboard.
        /// </summary>
        public static void HandleThemeException()
        {
            // close/restart Dashboard
            if (Core.Preferences.CurrentTheme == "V12")
            {
                // Reaching here means the fallback theme itself failed, so restarting would only
                // repeat the failure.
                MessageBox.Show("An error has occurred loading or applying the default Dashboard theme. Dashboard will not be able to recover from this error. You should try reinstalling Dashboard, or manually change the theme in the prefs.xml file to one that you know is working, and then restart the application.", "Critical Theme Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Application.Exit();
            }
            else // user probably installed a broken theme... set the theme to the default and show off the new, shiny Dashboard
            {
                // The fallback theme is saved before the restart so the new process starts with
                // it.
                Core.Preferences.CurrentTheme = "V12";
                Core.SerializePrefs();
                // The new process is started before this one exits, and the argument is passed to
                // it.
                Process.Start(Core.ApplicationPath, "/waitforit");
                if (UI.MainForm.AfterDialogs(new MethodInvoker(Application.Exit)))
                    return;
                Application.Exit();
            }
        }
    }
}
