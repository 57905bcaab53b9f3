/*
 * Runs the dashboard inside a Sandbox with the sample component added. One test checks the bar's
 * first layout. The other checks that a theme failing while it is applied ends the bar, puts V12
 * back and starts a new dashboard. Each test gathers what it needs in the callback that
 * Sandbox.Start runs while the bar is open, closes the bar there, and asserts only after Start
 * returns.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Themer;
using QuaviLor.Dashboard.UI;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheThemedBarAtTheRightEdgeWithTheSampleComponentInTheCentre()
        {
            using (Sandbox box = new Sandbox())
            {
                // PinLocation.None leaves the component unpinned, and the test expects it to land
                // in the centre container.
                box.AddComponent("Sample", PinLocation.None);
                MainForm bar = null;
                Control sampleParent = null;

                Sandbox.Start(delegate(MainForm form)
                {
                    bar = form;
                    // The parent is read inside the callback, while the bar is still open.
                    sampleParent = ((Control)Sandbox.Component("Sample")).Parent;
                    bar.Close();
                });

                // The bar must sit against the right edge of the primary working area, 156 pixels
                // wide, with the default V12 theme.
                Assert.Equal(Screen.PrimaryScreen.WorkingArea.Right, bar.Right);
                Assert.Equal(156, bar.Width);
                Assert.Equal("V12", Core.Preferences.CurrentTheme);
                // A non-null main background shows that the theme's images were loaded, not just
                // its name set.
                Assert.NotNull(((ThemeClass)Sandbox.Get(bar, "currentTheme")).V2MainBackground);
                Assert.Equal(97, ((Control)Sandbox.Get(bar, "startButton")).Width);
                Assert.Same(Sandbox.Get(bar, "centerContainer"), sampleParent);
            }
        }

        [Fact]
        public void AThemeThatCannotLoadAppliedInChangeThemeEndsTheDialogAndTheBarWhichSavesAndRestartsWithV12()
        {
            using (Sandbox box = new Sandbox())
            {
                box.AddComponent("Sample", PinLocation.None);
                // Broken gets only a copy of V12's theme.xml and no other file from the V12
                // folder.
                string strBroken = Path.Combine(Core.ThemesPath, "Broken");
                Directory.CreateDirectory(strBroken);
                File.Copy(Path.Combine(Path.Combine(Core.ThemesPath, "V12"), "theme.xml"), Path.Combine(strBroken, "theme.xml"));
                bool bApplied = false, bEnded = false;
                // The answer callback sees every dialog. bApplied makes it act on the first one
                // only and return null for all later ones.
                box.Answer(delegate(Form form)
                {
                    if (bApplied)
                        return null;
                    bApplied = true;
                    ((ChangeThemeForm)form).CurrentTheme = "Broken";
                    // Apply is clicked with the mouse: its fault reaches the thread exception handler.
                    Control apply = (Control)Sandbox.Get(form, "btnApply");
                    // The centre of the Apply button in screen coordinates, where an external
                    // xdotool process moves the pointer and clicks.
                    Point point = apply.PointToScreen(new Point(apply.Width / 2, apply.Height / 2));
                    System.Diagnostics.Process.Start("xdotool", "mousemove " + point.X + " " + point.Y + " click 1");
                    return null;
                });

                string strRestart = Sandbox.StartedDashboard(delegate
                {
                    bEnded = Sandbox.Start(delegate(MainForm bar) { Sandbox.Click(bar, "ChangeThemeClick"); });
                });

                Assert.True(bEnded);
                // The restart command must end in dashboard.exe /waitforit. The saved prefs must
                // name V12 again, and closing must have written the sample component's height
                // file.
                Assert.EndsWith("dashboard.exe /waitforit ", strRestart);
                Assert.Contains("<CurrentTheme>V12</CurrentTheme>", File.ReadAllText(Path.Combine(Core.AppDataPath, "prefs.xml")));
                Assert.True(File.Exists(Path.Combine(Core.ComponentPrefsPath, "Sample.dll.txt")));
            }
        }
    }
}
