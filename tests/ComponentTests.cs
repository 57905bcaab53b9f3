/*
 * Checks what loading prefs.xml into the bar gives, and what minimising, dropping, pinning,
 * removing, component preferences, messages and exit then do to the layout and to prefs.xml. Each
 * test builds its own Sandbox, which empties the data folder and the static component list, and
 * calls OpenBar once. Private members are reached by name through Sandbox.Get and Sandbox.Call, so
 * renaming them in MainForm or ComponentContainer breaks these checks.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The bar hosting components: MainForm and its three ComponentContainers as the program
    /// joins them, with copies of the sample component.
    /// </summary>
    public class ComponentTests : IDisposable
    {
        private Sandbox box = new Sandbox();
        private MainForm bar;

        public void Dispose()
        {
            box.Dispose();
        }

        /// <summary>
        /// Prefs order becomes Top, One, Two, Bottom, after any entries the test wrote first.
        /// Sandbox.OpenBar pumps messages for 300 ms so the components are loaded and laid out
        /// before the test looks.
        /// </summary>
        private MainForm OpenBar()
        {
            box.AddComponent("Top", PinLocation.Top);
            box.AddComponent("One", PinLocation.None);
            box.AddComponent("Two", PinLocation.None);
            box.AddComponent("Bottom", PinLocation.Bottom);
            bar = box.OpenBar();
            return bar;
        }

        private ComponentContainer Container(string place)
        {
            return (ComponentContainer)Sandbox.Get(bar, place + "Container");
        }

        private static Control Comp(string name)
        {
            return (Control)Sandbox.Component(name);
        }

        /// <summary>
        /// The entries of prefs.xml on disk, as name:pin:minimized.
        /// </summary>
        private static string SavedPrefs()
        {
            // Reads the file rather than Core.Preferences, so only what was written to disk
            // counts, for example "Top:Top:false One:None:false".
            XmlDocument prefs = new XmlDocument();
            prefs.Load(Path.Combine(Core.AppDataPath, "prefs.xml"));
            string strEntries = "";
            foreach (XmlNode entry in prefs.SelectNodes("/DashboardPrefs/Component"))
                strEntries += entry["ComponentName"].InnerText + ":" + entry["PinLocation"].InnerText + ":" + entry["Minimized"].InnerText + " ";
            return strEntries.Trim();
        }

        [Fact]
        public void EachEntryLoadsInTheContainerOfItsPinInPrefsOrderSkippingAMissingOrBrokenDllAndAHeightOf19StartsMinimised()
        {
            // Missing.dll has an entry but no file, and Broken.dll is a file but no assembly. Both
            // come before the four copies in prefs order, and only the four load.
            Core.Preferences.AddComponent("Missing", "Missing.dll", PinLocation.None, false);
            File.WriteAllText(Path.Combine(Core.ComponentsPath, "Broken.dll"), "no library");
            Core.Preferences.AddComponent("Broken", "Broken.dll", PinLocation.None, false);
            Directory.CreateDirectory(Core.ComponentPrefsPath);
            // The sample keeps its height in name.dll.txt (on exit it writes "80" there, as the
            // last test shows); a stored 19 makes Two start minimised.
            File.WriteAllText(Path.Combine(Core.ComponentPrefsPath, "Two.dll.txt"), "19");
            OpenBar();

            Assert.Same(Container("top"), Comp("Top").Parent);
            Assert.Same(Container("bottom"), Comp("Bottom").Parent);
            Assert.Same(Container("center"), Comp("One").Parent);
            Assert.Same(Container("center"), Comp("Two").Parent);
            Assert.True(Comp("One").Top < Comp("Two").Top);
            Assert.Equal(4, ComponentWrangler._components.Count);
            Assert.True((bool)Sandbox.Get(Comp("Two"), "Minimized"));
            Assert.Equal(19, Comp("Two").Height);
            Assert.False((bool)Sandbox.Get(Comp("One"), "Minimized"));
        }

        [Fact]
        public void PinnedContainersTakeTheirComponentsHeightAndTheCentreScrollsWhenItsComponentsAreTaller()
        {
            // Twelve extras plus One and Two make fourteen unpinned components of 80 pixels, 1120
            // in all, with the extras first in the centre.
            for (int i = 0; i < 12; i++)
                box.AddComponent("Extra" + i, PinLocation.None);
            OpenBar();

            Assert.Equal(Comp("Top").Height, Container("top").Height);
            Assert.Equal(Comp("Bottom").Height, Container("bottom").Height);
            Control up = (Control)Sandbox.Get(Container("center"), "scrollUp"), down = (Control)Sandbox.Get(Container("center"), "scrollDown");
            Assert.True(up.Visible && down.Visible);
            Assert.Equal(up.Height, Comp("Extra0").Top);

            // A wheel notch down (-120) moves the content up 20 pixels and a click on the
            // scroll-down control moves it 20 more, taking Extra0 from up.Height to up.Height -
            // 40; +240 brings it back to up.Height.
            Container("center").ScrollWheelMoved(-120);
            Assert.Equal(up.Height - 20, Comp("Extra0").Top);
            // The click handler is on the scroll-down control's first child and is invoked by
            // reflection.
            Sandbox.Call(down.Controls[0], "OnClick", EventArgs.Empty);
            Assert.Equal(up.Height - 40, Comp("Extra0").Top);
            Container("center").ScrollWheelMoved(240);
            Assert.Equal(up.Height, Comp("Extra0").Top);
        }

        [Fact]
        public void MinimisingAndMaximisingLaysOutAgainAndKeepsMinimizedInThePrefsEntry()
        {
            OpenBar();
            int nTwoTop = Comp("Two").Top;

            Sandbox.Call(Comp("One"), "ComponentMinimized");
            // One goes from 80 to its minimised 19 pixels, so Two, below it, moves up 61.
            Assert.Equal(nTwoTop - (80 - 19), Comp("Two").Top);
            Assert.True(Core.Preferences.FindComponentByFileName("One.dll").Minimized);

            Sandbox.Call(Comp("One"), "ComponentMaximized");
            Assert.Equal(nTwoTop, Comp("Two").Top);
            Assert.False(Core.Preferences.FindComponentByFileName("One.dll").Minimized);
        }

        [Fact]
        public void AComponentDroppedOntoAnotherMovesBeforeItInTheBarAndInPrefsXmlAfterExit()
        {
            OpenBar();
            Rectangle one = Comp("One").RectangleToScreen(Comp("One").ClientRectangle);
            IComponentInterface two = Sandbox.Component("Two");

            // The point is in screen coordinates: at (5, 5) the drop is refused, while 10 pixels
            // inside One it is taken and Two goes before One.
            Assert.False(Container("center").ComponentStoppedMoving(two.Tag.ToString(), 5, 5));
            Assert.True(Container("center").ComponentStoppedMoving(two.Tag.ToString(), one.Left + 10, one.Top + 10));

            Assert.True(Comp("Two").Top < Comp("One").Top);
            // The new order reaches prefs.xml on closing, which is where it is checked.
            bar.Close();
            Assert.Equal("Top:Top:false Two:None:false One:None:false Bottom:Bottom:false", SavedPrefs());
        }

        [Fact]
        public void PinningAndUnpinningMovesTheComponentToThatContainerAndPrefsXmlKeepsIt()
        {
            OpenBar();

            Container("center").PinComponent(Sandbox.Component("One"), PinLocation.Bottom);
            Assert.Same(Container("bottom"), Comp("One").Parent);
            Assert.Equal(Comp("One").Height + Comp("Bottom").Height, Container("bottom").Height);
            // Checked with the bar still open, so each pin and unpin writes prefs.xml at once.
            Assert.Contains("One:Bottom:false", SavedPrefs());

            Container("bottom").UnpinComponent(Sandbox.Component("One"));
            Assert.Same(Container("center"), Comp("One").Parent);
            Assert.Contains("One:None:false", SavedPrefs());
        }

        [Fact]
        public void RemovingTakesTheComponentOutOfTheBarAndOutOfPrefsXmlAfterExit()
        {
            OpenBar();
            Control one = Comp("One");

            // With Top and Bottom pinned, Two is left alone in the centre and moves up to 0 once
            // One is disposed and dropped from the list.
            Container("center").RemoveSingleComponent(Sandbox.Component("One").Tag);

            Assert.Null(Sandbox.Component("One"));
            Assert.True(one.IsDisposed);
            Assert.Equal(0, Comp("Two").Top);
            bar.Close();
            Assert.Equal("Top:Top:false Two:None:false Bottom:Bottom:false", SavedPrefs());
        }

        [Fact]
        public void ComponentPrefsShowsTheComponentsPreferences()
        {
            OpenBar();

            Container("center").ComponentPrefs(Sandbox.Component("One").Tag);

            ComponentForm prefs = (ComponentForm)Assert.Single(Sandbox.OpenForms(), form => form is ComponentForm);
            Assert.Equal("Sample Component Preferences", prefs.Title);
            Control close = (Control)Sandbox.Get(prefs, "closeButton");
            // A 13-pixel square, 13 from the top and 13 from the right edge: for a client 300 wide
            // it spans x 274 to 287.
            Assert.Equal(new Rectangle(prefs.ClientSize.Width - 26, 13, 13, 13), close.Bounds);
        }

        [Fact]
        public void MessagesReachTheTaggedComponentWithTheSendersClassAndContainerMessagesReachAll()
        {
            OpenBar();
            IComponentInterface one = Sandbox.Component("One"), two = Sandbox.Component("Two");
            ComponentMessage hello = new ComponentMessage();
            hello.Title = "Hello";

            // The sample records a relayed message as the sender's class and the title; a
            // destination tag that no component has is reported as not found.
            Assert.Equal(ComponentMessageResult.Accepted, Container("center").RelayMessage(one.Tag, two.Tag, hello));
            Assert.Equal("SampleComponent:Hello", Sandbox.Get(two, "LastMessage"));
            Assert.Equal(ComponentMessageResult.NotDeliveredCouldNotFindDestination, Container("center").RelayMessage(one.Tag, Guid.NewGuid(), hello));
            // All four copies are SampleComponent, which gives 0; a class name that no component
            // has gives -1.
            Assert.Equal(0, Container("center").FindComponent("SampleComponent"));
            Assert.Equal(-1, Container("center").FindComponent("OtherComponent"));

            // Sent from the top container, the message still reaches Bottom, with
            // ComponentContainer as the sender's class.
            Container("top").ContainerMessage("Refresh", "now");
            Assert.Equal("ComponentContainer:Refresh", Sandbox.Get(Sandbox.Component("Bottom"), "LastMessage"));
        }

        [Fact]
        public void ARegisteredWindowsMessageThatTheBarsWindowGetsReachesEachComponentsWindow()
        {
            OpenBar();
            Container("center").RegisterWindowsMessageNotification(1500);

            // Registered through the centre container, the message sent to the bar's window
            // reaches components in the centre and at the bottom alike. Each records it as
            // message, wParam and lParam.
            MainForm.SendMessage(bar.Handle.ToInt32(), 1500, 7, 9);

            Assert.Equal("1500:7:9", Sandbox.Get(Comp("One"), "LastWindowsMessage"));
            Assert.Equal("1500:7:9", Sandbox.Get(Sandbox.Component("Bottom"), "LastWindowsMessage"));
        }

        [Fact]
        public void ExitClosesEveryComponentAndSavesPrefsXmlWithTheLoadedOnesInOrder()
        {
            // The missing entry never loads, so the save on exit leaves it out.
            Core.Preferences.AddComponent("Missing", "Missing.dll", PinLocation.None, false);
            OpenBar();

            bar.Close();

            Assert.Equal("Top:Top:false One:None:false Two:None:false Bottom:Bottom:false", SavedPrefs());
            foreach (string name in new string[] { "Top", "One", "Two", "Bottom" })
                Assert.Equal("80", File.ReadAllText(Path.Combine(Core.ComponentPrefsPath, name + ".dll.txt")));
        }
    }
}
