/*
 * Defines the XML shape of a theme file, with ThemePrefs_V2 as the root element "Theme". Its
 * fields map to XML attributes and elements. Colours and fonts nest as ThemeFont_V2 and the
 * credits as ThemeAbout_V2. XmlSerializer builds each object with its field initialisers before
 * reading, so any element missing from a file keeps the default shown here.
 */
using System.Xml.Serialization;

namespace QuaviLor.Dashboard.Themer
{
    [XmlRoot("Theme")]
    public class ThemePrefs_V2
    {
        /// <summary>
        /// Written on the root element itself, e.g. &lt;Theme Name="Dark"&gt;.
        /// </summary>
        [XmlAttribute("Name")]
        public string strThemeName = "";

        [XmlElement("Background")]
        public string strBackground = "";

        [XmlElement("ComponentBackground")]
        public string strComBg = "";

        [XmlElement("ComponentTitleBar")]
        public string strComTitle = "";

        [XmlElement("ComponentButtons")]
        public string strComButtons = "";

        [XmlElement("SysButtons")]
        public string strSysButtons = "";

        [XmlElement("ScrollButtons")]
        public string strScrollButtons = "";

        [XmlElement("StartButton")]
        public string strStartButton = "";

        [XmlElement("FormImage")]
        public string strFormImage = "";

        /// <summary>
        /// Defaults to true, so a file without this element still shows separators.
        /// </summary>
        [XmlElement("ShowSep")]
        public bool bShowSep = true;
        [XmlElement("Separator1")]
        public ThemeFont_V2 tfSep1 = new ThemeFont_V2();
        [XmlElement("Separator2")]
        public ThemeFont_V2 tfSep2 = new ThemeFont_V2();
        [XmlElement("ThemeFont")]
        public ThemeFont_V2 tfFont = new ThemeFont_V2();
        [XmlElement("TitleFont")]
        public ThemeFont_V2 tfTitle = new ThemeFont_V2();
        [XmlElement("Highlight")]
        public ThemeFont_V2 tfHighlight = new ThemeFont_V2();

        [XmlElement("ThemeAbout")]
        public ThemeAbout_V2 taAbout = new ThemeAbout_V2();

        [XmlElement("DrawSeparatorLines")]
        public bool bDrawSeparatorLines = true;

        /// <summary>
        /// A file lacking ControlHeight loads as 24.
        /// </summary>
        [XmlElement("ControlHeight")]
        public int ControlHeight = 24;
    }
    public class ThemeAbout_V2
    {
        [XmlElement("Publisher")]
        public string strPublisher = "";

        [XmlElement("Designer")]
        public string strDesigner = "";

        [XmlElement("Website")]
        public string strWebsite = "";

        [XmlElement("Description")]
        public string strDescription = "";
    }

    /// <summary>
    /// Serialises as, for example, &lt;ThemeFont red="255" green="128"
    /// blue="0"&gt;Verdana&lt;/ThemeFont&gt;.
    /// </summary>
    public class ThemeFont_V2
    {
        [XmlAttribute("red")]
        public int nColorRed = 0;
        [XmlAttribute("green")]
        public int nColorGreen = 0;
        [XmlAttribute("blue")]
        public int nColorBlue = 0;

        /// <summary>
        /// The font name is the element's text content, not a child element.
        /// </summary>
        [XmlText]
        public string strFontName = "Verdana";
    }
}
