/*
 * Loads one dashboard theme from a folder under Core.ThemesPath and exposes its colours, font
 * names, separator flags, control height and button images as read-only properties. The
 * constructor scans theme.xml for the Theme element. If the element's version is 3.0, it
 * deserialises the same file into a ThemePrefs_V2 and hands that to ReturnThemeV2. ReturnThemeV2
 * opens the background and four sprite-sheet images inside a try that turns any failure into
 * DashboardThemeException. It then copies flags and colours and slices the sheets into fixed-size
 * button bitmaps. Only the constructor and ReturnThemeV2 assign the private fields, so none is
 * reassigned once construction ends.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Drawing.Imaging;

namespace QuaviLor.Dashboard.Themer
{
    /// <summary>
    /// Holds one loaded theme. When theme.xml is absent or not version 3.0 every value keeps its
    /// field default: null bitmaps, white colours, empty font names and height 100.
    /// </summary>
    public class ThemeClass
    {
        /// <summary>
        /// Returns the deserialised ControlHeight only after ReturnThemeV2 has run; otherwise it
        /// returns the field default.
        /// </summary>
        public int ControlHeight
        {
            get { return nControlHeight; }
        }
        /// <summary>
        /// ShowSep and V2DrawSeparatorLines are separate flags, copied from bShowSep and
        /// bDrawSeparatorLines of the theme, and both stay false when nothing loads.
        /// </summary>
        public bool ShowSep
        {
            get { return bShowSep; }
        }
        public bool V2DrawSeparatorLines
        {
            get { return bDrawSeparatorLines; }
        }
        /// <summary>
        /// Each colour property returns an opaque colour built from a red, green and blue triple in
        /// the theme, or white when no theme loaded.
        /// </summary>
        public Color V2HighlightColor
        {
            get { return colHighlight; }
        }
        public Color V2FontColor
        {
            get { return colFontColor; }
        }
        public Color V2TitleColor
        {
            get { return colTitleColor; }
        }
        public Color V2Sep1
        {
            get { return colSep1; }
        }
        public Color V2Sep2
        {
            get { return colSep2; }
        }
        /// <summary>
        /// Font names are passed through exactly as stored in the theme; nothing here checks that
        /// such a font is installed.
        /// </summary>
        public String V2FontName
        {
            get { return strFontName; }
        }
        public String V2TitleFontName
        {
            get { return strTitleFontName; }
        }
        /// <summary>
        /// V2FormImage can still be null after a successful load because the form image is
        /// optional; every other bitmap property is non-null once ReturnThemeV2 completes.
        /// </summary>
        public Bitmap V2FormImage
        {
            get { return bmpFormImage; }
        }
        /// <summary>
        /// Each bitmap property returns the same Bitmap instance on every call, so disposing it
        /// through one caller affects every later reader.
        /// </summary>
        public Bitmap V2StartButton
        {
            get { return bmpStartButton; }
        }
        public Bitmap V2StartButtonHighlight
        {
            get { return bmpStartButtonHighlight; }
        }
        public Bitmap V2StartButtonDown
        {
            get { return bmpStartButtonDown; }
        }
        public Bitmap V2MainBackground
        {
            get { return bmpMainBackground; }
        }
        public Bitmap V2ComponentBackground
        {
            get { return bmpComponentBackground; }
        }
        public Bitmap V2ComponentTitleBar
        {
            get { return bmpComponentTitleBar; }
        }
        /// <summary>
        /// Minimize and maximize images come from the component sheet, cells 0 to 2 and 3 to 5, at
        /// x = cell × 13.
        /// </summary>
        public Bitmap V2ComponentMinimizeButton
        {
            get { return bmpMinimizeButton; }
        }
        public Bitmap V2ComponentMinimizeButtonDown
        {
            get { return bmpMinimizeButtonDown; }
        }
        public Bitmap V2ComponentMinimizeButtonHighlight
        {
            get { return bmpMinimizeButtonHighlight; }
        }
        public Bitmap V2ComponentMaximizeButton
        {
            get { return bmpMaximizeButton; }
        }
        public Bitmap V2ComponentMaximizeButtonDown
        {
            get { return bmpMaximizeButtonDown; }
        }
        public Bitmap V2ComponentMaximizeButtonHighlight
        {
            get { return bmpMaximizeButtonHighlight; }
        }
        public Bitmap V2ScrollButtonUp
        {
            get { return bmpScrollButtonUp; }
        }
        public Bitmap V2ScrollButtonUpHighlight
        {
            get { return bmpScrollButtonUpHighlight; }
        }
        public Bitmap V2ScrollButtonUpDown
        {
            get { return bmpScrollButtonUpDown; }
        }
        public Bitmap V2ScrollButtonDown
        {
            get { return bmpScrollButtonDown; }
        }
        public Bitmap V2ScrollButtonDownHighlight
        {
            get { return bmpScrollButtonDownHighlight; }
        }
        public Bitmap V2ScrollButtonDownDown
        {
            get { return bmpScrollButtonDownDown; }
        }
        /// <summary>
        /// The close images also come from the component sheet, cells 6 to 8, not from the system
        /// sheet.
        /// </summary>
        public Bitmap V2CloseButton
        {
            get { return bmpCloseButton; }
        }
        public Bitmap V2CloseButtonHighlight
        {
            get { return bmpCloseButtonHighlight; }
        }
        public Bitmap V2CloseButtonDown
        {
            get { return bmpCloseButtonDown; }
        }
        /// <summary>
        /// Shutdown uses system-sheet cells 0 to 2, restart cells 3 to 5 and logoff cells 9 to 11,
        /// each cell 16 pixels wide.
        /// </summary>
        public Bitmap V2ShutdownButton
        {
            get { return bmpShutdownButton; }
        }
        public Bitmap V2ShutdownButtonHighlight
        {
            get { return bmpShutdownButtonHighlight; }
        }
        public Bitmap V2ShutdownButtonDown
        {
            get { return bmpShutdownButtonDown; }
        }
        public Bitmap V2RestartButton
        {
            get { return bmpRestartButton; }
        }
        public Bitmap V2RestartButtonHighlight
        {
            get { return bmpRestartButtonHighlight; }
        }
        public Bitmap V2RestartButtonDown
        {
            get { return bmpRestartButtonDown; }
        }
        public Bitmap V2LogoffButton
        {
            get { return bmpLogoffButton; }
        }
        public Bitmap V2LogoffButtonHighlight
        {
            get { return bmpLogoffButtonHighlight; }
        }
        public Bitmap V2LogoffButtonDown
        {
            get { return bmpLogoffButtonDown; }
        }
        /// <summary>
        /// The standby button images are the ones cut from the hibernate slots of the system button
        /// sheet.
        /// </summary>
        public Bitmap V2StandbyButton
        {
            get { return bmpHibernateButton; }
        }
        public Bitmap V2StandbyButtonHighlight
        {
            get { return bmpHibernateButtonHighlight; }
        }
        public Bitmap V2StandbyButtonDown
        {
            get { return bmpHibernateButtonDown; }
        }

        private int nControlHeight = 100;
        private bool bShowSep = false;
        private bool bDrawSeparatorLines = false;

        private Bitmap bmpFormImage = null;
        private Bitmap bmpStartButton = null;
        private Bitmap bmpStartButtonHighlight = null;
        private Bitmap bmpStartButtonDown = null;
        /// <summary>
        /// The four sheet fields serve only as sources for Clone. No property returns them, but the
        /// fields keep them referenced for the object's lifetime.
        /// </summary>
        private Bitmap bmpStartButtons = null;
        private Bitmap bmpMainBackground = null;
        private Bitmap bmpComponentButtons = null;
        private Bitmap bmpComponentBackground = null;
        private Bitmap bmpComponentTitleBar = null;
        private Bitmap bmpSystemButtons = null;
        private Bitmap bmpScrollButtons = null;
        private Bitmap bmpMinimizeButton = null;
        private Bitmap bmpMaximizeButton = null;
        private Bitmap bmpMinimizeButtonDown = null;
        private Bitmap bmpMaximizeButtonDown = null;
        private Bitmap bmpMinimizeButtonHighlight = null;
        private Bitmap bmpMaximizeButtonHighlight = null;
        private Bitmap bmpScrollButtonUp = null;
        private Bitmap bmpScrollButtonUpHighlight = null;
        private Bitmap bmpScrollButtonUpDown = null;
        private Bitmap bmpScrollButtonDown = null;
        private Bitmap bmpScrollButtonDownHighlight = null;
        private Bitmap bmpScrollButtonDownDown = null;
        private Bitmap bmpCloseButton = null;
        private Bitmap bmpCloseButtonHighlight = null;
        private Bitmap bmpCloseButtonDown = null;
        private Bitmap bmpShutdownButton = null;
        private Bitmap bmpShutdownButtonHighlight = null;
        private Bitmap bmpShutdownButtonDown = null;
        private Bitmap bmpRestartButton = null;
        private Bitmap bmpRestartButtonHighlight = null;
        private Bitmap bmpRestartButtonDown = null;
        private Bitmap bmpLogoffButton = null;
        private Bitmap bmpLogoffButtonHighlight = null;
        private Bitmap bmpLogoffButtonDown = null;
        private Bitmap bmpHibernateButton = null;
        private Bitmap bmpHibernateButtonHighlight = null;
        private Bitmap bmpHibernateButtonDown = null;

        private String strFontName = "";
        private String strTitleFontName = "";
        private Color colFontColor = Color.White;
        private Color colTitleColor = Color.White;
        private Color colHighlight = Color.White;
        private Color colSep1 = Color.White;
        private Color colSep2 = Color.White;

        /// <summary>
        /// RethrowLoadException is not read here; load failures from deserialising or ReturnThemeV2
        /// always reach the caller.
        /// </summary>
        public ThemeClass(string strCurrentTheme, bool RethrowLoadException)
        {
            // With no theme.xml, the constructor returns before any reader is opened: no message,
            // no exception, and the caller gets an all-default instance.
            if (!File.Exists(Core.ThemesPath + "\\" + strCurrentTheme + "\\theme.xml")) return;
            // The reader keeps theme.xml open until the finally block closes it.
            XmlTextReader xr = new XmlTextReader(Core.ThemesPath + "\\" + strCurrentTheme + "\\theme.xml");

            try
            {
                // Only the first element named Theme is acted on; the reader stops there either way.
                while (xr.Read())
                {
                    // Name is compared on every node read. The first match in document order is
                    // the Theme start tag. With no Theme element, the loop runs to end of file and
                    // every default stays.
                    if (xr.Name == "Theme")
                    {
                        // The version attribute must be exactly "3.0"; a missing attribute gives null
                        // and takes the unsupported branch.
                        if (xr.GetAttribute("version") == "3.0")
                        {
                            // A fresh ThemePrefs_V2 is passed by ref, so the serializer works on
                            // this local before ReturnThemeV2 sees it.
                            ThemePrefs_V2 tpTheme = new ThemePrefs_V2();
                            // The file is opened a second time for the serializer while this reader
                            // still has it open for reading.
                            ThemeSerializer_V2.Deserialize(ref tpTheme, Core.ThemesPath + "\\" + strCurrentTheme + "\\theme.xml");
                            // If ReturnThemeV2 throws, the exception leaves the constructor after
                            // the finally block closes the reader, so no partly filled instance
                            // reaches the caller.
                            ReturnThemeV2(strCurrentTheme, ref tpTheme);
                        }
                        else
                        {
                            // This message appears for any version other than 3.0, including a
                            // missing attribute. No exception follows, so the caller receives a
                            // default instance whose bitmaps are all null.
                            MessageBox.Show("Themer Version 1.0 and 2.0 themes are no longer supported.", "Codename: Dashboard", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            xr.Close();
                            break;
                        }
                        // Ends the scan after a 3.0 theme has loaded, so later Theme elements are
                        // ignored.
                        break;
                    }
                }
            }
            finally
            {
                // Runs on every path, including exceptions from Deserialize or ReturnThemeV2. It
                // also runs after the explicit Close in the unsupported branch.
                xr.Close();
            }
        }
        /// <summary>
        /// Fills the fields from an already deserialised ThemePrefs_V2; only the constructor calls
        /// it, after the version check. Step order decides which exception a caller sees. Image
        /// loading and font names sit inside the try, so their failures become
        /// DashboardThemeException. Flags, colours and Clone calls run after the try, so their
        /// failures escape with their own types.
        /// </summary>
        private void ReturnThemeV2(string strTheme, ref ThemePrefs_V2 theTheme)
        {
            // The form image check joins folder and name with a literal backslash. For an empty
            // strFormImage the checked path is the theme folder plus a trailing backslash.
            // File.Exists returns false for a directory, so bmpFormImage stays null with no error.
            try
            {
                // The form image is the only optional picture; every other image below must exist
                // or the whole load fails.
                if (File.Exists(Core.ThemesPath + "\\" + strTheme + "\\" + theTheme.strFormImage))
                    bmpFormImage = new Bitmap(Path.Combine(Core.ThemesPath, strTheme, theTheme.strFormImage));

                // An empty file name builds the theme folder path itself, which Bitmap cannot
                // open, so each of these elements is required.
                bmpMainBackground = new Bitmap(Path.Combine(Core.ThemesPath, strTheme, theTheme.strBackground));
                // The component background and title bar are kept whole; only the three button
                // sheets and the start sheet are cut up later.
                bmpComponentBackground = new Bitmap(Path.Combine(Core.ThemesPath, strTheme, theTheme.strComBg));
                bmpComponentTitleBar = new Bitmap(Path.Combine(Core.ThemesPath, strTheme, theTheme.strComTitle));
                bmpComponentButtons = new Bitmap(Path.Combine(Core.ThemesPath, strTheme, theTheme.strComButtons));
                bmpSystemButtons = new Bitmap(Path.Combine(Core.ThemesPath, strTheme, theTheme.strSysButtons));
                bmpScrollButtons = new Bitmap(Path.Combine(Core.ThemesPath, strTheme, theTheme.strScrollButtons));
                // strStartButton names one file holding all three start-button states, not a
                // single image.
                bmpStartButtons = new Bitmap(Path.Combine(Core.ThemesPath, strTheme, theTheme.strStartButton));

                // Font names are read inside the try, so any failure while reading them is
                // reported as the same theme-load message.
                strFontName = theTheme.tfFont.strFontName; 
                strTitleFontName = theTheme.tfTitle.strFontName; 
            }
            catch (Exception) 
            { 
                // Any missing or unreadable image becomes this one message; the underlying
                // exception is dropped.
                throw new DashboardThemeException("The selected theme could not be loaded."); 
            }

            // The flags and ControlHeight are copied without range checks, so a height of 0 or a
            // negative value passes straight through to ControlHeight.
            bShowSep = theTheme.bShowSep;

            bDrawSeparatorLines = theTheme.bDrawSeparatorLines;
            nControlHeight = theTheme.ControlHeight;

            // Alpha is always 255 here, so themes cannot give translucent colours.
            colFontColor = Color.FromArgb(theTheme.tfFont.nColorRed, theTheme.tfFont.nColorGreen, theTheme.tfFont.nColorBlue);
            // Color.FromArgb with three ints throws ArgumentException for any component outside 0
            // to 255. For example, a red of 300 would escape as that exception rather than as
            // DashboardThemeException.
            colTitleColor = Color.FromArgb(theTheme.tfTitle.nColorRed, theTheme.tfTitle.nColorGreen, theTheme.tfTitle.nColorBlue);
            colSep1 = Color.FromArgb(theTheme.tfSep1.nColorRed, theTheme.tfSep1.nColorGreen, theTheme.tfSep1.nColorBlue);
            colSep2 = Color.FromArgb(theTheme.tfSep2.nColorRed, theTheme.tfSep2.nColorGreen, theTheme.tfSep2.nColorBlue);
            colHighlight = Color.FromArgb(theTheme.tfHighlight.nColorRed, theTheme.tfHighlight.nColorGreen, theTheme.tfHighlight.nColorBlue);

            // The start sheet is one 97-pixel-wide column of three 24-pixel rows: normal at y 0,
            // highlight at 24, pressed at 48, so it must be at least 97 by 72 or Clone throws.
            bmpStartButton = bmpStartButtons.Clone(new Rectangle(0, 0, 97, 24), PixelFormat.Format32bppArgb);
            // Clone with Format32bppArgb gives each state its own bitmap in 32-bit ARGB, whatever
            // format the sheet file was in.
            bmpStartButtonHighlight = bmpStartButtons.Clone(new Rectangle(0, 24, 97, 24), PixelFormat.Format32bppArgb);
            bmpStartButtonDown = bmpStartButtons.Clone(new Rectangle(0, 48, 97, 24), PixelFormat.Format32bppArgb);

            // The component sheet is one row of nine 13 by 13 cells, each button taking normal,
            // highlight and pressed in turn; minimum width 9 × 13 = 117.
            bmpMinimizeButton = bmpComponentButtons.Clone(new Rectangle(0, 0, 13, 13), PixelFormat.Format32bppArgb);
            bmpMinimizeButtonHighlight = bmpComponentButtons.Clone(new Rectangle(13, 0, 13, 13), PixelFormat.Format32bppArgb);
            bmpMinimizeButtonDown = bmpComponentButtons.Clone(new Rectangle(26, 0, 13, 13), PixelFormat.Format32bppArgb);
            bmpMaximizeButton = bmpComponentButtons.Clone(new Rectangle(39, 0, 13, 13), PixelFormat.Format32bppArgb);
            bmpMaximizeButtonHighlight = bmpComponentButtons.Clone(new Rectangle(52, 0, 13, 13), PixelFormat.Format32bppArgb);
            bmpMaximizeButtonDown = bmpComponentButtons.Clone(new Rectangle(65, 0, 13, 13), PixelFormat.Format32bppArgb);
            // The close cells start at x = 6 × 13 = 78, so the pressed state at 104 ends exactly
            // at the 117-pixel minimum.
            bmpCloseButton = bmpComponentButtons.Clone(new Rectangle(78, 0, 13, 13), PixelFormat.Format32bppArgb);
            bmpCloseButtonHighlight = bmpComponentButtons.Clone(new Rectangle(91, 0, 13, 13), PixelFormat.Format32bppArgb);
            bmpCloseButtonDown = bmpComponentButtons.Clone(new Rectangle(104, 0, 13, 13), PixelFormat.Format32bppArgb);

            // The scroll sheet is one row of six 19 by 19 cells, up then down, each as normal,
            // highlight, pressed; minimum width 6 × 19 = 114.
            bmpScrollButtonUp = bmpScrollButtons.Clone(new Rectangle(0, 0, 19, 19), PixelFormat.Format32bppArgb);
            bmpScrollButtonUpHighlight = bmpScrollButtons.Clone(new Rectangle(19, 0, 19, 19), PixelFormat.Format32bppArgb);
            bmpScrollButtonUpDown = bmpScrollButtons.Clone(new Rectangle(38, 0, 19, 19), PixelFormat.Format32bppArgb);
            // The down-arrow group starts at the fourth cell, x = 3 × 19 = 57, and its pressed
            // state ends at 95 + 19 = 114.
            bmpScrollButtonDown = bmpScrollButtons.Clone(new Rectangle(57, 0, 19, 19), PixelFormat.Format32bppArgb);
            bmpScrollButtonDownHighlight = bmpScrollButtons.Clone(new Rectangle(76, 0, 19, 19), PixelFormat.Format32bppArgb);
            bmpScrollButtonDownDown = bmpScrollButtons.Clone(new Rectangle(95, 0, 19, 19), PixelFormat.Format32bppArgb);


            // The system sheet is one row of twelve 16 by 16 cells in the order shutdown, restart,
            // hibernate, logoff, each as normal, highlight, pressed; minimum width 12 × 16 = 192.
            bmpShutdownButton = bmpSystemButtons.Clone(new Rectangle(0, 0, 16, 16), PixelFormat.Format32bppArgb); 
            bmpShutdownButtonHighlight = bmpSystemButtons.Clone(new Rectangle(16, 0, 16, 16), PixelFormat.Format32bppArgb);
            bmpShutdownButtonDown = bmpSystemButtons.Clone(new Rectangle(32, 0, 16, 16), PixelFormat.Format32bppArgb);

            bmpRestartButton = bmpSystemButtons.Clone(new Rectangle(48, 0, 16, 16), PixelFormat.Format32bppArgb);
            bmpRestartButtonHighlight = bmpSystemButtons.Clone(new Rectangle(64, 0, 16, 16), PixelFormat.Format32bppArgb);
            bmpRestartButtonDown = bmpSystemButtons.Clone(new Rectangle(80, 0, 16, 16), PixelFormat.Format32bppArgb);

            // The hibernate cells begin at x = 6 × 16 = 96, and these three images are what the
            // V2Standby properties return.
            bmpHibernateButton = bmpSystemButtons.Clone(new Rectangle(96, 0, 16, 16), PixelFormat.Format32bppArgb);
            bmpHibernateButtonHighlight = bmpSystemButtons.Clone(new Rectangle(112, 0, 16, 16), PixelFormat.Format32bppArgb);
            bmpHibernateButtonDown = bmpSystemButtons.Clone(new Rectangle(128, 0, 16, 16), PixelFormat.Format32bppArgb);

            // Logoff is the last group: cell 9 starts at x = 9 × 16 = 144, and the pressed state
            // at 176 ends at 192.
            bmpLogoffButton = bmpSystemButtons.Clone(new Rectangle(144, 0, 16, 16), PixelFormat.Format32bppArgb);
            bmpLogoffButtonHighlight = bmpSystemButtons.Clone(new Rectangle(160, 0, 16, 16), PixelFormat.Format32bppArgb);
            bmpLogoffButtonDown = bmpSystemButtons.Clone(new Rectangle(176, 0, 16, 16), PixelFormat.Format32bppArgb);
        }
    }
}
