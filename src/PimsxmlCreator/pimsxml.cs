using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections;
using System.Windows.Forms;
namespace QuaviLor.Dashboard.PimsxmlCreator
{
    /// <summary>
    /// This class creates and reads PIMSXML component data
    /// </summary>
    public class Pimsxml
    {
        #region Properties
        public double Version
        {
            get
            {
                return theData.Version;
            }
            set
            {
                theData.Version = value;
            }
        }

        public string ComponentName
        {
            get
            {
                return theData.ComponentName;
            }
            set
            {
                theData.ComponentName = value;
            }
        }

        public string Publisher
        {
            get
            {
                return theData.Publisher;
            }
            set
            {
                theData.Publisher = value;
            }
        }
        
        public string SupportURL
        {
            get
            {
                return theData.SupportURL;
            }
            set
            {
                theData.SupportURL = value;
            }
        }

        public string SupportEmail
        {
            get
            {
                return theData.SupportEmail;
            }
            set
            {
                theData.SupportEmail = value;
            }
        }

        public string Description
        {
            get
            {
                return theData.Description;
            }
            set
            {
                theData.Description = value;
            }
        }

        public int NumberOfFiles
        {
            get
            {
                // A null array gives -1 rather than 0 so callers can tell an unset list from an
                // empty one; a freshly built object starts with an empty array and gives 0.
                if (theData.ComponentFiles.File == null) return -1;
                else return theData.ComponentFiles.File.Length;
            }
        }

        public string MainFile
        {
            get
            {
                return theData.MainFile;
            }
            set
            {
                theData.MainFile = value;
            }
        }
        
        public bool RestartRequired
        {
            get
            {
                return theData.RestartRequired;
            }
            set
            {
                theData.RestartRequired = value;
            }
        }
        #endregion Properties

        #region Globals
        /// <summary>
        /// Internal data storage class
        /// </summary>
        private PimsxmlData theData = new PimsxmlData();
        #endregion Globals

        #region Methods
        /// <summary>
        /// Default Constructor
        /// </summary>
        public Pimsxml()
        {
        }

        /// <summary>
        /// Saves this object to disk
        /// </summary>
        /// <param name="strFile">Path to file to save to</param>
        public void Serialize(string strFile)
        {
            // theData is passed by reference so the serializer could replace it; Serialize only
            // reads it.
            PimsxmlSerializer.Serialize(ref theData, strFile);
        }

        /// <summary>
        /// Loads this object from disk
        /// </summary>
        /// <param name="strFile">Path to the file to load</param>
        public void Deserialize(string strFile)
        {
            // Deserialize swaps in a whole new data object, so any earlier AddFile or property
            // changes are dropped.
            PimsxmlSerializer.Deserialize(ref theData, strFile);
        }

        /// <summary>
        /// Adds a file to the dynamic part of the object
        /// This file gets installed in the default "Components" folder
        /// </summary>
        /// <param name="FilePath">Path to the file to add</param>
        public void AddFile(string FilePath)
        {
            AddFile(FilePath, "Components");
        }

        /// <summary>
        /// Adds a file to the dynamic part of the object
        /// </summary>
        /// <param name="FilePath">Path to the file to add</param>
        /// <param name="Folder">Relative path to the folder to install in</param>
        public void AddFile(string FilePath, string Folder)
        {
            // The whole file is read into one in-memory buffer, so the file size has to fit in an
            // Int32 or Convert.ToInt32 below throws an OverflowException.
            FileStream theFile = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
            FileInfo theInfo = new FileInfo(FilePath);
            byte[] byteFileData = new byte[theInfo.Length];
            try
            {
                theFile.Read(byteFileData, 0, Convert.ToInt32(theInfo.Length));
            }
            finally
            {
                theFile.Close();
            }
            // The bytes are stored as Base64 text so they can sit in the XML text of a File
            // element; each 3 bytes become 4 characters, so a 300 byte file adds 400 characters to
            // the package.
            string strFileData = Convert.ToBase64String(byteFileData);
            // The array is rebuilt with one more slot on each add because XmlSerializer needs a
            // plain array for the repeated File elements; adding the same path twice stores two
            // entries.
            ArrayList theList = new ArrayList();
            if (theData.ComponentFiles.File != null)
                for (int i = 0; i < theData.ComponentFiles.File.Length; i++)
                {
                    theList.Add(theData.ComponentFiles.File[i]);
                }
            // Only the bare file name is kept, so two files with the same name from different
            // folders end up as separate entries that share one name.
            theList.Add(new ComponentFileClass(Folder, strFileData, Path.GetFileName(FilePath)));            
            theData.ComponentFiles.File = new ComponentFileClass[theList.Count];
            for (int i = 0; i < theList.Count; i++)
            {
                theData.ComponentFiles.File[i] = (ComponentFileClass)theList[i];
            }
        }

        /// <summary>
        /// Re-saves a file to disk
        /// </summary>
        /// <param name="FilePath">The path to save to</param>
        /// <param name="Index">The index of the stored file to save</param>
        public void SaveFile(string FilePath, int Index)
        {
            if (theData.ComponentFiles.File == null) return;
            // An index past the end returns quietly and writes nothing; a negative index is not
            // checked here and fails when the array is read.
            if (Index > theData.ComponentFiles.File.Length - 1) return;
            string strFileData = theData.ComponentFiles.File[Index].FileData;
            byte[] byteFileData = Convert.FromBase64String(strFileData);
            // FileMode.Create overwrites an existing file at the target path without asking.
            FileStream theFile = new FileStream(FilePath, FileMode.Create, FileAccess.Write);
            try
            {
                theFile.Write(byteFileData, 0, byteFileData.Length);
            }
            finally
            {
                theFile.Close();
            }
        }

        /// <summary>
        /// Gets the loaded file name
        /// </summary>
        public string GetFileName(int Index)
        {
            // Unlike SaveFile, there is no range check here, so a bad index throws.
            return theData.ComponentFiles.File[Index].Filename;
        }

        /// <summary>
        /// Gets the loaded file folder
        /// </summary>
        public string GetFileFolder(int Index)
        {
            return theData.ComponentFiles.File[Index].Folder;
        }

        #endregion Methods
    }

    #region Pimsxml Definition
    /// <summary>
    /// Static class structure for pimsxml component files
    /// </summary>
    [XmlRoot("InstallComponent")]
    public class PimsxmlData
    {
        #region Fields
        /// <summary>
        /// The version is written as an attribute of the root element; a new object starts at 3.0.
        /// </summary>
        [XmlAttribute("version")]
        public double Version = 3.0;
        [XmlElement("ComponentName")]
        public string ComponentName = "";
        [XmlElement("Publisher")]
        public string Publisher = "";
        [XmlElement("SupportURL")]
        public string SupportURL = "";
        [XmlElement("SupportEmail")]
        public string SupportEmail = "";
        [XmlElement("Description")]
        public string Description = "";
        /// <summary>
        /// The files are nested inside a ComponentFiles wrapper element, while the project format
        /// lists its File elements directly under the root.
        /// </summary>
        [XmlElement("ComponentFiles")]
        public ComponentFilesClass ComponentFiles = new ComponentFilesClass();
        [XmlElement("MainFile")]
        public string MainFile = "";
        [XmlElement("RestartRequired")]
        public bool RestartRequired = false;
        #endregion Fields
    }
    /// <summary>
    /// Class to store the array of embedded files
    /// </summary>
    public class ComponentFilesClass
    {
        /// <summary>
        /// File definition space
        /// </summary>
        [XmlElement("File")]
        public ComponentFileClass[] File = new ComponentFileClass[0];
    }

    /// <summary>
    /// Stores an Embedded File
    /// </summary>
    public class ComponentFileClass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ComponentFileClass()
        {
        }

        /// <summary>
        /// Loaded Constructor
        /// </summary>
        /// <param name="strFolder">Folder this file should be stored in</param>
        /// <param name="strFileData">Serialized File Data</param>
        /// <param name="strFilename">File name</param>
        public ComponentFileClass(string strFolder, string strFileData, string strFilename)
        {
            Folder = strFolder;
            FileData = strFileData;
            Filename = strFilename;
        }
        // there are 3 variables that should ever appear in here

        [XmlAttribute("filename")]
        public string Filename = "";

        /// <summary>
        /// A file with no folder attribute in the XML installs to "Components".
        /// </summary>
        [XmlAttribute("folder")]
        public string Folder = "Components";

        /// <summary>
        /// The Base64 content is the element's text, with the name and folder kept as attributes.
        /// </summary>
        [XmlText]
        public string FileData = "";
    }

    /// <summary>
    /// Serializes and Deserializes the original pimsxml data structure
    /// </summary>
    public class PimsxmlSerializer
    {
        /// <summary>
        /// Saves the PimsxmlData class to disk
        /// </summary>
        /// <param name="theData">theData object</param>
        /// <param name="strFile">Path to file to save to</param>
        public static void Serialize(ref PimsxmlData theData, string strFile)
        {
            XmlSerializer WriteData = new XmlSerializer(typeof(PimsxmlData));
            StreamWriter myStream = new StreamWriter(strFile);
            try
            {
                WriteData.Serialize(myStream, theData);
            }
            finally
            {
                myStream.Close();
            }
        }

        /// <summary>
        /// Loads a pixmlxml file
        /// </summary>
        /// <param name="theData">theData object</param>
        /// <param name="strFile">Path to the file to load</param>
        public static void Deserialize(ref PimsxmlData theData, string strFile)
        {
            XmlSerializer ReadData = new XmlSerializer(typeof(PimsxmlData));
            StreamReader myStream = new StreamReader(strFile);
            try
            {
                // The loaded object replaces the caller's reference completely; fields that are
                // missing from the XML keep the default values set in PimsxmlData.
                theData = (PimsxmlData)ReadData.Deserialize(myStream);
            }
            finally
            {
                myStream.Close();
            }
        }
    }
    #endregion Pimsxml Serialization Structure

    #region Pimsxml Project Definition
    /// <summary>
    /// Class for creating, saves and opening a source files
    /// </summary>
    public class ProjectFile
    {
        #region Properties
        public bool IsDirty
        {
            get
            {
                return bIsDirty;
            }
        }

        public string ComponentName
        {
            get
            {
                return theData.ComponentName;
            }
            set
            {
                theData.ComponentName = value;
                bIsDirty = true;
            }
        }

        public string Publisher
        {
            get
            {
                return theData.Publisher;
            }
            set
            {
                theData.Publisher = value;
                bIsDirty = true;
            }
        }

        public string SupportURL
        {
            get
            {
                return theData.SupportURL;
            }
            set
            {
                theData.SupportURL = value;
                bIsDirty = true;
            }
        }

        public string SupportEmail
        {
            get
            {
                return theData.SupportEmail;
            }
            set
            {
                theData.SupportEmail = value;
                bIsDirty = true;
            }
        }
        public string Description
        {
            get
            {
                return theData.Description;
            }
            set
            {
                theData.Description = value;
                bIsDirty = true;
            }
        }

        public bool RestartRequired
        {
            get
            {
                return theData.RestartRequired;
            }
            set
            {
                theData.RestartRequired = value;
                bIsDirty = true;
            }
        }

        /// <summary>
        /// Files gives out the live array, so changes to the items skip dirty tracking; the setter
        /// ignores what it is given.
        /// </summary>
        public FileClass[] Files
        {
            get
            {
                return theData.File;
            }
            set
            {
            }
        }

        public string ProjectFilePath
        {
            get
            {
                return strProjectFile;
            }
        }

        public string MainFile
        {
            get
            {
                return theData.MainFile;
            }
            set
            {
                theData.MainFile = value;
                bIsDirty = true;
            }
        }
        #endregion Properties

        #region Globals
        /// <summary>
        /// Has this object changed
        /// </summary>
        bool bIsDirty = false;

        /// <summary>
        /// The position of the file
        /// </summary>
        string strProjectFile = "";

        ProjectFileData theData = new ProjectFileData();
        #endregion Globals

        #region Methods
        public ProjectFile()
        {
        }

        /// <summary>
        /// Move to the default state of no project open
        /// </summary>
        public void ClearProject()
        {
            // The dirty flag is reset because an empty project has nothing left to save.
            bIsDirty = false;
            strProjectFile = "";
            theData = new ProjectFileData();
        }

        /// <summary>
        /// Load a new project file without checking for unsaved changes
        /// </summary>
        public void LoadProject()
        {
            OpenFileDialog theDialog = new OpenFileDialog();
            theDialog.Title = "Open a Project";
            theDialog.Multiselect = false;
            theDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            theDialog.Filter = "Pimsxml Projects|*.pxp";
            // A cancelled dialog leaves the current project and its dirty state as they were.
            if (theDialog.ShowDialog() == DialogResult.OK)
            {
                ProjectFileSerializer.Deserialize(ref theData, theDialog.FileName);
                strProjectFile = theDialog.FileName;
                bIsDirty = false;
            }            
        }

        /// <summary>
        /// Load a new project file without checking for unsaved changes
        /// </summary>
        public void LoadProjectFromFile(string Filepath)
        {
            // A path that does not exist is skipped quietly, so the caller cannot tell a missing
            // file from a successful load.
            if (File.Exists(Filepath))
            {
                ProjectFileSerializer.Deserialize(ref theData, Filepath);
                strProjectFile = Filepath;
                bIsDirty = false;                
            }
        }

        /// <summary>
        /// Save the project file
        /// </summary>
        public void SaveProject()
        {
            SaveProject(false);
        }

        /// <summary>
        /// Save the project file with the option to perform a Save As
        /// </summary>
        /// <param name="bShowDialog">Should a save dialog be shown</param>
        public void SaveProject(bool bShowDialog)
        {
            // A project with no path yet always goes through the dialog, so the first save acts as
            // Save As.
            if (strProjectFile == "" | bShowDialog)
            {
                SaveFileDialog theDialog = new SaveFileDialog();
                theDialog.Title = "Save This Project";
                theDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                theDialog.Filter = "Pimsxml Projects|*.pxp";
                theDialog.OverwritePrompt = true;
                // If the dialog is cancelled, the path and dirty flag stay the same and nothing is
                // written.
                if (theDialog.ShowDialog() == DialogResult.OK)
                {
                    ProjectFileSerializer.Serialize(ref theData, theDialog.FileName);
                    strProjectFile = theDialog.FileName;
                    bIsDirty = false;
                }
            }
            else
            {
                // The file is overwritten in place with no prompt.
                ProjectFileSerializer.Serialize(ref theData, strProjectFile);
                bIsDirty = false;
            }
        }

        /// <summary>
        /// Adds a file with a default install location of the "Components" folder
        /// </summary>
        /// <param name="FilePath">Path to the file</param>
        public void AddFile(string FilePath)
        {
            AddFile(FilePath, "Components");
        }

        /// <summary>
        /// Adds a file to the installer project
        /// This function allows the folder the file is installed in to be changed
        /// </summary>
        /// <param name="FilePath">Path to the file to add</param>
        /// <param name="Folder">Folder to install the path to</param>
        public void AddFile(string FilePath, string Folder)
        {
            ArrayList theList = new ArrayList();
            if (theData.File != null)
                for (int i = 0; i < theData.File.Length; i++)
                {
                    theList.Add(theData.File[i]);
                }
            // Paths are stored exactly as given, so duplicates are allowed and a later RemoveFile
            // takes out every copy at once.
            theList.Add(new FileClass(FilePath, Folder));
            theData.File = new FileClass[theList.Count];
            for (int i = 0; i < theList.Count; i++)
            {
                theData.File[i] = (FileClass)theList[i];
            }
            bIsDirty = true;
        }

        /// <summary>
        /// Removes a file from the project file
        /// </summary>
        /// <param name="FilePath">The file to remove</param>
        public  void RemoveFile(string FilePath)
        {
            ArrayList theList = new ArrayList();
            if (theData.File == null) return;
            for (int i = 0; i < theData.File.Length; i++)
            {
                // The match is an exact, case-sensitive string comparison against the stored path.
                if (theData.File[i].Filename != FilePath)
                {
                    theList.Add(theData.File[i]);
                }
            }
            theData.File = new FileClass[theList.Count];
            for (int i = 0; i < theList.Count; i++)
            {
                theData.File[i] = (FileClass)theList[i];
            }
            // The project is marked dirty even when no entry matched.
            bIsDirty = true;
        }

        /// <summary>
        /// Removes all the files from the file
        /// </summary>
        public  void ClearFiles()
        {
            // An empty array is used here instead of null, so the project file still writes
            // cleanly and later adds start from zero.
            theData.File = new FileClass[0];
            bIsDirty = true;
        }
        #endregion Methods
    }
    #endregion Project File Definition

    #region Project File Serialization
    /// <summary>
    /// Stores the project data in the Project (.PXP) file
    /// </summary>
    [XmlRoot("PimsxmlProject")]
    public class ProjectFileData
    {
        [XmlElement("ComponentName")]
        public string ComponentName = "";
        [XmlElement("Publisher")]
        public string Publisher = "";
        [XmlElement("SupportURL")]
        public string SupportURL = "";
        [XmlElement("SupportEmail")]
        public string SupportEmail = "";
        [XmlElement("Description")]
        public string Description = "";
        [XmlElement("MainFile")]
        public string MainFile = "";
        /// <summary>
        /// The File elements repeat directly under the root; an empty array writes no elements at
        /// all.
        /// </summary>
        [XmlElement("File")]
        public FileClass[] File = new FileClass[0];
        [XmlElement("RestartRequired")]
        public bool RestartRequired = false;
    }

    /// <summary>
    /// Defines the structure of a file object
    /// </summary>
    public class FileClass
    {
        public FileClass()
        {
        }

        public FileClass(string strFilename, string strFolder)
        {
            Folder = strFolder;
            Filename = strFilename;
        }

        /// <summary>
        /// A file made with this constructor keeps the default "Components" folder.
        /// </summary>
        public FileClass(string strFilename)
        {            
            Filename = strFilename;
        }

        [XmlAttribute("folder")]
        public string Folder = "Components";

        /// <summary>
        /// The path is stored as element text, with the install folder kept as an attribute.
        /// </summary>
        [XmlText]
        public string Filename = "";
    }

    /// <summary>
    /// Loads and Saves a project file from disk
    /// </summary>
    class ProjectFileSerializer
    {
        /// <summary>
        /// Serialize the Project File
        /// </summary>
        /// <param name="theData">Reference to the project file</param>
        /// <param name="ProjectFile">Path to the project file to save</param>
        public static void Serialize(ref ProjectFileData theData, string ProjectFile)
        {
            XmlSerializer WriteData = new XmlSerializer(typeof(ProjectFileData));
            // StreamWriter creates or overwrites the target file.
            StreamWriter myStream = new StreamWriter(ProjectFile);
            try
            {
                WriteData.Serialize(myStream, theData);
            }
            finally
            {
                myStream.Close();
            }
        }

        /// <summary>
        /// Deserializes the Project File
        /// </summary>
        /// <param name="theData">Reference to the destination object</param>
        /// <param name="ProjectFile">Path to the file to load</param>
        public static void Deserialize(ref ProjectFileData theData, string ProjectFile)
        {
            XmlSerializer ReadData = new XmlSerializer(typeof(ProjectFileData));
            StreamReader myStream = new StreamReader(ProjectFile);
            try
            {
                // The loaded object replaces the one held by the caller.
                theData = (ProjectFileData)ReadData.Deserialize(myStream);
            }
            finally
            {
                myStream.Close();
            }
        }
    }
    #endregion Project File Serialization
}
