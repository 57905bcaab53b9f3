using System;
using System.IO;
using QuaviLor.Dashboard.PimsxmlCreator;

namespace Examples
{
    /// <summary>
    /// Packs the files of a component project (.pxp) into a component package (.pimsxml).
    /// Usage: PackComponent project.pxp package.pimsxml
    /// </summary>
    public static class PackComponent
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: PackComponent project.pxp package.pimsxml");
                return 1;
            }

            ProjectFile project = new ProjectFile();
            project.LoadProjectFromFile(args[0]);

            Pimsxml package = new Pimsxml();
            package.ComponentName = project.ComponentName;
            package.Publisher = project.Publisher;
            package.SupportURL = project.SupportURL;
            package.SupportEmail = project.SupportEmail;
            package.Description = project.Description;
            package.MainFile = project.MainFile;
            package.RestartRequired = project.RestartRequired;

            // The project's file paths are relative to the project file.
            string strFolder = Path.GetDirectoryName(Path.GetFullPath(args[0]));
            foreach (FileClass file in project.Files)
                package.AddFile(Path.Combine(strFolder, file.Filename), file.Folder);

            package.Serialize(args[1]);
            Console.WriteLine("Packed " + package.NumberOfFiles + " files of " + package.ComponentName + " into " + args[1]);
            return 0;
        }
    }
}
