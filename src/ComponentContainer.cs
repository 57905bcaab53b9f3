/*
 * Stacks the components that the wrangler holds for one pin location inside a panel, and serves as
 * those components' host interface. LoadApp themes the scroll buttons and reports each component
 * on the splash; ReinitializeComponents then parents and shows them, and LayoutComponents places
 * them. Resizes, theme changes, drags, minimizing and removals all end in LayoutComponents again.
 * The component list and its order live in ComponentWrangler and the saved settings in
 * Core.Preferences, so changes go to both where needed. Requests about the whole bar go to the
 * MainForm found through FindForm.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Controls;
using QuaviLor.Dashboard.Themer;
using QuaviLor.Dashboard.UI;

namespace QuaviLor.Dashboard
{
    /// <summary>
    /// Holds the loaded components of one PinLocation, stacked top-down at full width in the
    /// wrangler's order. Components reach the host through their Parent, so this panel is their
    /// IMainForm; calls about the whole bar go on to the MainForm.
    /// </summary>
    public class ComponentContainer : Panel, IMainForm
    {
        #region Private Members
        /// <summary>
        /// Selects which wrangler list this panel shows. With None the panel keeps its own height
        /// and can scroll; with any other location it sizes itself to fit its components.
        /// </summary>
        private PinLocation pinLocation = PinLocation.None;
        private SplashScreen mainSplash = null;
        private ScrollerButton scrollUp = null;
        /// <summary>
        /// Both buttons stay null until ThemeScrollers first runs, and until then LayoutComponents
        /// lays out without them.
        /// </summary>
        private ScrollerButton scrollDown = null;
        /// <summary>
        /// Pixels the stack is shifted upward. LayoutComponents clamps it between 0 and the hidden
        /// overflow, and resets it to 0 when no scrolling is needed.
        /// </summary>
        private int nScrollOffset = 0;
        /// <summary>
        /// Pixels moved per button click and per 120-unit wheel notch.
        /// </summary>
        private const int nScrollStep = 20;
        #endregion

        public ComponentContainer()
        {
            this.BackColor = Color.Transparent;
        }

        public PinLocation PinLocation
        {
            get { return pinLocation; }
            set { pinLocation = value; }
        }

        public SplashScreen MainSplash
        {
            get { return mainSplash; }
            set { mainSplash = value; }
        }

        private MainForm Bar
        {
            // Valid only once the panel sits on a MainForm: before that FindForm returns null, and
            // on any other form the cast throws.
            get { return (MainForm)FindForm(); }
        }

        #region Loading and Layout
        /// <summary>
        /// Takes this location's components from the wrangler, reports each on the splash and
        /// shows them laid out.
        /// </summary>
        public void LoadApp()
        {
            // Builds the scroll buttons before the first layout, so the stack can scroll from the
            // start.
            ThemeScrollers(new ThemeClass(Core.Preferences.CurrentTheme, false));
            // This loop only updates the splash text; parenting and showing happen in
            // ReinitializeComponents.
            foreach (IComponentInterface comp in ComponentWrangler.GetComponents(pinLocation))
                if (mainSplash != null)
                    mainSplash.SetText("Loading " + comp.ComponentTitle + "...");
            ReinitializeComponents();
        }

        /// <summary>
        /// Reads this location's components again (new, removed, moved or re-pinned ones) and lays
        /// them out.
        /// </summary>
        public void ReinitializeComponents()
        {
            foreach (IComponentInterface comp in ComponentWrangler.GetComponents(pinLocation))
            {
                // Takes over a component that was moved here from another location and leaves
                // already-hosted ones alone.
                if (comp.Parent != this)
                    comp.Parent = this;
                // Shown on every pass, so components that were hidden earlier appear again.
                comp.Show();
            }
            LayoutComponents();
        }

        /// <summary>
        /// Top and Bottom take the height of their components; the centre keeps its height and
        /// scrolls, with its buttons shown, when its components are taller than it.
        /// </summary>
        private void LayoutComponents()
        {
            IComponentInterface[] components = ComponentWrangler.GetComponents(pinLocation);
            int nTotal = 0;
            foreach (IComponentInterface comp in components)
                nTotal += comp.Height;

            // A pinned location takes exactly its components' total height, so the test below is
            // never true for it and it never scrolls.
            if (pinLocation != PinLocation.None)
                this.Height = nTotal;

            bool bScroll = scrollUp != null && nTotal > this.Height;
            int nButtons = bScroll ? scrollUp.Height + scrollDown.Height : 0;
            // The largest offset is the hidden overflow. With components 50, 80 and 70 high (total
            // 200), a 150-pixel panel and two 16-pixel buttons, the view is 118 pixels, so the
            // offset stays between 0 and 82.
            nScrollOffset = Math.Max(0, Math.Min(nScrollOffset, nTotal - (this.Height - nButtons)));
            if (!bScroll)
                nScrollOffset = 0;

            // The first component starts below the top button, moved up by the offset. With the
            // numbers above and an offset of 82, the first component sits at -66 and the last one
            // ends at 134, where the bottom button begins.
            int nTop = (bScroll ? scrollUp.Height : 0) - nScrollOffset;
            foreach (IComponentInterface comp in components)
            {
                comp.Left = 0;
                comp.Top = nTop;
                // Uses the client width so every component fills the panel; OnResize re-runs this
                // whenever that width changes.
                comp.Width = this.ClientSize.Width;
                nTop += comp.Height;
            }

            if (scrollUp == null)
                return;
            scrollUp.Visible = bScroll;
            scrollDown.Visible = bScroll;
            // Raises the docked buttons so they paint over components scrolled beneath them.
            scrollUp.BringToFront();
            scrollDown.BringToFront();
        }

        private void ScrollBy(int nPixels)
        {
            // The offset may go below zero or past the end here; LayoutComponents clamps it.
            nScrollOffset += nPixels;
            LayoutComponents();
        }

        private void ThemeScrollers(ThemeClass theme)
        {
            // The buttons are created once; later calls only replace their images and heights.
            if (scrollUp == null)
            {
                scrollUp = new ScrollerButton();
                scrollUp.Dock = DockStyle.Top;
                scrollUp.Click += new EventHandler(scrollUp_Click);
                scrollDown = new ScrollerButton();
                scrollDown.Dock = DockStyle.Bottom;
                scrollDown.Click += new EventHandler(scrollDown_Click);
                this.Controls.Add(scrollUp);
                this.Controls.Add(scrollDown);
            }
            scrollUp.Images = new Bitmap[] { theme.V2ScrollButtonUp, theme.V2ScrollButtonUpHighlight, theme.V2ScrollButtonUpDown };
            scrollDown.Images = new Bitmap[] { theme.V2ScrollButtonDown, theme.V2ScrollButtonDownHighlight, theme.V2ScrollButtonDownDown };
            // Button heights follow the theme's images, and they change how much of the stack
            // LayoutComponents can show.
            scrollUp.Height = theme.V2ScrollButtonUp.Height;
            scrollDown.Height = theme.V2ScrollButtonDown.Height;
        }

        /// <summary>
        /// Gives this location's components the new theme, as the wrangler themes a component
        /// that it loads, and the scroll buttons their images.
        /// </summary>
        public void ChangeTheme(string strTheme)
        {
            ThemeClass theme = new ThemeClass(strTheme, false);
            // The wrangler's current theme is replaced before the loop, so every
            // GiveComponentTheme call below runs with the new theme in place.
            ComponentWrangler.currentTheme = theme;
            ThemeScrollers(theme);
            foreach (IComponentInterface comp in ComponentWrangler.GetComponents(pinLocation))
            {
                ComponentWrangler.GiveComponentTheme(comp);
                comp.CheckThemeElements();
            }
            // Runs the layout again because the button heights and component sizes may have
            // changed.
            LayoutComponents();
        }

        private IComponentInterface ComponentAt(Point ScreenLocation)
        {
            // Compares in screen coordinates, so drag points need no conversion. The first
            // component whose client area holds the point wins; a point in a gap returns null.
            foreach (IComponentInterface comp in ComponentWrangler.GetComponents(pinLocation))
                if (((Control)comp).RectangleToScreen(((Control)comp).ClientRectangle).Contains(ScreenLocation))
                    return comp;
            return null;
        }

        private void SendContainerMessage(string Message, params string[] Params)
        {
            ComponentMessage message = new ComponentMessage();
            message.Title = Message;
            message.Payload = Params;
            // Sends to every loaded component in all locations, not only this one's. It loops over
            // a copy of the list, so a receiver that adds or removes components does not break the
            // loop. The sender name is this class's name.
            foreach (IComponentInterface comp in ComponentWrangler._components.ToArray())
                comp.ReceiveMessage(GetType().Name, message);
        }

        private void SetAllMovement(bool bCanMove)
        {
            // Reaches the components of every location, as container messages do.
            foreach (IComponentInterface comp in ComponentWrangler._components)
                comp.CanMove = bCanMove;
        }

        private void SetMinimized(Guid Tag, bool bMinimized)
        {
            // Tag must name a loaded component. Only the preference changes here; the layout pass
            // then uses whatever height the component now has.
            PrefsComponent prefs = Core.Preferences.FindComponentByFileName(ComponentWrangler.FindComponent(Tag).ComponentMainFile);
            if (prefs != null)
                prefs.Minimized = bMinimized;
            LayoutComponents();
        }

        private void Repin(IComponentInterface objComponent, PinLocation location)
        {
            // Steps run in a fixed order: the wrangler is updated first, then the preferences are
            // saved, then the bar rebuilds every container from the updated lists.
            ComponentWrangler.ChangePinLocation(objComponent.Tag, location);
            PrefsComponent prefs = Core.Preferences.FindComponentByFileName(objComponent.ComponentMainFile);
            if (prefs != null)
                prefs.PinLocation = location;
            Core.SerializePrefs();
            Bar.OrderReinit();
        }
        #endregion

        #region Overrides and Events
        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            LayoutComponents();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            ScrollWheelMoved(e.Delta);
        }

        private void scrollUp_Click(object sender, EventArgs e)
        {
            ScrollBy(-nScrollStep);
        }

        private void scrollDown_Click(object sender, EventArgs e)
        {
            ScrollBy(nScrollStep);
        }
        #endregion

        #region IMainForm Members
        public void ComponentResize(Guid nComponent)
        {
            LayoutComponents();
        }

        public void ComponentResizeDone()
        {
            LayoutComponents();
        }

        public void ComponentMinimized(Guid Tag)
        {
            SetMinimized(Tag, true);
        }

        public void ComponentMaximized(Guid Tag)
        {
            SetMinimized(Tag, false);
        }

        public void ComponentPrefs(Guid nComponent)
        {
            // nComponent must name a loaded component.
            ComponentWrangler.FindComponent(nComponent).ShowPreferences();
        }

        public void RemoveSingleComponent(Guid componentTag)
        {
            ComponentWrangler.RemoveSingleComponent(componentTag);
            LayoutComponents();
        }

        /// <summary>
        /// The dragged component lands before the one it was dropped onto, in the bar and in the
        /// preferences.
        /// </summary>
        public void ComponentDragged(Guid ComponentTag, Guid ComponentTagDraggedOnto)
        {
            // The wrangler's order changes first. This location's new order of main files is then
            // written to the preferences, so both orders match.
            ComponentWrangler.MoveComponent(ComponentTag, ComponentTagDraggedOnto);
            List<string> fileNames = new List<string>();
            foreach (IComponentInterface comp in ComponentWrangler.GetComponents(pinLocation))
                fileNames.Add(comp.ComponentMainFile);
            Core.Preferences.RearrangeComponents(pinLocation, fileNames.ToArray());
            LayoutComponents();
        }

        public void PinComponent(IComponentInterface objComponent, PinLocation location)
        {
            Repin(objComponent, location);
        }

        public void UnpinComponent(IComponentInterface objComponent)
        {
            Repin(objComponent, PinLocation.None);
        }

        public ComponentMessageResult RelayMessage(Guid nSender, Guid nTag, ComponentMessage message)
        {
            IComponentInterface destination = ComponentWrangler.FindComponent(nTag);
            if (destination == null)
                return ComponentMessageResult.NotDeliveredCouldNotFindDestination;
            // The sender is named by its class name, the same way SendContainerMessage names the
            // container.
            return destination.ReceiveMessage(ComponentWrangler.FindComponent(nSender).GetType().Name, message);
        }

        public int FindComponent(string ComponentClass)
        {
            // Returns an index into the wrangler's list for all locations: the first class-name
            // match, or -1 when there is none.
            for (int i = 0; i < ComponentWrangler._components.Count; i++)
                if (ComponentWrangler._components[i].GetType().Name == ComponentClass)
                    return i;
            return -1;
        }

        public void ContainerMessage(string Message, string Param1, string Param2, string Param3)
        {
            SendContainerMessage(Message, Param1, Param2, Param3);
        }

        public void ContainerMessage(string Message, string Param1, string Param2)
        {
            SendContainerMessage(Message, Param1, Param2);
        }

        public void ContainerMessage(string Message, string Param1)
        {
            SendContainerMessage(Message, Param1);
        }

        public void ContainerMessage(string Message)
        {
            SendContainerMessage(Message);
        }

        public void ScrollWheelMoved(int nDelta)
        {
            // A positive delta scrolls up. A delta of 120 gives -20 and -240 gives +40; integer
            // division makes a delta of 60 move nothing.
            ScrollBy(-nDelta / 120 * nScrollStep);
        }

        public void ComponentDragging(Guid Tag)
        {
            // Clears any mark left on this location's components before a new drag starts.
            foreach (IComponentInterface comp in ComponentWrangler.GetComponents(pinLocation))
                comp.ClearDragLocation();
        }

        /// <summary>
        /// Marks where the dragged component would land: the component under the point draws the
        /// mark at the point's height within it.
        /// </summary>
        public void ComponentDragCheck(Point ScreenLocation)
        {
            IComponentInterface target = ComponentAt(ScreenLocation);
            // Only one mark remains: every other component is cleared before the target draws its
            // own.
            foreach (IComponentInterface comp in ComponentWrangler.GetComponents(pinLocation))
                if (comp != target)
                    comp.ClearDragLocation();
            if (target != null)
                target.DrawDragLocation(((Control)target).PointToClient(ScreenLocation).Y);
        }

        /// <summary>
        /// A drop onto another component of this container moves the dragged one before it.
        /// </summary>
        public bool ComponentStoppedMoving(string Tag, int Left, int Top)
        {
            // Tag must be Guid text; new Guid throws a FormatException for anything else.
            Guid tag = new Guid(Tag);
            IComponentInterface target = ComponentAt(new Point(Left, Top));
            foreach (IComponentInterface comp in ComponentWrangler.GetComponents(pinLocation))
                comp.ClearDragLocation();
            // A drop onto nothing or onto itself is re-laid out, which puts the dragged component
            // back in its slot; false reports that nothing moved.
            if (target == null || target.Tag == tag)
            {
                LayoutComponents();
                return false;
            }
            // ComponentDragged reorders the components, saves the order in the preferences and
            // lays out again.
            ComponentDragged(tag, target.Tag);
            return true;
        }

        public void StopAllMovement()
        {
            SetAllMovement(false);
        }

        public void ResumeAllMovement()
        {
            SetAllMovement(true);
        }

        public void ChangeTheme()
        {
            Bar.ForceThemeChange();
        }

        public void SwitchSide(string ScreenSide)
        {
            // Asks the bar to switch only when the requested side differs from the saved one, so
            // naming the current side does nothing.
            if (Core.Preferences.ScreenSide.ToString() != ScreenSide)
                Bar.SwitchSideClick(this, EventArgs.Empty);
        }

        public void RestoreWindow()
        {
            Bar.hideIcon_Click(this, EventArgs.Empty);
        }

        public void HaltAutoHide()
        {
            Bar.MainForm_Activated(this, EventArgs.Empty);
        }

        public void ResumeAutoHide()
        {
            Bar.MainForm_Deactivate(this, EventArgs.Empty);
        }

        public void RegisterWindowsMessageNotification(int MessageNumber)
        {
            Bar.RegisterWindowsMessageNotification(MessageNumber);
        }
        #endregion
    }
}
