using System;
using System.IO;
using System.Windows.Forms;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.PimsxmlCreator;
using QuaviLor.Dashboard.UI;

namespace QuaviLor.Dashboard.Installer
{
    /// <summary>
    /// Installs a component package (.pimsxml) and tells the running main window how it went,
    /// with the messages MainForm.WndProc handles.
    /// </summary>
    public static class ComponentInstall
    {
        /// <summary>
        /// The package whose install found a file in use; a restart retries it with
        /// /tryagaininstall.
        /// </summary>
        public static string InstallingComponent = "";

        /// <summary>
        /// Writes the package's files into the Components and Images folders, the .extra marker
        /// of its main file, and a preferences entry at the end unless its main file is listed
        /// already, then tells the main window: 1024 done (LParam 1: restart needed), 1025 a
        /// file in use, 1026 failed. With no main window yet it tells nothing.
        /// </summary>
        public static void Install(string strPackage)
        {
            int nMessage = 1024;
            int nRestart = 0;
            try
            {
                Pimsxml package = new Pimsxml();
                package.Deserialize(strPackage);

                // The main file of a loaded component cannot be overwritten while the bar runs.
                foreach (IComponentInterface loaded in ComponentWrangler._components)
                    if (loaded.ComponentMainFile == package.MainFile)
                        throw new IOException(package.MainFile + " is in use.");

                PrefsComponent component = new PrefsComponent(package.ComponentName, package.MainFile, PinLocation.None, false);
                for (int i = 0; i < package.NumberOfFiles; i++)
                {
                    DependencyFolder folder = package.GetFileFolder(i) == "Images" ? DependencyFolder.Images : DependencyFolder.Components;
                    string strFolder = folder == DependencyFolder.Images ? Core.ImagesPath : Core.ComponentsPath;
                    package.SaveFile(Path.Combine(strFolder, package.GetFileName(i)), i);
                    component.AddDependency(package.GetFileName(i), folder);
                }
                File.Create(Path.Combine(Core.ComponentsPath, package.MainFile + ".extra")).Close();
                // A dependency too, so that uninstall, upload and download carry it along.
                component.AddDependency(package.MainFile + ".extra", DependencyFolder.Components);

                if (Core.Preferences.FindComponentByFileName(package.MainFile) == null)
                {
                    Core.Preferences.AddComponent(component);
                    Core.SerializePrefs();
                }
                if (package.RestartRequired)
                    nRestart = 1;
            }
            catch (IOException)
            {
                nMessage = 1025;
                InstallingComponent = strPackage;
            }
            catch (Exception)
            {
                nMessage = 1026;
            }

            // Handed to the window's own message target, as SendMessage does within a process.
            foreach (Form form in Application.OpenForms)
                if (form is MainForm)
                {
                    Message message = Message.Create(form.Handle, nMessage, IntPtr.Zero, (IntPtr)nRestart);
                    form.WindowTarget.OnMessage(ref message);
                    break;
                }
        }
    }
}
