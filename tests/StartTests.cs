using System;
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
                box.AddComponent("Sample", PinLocation.None);
                MainForm bar = null;
                Control sampleParent = null;
                Timer look = new Timer();
                look.Interval = 1500;
                look.Tick += delegate
                {
                    look.Stop();
                    foreach (Form form in Sandbox.OpenForms())
                        if (form is MainForm)
                            bar = (MainForm)form;
                    sampleParent = ((Control)Sandbox.Component("Sample")).Parent;
                    bar.Close();
                };
                look.Start();

                Program.Start(new string[0]);

                Assert.Equal(Screen.PrimaryScreen.WorkingArea.Right, bar.Right);
                Assert.Equal(156, bar.Width);
                Assert.Equal("V12", Core.Preferences.CurrentTheme);
                Assert.NotNull(((ThemeClass)Sandbox.Get(bar, "currentTheme")).V2MainBackground);
                Assert.Equal(97, ((Control)Sandbox.Get(bar, "button1")).Width);
                Assert.Same(Sandbox.Get(bar, "componentContainer3"), sampleParent);
            }
        }
    }
}
