/*
 * Keeps the dashboard's user preferences and its list of pinned components, each with the files it
 * depends on, and saves them as prefs.xml in the per-user application data folder.
 * Core.Preferences loads the settings lazily on first use. PrefsClass forwards its members to an
 * inner object, which PrefsSerializer replaces wholesale on each load. One flag, UseRemotePrefs,
 * bypasses the XML and lives in the current user's registry. GenericWrangler shows a progress form
 * on its own thread and lets a caller block until about one second after it starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviLor.Dashboard
{
	/// <summary>
	/// Every member except UseRemotePrefs reads or writes the current _prefs instance. Deserialize
	/// swaps that instance for a new one, so callers should hold a reference to PrefsClass, not to
	/// the inner object.
	/// </summary>
	public class PrefsClass
	{
		#region PrefsClass Properties
		public bool StartWithWindows
		{
			get
			{
				return _prefs.StartWithWindows;
			}
			set
			{
				_prefs.StartWithWindows = value;
			}
		}
		public bool ShowSplash
		{
			get
			{
				return _prefs.ShowSplash;
			}
			set
			{
				_prefs.ShowSplash = value;
			}
		}
		public string UpdateServer
		{
			get
			{
				return _prefs.UpdateServer;
			}
			set
			{
				_prefs.UpdateServer = value;
			}
		}
		public ScreenSide ScreenSide
		{
			get
			{
				return _prefs.Side;
			}
			set
			{
				_prefs.Side = value;
			}
		}
		public string CurrentTheme
		{
			get
			{
				return _prefs.CurrentTheme;
			}
			set
			{
				_prefs.CurrentTheme = value;
			}
		}
		public bool AutoHide
		{
			get
			{
				return _prefs.AutoHide;
			}
			set
			{
				_prefs.AutoHide = value;
			}
		}
		public bool CheckForUpdates
		{
			get
			{
				return _prefs.CheckForUpdates;
			}
			set
			{
				_prefs.CheckForUpdates = value;
			}
		}
		public bool ShowSystemButtons
		{
			get
			{
				return _prefs.ShowSystemButtons;
			}
			set
			{
				_prefs.ShowSystemButtons = value;
			}
		}
		public bool AlwaysOnTop
		{
			get
			{
				return _prefs.AlwaysOnTop;
			}
			set
			{
				_prefs.AlwaysOnTop = value;
			}
		}
		public string DockScreen
		{
			get
			{
				return _prefs.DockScreen;
			}
			set
			{
				_prefs.DockScreen = value;
			}
		}
		public bool AllowComponentAnim
		{
			get
			{
				return _prefs.AllowComponentAnim;
			}
			set
			{
				_prefs.AllowComponentAnim = value;
			}
		}
		public bool MiniMode
		{
			get
			{
				return _prefs.MiniMode;
			}
			set
			{
				_prefs.MiniMode = value;
			}
		}
		/// <summary>
		/// Read from the registry on every access rather than from prefs.xml. The getter creates
		/// the key if needed and, when the value is absent, writes "false" so later reads find it.
		/// Only the exact string "true" yields true; "True" or any other text reads as false.
		/// </summary>
		public bool UseRemotePrefs
		{
			get
			{
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\QuaviLor Productions\Dashboard");
				object val = key.GetValue("UseRemotePrefs");
				if (val == null)
				{
					key.SetValue("UseRemotePrefs", "false");
					key.Close();
					return false;
				}
				key.Close();
				if (val.ToString() == "true")
					return true;
				else
					return false;
			}
			set
			{
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\QuaviLor Productions\Dashboard");
				if (value == true)
					key.SetValue("UseRemotePrefs", "true");
				else
					key.SetValue("UseRemotePrefs", "false");
				key.Close();
			}
		}
		public int Count
		{
			get
			{
				return _prefs.Count;
			}
		}
		public PrefsComponent this[int index]
		{
			get
			{
				return _prefs[index];
			}
			set
			{
				_prefs[index] = value;
			}
		}
		#endregion
		/// <summary>
		/// Passed by ref to PrefsSerializer, which assigns a freshly deserialized object here, so
		/// this field must stay writable.
		/// </summary>
		InnerPrefsClass _prefs = new InnerPrefsClass();
		public PrefsClass()
		{
		}
		public void ClearComponents()
		{
			_prefs.ClearComponents();
		}
		public void Serialize()
		{
			PrefsSerializer.Serialize(ref _prefs);
		}
		public void Deserialize()
		{
			PrefsSerializer.Deserialize(ref _prefs);
		}
		public void AddComponent(PrefsComponent component)
		{
			_prefs.AddComponent(component);
		}
		public void AddComponent(string Name, string MainFile, PinLocation pinLocation, bool Minimized)
		{
			_prefs.AddComponent(Name, MainFile, pinLocation, Minimized);
		}
		public void RemoveComponent(string name)
		{
			_prefs.RemoveComponent(name);
		}
		public void RemoveComponentWithFileName(string fileName)
		{
			_prefs.RemoveComponentWithFileName(fileName);
		}
		public PrefsComponent FindComponentByName(string name)
		{
			return _prefs.FindComponentByName(name);
		}
		public PrefsComponent FindComponentByFileName(string fileName)
		{
			return _prefs.FindComponentByFileName(fileName);
		}
		public PrefsComponent FindComponentByDependency(string fileName)
		{
			return _prefs.FindComponentByDependency(fileName);
		}
		public void RearrangeComponents(PinLocation location, string[] fileNames)
		{
			_prefs.RearrangeComponents(location, fileNames);
		}
		/// <summary>
		/// Flattens the dependencies of every component in list order, e.g. components with 2 and 1
		/// dependencies give an array of 3. A file shared by two components appears twice, and no
		/// components gives an empty array, not null.
		/// </summary>
		public PrefsComponentDependency[] GetAllDependencies()
		{
			List<PrefsComponentDependency> allDependencies = new List<PrefsComponentDependency>();
			for (int i = 0; i < _prefs.Count; i++)
				for (int j = 0; j < _prefs[i].Count; j++)
					allDependencies.Add(_prefs[i][j]);
			return allDependencies.ToArray();
		}
	}
	/// <summary>
	/// Both methods use the fixed path AppDataPath\prefs.xml. StreamWriter does not create missing
	/// directories, so the AppDataPath folder must already exist before either method runs.
	/// </summary>
	public static class PrefsSerializer
	{
		/// <summary>
		/// Overwrites prefs.xml completely with the given object. The finally block closes the
		/// writer even when serialization throws, which can leave a partly written file.
		/// </summary>
		public static void Serialize(ref InnerPrefsClass data)
		{
			XmlSerializer ser = new XmlSerializer(typeof(InnerPrefsClass));
			StreamWriter wr = new StreamWriter(Core.AppDataPath + Path.DirectorySeparatorChar + "prefs.xml");
			try
			{
				ser.Serialize(wr, data);
			}
			finally
			{
				wr.Close();
			}
		}
		/// <summary>
		/// On first run there is no file, so the current in-memory defaults are written first and
		/// then read back. The result replaces the caller's object through the ref parameter; a
		/// malformed file throws from Deserialize and leaves data unchanged.
		/// </summary>
		public static void Deserialize(ref InnerPrefsClass data)
		{
			if (!File.Exists(Core.AppDataPath + Path.DirectorySeparatorChar + "prefs.xml"))
				Serialize(ref data);
			XmlSerializer ser = new XmlSerializer(typeof(InnerPrefsClass));
			StreamReader rd = new StreamReader(Core.AppDataPath + Path.DirectorySeparatorChar + "prefs.xml");
			try
			{
				data = (InnerPrefsClass)ser.Deserialize(rd);
			}
			finally
			{
				rd.Close();
			}
		}
	}
	public class PrefsComponent
	{
		#region PrefsClass stuff
		/// <summary>
		/// This is the name of the component.
		/// </summary>
		[XmlElement("ComponentName")]
		public string ComponentName = "";
		/// <summary>
		/// This is the main file that this component points to.
		/// </summary>
		[XmlElement("ComponentMainFile")]
		public string ComponentMainFile = "";
		/// <summary>
		/// This is whether or not this component is minimized.
		/// </summary>
		[XmlElement("Minimized")]
		public bool Minimized = false;
		/// <summary>
		/// This states where to pin this component (top/bottom).
		/// </summary>
		[XmlElement("PinLocation")]
		public PinLocation PinLocation = PinLocation.None;
		/// <summary>
		/// The real store for dependencies. Count, the indexer and the Dependencies array property
		/// are all views over this list.
		/// </summary>
		private List<PrefsComponentDependency> _depends = new List<PrefsComponentDependency>();
		[XmlIgnore()]
		public int Count
		{
			get
			{
				return _depends.Count;
			}
		}
		[XmlIgnore()]
		public PrefsComponentDependency this[int index]
		{
			get
			{
				return _depends[index];
			}
			set
			{
				_depends[index] = value;
			}
		}
		#endregion
		#region Constructors
		public PrefsComponent()
		{
		}
		public PrefsComponent(string Name, string MainFile, PinLocation pinLocation, bool Minimized)
		{
			ComponentName = Name;
			ComponentMainFile = MainFile;
			this.PinLocation = pinLocation;
			this.Minimized = Minimized;
		}
		#endregion
		public void AddDependency(PrefsComponentDependency newDepend)
		{
			_depends.Add(newDepend);
		}
		public void AddDependency(string Filename, DependencyFolder Folder)
		{
			_depends.Add(new PrefsComponentDependency(Filename, Folder));
		}
		/// <summary>
		/// Removes only the first entry whose FileName matches exactly (case-sensitive); later
		/// duplicates stay, and no match is a silent no-op.
		/// </summary>
		public void RemoveDependency(string fileName)
		{
			for (int i = 0; i < _depends.Count; i++)
			{
				if (_depends[i].FileName == fileName)
				{
					_depends.RemoveAt(i);
					return;
				}
			}
		}
		/// <summary>
		/// Returns the first exact match or null, so callers must check for null.
		/// </summary>
		public PrefsComponentDependency FindDependency(string fileName)
		{
			for (int i = 0; i < _depends.Count; i++)
				if (_depends[i].FileName == fileName)
					return _depends[i];
			return null;
		}
		#region PrefsClass stuff
		/// <summary>
		/// This is all the dependencies the PrefsComponent has. This is
		/// serialized for this component.
		/// </summary>
		[XmlElement("Dependency")]
		public PrefsComponentDependency[] Dependencies
		{
			// Returning null for an empty list makes XmlSerializer write no Dependency elements at
			// all, rather than an empty element.
			get
			{
				if (_depends.Count == 0)
					return null;
				return _depends.ToArray();
			}
			// Clears first, so an assignment replaces the list rather than appending; null or an
			// empty array leaves the component with no dependencies.
			set
			{
				_depends.Clear();
				if (value == null)
					return;
				if (value.Length == 0)
					return;
				_depends.AddRange(value);
			}
		}
		#endregion
	}
	/// <summary>
	/// Serialized as attributes on each Dependency element. A missing folder attribute leaves the
	/// default Components.
	/// </summary>
	public class PrefsComponentDependency
	{
		#region PrefsClass stuff
		/// <summary>
		/// This is the filename of the dependency.
		/// </summary>
		[XmlAttribute("filename")]
		public string FileName = "";
		/// <summary>
		/// This states where the file is stored.
		/// </summary>
		[XmlAttribute("folder")]
		public DependencyFolder Folder = DependencyFolder.Components;
		#endregion
		#region Constructors
		public PrefsComponentDependency()
		{
		}
		public PrefsComponentDependency(string Filename, DependencyFolder Folder)
		{
			this.FileName = Filename;
			this.Folder = Folder;
		}
		#endregion
	}
	/// <summary>
	/// The constructor starts a thread that shows the given form modally, so that thread stays
	/// blocked in ShowDialog until the form closes. SetProgress, SetText and CloseForm are called
	/// from other threads and forward straight to the form.
	/// </summary>
	public class GenericWrangler
	{
		private ManualResetEvent _event = new ManualResetEvent(false);
		private WranglerForm _form = null;
		public GenericWrangler(WranglerForm wranglerForm)
		{
			_form = wranglerForm;
			Thread thr = new Thread(new ThreadStart(CreateForm));
			thr.Start();
		}
		/// <summary>
		/// Blocks until the one-shot timer fires, about one second after CreateForm started it. It
		/// returns at once on later calls because the event is never reset.
		/// </summary>
		public void WaitForEvent()
		{
			_event.WaitOne();
		}
		public void CreateForm()
		{
			_form.TopMost = true;
			// AutoReset false makes the timer fire once. Its handler disposes it and signals
			// _event, releasing WaitForEvent.
			System.Timers.Timer t = new System.Timers.Timer();
			t.Interval = 1000;
			t.AutoReset = false;
			t.Elapsed += new System.Timers.ElapsedEventHandler(t_Elapsed);
			t.Start();
			_form.ShowDialog();
		}
		private void t_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			((System.Timers.Timer)sender).Dispose();
			_event.Set();
		}
		public void SetProgress(int Max, int Current)
		{
			if (_form != null)
				_form.SetProgress(Max, Current);
		}
		public void SetText(string Text)
		{
			if (_form != null)
				_form.SetText(Text);
		}
		public void CloseForm()
		{
			if (_form != null)
				_form.CloseForm();
		}
	}
	public static class Core
	{
		private static PrefsClass _prefs = null;
		/// <summary>
		/// Loads from disk only on first access; later reads return the same cached object,
		/// including unsaved changes.
		/// </summary>
		public static PrefsClass Preferences
		{
			get
			{
				if (_prefs == null)
				{
					_prefs = new PrefsClass();
					_prefs.Deserialize();
				}
				return _prefs;
			}
		}
		/// <summary>
		/// Always rereads the file into a new PrefsClass, discarding any changes not yet saved.
		/// References taken earlier through Preferences keep the old object.
		/// </summary>
		public static void DeserializePrefs()
		{
			_prefs = new PrefsClass();
			_prefs.Deserialize();
		}
		/// <summary>
		/// If nothing has been loaded yet, the file is read first so that saving writes the stored
		/// settings back rather than overwriting them with defaults.
		/// </summary>
		public static void SerializePrefs()
		{
			if (_prefs == null)
			{
				_prefs = new PrefsClass();
				_prefs.Deserialize();
			}
			_prefs.Serialize();
		}
		public static DateTime ExpiryDate
		{
			get
			{
				return new DateTime(2007, 2, 1);
			}
		}
		public static string AppDataPath
		{
			get
			{
				// Every other path under the Dashboard_2_1 folder (ComponentPrefs, Components,
				// Images, Themes) is built from the same root, so renaming the root means changing
				// each of them.
				return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "Dashboard_2_1";
			}
		}
		public static string ComponentPrefsPath
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "Dashboard_2_1" + Path.DirectorySeparatorChar + "ComponentPrefs";
			}
		}
		public static string ComponentsPath
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "Dashboard_2_1" + Path.DirectorySeparatorChar + "Components";
			}
		}
		/// <summary>
		/// Points at the older "Dashboard" folder rather than Dashboard_2_1.
		/// </summary>
		public static string OldComponentsPrefsPath
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "Dashboard" + Path.DirectorySeparatorChar + "ComponentPrefs";
			}
		}
		public static string ImagesPath
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "Dashboard_2_1" + Path.DirectorySeparatorChar + "Images";
			}
		}
		/// <summary>
		/// Lives under the install directory, not under application data like ImagesPath.
		/// </summary>
		public static string OldImagesPath
		{
			get
			{
				return Application.StartupPath + Path.DirectorySeparatorChar + "Images";
			}
		}
		public static string ThemesPath
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "Dashboard_2_1" + Path.DirectorySeparatorChar + "Themes";
			}
		}
		public static string ApplicationPath
		{
			get
			{
				return Application.StartupPath + Path.DirectorySeparatorChar + "dashboard.exe";
			}
		}
	}
	public enum ScreenSide
	{
		Right,
		Left
	}
	/// <summary>
	/// None is the default for a new PrefsComponent, meaning it is pinned neither top nor bottom.
	/// </summary>
	public enum PinLocation
	{
		Top,
		Bottom,
		None
	}
	public enum DependencyFolder
	{
		Components,
		Images
	}
}
