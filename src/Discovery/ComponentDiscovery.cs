/*
 * Reads a dashboard component package, given as a file path or a stream, and fills a
 * ComponentInformation struct from it. A stream is first copied into a temporary file, and the
 * path-based overload then runs on that copy, which is deleted afterwards. A file is classed by
 * searching its text for an "<InstallComponent" marker. Only files with the marker are
 * deserialized, through Pimsxml, which wraps PimsxmlSerializer and the XML-mapped PimsxmlData
 * classes. The struct is reset to defaults before the XML values are copied in, so a file without
 * the marker leaves the caller's info exactly as passed.
 */
namespace QuaviLor.Dashboard.Discovery
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Reflection;


	public static class ComponentDiscovery
	{
		/// <summary>
		/// Creates a new empty temp file with Path.GetTempFileName and returns its path. The caller
		/// owns that file and must delete it, as both stream overloads do in their finally blocks.
		/// </summary>
		private static string SaveStreamToFile(System.IO.Stream s)
		{
			// open a file for writing
			string TempFoldername = System.IO.Path.GetTempFileName();
			System.IO.FileStream fOut = new System.IO.FileStream(TempFoldername, 
				System.IO.FileMode.Create, System.IO.FileAccess.Write); 

			try
			{
				//copy input stream into byte array
				Byte[] buffer = new Byte[s.Length];
				// Reads go on until the stream ends, from wherever it stands; the stream must
				// support Length, so a non-seekable stream throws here.
				int nCopied = 0, nRead;
				while ((nRead = s.Read(buffer, nCopied, buffer.Length - nCopied)) > 0)
					nCopied += nRead;

				//save byte array into file
				fOut.Write(buffer, 0, nCopied);
			}
			finally
			{
				// Closing in finally frees the file handle even when a read throws.
				fOut.Close();
			}

			return TempFoldername;	
		}

		// Returns 2 for the XML install format, otherwise 3
		public static int GetComponentVersion(System.IO.Stream s)
		{
			// The temp copy lets the path-based overload read the data as text.
			string TempFoldername = SaveStreamToFile(s);

			try
			{
				return GetComponentVersion(TempFoldername);
			}
			finally
			{
				// Runs after the return value is computed, so the copy is removed whether the
				// check returns or throws.
				File.Delete(TempFoldername);
			}
		}

		/// <summary>
		/// Reads the whole file into one string, then returns 2 if "&lt;InstallComponent" appears
		/// anywhere in it. Any other text, including an empty file, gives 3.
		/// </summary>
		public static int GetComponentVersion(string Filename)
		{
			StreamReader sr;
			string sTemp;

			// A missing path throws FileNotFoundException with the path in its message, before any
			// reader is opened.
			bool fileExists = System.IO.File.Exists(Filename);
			if (!fileExists)
				throw new FileNotFoundException(Filename + " does not exist.");

			sr = new StreamReader(Filename);
			sTemp = sr.ReadToEnd();
			sr.Close();
			
			// This is a plain substring search, not an XML parse. A match inside a comment or
			// attribute still counts as version 2, and malformed XML is caught only later, when it
			// is deserialized.
			if (sTemp.IndexOf("<InstallComponent") == -1)
				return 3;

			return 2;
		}

		public static void GetComponentInformation(Stream s, ref ComponentInformation info)
		{
			// Same copy-then-delete pattern as GetComponentVersion(Stream), so the stream is
			// consumed from its current position.
			string TempFoldername = SaveStreamToFile(s);

			try
			{
				GetComponentInformation(TempFoldername, ref info);
			}
			finally
			{
				File.Delete(TempFoldername);
			}
		}
		
		/// <summary>
		/// The file is read twice, once here for detection and again during deserialization. For
		/// version 3, info is left as it was passed, with no defaults applied.
		/// </summary>
		public static void GetComponentInformation(String Filename, ref ComponentInformation info)
		{
			if (ComponentDiscovery.GetComponentVersion(Filename) == 2)
				GetComponentInformationV2(Filename, ref info);		
		}

		// Reads the XML information for ComponentInformation
		private static void GetComponentInformationV2(String Filename, ref ComponentInformation info)
		{
			// Deserialize runs before InitializeDefaults, so if it throws, info is left untouched.
			Pimsxml component = new Pimsxml();
			component.Deserialize(Filename);

			// The five text fields are overwritten next. InstallCategory, ComponentIcon and
			// DashboardVersion keep the values set by InitializeDefaults.
			info.InitializeDefaults();
			info.ComponentTitle = component.ComponentName;
			info.InstallDescription = component.Description;
			info.Publisher = component.Publisher;
			info.SupportEmail = component.SupportEmail;
			info.SupportUrl = component.SupportURL;
		}
	}

	/// <summary>
	/// Because this is a struct, methods take it by ref, so their changes reach the caller's
	/// variable and not a copy.
	/// </summary>
	public struct ComponentInformation
	{
		public int DashboardVersion;
		public string ComponentTitle, Publisher, SupportUrl, SupportEmail;
		public string InstallDescription, InstallCategory;


		public System.Drawing.Icon ComponentIcon;

		public void InitializeDefaults()
		{
			InstallCategory = "N/A";

			// The resource name must match the embedded icon's full manifest name exactly, or no
			// stream is found and the icon cannot be built.
			ComponentIcon = new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("QuaviLor.Dashboard.Discovery.Images.dashboard-smallicon.ico"));

			// Matches the version 2 that GetComponentVersion detects, since only that path calls
			// this method.
			DashboardVersion = 2;

			ComponentTitle = string.Empty;
			Publisher = string.Empty;
			SupportUrl = string.Empty;
			SupportEmail = string.Empty;
			InstallDescription = string.Empty;
		}
	}

	//--------------------------------------------------------------------
	//	Pimsxml
	//		Wrapper class to manage Pimsxml data types for C# based
	//		Dashboard Components
	//--------------------------------------------------------------------
	class Pimsxml
	{
		/// <summary>
		/// Each property forwards to theData, so values reflect whichever object the last
		/// Deserialize installed.
		/// </summary>
		public double Version
		{
			get{return theData.Version;}
			set{theData.Version = value;}
		}
		public string ComponentName
		{
			get{return theData.ComponentName;}
			set{theData.ComponentName = value;}
		}
		public string Publisher
		{
			get{return theData.Publisher;}
			set{theData.Publisher = value;}
		}
		public string SupportURL
		{
			get{return theData.SupportURL;}
			set{theData.SupportURL = value;}
		}
		public string SupportEmail
		{
			get{return theData.SupportEmail;}
			set{theData.SupportEmail = value;}
		}
		public string Description
		{
			get{return theData.Description;}
			set{theData.Description = value;}
		}
		public int NumberOfFiles
		{
			get
			{
				// Returns -1 for a null array, which differs from 0 for an empty one. A fresh
				// instance reports 0, because the array starts at length zero.
				if(theData.ComponentFiles.File == null)
					return -1;
				else
					return theData.ComponentFiles.File.Length;
			}
		}
		public string MainFile
		{
			get{return theData.MainFile;}
			set{theData.MainFile = value;}
		}
		public bool RestartRequired
		{
			get{return theData.RestartRequired;}
			set{theData.RestartRequired = value;}
		}

		/// <summary>
		/// Starts as a default instance, so getters work before any Deserialize. Deserialize
		/// replaces this reference rather than filling it.
		/// </summary>
		private PimsxmlData theData = new PimsxmlData();

		//--------------------------------------------------------------------
		//	Pimsxml
		//		Contructor
		//--------------------------------------------------------------------
		public Pimsxml()
		{

		}

		//--------------------------------------------------------------------
		//	Serialize
		//		Wraps PimsxmlSerializer.Serialize()
		//--------------------------------------------------------------------
		public void Serialize(string strFile)
		{
			PimsxmlSerializer.Serialize(ref theData, strFile);
		}

		//--------------------------------------------------------------------
		//	Deserialize
		//		Wraps PimsxmlSerializer.Deserialize()
		//--------------------------------------------------------------------
		public void Deserialize(string strFile)
		{
			PimsxmlSerializer.Deserialize(ref theData, strFile);
		}
	}

	//--------------------------------------------------------------------
	//	PimsxmlData
	//		Class that holds all the XML data managed by pimsxml.cs
	//--------------------------------------------------------------------
	[System.Xml.Serialization.XmlRoot("InstallComponent")]
	public class PimsxmlData
	{
		/// <summary>
		/// The serializer constructs the object before applying the XML, so these initializers
		/// stand for any attribute or element the file omits. For example, a missing version
		/// attribute reads as 3.0.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("version")]
		public double Version = 3.0;
		
		[System.Xml.Serialization.XmlElement("ComponentName")]
		public string ComponentName = "";

		[System.Xml.Serialization.XmlElement("Publisher")]
		public string Publisher = "";

		[System.Xml.Serialization.XmlElement("SupportURL")]
		public string SupportURL = "";

		[System.Xml.Serialization.XmlElement("SupportEmail")]
		public string SupportEmail = "";

		[System.Xml.Serialization.XmlElement("Description")]
		public string Description = "";

		[System.Xml.Serialization.XmlElement("ComponentFiles")]
		public ComponentFilesClass ComponentFiles = new ComponentFilesClass();

		[System.Xml.Serialization.XmlElement("MainFile")]
		public string MainFile = "";

		[System.Xml.Serialization.XmlElement("RestartRequired")]
		public bool RestartRequired = false;
	}

	//--------------------------------------------------------------------
	//	ComponentFilesClass
	//		Holds ComponentFileClass instances for use in the PimsxmlData
	//--------------------------------------------------------------------
	public class ComponentFilesClass
	{
		/// <summary>
		/// XmlElement on an array puts each File element directly under ComponentFiles, with no
		/// extra wrapper element, and each one becomes one array entry.
		/// </summary>
		[System.Xml.Serialization.XmlElement("File")]
		public ComponentFileClass[] File = new ComponentFileClass[0];
	}

	//--------------------------------------------------------------------
	//	ComponentFileClass
	//		Holds the name, directory, and data (string) of one of the
	//		files to be extracted from the Component XML file
	//--------------------------------------------------------------------
	public class ComponentFileClass
	{
		[System.Xml.Serialization.XmlAttribute("filename")]
		public string Filename = "";

		[System.Xml.Serialization.XmlAttribute("folder")]
		public string Folder = "Components";
		
		/// <summary>
		/// The file's contents are the element's text, while its filename and folder travel as
		/// attributes.
		/// </summary>
		[System.Xml.Serialization.XmlText]
		public string FileData = "";

		//--------------------------------------------------------------------
		//	ComponentFileData
		//		Default Constructor
		//--------------------------------------------------------------------
		public ComponentFileClass()
		{

		}

		//--------------------------------------------------------------------
		//	ComponentFileData
		//		Custom Constructor
		//--------------------------------------------------------------------
		public ComponentFileClass(string strFolder, string strFileData, string strFilename)
		{
			// Arguments come in the order folder, data, filename, not the order the fields are
			// declared in.
			Folder = strFolder;
			FileData = strFileData;
			Filename = strFilename;
		}
	}

	//--------------------------------------------------------------------
	//	PimsxmlSerializer
	//		Serializes PimsxmlData to and from an XML file
	//--------------------------------------------------------------------
	public class PimsxmlSerializer
	{
		//--------------------------------------------------------------------
		//	Serialize
		//		Serializes data to an XML file.
		//--------------------------------------------------------------------
		public static void Serialize(ref PimsxmlData theData, string strFile)
		{
			System.Xml.Serialization.XmlSerializer mySerializer =
				new System.Xml.Serialization.XmlSerializer(typeof(PimsxmlData));

			// The StreamWriter creates or overwrites strFile.
			System.IO.StreamWriter myWriter = new System.IO.StreamWriter(strFile);
			mySerializer.Serialize(myWriter, theData);
			myWriter.Close();
		}

		//--------------------------------------------------------------------
		//	Deserialize
		//		Deserializes data from an XML file
		//--------------------------------------------------------------------
		public static void Deserialize(ref PimsxmlData theData, string strFile)
		{
			System.Xml.Serialization.XmlSerializer mySerializer =
				new System.Xml.Serialization.XmlSerializer(typeof(PimsxmlData));

			// DTDs are ignored and no resolver is set, so a DOCTYPE is skipped rather than
			// processed and no external resource is fetched during the read.
			System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
			settings.DtdProcessing = System.Xml.DtdProcessing.Ignore;
			settings.XmlResolver = null;

			System.IO.StreamReader myReader = new System.IO.StreamReader(strFile);
			try
			{
				System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(myReader, settings);
				// The root must be InstallComponent, as set by XmlRoot, or Deserialize throws. On
				// any exception, the caller's theData keeps its previous object.
				theData = (PimsxmlData)(mySerializer.Deserialize(xmlReader));
				xmlReader.Close();
			}
			finally
			{
				// Closes the file in all cases, including when XmlReader creation or
				// deserialization fails.
				myReader.Close();
			}
		}
	}


}
