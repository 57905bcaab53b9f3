/*
 * Draws one of three bitmaps centred in the control, chosen by the mouse state, and passes mouse
 * down, mouse up and click on to its parent. The parent must be a ScrollerButton. It relays these
 * calls so that they come out as the parent's own events.
 */
using System;
using QuaviLor.Dashboard;

using System.Drawing;

namespace QuaviLor.Dashboard.Controls
{
    internal class InnerScrollerButton : System.Windows.Forms.Control
    {
        private Bitmap bmpNormalImage = null;
        private Bitmap bmpHoverImage = null;
        private Bitmap bmpDownImage = null;
        /// <summary>
        /// The setter needs at least three non-null bitmaps, in the order normal, hover and down;
        /// any entries past index 2 are ignored. The getter builds a new array on each call.
        /// </summary>
        public Bitmap[] Images { get { return new Bitmap[] { bmpNormalImage, bmpHoverImage, bmpDownImage }; } set { if (value == null) throw new DashboardThemeException("No images were passed to the ScrollButton"); if (value.Length < 3) throw new DashboardThemeException("Not enough images were passed to the ScrollButton"); if (value[0] == null || value[1] == null || value[2] == null) throw new DashboardThemeException("A null image was passed to the ScrollButton"); bmpNormalImage = value[0]; bmpHoverImage = value[1]; bmpDownImage = value[2]; Invalidate(); } }

        private bool bMouseOver = false;
        private bool bMouseDown = false;

        public InnerScrollerButton()
        {
            this.SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            System.Drawing.Imaging.ImageAttributes attr = new System.Drawing.Imaging.ImageAttributes();
            // The colour key makes Fuchsia pixels draw as transparent.
            attr.SetColorKey(System.Drawing.Color.Fuchsia, System.Drawing.Color.Fuchsia);

            Bitmap bmpTemp;
            // Nothing is drawn until Images has been set.
            if (bmpNormalImage == null) { attr.Dispose(); return; }
            bmpTemp = bmpNormalImage;

            // Pressed takes priority over hover, so a held button keeps the down image even while
            // the pointer is over it.
            if (bMouseDown)
            {
                bmpTemp = bmpDownImage;
            }
            else if (bMouseOver)
            {
                bmpTemp = bmpHoverImage;
            }

            // The image is drawn at its own size and centred with integer division; for example,
            // with a width of 20 and a bitmap width of 8, x = 10 - 4 = 6.
            e.Graphics.DrawImage(bmpTemp, new Rectangle(Width / 2 - bmpTemp.Width / 2, Height / 2 - bmpTemp.Height / 2, bmpTemp.Width, bmpTemp.Height), 0, 0, bmpTemp.Width, bmpTemp.Height, System.Drawing.GraphicsUnit.Pixel, attr);
            attr.Dispose();
        }


        protected override void OnMouseEnter(EventArgs e)
        {
            bMouseOver = true;
            base.OnMouseEnter(e);
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            bMouseOver = false;
            base.OnMouseLeave(e);
            Invalidate();
        }

        /// <summary>
        /// The cast to ScrollerButton throws if the parent is some other type of control.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            bMouseDown = true;
            base.OnMouseDown(e);

            ((ScrollerButton)this.Parent).InvokeMouseDown(e);

            Invalidate();
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            bMouseDown = false;
            base.OnMouseUp(e);

            ((ScrollerButton)this.Parent).InvokeMouseUp(e);

            Invalidate();
        }

        /// <summary>
        /// base.OnClick is not called, so handlers attached to this inner control's Click never
        /// run; the parent raises Click instead.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            ((ScrollerButton)this.Parent).InvokeClick();
        }
    }
}
