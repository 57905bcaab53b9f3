using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace QuaviLor.Dashboard.UI.Controls.Menus
{
    /// <summary>
    /// Summary description for MELLANOMenuItem.
    /// </summary>
    public class MELLANOMenuItem : MenuItem
    {
        private Bitmap bmpImage = null;
        private Icon icoIcon = null;
        private string strText = "";
        private bool bTopLevel = false;
        private MenuItem baseItem = null;
        private ISNPMenuBase menuParent;
        // Property Prototypes
        public ISNPMenuBase Parent
        {
            get { return menuParent; }
            set { menuParent = value; }
        }

        public string Text
        {
            get { return strText; }
            set { strText = value; }
        }
        public MELLANOMenuItem()
        {
            OwnerDraw = true;
            MeasureItem += new MeasureItemEventHandler(MeasureItemHandled);
        }

        public MELLANOMenuItem(ISNPMenuBase parent, MenuItem baseItem)
        {
            // Items built from an existing menu item copy its text once; later changes to the base
            // item's text are not reflected.
            this.baseItem = baseItem;
            menuParent = parent;
            OwnerDraw = true;
            MeasureItem += new MeasureItemEventHandler(MeasureItemHandled);
            strText = baseItem.Text;
        }

        /// <summary>
        /// Constructor for a menu item that represents a submenu with an image on the left
        /// </summary>
        /// <param name="parent">Parent menu to associate item with</param>
        /// <param name="Text">Item Text</param>
        /// <param name="Img">Item Image to display</param>
        public MELLANOMenuItem(ISNPMenuBase parent, string Text, Image Img)
        {
            menuParent = parent;
            OwnerDraw = true;
            MeasureItem += new MeasureItemEventHandler(MeasureItemHandled);
            strText = Text;
            bmpImage = (Bitmap)Img;
        }

        /// <summary>
        /// Constructor for a menu item that represents a submenu with an image on the left
        /// and has a click delegate to handle when the menu item is clicked upon.
        /// </summary>
        /// <param name="parent">Parent menu to associate item with</param>
        /// <param name="Text">Item Text</param>
        /// <param name="Img">Item Image to display</param>
        /// <param name="e">Delegate event handler to handle click</param>
        public MELLANOMenuItem(ISNPMenuBase parent, string Text, Image Img, EventHandler e)
        {
            menuParent = parent;
            OwnerDraw = true;
            MeasureItem += new MeasureItemEventHandler(MeasureItemHandled);
            strText = Text;
            bmpImage = (Bitmap)Img;
            Click += e;
        }

        /// <summary>
        /// Constructor for a menu item that represents a submenu with an icon on the left
        /// </summary>
        /// <param name="parent">Parent menu to associate item with</param>
        /// <param name="Text">Item Text</param>
        /// <param name="Ico">Item Icon to display</param>
        public MELLANOMenuItem(ISNPMenuBase parent, string Text, Icon Ico)
        {
            menuParent = parent;
            OwnerDraw = true;
            MeasureItem += new MeasureItemEventHandler(MeasureItemHandled);
            strText = Text;
            icoIcon = Ico;
        }

        /// <summary>
        /// Constructor for a menu item that represents a submenu with an icon on the left
        /// and has a click delegate to handle when the menu item is clicked upon.
        /// </summary>
        /// <param name="parent">Parent menu to associate item with</param>
        /// <param name="Text">Item Text</param>
        /// <param name="Ico">Item Icon to display</param>
        /// <param name="e">Delegate event handler to handle click</param>
        public MELLANOMenuItem(ISNPMenuBase parent, string Text, Icon Ico, EventHandler e)
        {
            menuParent = parent;
            OwnerDraw = true;
            MeasureItem += new MeasureItemEventHandler(MeasureItemHandled);
            strText = Text;
            icoIcon = Ico;
            Click += e;
        }

        /// <summary>
        /// Constructor for a menu item that represents a submenu or another menu item that
        /// has a click delegate to handle when the menu item is clicked upon.
        /// </summary>
        /// <param name="parent">Parent menu to associate item with</param>
        /// <param name="Text">Item Text</param>
        /// <param name="e">Delegate event handler to handle click</param>
        public MELLANOMenuItem(ISNPMenuBase parent, string Text, EventHandler e)
        {
            menuParent = parent;
            OwnerDraw = true;
            MeasureItem += new MeasureItemEventHandler(MeasureItemHandled);
            strText = Text;
            Click += e;
        }

        /// <summary>
        /// Constructor for a menu item
        /// </summary>
        /// <param name="parent">Parent menu to associate item with</param>
        /// <param name="Text">Item Text</param>
        public MELLANOMenuItem(ISNPMenuBase parent, string Text)
        {
            menuParent = parent;
            OwnerDraw = true;
            MeasureItem += new MeasureItemEventHandler(MeasureItemHandled);
            strText = Text;
        }

        /// <summary>
        /// Constructor for a Top-Level menu item
        /// </summary>
        /// <param name="parent">Parent menu to associate item with</param>
        /// <param name="Text">Top-Level Item Text</param>
        /// <param name="TopLevel">True to Draw the menu item as a top-level</param>
        public MELLANOMenuItem(ISNPMenuBase parent,string Text, bool TopLevel)
        {
            menuParent = parent;
            OwnerDraw = true;
            MeasureItem += new MeasureItemEventHandler(MeasureItemHandled);
            strText = Text;
            bTopLevel = TopLevel;
        }


        /// <summary>
        /// Mono measures an owner-drawn item through OnMeasureItem only when MeasureItem has a
        /// handler; this one leaves the measuring to OnMeasureItem.
        /// </summary>
        private void MeasureItemHandled(object sender, MeasureItemEventArgs e)
        {
        }

        // Protected OwnerDraw methods
        /// <summary>
        /// On Menu Item Click
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClick(EventArgs e)
        {
            // When wrapping a standard item, the click is forwarded to it and this item's own
            // Click handlers are not raised.
            if (baseItem != null)
                baseItem.PerformClick();
            else
                base.OnClick(e);
        }

        /// <summary>
        /// Overridden Method that Handles the OwnerDraw Measure Item operation
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            SizeF sz;
            // Drop-down items are measured with the seven leading spaces they are drawn after.
            string strDrawn = bTopLevel ? strText : "       " + strText;
            // Measuring falls back to 8.5pt Tahoma when no parent or font is set, but OnDrawItem
            // has no such fallback.
            if (Parent == null || Parent.Font==null)
                using (Font fontDefault = new Font("Tahoma", (float)8.5))
                    sz = e.Graphics.MeasureString(strDrawn, fontDefault);
            else
                sz = e.Graphics.MeasureString(strDrawn, Parent.Font);

            // Every item except a separator is 20 pixels high, which matches the active background
            // bitmap built by the menus.
            e.ItemHeight = 20;

            // A text of exactly "-" marks a separator; it gets a 3-pixel height and keeps the
            // width Windows supplies.
            if (strText == "-")
            {
                e.ItemHeight = 3;
            }
            else
            {
                // Non-top-level items add 25 pixels to their measured text, top-level items 10.
                if (!bTopLevel)
                    e.ItemWidth = Convert.ToInt32(sz.Width + 25);
                else
                    e.ItemWidth = Convert.ToInt32(sz.Width + 10);
            }
        }
       

        /// <summary>
        /// Overridden Method that Handles the OwnerDraw Paint Item operation
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            Rectangle rec = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
            StringFormat sFormat = new StringFormat();
            sFormat.LineAlignment = StringAlignment.Center;
            sFormat.Alignment = StringAlignment.Near;
            ImageAttributes imgAttr;

            if (strText == "-")
            {
                e.Graphics.FillRectangle(new SolidBrush(Color.White), e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
                e.Graphics.FillRectangle(new SolidBrush(Parent.SideColor), e.Bounds.Left, e.Bounds.Top, 13, e.Bounds.Height);
                e.Graphics.DrawLine(new Pen(Color.DarkGray), rec.Left + 15, rec.Top + 1, rec.Right - 2, rec.Top + 1);
            }
            else {
                if (bTopLevel) {
                    sFormat.Alignment = StringAlignment.Center;
                    // The Selected and HotLight flags are tested alone, so extra flags such as
                    // Focus, Checked or shown accelerators keep the highlight.
                    if ((e.State & DrawItemState.Selected) != 0 || (e.State & DrawItemState.HotLight) != 0) {
                        if ((e.State & DrawItemState.Selected) != 0) {
					        // These five stacked gradient rectangles, each one pixel higher and
					        // two pixels wider than the last, form a small stepped shadow at the
					        // top-right corner of a selected entry.
					        e.Graphics.FillRectangle(new LinearGradientBrush(new Rectangle(e.Bounds.Right-6, e.Bounds.Top+9, 5, 10), Color.FromKnownColor(KnownColor.ControlDark), Color.FromKnownColor(KnownColor.Control), LinearGradientMode.Horizontal), new Rectangle(e.Bounds.Right-6, e.Bounds.Top+9, 5, 10));
					        e.Graphics.FillRectangle(new LinearGradientBrush(new Rectangle(e.Bounds.Right-8, e.Bounds.Top+8, 7, 1), Color.FromKnownColor(KnownColor.ControlDark), Color.FromKnownColor(KnownColor.Control), LinearGradientMode.Horizontal), new Rectangle(e.Bounds.Right-8, e.Bounds.Top+8, 7, 1));
					        e.Graphics.FillRectangle(new LinearGradientBrush(new Rectangle(e.Bounds.Right-10, e.Bounds.Top+7, 9, 1), Color.FromKnownColor(KnownColor.ControlDark), Color.FromKnownColor(KnownColor.Control), LinearGradientMode.Horizontal), new Rectangle(e.Bounds.Right-10, e.Bounds.Top+7, 9, 1));
					        e.Graphics.FillRectangle(new LinearGradientBrush(new Rectangle(e.Bounds.Right-12, e.Bounds.Top+6, 11, 1), Color.FromKnownColor(KnownColor.ControlDark), Color.FromKnownColor(KnownColor.Control), LinearGradientMode.Horizontal), new Rectangle(e.Bounds.Right-12, e.Bounds.Top+6, 11, 1));
					        e.Graphics.FillRectangle(new LinearGradientBrush(new Rectangle(e.Bounds.Right-14, e.Bounds.Top+5, 13, 1), Color.FromKnownColor(KnownColor.ControlDark), Color.FromKnownColor(KnownColor.Control), LinearGradientMode.Horizontal), new Rectangle(e.Bounds.Right-14, e.Bounds.Top+5, 13, 1));
                        }
						
                        // The highlight is drawn 6 pixels narrower than the bounds, so the shadow
                        // drawn above stays visible on its right.
                        e.Graphics.FillRectangle(new SolidBrush(Parent.EndColor), e.Bounds.Left, e.Bounds.Top, e.Bounds.Width - 6, e.Bounds.Height);
                        // The selected outline uses the full height, while the hot-light outline
                        // is one pixel shorter so its bottom edge stays inside the bounds.
                        if ((e.State & DrawItemState.Selected) != 0)
 					        e.Graphics.DrawRectangle(new Pen(Color.FromKnownColor(KnownColor.ControlDark)), e.Bounds.Left, e.Bounds.Top, e.Bounds.Width - 6, e.Bounds.Height);
                        else
 					        e.Graphics.DrawRectangle(new Pen(Color.FromKnownColor(KnownColor.ControlDark)), e.Bounds.Left, e.Bounds.Top, e.Bounds.Width - 6, e.Bounds.Height - 1);
 
                        e.Graphics.DrawString(strText, Parent.Font, new SolidBrush(Parent.FontColor), rec, sFormat);
				    }
				    else 
				    {
					    // This needs Parent.Parent to be a non-null Control, because its BackColor
					    // fills unselected entries.
					    e.Graphics.FillRectangle(new SolidBrush(Parent.Parent.BackColor), rec);
					    e.Graphics.DrawString(strText, Parent.Font, Brushes.Black, rec, sFormat);
				    }

                }
                else
                {
                    // A checked and selected entry is drawn the same way as a selected one; any
                    // state with the Selected flag is treated as active.
                    if ((e.State & (DrawItemState.Checked | DrawItemState.Selected)) == (DrawItemState.Checked | DrawItemState.Selected))
                    {
                        e.Graphics.DrawImage(Parent.bmpActiveBackground, rec.Left, rec.Top, e.Bounds.Width, e.Bounds.Height);
                        e.Graphics.DrawRectangle(Pens.Silver, e.Bounds.Left, e.Bounds.Top, e.Bounds.Width - 1, e.Bounds.Height - 1);
                        // The seven leading spaces push the text past the 13-pixel side strip and
                        // the 16-pixel icon area.
                        e.Graphics.DrawString("       " + strText, Parent.Font, new SolidBrush(Parent.FontColor), rec, sFormat);
                    }
                    else
                    {

                        if ((e.State & DrawItemState.Selected) != 0)
                        {
                            e.Graphics.DrawImage(Parent.bmpActiveBackground, rec.Left, rec.Top, e.Bounds.Width, e.Bounds.Height);
                            e.Graphics.DrawRectangle(Pens.Silver, e.Bounds.Left, e.Bounds.Top, e.Bounds.Width - 1, e.Bounds.Height - 1);
                            e.Graphics.DrawString("       " + strText, Parent.Font, new SolidBrush(Parent.FontColor), rec, sFormat);
                        }
                        else
                        {
                            e.Graphics.FillRectangle(new SolidBrush(Color.White), rec.Left, rec.Top, rec.Width, rec.Height);
                            e.Graphics.FillRectangle(new SolidBrush(Parent.SideColor), rec.Left, rec.Top, 13, rec.Height);
                            e.Graphics.DrawString("       " + strText, Parent.Font, Brushes.Black, rec, sFormat);
                        }

                    }

                    // Icons and images are drawn only for items built with bTopLevel false; items
                    // built with true return before this point.
                    if (bmpImage == null && icoIcon == null) return;

                    if (bmpImage == null)
                        e.Graphics.DrawIcon(icoIcon, rec.Left + 2, rec.Top + 2);
                    else
                    {
                        imgAttr = new ImageAttributes();
                        // Fuchsia pixels are treated as transparent, so images should use Fuchsia
                        // as their background key.
                        imgAttr.SetColorKey(Color.Fuchsia, Color.Fuchsia);
                        // Only the top-left 16×16 pixels of the source image are drawn, at a
                        // 2-pixel inset.
                        e.Graphics.DrawImage(bmpImage, new Rectangle(rec.Left + 2, rec.Top + 2, 16, 16)
                                                           , 0, 0, 16, 16, GraphicsUnit.Pixel, imgAttr);
                    }

                }
            }

        }

    }
}
