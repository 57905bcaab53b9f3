/*
 * A test plug-in control that implements the host's component interface, mostly with empty
 * members, paints its own title bar, and switches between a 19-pixel minimised height and its
 * initial height when its top-right corner is clicked. Its height is kept in a text file under the
 * component prefs folder. ComponentMainFile reads that file once the host sets the file name, and
 * ClosingComponent writes it back, so the name has to be set first. The host is the Parent when
 * the Parent implements IMainForm, and minimise, maximise and wheel events are passed on to it.
 * Public fields expose the last component message, the last user-range window message and the drag
 * marker.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Components.Attributes;

namespace Sample
{
    /// <summary>
    /// A small plug-in component: a themed title bar with a minimise/maximise button. It keeps
    /// its height in ComponentPrefs across runs, shows a ComponentForm as its preferences,
    /// accepts the message "Hello", fails on "Throw" and records what the host tells it and the
    /// window messages it gets.
    /// </summary>
    [ComponentTitle("Sample Component")]
    [InitialHeight(80)]
    [ComponentIcon("SampleComponent.png")]
    [InstallCategory("Samples")]
    [RestartRequiredOnInstall]
    public class SampleComponent : UserControl, IComponentInterface
    {
        /// <summary>
        /// A new identity for each instance until the host assigns one through Tag. It is the key
        /// passed to the host on minimise and maximise.
        /// </summary>
        private Guid guidTag = Guid.NewGuid();
        private string strTitle = "", strSide = "", strPin = "", strMainFile = "";
        /// <summary>
        /// nInitialHeight is the height that maximising restores. nLastHeight is only stored and
        /// returned for the host.
        /// </summary>
        private int nInitialHeight = 80, nLastHeight = 80;
        private Bitmap bmpBackground, bmpTitleBar, bmpMinimize, bmpMaximize;
        private Color colText = Color.Black, colTitle = Color.Black, colHighlight = Color.Black;
        private Font fontComponent;

        public bool Minimized = false;
        public string LastMessage = "";
        public string LastWindowsMessage = "";
        /// <summary>
        /// Vertical pixel position of the drop line that OnPaint draws. -1 means no line, because
        /// OnPaint draws only for values of 0 or more.
        /// </summary>
        public int DragMark = -1;
        /// <summary>
        /// Built from the main file name: a main file Sample.dll gives Sample.dll.txt in the
        /// component prefs folder.
        /// </summary>
        public string PrefsFile { get { return Path.Combine(Core.ComponentPrefsPath, strMainFile + ".txt"); } }

        /// <summary>
        /// Null unless the control sits directly in a form implementing IMainForm, which is why
        /// every call to the host checks it first.
        /// </summary>
        private IMainForm Host { get { return Parent as IMainForm; } }

        /// <summary>
        /// Hides Control.Tag with a Guid-typed property, so code that reaches the component through
        /// a Control reference still sees the base object Tag.
        /// </summary>
        public new Guid Tag { get { return guidTag; } set { guidTag = value; } }
        public bool Closed { get; set; }
        public bool SuppressContainerCalls { set { } }
        public bool IsDesigning { set { } }
        public bool AllowPinning { set { } }
        public bool BeingDragged { get { return false; } }
        public bool CanMove { get; set; }
        public bool MiniMode { get; set; }
        public object ComponentIcon { get { return null; } }
        public int LastHeight { get { return nLastHeight; } set { nLastHeight = value; } }
        /// <summary>
        /// Setting it also resizes the control at once, not just the value that ComponentMaximized
        /// restores.
        /// </summary>
        public int InitialHeight { get { return nInitialHeight; } set { nInitialHeight = value; Height = value; } }
        public Color ComponentTextColor { get { return colText; } set { colText = value; } }
        public Color ComponentTitleColor { get { return colTitle; } set { colTitle = value; } }
        public Color ComponentTextHighlight { get { return colHighlight; } set { colHighlight = value; } }
        public Font ComponentFont { get { return fontComponent; } set { fontComponent = value; } }
        public string ComponentTitle { get { return strTitle; } set { strTitle = value; } }
        public string ScreenSide { get { return strSide; } set { strSide = value; } }
        public string PinLocation { get { return strPin; } set { strPin = value; } }

        /// <summary>
        /// Known once the host names the file, so the saved height is read here.
        /// </summary>
        public string ComponentMainFile
        {
            get { return strMainFile; }
            set
            {
                strMainFile = value;
                // The file holds the height as decimal text written by ClosingComponent. Text that
                // is not an integer makes Convert.ToInt32 throw here. Without the file, the
                // current height is kept.
                if (File.Exists(PrefsFile))
                    Height = Convert.ToInt32(File.ReadAllText(PrefsFile));
            }
        }

        public Bitmap V2BmpMainBackground { set { } }
        /// <summary>
        /// Only these four theme images are kept for painting. The other bitmaps are accepted and
        /// dropped.
        /// </summary>
        public Bitmap V2BmpComponentBackground { set { bmpBackground = value; } }
        public Bitmap V2BmpComponentTitleBar { set { bmpTitleBar = value; } }
        public Bitmap V2BmpMinimizeButton { set { bmpMinimize = value; } }
        public Bitmap V2BmpMaximizeButton { set { bmpMaximize = value; } }
        public Bitmap V2BmpMinimizeButtonDown { set { } }
        public Bitmap V2BmpMaximizeButtonDown { set { } }
        public Bitmap V2BmpMinimizeButtonHighlight { set { } }
        public Bitmap V2BmpMaximizeButtonHighlight { set { } }

        public SampleComponent()
        {
            // User painting with double buffering lets OnPaint draw the whole control in one pass
            // without flicker.
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        public void CreateComponentMenu() { }
        public void MergeOldMenu() { }
        public void InitializeControl() { }
        public void ComponentInstalled() { }
        public void SwitchingSide() { }
        public void SuspendComponent() { }
        public void ResumeComponent() { }
        public void FullComponentShowing() { }
        public void FullComponentHiding() { }
        /// <summary>
        /// Repaints so that the stored theme images and colours take effect.
        /// </summary>
        public void CheckThemeElements() { Invalidate(); }
        public void DrawDragLocation(int nPosition) { DragMark = nPosition; Invalidate(); }
        public void ClearDragLocation() { DragMark = -1; Invalidate(); }

        public void ClosingComponent()
        {
            // Saves the current height, which is 19 if the control is minimised. ComponentMainFile
            // restores it on the next run.
            File.WriteAllText(PrefsFile, Height.ToString());
        }

        public void ShowPreferences()
        {
            // Show is modeless, so this returns before the form closes.
            ComponentForm form = new ComponentForm();
            form.Title = strTitle + " Preferences";
            form.Show();
        }

        public void ComponentMinimized()
        {
            Minimized = true;
            // 19 matches the title bar height painted in OnPaint and the click zone in
            // OnMouseDown, so only the bar stays visible.
            Height = 19;
            if (Host != null) Host.ComponentMinimized(guidTag);
        }

        public void ComponentMaximized()
        {
            Minimized = false;
            // Restores nInitialHeight, not the height read from the prefs file.
            Height = nInitialHeight;
            if (Host != null) Host.ComponentMaximized(guidTag);
        }

        public ComponentMessageResult ReceiveMessage(string ComponentClass, ComponentMessage message)
        {
            // Recorded before the checks, so a "Throw" message is still recorded. For example,
            // class "Host" with title "Hello" gives "Host:Hello".
            LastMessage = ComponentClass + ":" + message.Title;
            if (message.Title == "Throw")
                throw new InvalidOperationException("The sample component failed.");
            // Any title other than Hello or Throw is reported as unknown.
            return message.Title == "Hello" ? ComponentMessageResult.Accepted : ComponentMessageResult.NotAcceptedUnknownMessage;
        }

        /// <summary>
        /// Records the window messages of the user range (WM_USER and up), which a component
        /// registers with its host.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // 0x400 is WM_USER. For example, message 0x401 with wParam 5 and lParam 0 records
            // "1025:5:0". Every message still goes to the base handler.
            if (m.Msg >= 0x400)
                LastWindowsMessage = m.Msg + ":" + m.WParam + ":" + m.LParam;
            base.WndProc(ref m);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The button zone is the rightmost 19 pixels of the 19-pixel title bar. At width 150,
            // a click at X 140, Y 5 toggles, while a click at X 131 does not, because 131 is not
            // greater than 150 - 19.
            if (e.Y < 19 && e.X > Width - 19)
            {
                if (Minimized) ComponentMaximized();
                else ComponentMinimized();
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // The base handler is not called, so the wheel delta (120 per notch on a standard
            // wheel) goes only to the host.
            if (Host != null) Host.ScrollWheelMoved(e.Delta);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (bmpBackground != null) e.Graphics.DrawImage(bmpBackground, 0, 0, Width, Height);
            if (bmpTitleBar != null) e.Graphics.DrawImage(bmpTitleBar, 0, 0, Width, 19);
            // The button shows the action a click would take: maximise while minimised, minimise
            // otherwise. It is drawn 16 pixels from the right edge and 3 pixels down.
            Bitmap bmpButton = Minimized ? bmpMaximize : bmpMinimize;
            if (bmpButton != null) e.Graphics.DrawImage(bmpButton, Width - 16, 3);
            // Falls back to the control's own Font until the host sets ComponentFont.
            e.Graphics.DrawString(strTitle, fontComponent ?? Font, new SolidBrush(colTitle), 4, 3);
            // The main file name is drawn at Y 28, below the title bar, so it is hidden while
            // minimised.
            if (!Minimized) e.Graphics.DrawString(strMainFile, fontComponent ?? Font, new SolidBrush(colText), 4, 28);
            if (DragMark >= 0) e.Graphics.DrawLine(new Pen(colHighlight, 2), 0, DragMark, Width, DragMark);
        }
    }
}
