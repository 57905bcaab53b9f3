/*
 * Builds per-user folder paths under the roaming application-data folder. Each path is rebuilt on
 * every read by joining strings with a backslash, for example AppData plus
 * "\Dashboard_2_1\Themes". No getter creates or checks the folder.
 */
using System;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.Components
{
    public static class Directories
    {
        public static string ComponentPrefsPath
        {
            get
            {
                // All four getters repeat the Dashboard_2_1 root literally, so moving that root
                // means editing each one.
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dashboard_2_1\\ComponentPrefs";
            }
        }

        public static string ComponentsPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dashboard_2_1\\Components";
            }
        }

        public static string ImagesPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dashboard_2_1\\Images";
            }
        }

        public static string ThemesPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dashboard_2_1\\Themes";
            }
        }
    }
}
