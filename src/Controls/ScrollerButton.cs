/*
 * A panel hosts an InnerScrollerButton that fills it, and the panel's Images property passes
 * straight through to that inner control. The inner control calls the Invoke methods, so its mouse
 * and click input is raised as this panel's events.
 */
using System;
using QuaviLor.Dashboard;

using System.Drawing;

namespace QuaviLor.Dashboard.Controls
{
    public class ScrollerButton : System.Windows.Forms.Panel
    {
        private InnerScrollerButton button = null;

        /// <summary>
        /// The getter always reports Color.Empty, and the setter ignores the value it is given and
        /// stores Transparent.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return Color.Empty;
            }
            set
            {
                base.BackColor = Color.Transparent;
            }
        }

        public Bitmap[] Images { get { return button.Images; } set { button.Images = value; } }

        public ScrollerButton()
        {
            this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);

            button = new InnerScrollerButton();
            button.Top = 0;
            button.Left = 0;
            button.Parent = this;
            // Fill docking means the inner button covers the whole panel and receives all of its
            // mouse input.
            button.Dock = System.Windows.Forms.DockStyle.Fill;
            button.Show();
        }

        public void InvokeMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            // The inner button's MouseEventArgs are passed on as they are, so the coordinates are
            // relative to the inner control.
            this.OnMouseDown(e);
        }
        public void InvokeMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            this.OnMouseUp(e);
        }
        public void InvokeClick()
        {
            this.OnClick(new EventArgs());
        }
    }
}
