using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Security.Cryptography;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Components.Attributes;
using QuaviLor.Dashboard.Themer;

namespace QuaviLor.Dashboard
{
    /// <summary> 
    /// A wrangler of one thousand components.
    /// Ultimate Master of components.
    /// Is sent out against real desktop components.
    /// </summary>
    static class ComponentWrangler
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int SendMessage(int hWnd, int Msg, int wParam, int lParam);
        #region Private Members
        internal static List<IComponentInterface> _components = new List<IComponentInterface>();
        static List<PrefsComponent> _ignoredComponents = new List<PrefsComponent>();
        #endregion

        #region Private Static Methods
        internal static ThemeClass currentTheme = null;
        /// <summary>
        /// The theme is built once, on first use, from the current theme in the preferences, and is
        /// then shared by every panel loaded afterwards.
        /// </summary>
        internal static void GiveComponentTheme(IComponentInterface objComponent)
        {
            if (currentTheme == null)
                currentTheme = new ThemeClass(Core.Preferences.CurrentTheme, false);
            objComponent.V2BmpComponentBackground = currentTheme.V2ComponentBackground;
            objComponent.V2BmpComponentTitleBar = currentTheme.V2ComponentTitleBar;
            objComponent.V2BmpMaximizeButton = currentTheme.V2ComponentMaximizeButton;
            objComponent.V2BmpMaximizeButtonDown = currentTheme.V2ComponentMaximizeButtonDown;
            objComponent.V2BmpMaximizeButtonHighlight = currentTheme.V2ComponentMaximizeButtonHighlight;
            objComponent.V2BmpMinimizeButton = currentTheme.V2ComponentMinimizeButton;
            objComponent.V2BmpMinimizeButtonDown = currentTheme.V2ComponentMinimizeButtonDown;
            objComponent.V2BmpMinimizeButtonHighlight = currentTheme.V2ComponentMinimizeButtonHighlight;
            objComponent.ComponentTextColor = currentTheme.V2FontColor;
            objComponent.ComponentTitleColor = currentTheme.V2TitleColor;
            objComponent.ComponentTextHighlight = currentTheme.V2HighlightColor;
            // If the theme's font cannot be created, the panel falls back to an 8-point Times New
            // Roman.
            try
            {
                objComponent.ComponentFont = new Font(currentTheme.V2FontName, 7.5f);
            }
            catch (Exception) { objComponent.ComponentFont = new Font("Times New Roman", 8f); }
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// Closes all loaded components.
        /// </summary>
        public static void CloseAllComponents()
        {
            // Each loaded panel's preferences entry is looked up by file name before the list is
            // cleared, so afterwards the preferences hold only panels that were loaded, in their
            // current order. Entries that failed to load are dropped.
            List<PrefsComponent> loadedComponents = new List<PrefsComponent>();
            for (int i = 0; i < _components.Count; i++)
            {
                loadedComponents.Add(Core.Preferences.FindComponentByFileName(_components[i].ComponentMainFile));
            }
            Core.Preferences.ClearComponents();
            foreach (PrefsComponent loadedComponent in loadedComponents)
                Core.Preferences.AddComponent(loadedComponent);
            // Each panel gets ClosingComponent before Hide and Dispose so it can save its own
            // state while its controls still exist.
            for (int i = 0; i < _components.Count; i++)
            {
                _components[i].ClosingComponent();
                _components[i].Hide();
                _components[i].Dispose();
                _components[i] = null;
            }
            _components.Clear();
            // Preferences are written only after every panel is closed, so changes made in
            // ClosingComponent are saved too.
            Core.SerializePrefs();
        }
        /// <summary>
        /// Broadcasts a windows message.
        /// </summary>
        /// <param name="MessageNumber">Windows message number.</param>
        /// <param name="wParam">First param.</param>
        /// <param name="lParam">Second param.</param>
        public static void BroadcastWindowsMessage(int MessageNumber, int wParam, int lParam)
        {
            // Each panel's window handle is truncated to 32 bits to fit the declared SendMessage
            // signature.
            for (int i = 0; i < _components.Count; i++)
                SendMessage(_components[i].Handle.ToInt32(), MessageNumber, wParam, lParam);
        }
        /// <summary>
        /// Moves a component in the collection according to the index of the second specified component.
        /// </summary>
        /// <param name="componentTag">The GUID component tag.</param>
        /// <param name="componentTagDroppedOnto">The other component.</param>
        public static void MoveComponent(Guid componentTag, Guid componentTagDroppedOnto)
        {
            // Dropping a panel onto itself would remove it and then look up its own index as -1,
            // so this case returns early.
            if (componentTag == componentTagDroppedOnto) return;
            IComponentInterface draggedComponent = FindComponent(componentTag);
            IComponentInterface targetComponent = FindComponent(componentTagDroppedOnto);
            // The dragged panel is removed first, so the index of the target is read from the
            // shortened list. The dragged panel then lands just before the target. Example: in
            // A,B,C,D, dropping D onto B gives A,D,B,C, and dropping A onto C gives B,A,C,D.
            _components.Remove(draggedComponent);
            _components.Insert(_components.IndexOf(targetComponent), draggedComponent);
        }
        /// <summary>
        /// Finds a loaded component.
        /// </summary>
        /// <param name="componentTag">The GUID component tag.</param>
        /// <returns></returns>
        public static IComponentInterface FindComponent(Guid componentTag)
        {
            // Returns null when no loaded panel has the tag; MoveComponent relies on both tags
            // being present.
            for (int i = 0; i < _components.Count; i++)
                if (_components[i].Tag == componentTag)
                    return _components[i];
            return null;
        }
        /// <summary>
        /// Changes the pin location of a component.
        /// </summary>
        /// <param name="componentTag">The GUID component tag.</param>
        /// <param name="location">The new pin location.</param>
        public static void ChangePinLocation(Guid componentTag, PinLocation location)
        {
            for (int i = 0; i < _components.Count; i++)
                if (_components[i].Tag == componentTag)
                {
                    _components[i].PinLocation = location.ToString();
                    break;
                }
        }
        /// <summary>
        /// Gets a list of loaded components.
        /// </summary>
        /// <param name="location">The PinLocation of the components.</param>
        /// <returns>Returns a list of loaded components.</returns>
        public static IComponentInterface[] GetComponents(PinLocation location)
        {
            // Always returns an array, empty when nothing is loaded, never null.
            if (_components.Count == 0) return new IComponentInterface[] { };
            List<IComponentInterface> outList = new List<IComponentInterface>();
            foreach (IComponentInterface comp in _components)
                if (comp.PinLocation == location.ToString())
                    outList.Add(comp);
            return outList.ToArray();
        }
        /// <summary>
        /// Removes a loaded component by its GUID tag.
        /// </summary>
        /// <param name="componentTag">The GUID component tag.</param>
        public static void RemoveSingleComponent(Guid componentTag)
        {
            // Only the first panel with a matching tag is closed and removed.
            for (int i = 0; i < _components.Count; i++)
            {
                if (_components[i].Tag == componentTag)
                {
                    _components[i].ClosingComponent();
                    _components[i].Hide();
                    _components[i].Dispose();
                    _components.RemoveAt(i);
                    break;
                }
            }
        }
        /// <summary>
        /// Removes a loaded component by its file name.
        /// </summary>
        /// <param name="componentDll">The file name of the component.</param>
        public static void RemoveSingleComponent(string componentDll)
        {
            // Only the first panel with a matching file name is closed and removed. The
            // preferences entry is left unchanged.
            for (int i = 0; i < _components.Count; i++)
            {
                if (_components[i].ComponentMainFile == componentDll)
                {
                    _components[i].ClosingComponent();
                    _components[i].Hide();
                    _components[i].Dispose();
                    _components.RemoveAt(i);
                    break;
                }
            }
        }
        /// <summary>
        /// Initializes all components.
        /// </summary>
        public static void InitializeAllComponents()
        {
            // Panels are set up in list order, and each one's theme elements are checked after its
            // control is set up.
            for (int i = 0; i < _components.Count; i++)
            {
                _components[i].InitializeControl();
                _components[i].CheckThemeElements();
            }
        }
        public static void InitializeSingleComponent(string fileName)
        {
            for (int i = 0; i < _components.Count; i++)
                if (_components[i].ComponentMainFile == fileName)
                {
                    _components[i].InitializeControl();
                    _components[i].CheckThemeElements();
                    break;
                }
        }
        /// <summary>
        /// Loads a single component.
        /// </summary>
        /// <param name="component">The preferences entry of the component.</param>
        /// <returns>Returns true if the component was loaded successfully.</returns>
        public static bool LoadSingleComponent(PrefsComponent component)
        {
            // check if file exists
            if (!File.Exists(Core.ComponentsPath + "\\" + component.ComponentMainFile))
            {
                // Missing libraries go on the ignored list and are skipped, so the remaining
                // panels still load.
                _ignoredComponents.Add(component);
                return false;
            }
            Assembly assm;
            Type[] types;
            // A library that fails to load or to give its types is ignored like a missing one.
            try
            {
                // get assembly
                assm = Assembly.LoadFrom(Core.ComponentsPath + "\\" + component.ComponentMainFile);
                // get all types
                types = assm.GetTypes();
            }
            catch (Exception) { _ignoredComponents.Add(component); return false; }
            if (types == null)
            {
                _ignoredComponents.Add(component);
                return false;
            }
            // loop through all types
            foreach (Type type in types)
            {
                // get all type interfaces
                Type[] interfaces = type.GetInterfaces();
                if (interfaces == null) continue;
                // loop through type interfaces to find IComponentInterface
                foreach (Type interfaceType in interfaces)
                    if (interfaceType.FullName == "QuaviLor.Dashboard.Components.IComponentInterface")
                    {
                        // go baby, go
                        IComponentInterface newComponent = (IComponentInterface)Activator.CreateInstance(type);
                        // A second instance is created here and replaces the first, which is never
                        // used.
                        newComponent = (IComponentInterface)Activator.CreateInstance(type);
                        object[] customAttributes = type.GetCustomAttributes(false);
                        // Only InitialHeight and ComponentTitle attributes are used; any other
                        // attributes on the type are ignored.
                        if (customAttributes != null)
                        {
                            foreach (object attribute in customAttributes)
                            {
                                if (attribute is InitialHeightAttribute)
                                    newComponent.InitialHeight = ((InitialHeightAttribute)attribute).Value;
                                else
                                    if (attribute is ComponentTitleAttribute)
                                        newComponent.ComponentTitle = ((ComponentTitleAttribute)attribute).Value;
                            }
                        }
                        newComponent.ComponentMainFile = component.ComponentMainFile;
                        newComponent.ScreenSide = Core.Preferences.ScreenSide.ToString();
                        newComponent.IsDesigning = false;
                        // The pin location is stored as its name. GetComponents and
                        // ChangePinLocation compare panels with the same string form.
                        newComponent.PinLocation = component.PinLocation.ToString();
                        ((Control)newComponent).Visible = false;
                        // A failure while theming or building the menu marks the plug-in as
                        // ignored and stops loading.
                        try
                        {
                            GiveComponentTheme(newComponent);
                            newComponent.CreateComponentMenu();
                            newComponent.MergeOldMenu();
                        }
                        catch (Exception) { ((Control)newComponent).Dispose(); _ignoredComponents.Add(component); return false; }
                        // A height of exactly 19 is read as the collapsed title-bar state, so the
                        // panel starts minimized; any other height starts it maximized.
                        if (newComponent.Height == 19)
                            newComponent.ComponentMinimized();
                        else
                            newComponent.ComponentMaximized();
                        newComponent.CanMove = true;
                        // add this sucka
                        _components.Add(newComponent);

                        // Only the first type in the library that implements the panel interface
                        // is loaded; any later ones are skipped.
                        return true;
                    }
            }
            // A library with no panel type returns false but is not added to the ignored list.
            return false;
        }
        /// <summary>
        /// Loads all components.
        /// </summary>
        public static void LoadAllComponents()
        {
            // Loads every entry in the preferences in order. Failures are recorded in the ignored
            // list and the next entry is still tried.
            for (int i = 0; i < Core.Preferences.Count; i++)
            {
                LoadSingleComponent(Core.Preferences[i]);
            }
        }
        #endregion
    }

    public enum ShutdownType
    {
        Shutdown = 0,
        Restart = 1,
        Standby = 2,
        Logoff = 3,
    }
}
