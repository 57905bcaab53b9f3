using System.Drawing;

namespace QuaviLor.Dashboard.UI.Controls.Menus
{
    /// <summary>
    /// Define how your menu and menu items will interact
    /// </summary>
    public interface ISNPMenuBase
    {
        /// <summary>Get the background of the Active Item </summary>
        Bitmap bmpActiveBackground { get; }  
        /// <summary>Get/Set the Parent control/form for this menu</summary>
        System.Windows.Forms.Control Parent { get; set; }
        /// <summary>Get/Set the font this menu and its items will show in</summary>
        Font Font { get; set; }
        /// <summary>Get/Set the active item's background color start value</summary>
        Color StartColor { get; set; }
        /// <summary>Get/Set the active item's background color end value</summary>
        Color EndColor { get; set; }
        /// <summary>Get/Set the menu top-level item side color</summary>
        Color SideColor { get; set; }
        /// <summary>Get/Set the font color</summary>
        Color FontColor { get; set; }
        /// <summary>Will be called to create the active item background</summary>
        void CreateActiveBackground(int nItemHeight);
    }
}
