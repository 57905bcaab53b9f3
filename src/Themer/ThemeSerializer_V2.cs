/*
 * Saves a ThemePrefs_V2 to an XML file and loads one back with XmlSerializer. Deserialize replaces
 * the caller's object through its ref parameter.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;

namespace QuaviLor.Dashboard.Themer
{
    /// <summary>
    /// Both methods close the file even when serialisation throws.
    /// </summary>
    public class ThemeSerializer_V2
    {
        public static void Serialize(ref ThemePrefs_V2 tpPrefs, string strFile)
        {
            XmlSerializer xsSer = new XmlSerializer(typeof(ThemePrefs_V2));
            // Creates the file or overwrites an existing one.
            StreamWriter sw = new StreamWriter(strFile);
            try
            {
                xsSer.Serialize(sw, tpPrefs);
            }
            finally
            {
                sw.Close();
            }
        }
        public static void Deserialize(ref ThemePrefs_V2 tpPrefs, string strFile)
        {
            XmlSerializer xds = new XmlSerializer(typeof(ThemePrefs_V2));
            StreamReader sr = new StreamReader(strFile);
            try
            {
                // tpPrefs is assigned only on success, so after a failed load the caller keeps its
                // previous object.
                tpPrefs = (ThemePrefs_V2)xds.Deserialize(sr);
            }
            catch (InvalidOperationException)
            {
                // Malformed XML surfaces as InvalidOperationException and is rethrown with this
                // message. A missing file fails at the StreamReader above and propagates
                // unchanged.
                throw new DashboardThemeException("The theme file could not be loaded.");
            }
            finally
            {
                sr.Close();
            }
        }
    }
}
