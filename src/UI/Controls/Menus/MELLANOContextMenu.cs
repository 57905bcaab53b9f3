using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QuaviLor.Dashboard.UI.Controls.Menus
{
    public class MELLANOContextMenu : ContextMenu, ISNPMenuBase
    {
        private Control conParent = null;
        /// <summary>
        /// Gets/Sets the active item's background color start value
        /// </summary>
        public Color StartColor
        {
            get { return startColor; }
            set { startColor = value; }
        }

        /// <summary>
        /// Gets/Sets the active item's background color end value
        /// </summary>
        public Color EndColor
        {
            get { return endColor; }
            set { endColor = value; }
        }

        /// <summary>
        /// Gets/Sets the menu top-level item side color
        /// </summary>
        public Color SideColor
        {
            get { return sideColor; }
            set { sideColor = value; }
        }

        /// <summary>
        /// Gets/Sets the font color
        /// </summary>
        public Color FontColor
        {
            get { return fontColor; }
            set { fontColor = value; }
        }

        /// <summary>
        /// Drawing uses this font with no fallback, so it must be set before items paint.
        /// </summary>
        private Font fonMyFont;
        private Bitmap bmpBg = null;
        private Color startColor = Color.Empty;
        private Color endColor = Color.Empty;
        private Color sideColor = Color.Empty;
        private Color fontColor = Color.Empty;

        /// <summary>
        /// Constructor for a menu with Color Scheme
        /// </summary>
        /// <param name="cParent">Parent control to access back color</param>
        /// <param name="StartColor">Active item background color start color</param>
        /// <param name="EndColor">Active item background color end color</param>
        /// <param name="SideColor">Menu top-level item side color</param>
        /// <param name="FontColor">Font Color to use</param>
        /// <param name="Font">Font to use</param>
        public MELLANOContextMenu(Control cParent, Color StartColor, Color EndColor, Color SideColor, Color FontColor, Font Font)
        {
            // The colours must be stored before CreateActiveBackground, which reads startColor and
            // endColor to build the bitmap.
            startColor = StartColor;
            endColor = EndColor;
            sideColor = SideColor;
            fontColor = FontColor;
            fonMyFont = Font;
            // The 20-pixel strip matches the fixed item height set in
            // MELLANOMenuItem.OnMeasureItem; changing one without the other stretches the
            // gradient.
            CreateActiveBackground(20);
            // Items read this control's BackColor to fill unselected submenu entries, so it should
            // be set before the menu is shown.
            conParent = cParent;
        }

        /// <summary>
        /// Returns the background of the active menu item
        /// </summary>
        public Bitmap bmpActiveBackground
        {
            get { return bmpBg; }
        }

        /// <summary>
        /// Get/Set the menu parent
        /// </summary>
        public Control Parent
        {
            get { return conParent; }
            set { conParent = value; }
        }

        /// <summary>
        /// Get/Set the menu font
        /// </summary>
        public Font Font
        {
            get { return fonMyFont; }
            set { fonMyFont = value; }
        }



        /// <summary>
        /// Creates the specified height gradient active background
        /// </summary>
        /// <param name="nItemHeight">Height of Active Background</param>
        public void CreateActiveBackground(int nItemHeight)
        {
            // The bitmap is a fixed 500 pixels wide and is stretched to each item's bounds. The
            // vertical gradient keeps its look under horizontal stretching.
            if (bmpBg != null)
                bmpBg.Dispose();
            bmpBg = new Bitmap(500, nItemHeight);
            // Later colour changes through the properties are not shown until this method is
            // called again.
            Graphics grp = Graphics.FromImage(bmpBg);
            LinearGradientBrush gBrush = new LinearGradientBrush(new Rectangle(0, 0, 500, nItemHeight), startColor, endColor, LinearGradientMode.Vertical);
            grp.FillRectangle(gBrush, 0, 0, 500, nItemHeight);
            gBrush.Dispose();
            grp.Dispose();
        }
    }
}
