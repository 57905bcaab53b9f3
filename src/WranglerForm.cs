/*
 * Holds the dashboard's preferences model and a placeholder form. InnerPrefsClass is serialized
 * with XmlSerializer to a DashboardPrefs root and keeps its components in a private list. That
 * list is exposed to the serializer only through the Component array property. Removing a
 * component appends its dependency paths to derelict.txt under Core.AppDataPath before the entry
 * leaves the list. WranglerForm only builds a component container and sets its caption; its public
 * methods are virtual with empty bodies.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Xml.XPath;

namespace QuaviLor.Dashboard
{
    public class WranglerForm : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public WranglerForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        #region Public Methods

        /// <summary>
        /// Sets the text that is displayed to the user.
        /// </summary>
        public virtual void SetText(string Text)
        {
        }
        /// <summary>
        /// Sets the progress of the current operation.
        /// </summary>
        public virtual void SetProgress(int Max, int Current)
        {
        }
        /// <summary>
        /// Closes the form.
        /// </summary>
        public virtual void CloseForm()
        {
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is created in InitializeComponent, so it is disposed only on
            // an explicit Dispose call and not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Text = "WranglerForm";
        }
        #endregion
    }

    #region Prefs Stuff
    [XmlRootAttribute("DashboardPrefs")]
    public class InnerPrefsClass
    {
        /// <summary>
        /// Returning null for an empty list makes XmlSerializer write no Component elements. The
        /// setter clears first, so a null or empty array leaves the list empty.
        /// </summary>
        [XmlElement("Component")]
        public PrefsComponent[] Component
        {
            get
            {
                if (_components.Count == 0) return null;
                return _components.ToArray();
            }
            set
            {
                _components.Clear();
                if (value == null) return;
                if (value.Length == 0) return;
                _components.AddRange(value);
            }
        }
        /// <summary>
        /// Count and the indexer are XmlIgnore, so they read the private list directly and are
        /// never written to the XML.
        /// </summary>
        [XmlIgnore]
        public int Count
        {
            get { return _components.Count; }
        }
        [XmlIgnore]
        public PrefsComponent this[int index]
        {
            get { return _components[index]; }
            set { _components[index] = value; }
        }
        /// <summary>
        /// XmlSerializer constructs the object with these initializers before reading, so any
        /// element missing from a saved file keeps the default shown here.
        /// </summary>
        [XmlElement("StartWithWindows")]
        public bool StartWithWindows = false;
        [XmlElement("ShowSplash")]
        public bool ShowSplash = true;
        [XmlElement("UpdateServer")]
        public string UpdateServer = "http://updates.example";
        [XmlElement("Side")]
        public ScreenSide Side = ScreenSide.Right;
        [XmlElement("CurrentTheme")]
        public string CurrentTheme = "V12";
        [XmlElement("AutoHide")]
        public bool AutoHide = false;
        [XmlElement("CheckForUpdates")]
        public bool CheckForUpdates = true;
        [XmlElement("ShowSystemButtons")]
        public bool ShowSystemButtons = true;
        [XmlElement("AlwaysOnTop")]
        public bool AlwaysOnTop = true;
        [XmlElement("DockScreen")]
        public string DockScreen = "Primary Screen";
        [XmlElement("AllowComponentAnim")]
        public bool AllowComponentAnim = true;
        [XmlElement("MiniMode")]
        public bool MiniMode = false;
        /// <summary>
        /// Being private, this list is invisible to XmlSerializer; it round-trips only through the
        /// Component property.
        /// </summary>
        List<PrefsComponent> _components = new List<PrefsComponent>();

        #region Methods
        public void ClearComponents()
        {
            _components.Clear();
        }
        public void AddComponent(PrefsComponent component)
        {
            _components.Add(component);
        }
        public void AddComponent(string Name, string MainFile, PinLocation pinLocation, bool Minimized)
        {
            _components.Add(new PrefsComponent(Name, MainFile, pinLocation, Minimized));
        }
        /// <summary>
        /// Deletes the component with the specified name.
        /// </summary>
        public void RemoveComponent(string name)
        {
            // The match uses ordinal string equality and stops at the first match, so later
            // entries with the same name are kept.
            for (int x = 0; x < _components.Count; x++)
            {
                if (_components[x].ComponentName == name)
                {
                    // The dependencies are logged before removal. If writing the file throws, the
                    // exception escapes before RemoveAt and the component stays in the list.
                    AddToDerelictFiles(_components[x]);
                    _components.RemoveAt(x);
                    return;
                }
            }
        }
        /// <summary>
        /// Deletes the component with the specified FileName.
        /// </summary>
        public void RemoveComponentWithFileName(string fileName)
        {
            for (int x = 0; x < _components.Count; x++)
            {
                if (_components[x].ComponentMainFile == fileName)
                {
                    AddToDerelictFiles(_components[x]);
                    _components.RemoveAt(x);
                    return;
                }
            }
        }

        private void AddToDerelictFiles(PrefsComponent pc)
        {
            // The second argument opens the file for appending, so paths collect across calls
            // rather than replacing earlier ones.
            StreamWriter sw = new StreamWriter(Core.AppDataPath + "\\derelict.txt", true);
            for (int x = 0; x < pc.Count; x++)
            {
                // Components-folder dependencies map to Core.ComponentsPath and every other folder
                // maps to Core.ImagesPath. For example, an Images dependency named a.png is
                // written as ImagesPath\a.png, one line per dependency.
                if (pc[x].Folder == DependencyFolder.Components) sw.WriteLine(Core.ComponentsPath + "\\" + pc[x].FileName);
                else sw.WriteLine(Core.ImagesPath + "\\" + pc[x].FileName);
            }
            sw.Close();
        }
        /// <summary>
        /// Each Find method returns the first match in list order, or null if nothing matches.
        /// </summary>
        public PrefsComponent FindComponentByName(string name)
        {
            for (int x = 0; x < _components.Count; x++)
            {
                if (_components[x].ComponentName == name) return _components[x];
            }
            return null;
        }
        public PrefsComponent FindComponentByFileName(string name)
        {
            for (int x = 0; x < _components.Count; x++)
            {
                if (_components[x].ComponentMainFile == name) return _components[x];
            }
            return null;
        }
        public PrefsComponent FindComponentByDependency(string fileName)
        {
            for (int x = 0; x < _components.Count; x++)
            {
                if (_components[x].FindDependency(fileName) != null) return _components[x];
            }
            return null;
        }
        public void RearrangeComponents(PinLocation location, string[] fileNames)
        {
            if (fileNames == null) return;
            // The lookups run before any removal, because FindComponentByFileName searches
            // _components, which the next loop changes.
            List<PrefsComponent> pcs = new List<PrefsComponent>();
            foreach (string fileName in fileNames)
            {
                PrefsComponent pc = FindComponentByFileName(fileName);
                pcs.Add(pc);
            }
            for (int x = 0; x < _components.Count; x++)
            {
                // After RemoveAt the next item shifts into slot x, so x-- makes the loop test that
                // slot again. Components at this location whose file names are not in fileNames
                // are dropped.
                if (_components[x].PinLocation == location) _components.RemoveAt(x--);
            }
            // The collected components are appended after everything else in the given order. For
            // example, [A(Left), B(Right), C(Left)] with location Left and fileNames [C, A]
            // becomes [B, C, A].
            foreach (PrefsComponent pc in pcs)
            {
                _components.Add(pc);
            }
        }
        #endregion
    }
    #endregion
}
