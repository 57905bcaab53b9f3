/*
 * Tests the library classes directly on files that each test writes into the sandbox's folders.
 * The areas covered are package and project files, component discovery, theme loading and
 * serialization, the owner-drawn menus, the component form, button and icon attribute, the
 * assembly loader and error handler, and the preferences store. Each test instance creates its own
 * Sandbox in a field and disposes it through IDisposable; xUnit builds one instance per fact, so
 * no two tests share a sandbox. Write and SamplePackage make input files, and several tests read
 * the same sample package back through different APIs. Protected or private members such as
 * OnMeasureItem, click handlers and fields are reached by name through Sandbox.Call, Sandbox.Click
 * and Sandbox.Get, so renaming them in the libraries breaks these tests at run time, not at
 * compile time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Components.Attributes;
using QuaviLor.Dashboard.Components.Controls;
using QuaviLor.Dashboard.Discovery;
using QuaviLor.Dashboard.PimsxmlCreator;
using Pimsxml = QuaviLor.Dashboard.PimsxmlCreator.Pimsxml;
using QuaviLor.Dashboard.Themer;
using QuaviLor.Dashboard.UI.Controls.Menus;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The libraries' own calls, on data made here.
    /// </summary>
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// Created fresh for each fact because xUnit builds a new class instance per test; Dispose
        /// below releases it once the test ends.
        /// </summary>
        private Sandbox box = new Sandbox();

        public void Dispose()
        {
            box.Dispose();
        }

        /// <summary>
        /// Builds the path under Core.AppDataPath and returns it, so callers can pass the result
        /// straight to the API under test. A file of the same name is overwritten, as
        /// File.WriteAllText does.
        /// </summary>
        private static string Write(string name, string text)
        {
            string strFile = Path.Combine(Core.AppDataPath, name);
            File.WriteAllText(strFile, text);
            return strFile;
        }

        /// <summary>
        /// Builds a package from the sample component in the sandbox's bin folder, serializes it
        /// and returns its path. The DLL is added first at the package root and the PNG second
        /// under an "Images" folder. Tests rely on that order: index 0 is the DLL and index 1 the
        /// PNG.
        /// </summary>
        private static string SamplePackage()
        {
            Pimsxml package = new Pimsxml();
            package.ComponentName = "Sample";
            package.Publisher = "Tests";
            package.Description = "A sample";
            package.SupportEmail = "help@sample.example";
            package.SupportURL = "http://sample.example/";
            package.MainFile = "SampleComponent.dll";
            package.AddFile(Path.Combine(Sandbox.Bin, "SampleComponent.dll"));
            package.AddFile(Path.Combine(Sandbox.Bin, "SampleComponent.png"), "Images");
            // Every call writes to this same name, so calling the helper twice in one test returns
            // the same path with freshly written content.
            string strFile = Path.Combine(Core.AppDataPath, "sample.pimsxml");
            package.Serialize(strFile);
            return strFile;
        }

        #region PimsxmlCreator

        [Fact]
        public void APackageReadsBackAndSavesEachFileUnchanged()
        {
            Pimsxml package = new Pimsxml();
            // A new package holds no files until Deserialize fills it.
            Assert.Equal(0, package.NumberOfFiles);
            package.Deserialize(SamplePackage());

            // The count of 2 comes from the two AddFile calls in SamplePackage. The fields are
            // joined with "|" so one assertion checks them all.
            Assert.Equal("Sample|Tests|A sample|SampleComponent.dll|2", package.ComponentName + "|" + package.Publisher + "|" + package.Description + "|" + package.MainFile + "|" + package.NumberOfFiles);
            // The folder given to AddFile survives serialization and is reported per file index.
            Assert.Equal("SampleComponent.png|Images", package.GetFileName(1) + "|" + package.GetFileFolder(1));
            string strCopy = Path.Combine(Core.AppDataPath, "copy.dll");
            package.SaveFile(strCopy, 0);
            // SaveFile with index 0 writes the stored DLL, and the bytes must match the source
            // file exactly.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Sandbox.Bin, "SampleComponent.dll")), File.ReadAllBytes(strCopy));
            package.SaveFile(Path.Combine(Core.AppDataPath, "none"), 2);
            Assert.False(File.Exists(Path.Combine(Core.AppDataPath, "none")));
        }

        [Fact]
        public void AProjectSavesOnceItsPathIsKnownLoadsAgainAndTracksChanges()
        {
            // Minimal project XML with a component name and one file that carries a folder
            // attribute.
            string strProject = Write("sample.pxp", "<PimsxmlProject><ComponentName>Old</ComponentName><File folder=\"Images\">a.png</File></PimsxmlProject>");
            ProjectFile project = new ProjectFile();
            project.LoadProjectFromFile(strProject);
            // Loading a project leaves it clean; only later edits set IsDirty.
            Assert.False(project.IsDirty);
            Assert.Equal("a.png|Images", project.Files[0].Filename + "|" + project.Files[0].Folder);

            project.MainFile = "b.dll";
            // Setting any single property is enough to mark the project dirty.
            Assert.True(project.IsDirty);
            project.ComponentName = "New";
            project.AddFile("b.dll");
            // Adding the same file name twice keeps both entries: after reload the list is a.png
            // plus two b.dll, which is the 3 checked below.
            project.AddFile("b.dll");
            Assert.True(project.IsDirty);
            // SaveProject writes to the path the project was loaded from and clears IsDirty.
            project.SaveProject();
            Assert.False(project.IsDirty);

            ProjectFile loaded = new ProjectFile();
            loaded.LoadProjectFromFile(strProject);
            // Loading a path that does not exist throws nothing and keeps the earlier path and
            // contents, as the next two assertions show.
            loaded.LoadProjectFromFile(Path.Combine(Core.AppDataPath, "missing.pxp"));
            Assert.Equal(strProject, loaded.ProjectFilePath);
            Assert.Equal("New|b.dll|3", loaded.ComponentName + "|" + loaded.MainFile + "|" + loaded.Files.Length);
            // RemoveFile drops every entry with that name: both b.dll entries go, leaving only
            // a.png (3 files become 1). It also marks the project dirty.
            loaded.RemoveFile("b.dll");
            Assert.Equal(1, loaded.Files.Length);
            Assert.True(loaded.IsDirty);
            loaded.ClearFiles();
            Assert.Empty(loaded.Files);
        }

        #endregion

        #region Discovery

        /// <summary>
        /// The version is decided by content, not extension. A package gives 2, any other existing
        /// file gives 3 even when it is XML, and a missing path throws FileNotFoundException.
        /// </summary>
        [Fact]
        public void GetComponentVersionGives2ForAPackageAnd3ForAnythingElse()
        {
            string strPackage = SamplePackage();
            Assert.Equal(2, ComponentDiscovery.GetComponentVersion(strPackage));
            // The stream overload is given an in-memory copy, so the result cannot depend on the
            // package file still being open.
            Assert.Equal(2, ComponentDiscovery.GetComponentVersion(new MemoryStream(File.ReadAllBytes(strPackage))));
            Assert.Equal(3, ComponentDiscovery.GetComponentVersion(Write("other.txt", "<Other/>")));
            Assert.Throws<FileNotFoundException>(delegate { ComponentDiscovery.GetComponentVersion(Path.Combine(Core.AppDataPath, "missing")); });
        }

        [Fact]
        public void GetComponentInformationReadsAPackageFromAFileOrAStream()
        {
            // Three separate instances, passed by ref, are filled from a file path, from a stream,
            // and from a non-package file.
            ComponentInformation fromFile = new ComponentInformation();
            ComponentInformation fromStream = new ComponentInformation();
            ComponentInformation other = new ComponentInformation();

            ComponentDiscovery.GetComponentInformation(SamplePackage(), ref fromFile);
            ComponentDiscovery.GetComponentInformation(new MemoryStream(File.ReadAllBytes(SamplePackage())), ref fromStream);
            ComponentDiscovery.GetComponentInformation(Write("other.txt", "text"), ref other);

            foreach (ComponentInformation info in new ComponentInformation[] { fromFile, fromStream })
            {
                // Both overloads must give identical fields taken from the package. The category
                // reads "N/A" because SamplePackage never sets one.
                Assert.Equal("Sample|Tests|A sample|help@sample.example|http://sample.example/|N/A", info.ComponentTitle + "|" + info.Publisher + "|" + info.InstallDescription + "|" + info.SupportEmail + "|" + info.SupportUrl + "|" + info.InstallCategory);
                // The icon comes back loaded with a width of 16 from either source.
                Assert.Equal(16, info.ComponentIcon.Width);
            }
            // For a file that is not a package, the information is left unfilled and the title
            // stays null.
            Assert.Null(other.ComponentTitle);
        }

        #endregion

        #region Themer

        [Fact]
        public void V12LoadsWithEachButtonCutAtItsSize()
        {
            // Loads the V12 theme shipped in the sandbox's themes folder. The assertions fix each
            // pressed or plain button image to its expected pixel size, along with the control
            // height, highlight colour and font name read from the theme.
            ThemeClass theme = new ThemeClass("V12", false);

            Assert.Equal(new Size(97, 24), theme.V2StartButtonDown.Size);
            Assert.Equal(new Size(13, 13), theme.V2CloseButtonDown.Size);
            Assert.Equal(new Size(19, 19), theme.V2ScrollButtonDownDown.Size);
            Assert.Equal(new Size(16, 16), theme.V2LogoffButtonDown.Size);
            Assert.Equal(new Size(16, 16), theme.V2StandbyButton.Size);
            Assert.Equal(24, theme.ControlHeight);
            Assert.Equal(Color.FromArgb(255, 220, 120), theme.V2HighlightColor);
            Assert.Equal("Verdana", theme.V2FontName);
        }

        /// <summary>
        /// Clones every file of V12 into a new theme folder and applies one text replacement to its
        /// theme.xml, then returns the folder. Replace changes every occurrence, and if strOld is
        /// absent the copy is identical to V12.
        /// </summary>
        private string CopyOfV12(string name, string strOld, string strNew)
        {
            string strTheme = Path.Combine(Core.ThemesPath, name);
            Directory.CreateDirectory(strTheme);
            foreach (string strFile in Directory.GetFiles(Path.Combine(Core.ThemesPath, "V12")))
                File.Copy(strFile, Path.Combine(strTheme, Path.GetFileName(strFile)));
            File.WriteAllText(Path.Combine(strTheme, "theme.xml"), File.ReadAllText(Path.Combine(strTheme, "theme.xml")).Replace(strOld, strNew));
            return strTheme;
        }

        [Fact]
        public void AThemeOfAnotherVersionIsRefusedWithItsMessageAndAMissingImageThrows()
        {
            // Changing the version attribute from 3.0 to 2.0 makes the loader refuse the theme: no
            // images are set, so V2StartButton stays null. Exactly one dialog is recorded, with
            // the text checked below.
            ThemeClass old = new ThemeClass(Path.GetFileName(CopyOfV12("Old", "version=\"3.0\"", "version=\"2.0\"")), false);
            Assert.Null(old.V2StartButton);
            Assert.Equal(new string[] { "Codename: Dashboard" }, box.Dialogs.ToArray());

            // When theme.xml points StartButton at an image that does not exist, the constructor
            // throws DashboardThemeException instead of leaving a null image.
            CopyOfV12("Broken", "<StartButton>startbutton.png", "<StartButton>missing.png");
            Assert.Throws<DashboardThemeException>(delegate { new ThemeClass("Broken", false); });
        }

        [Fact]
        public void ThemeSerializerRoundTripsAndBadXmlThrowsDashboardThemeException()
        {
            ThemePrefs_V2 prefs = new ThemePrefs_V2();
            prefs.strThemeName = "Round";
            prefs.tfFont.nColorRed = 7;
            prefs.ControlHeight = 30;
            string strFile = Path.Combine(Core.AppDataPath, "round.xml");
            // Serialize takes the prefs by ref and writes them as XML to the given path.
            ThemeSerializer_V2.Serialize(ref prefs, strFile);

            ThemePrefs_V2 loaded = new ThemePrefs_V2();
            ThemeSerializer_V2.Deserialize(ref loaded, strFile);
            // A string, a nested font colour and an integer all survive the round trip.
            Assert.Equal("Round|7|30", loaded.strThemeName + "|" + loaded.tfFont.nColorRed + "|" + loaded.ControlHeight);

            string strBad = Write("bad.xml", "<Theme><ControlHeight>high</ControlHeight></Theme>");
            // A non-numeric ControlHeight surfaces as DashboardThemeException, not as the parser's
            // own exception.
            Assert.Throws<DashboardThemeException>(delegate { ThemeSerializer_V2.Deserialize(ref loaded, strBad); });
            // Opening with FileShare.None succeeds only if the failed Deserialize released its
            // handle; otherwise this throws IOException and the test fails.
            File.Open(strBad, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
        }

        #endregion

        #region Menus

        /// <summary>
        /// Calls the item's protected OnMeasureItem through reflection with fresh arguments for
        /// index 0, then returns the arguments so the caller can read the height and width the item
        /// wrote into them.
        /// </summary>
        private static MeasureItemEventArgs Measure(MenuItem item, Graphics g)
        {
            MeasureItemEventArgs e = new MeasureItemEventArgs(g, 0);
            Sandbox.Call(item, "OnMeasureItem", e);
            return e;
        }

        [Fact]
        public void MenuItemsMeasureAndDrawOnAForm()
        {
            Form form = new Form();
            Font font = new Font("Verdana", 8.5f);
            // Both menus get the same colours in the same order. The drawing checks below expect
            // the second colour (blue) as the selected top-level highlight and the third (green)
            // as the drop-down side strip.
            MELLANOContextMenu context = new MELLANOContextMenu(form, Color.Red, Color.Blue, Color.Green, Color.Black, font);
            MELLANOMainMenu main = new MELLANOMainMenu(form, Color.Red, Color.Blue, Color.Green, Color.Black, font);
            Bitmap image = new Bitmap(16, 16);
            Graphics.FromImage(image).Clear(Color.Orange);
            MELLANOMenuItem item = new MELLANOMenuItem(context, "Item", image);
            // A text of "-" makes the item a separator, which measures only 3 pixels high.
            MELLANOMenuItem separator = new MELLANOMenuItem(context, "-");
            MELLANOMenuItem top = new MELLANOMenuItem(main, "Top", true);
            context.MenuItems.Add(item);
            context.MenuItems.Add(separator);
            main.MenuItems.Add(top);
            Bitmap bmp = new Bitmap(200, 20);
            Graphics g = Graphics.FromImage(bmp);

            // An ordinary drop-down item is 20 pixels high with this font.
            Assert.Equal(20, Measure(item, g).ItemHeight);
            Assert.Equal(3, Measure(separator, g).ItemHeight);
            // A drop-down item's width is the rounded width of its text with seven leading spaces,
            // plus 25. For example, if that string measures 60 the item is 85 wide.
            int nWidth = Convert.ToInt32(g.MeasureString("       Item", font).Width);
            Assert.Equal(nWidth + 25, Measure(item, g).ItemWidth);
            // A top-level item measures only its own text plus 10; for example, 30 becomes 40.
            Assert.Equal(Convert.ToInt32(g.MeasureString("Top", font).Width) + 10, Measure(top, g).ItemWidth);

            // A drop-down item has the side strip and its image; a selected top-level item is
            // highlighted whatever other state flags it has.
            Sandbox.Call(top, "OnDrawItem", new DrawItemEventArgs(g, font, new Rectangle(0, 0, 200, 20), 0, DrawItemState.Selected));
            // The pixel at (100, 2) must be the highlight colour even though only the Selected
            // state flag is passed.
            Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(100, 2).ToArgb());
            Sandbox.Call(item, "OnDrawItem", new DrawItemEventArgs(g, font, new Rectangle(0, 0, 200, 20), 0, DrawItemState.None));
            // The left edge at x=1 shows the green side strip.
            Assert.Equal(Color.Green.ToArgb(), bmp.GetPixel(1, 10).ToArgb());
            // At x=10 the item's orange image is drawn.
            Assert.Equal(Color.Orange.ToArgb(), bmp.GetPixel(10, 10).ToArgb());
            // Far right of the text, the unselected item's background is white.
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(150, 2).ToArgb());
        }

        [Fact]
        public void CreateActiveBackgroundMakesAVerticalGradientOfTheGivenHeight()
        {
            // Red is passed as the first colour and blue as the second; the gradient checks below
            // depend on that order.
            MELLANOContextMenu menu = new MELLANOContextMenu(new Form(), Color.Red, Color.Blue, Color.Green, Color.Black, new Font("Verdana", 8.5f));

            // Builds the highlight bitmap for a 40-pixel-high item.
            menu.CreateActiveBackground(40);

            // The width is fixed at 500 whatever height is asked for.
            Assert.Equal(new Size(500, 40), menu.bmpActiveBackground.Size);
            // The gradient runs vertically from the first colour to the second: the top row is
            // strongly red and the bottom row (y=39) strongly blue.
            Assert.True(menu.bmpActiveBackground.GetPixel(250, 0).R > 200);
            Assert.True(menu.bmpActiveBackground.GetPixel(250, 39).B > 200);
        }

        #endregion

        #region Components library

        [Fact]
        public void AComponentFormIsThemedAndItsCloseButtonClosesItOrCancelsWhenModal()
        {
            ComponentForm form = new ComponentForm();
            // The constructor already prepares the gradient bitmap held in the private bmpGradient
            // field.
            Assert.NotNull(Sandbox.Get(form, "bmpGradient"));
            form.Show();
            // On a form shown without ShowDialog, the close handler closes and disposes it.
            Sandbox.Click(form, "closeButton_Click");
            Assert.True(form.IsDisposed);

            // The answer delegate runs on the modal dialog, clicks its own close handler and
            // returns null. That way the result checked below comes from the handler, not from the
            // answer.
            box.Answer(delegate(Form dialog) { Sandbox.Click(dialog, "closeButton_Click"); return null; });
            // Shown modally, the same close handler ends the dialog with Cancel instead of
            // disposing it.
            Assert.Equal(DialogResult.Cancel, new ComponentForm().ShowDialog());
        }

        [Fact]
        public void AComponentButtonTakesItsSizeFromItsImagesRaisesClickAndRefusesMissingImages()
        {
            ThemeClass theme = new ThemeClass("V12", false);
            ComponentButton button = new ComponentButton();
            int nClicks = 0;
            button.Click += delegate { nClicks++; };

            // Three images are taken from the V12 theme, in the order normal, highlight, pressed.
            button.Images = new Bitmap[] { theme.V2StartButton, theme.V2StartButtonHighlight, theme.V2StartButtonDown };
            // The button resizes itself to the images' size, 97 by 24.
            Assert.Equal(new Size(97, 24), button.Size);
            // The click is raised on the button's first child control and must reach the button's
            // own Click event exactly once.
            Sandbox.Call(button.Controls[0], "OnClick", EventArgs.Empty);
            Assert.Equal(1, nClicks);

            // Each invalid Images value throws with its own message. A one-element array fails on
            // the count check before any null check, and a null entry in a full array fails on the
            // null check.
            Assert.Equal("No images were passed to the ComponentButton.", Assert.Throws<DashboardThemeException>(delegate { button.Images = null; }).Message);
            Assert.Equal("Not enough images were passed to the ComponentButton.", Assert.Throws<DashboardThemeException>(delegate { button.Images = new Bitmap[] { theme.V2StartButton }; }).Message);
            Assert.Equal("One of the images passed to the ComponentButton is null.", Assert.Throws<DashboardThemeException>(delegate { button.Images = new Bitmap[] { theme.V2StartButton, null, null }; }).Message);
            // Icons is checked differently: a null entry throws ArgumentNullException, not
            // DashboardThemeException.
            Assert.Throws<ArgumentNullException>(delegate { button.Icons = new Icon[] { SystemIcons.Information, null, null }; });
        }

        [Fact]
        public void TheHoverPreviewShowsTheLargeImage()
        {
            ComponentButton button = new ComponentButton();
            button.LargeImage = SystemIcons.Information;

            // Entering the inner child control opens the hover preview.
            Sandbox.Call(button.Controls[0], "OnMouseEnter", EventArgs.Empty);

            // The preview is a form kept in the inner control's private _form field; it must be
            // visible and hold the very same Icon object that was given as LargeImage.
            Form preview = (Form)Sandbox.Get(button.Controls[0], "_form");
            Assert.True(preview.Visible);
            Assert.Same(SystemIcons.Information, Sandbox.Get(preview, "Image"));
        }

        [Fact]
        public void ComponentIconAttributeLoadsBmpIcoAndPngFromTheImagesFolder()
        {
            // The same 8 by 8 bitmap is written as BMP and as PNG, and a system icon is saved as
            // an .ico, all into the images folder the attribute reads from.
            Bitmap bmp = new Bitmap(8, 8);
            bmp.Save(Path.Combine(Core.ImagesPath, "a.bmp"), System.Drawing.Imaging.ImageFormat.Bmp);
            bmp.Save(Path.Combine(Core.ImagesPath, "a.png"), System.Drawing.Imaging.ImageFormat.Png);
            using (FileStream ico = File.Create(Path.Combine(Core.ImagesPath, "a.ico")))
                SystemIcons.Information.Save(ico);

            // The file extension picks the loaded type: .bmp gives a Bitmap, .ico an Icon, and
            // .png reports the PNG format.
            Assert.IsType<Bitmap>(new ComponentIconAttribute("a.bmp").Value);
            Assert.IsType<Icon>(new ComponentIconAttribute("a.ico").Value);
            Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, new ComponentIconAttribute("a.png").Format);
            // A file that does not exist gives a null Value rather than an exception.
            Assert.Null(new ComponentIconAttribute("missing.png").Value);
        }

        #endregion

        #region AssemblyLoader and ErrorHandler

        [Fact]
        public void AssemblyLoaderReadsAComponentsAttributesOnlyBesideItsExtraMarkerAndRefusesDul()
        {
            box.AddComponent("One", PinLocation.None);
            // The sample icon is put into the images folder so the bitmap returned below can load
            // with a width of 16.
            File.Copy(Path.Combine(Sandbox.Bin, "SampleComponent.png"), Path.Combine(Core.ImagesPath, "SampleComponent.png"));
            File.Copy(Path.Combine(Sandbox.Bin, "SampleComponent.dll"), Path.Combine(Core.ComponentsPath, "Bare.dll"));
            AssemblyLoader loader = new AssemblyLoader();
            bool bRestart = false;
            string strName = "", strFile = "", strEmail = null, strUrl = null, strCategory = null;
            Bitmap bitmap = null;
            Icon icon = null;

            // A .dul file is refused with false and one "Unsupported Component" dialog.
            Assert.False(loader.GetAssemblyInformation("Old.dul", ref strName, ref strFile));
            Assert.Equal(new string[] { "Unsupported Component" }, box.Dialogs.ToArray());
            // The bare copy fails, and strName receives the error title instead of a component
            // name.
            Assert.False(loader.GetAssemblyInformation("Bare.dll", ref strName, ref strFile));
            Assert.Equal("General Load Error", strName);

            // The full overload fills name, file, category, image and icon, and sets the restart
            // flag to true for the sample component.
            Assert.True(loader.GetAssemblyInformation("One.dll", ref bRestart, ref strName, ref strFile, ref strEmail, ref strUrl, ref strCategory, ref bitmap, ref icon));
            Assert.Equal("Sample Component|One.dll|Samples|True", strName + "|" + strFile + "|" + strCategory + "|" + bRestart);
            Assert.Equal(16, bitmap.Width);
        }

        [Fact]
        public void ErrorHandlerTellsAComponentFromAProgramModule()
        {
            box.AddComponent("One", PinLocation.None);
            // Loading every component makes the instance of One available through
            // Sandbox.Component, whose type supplies the component assembly.
            ComponentWrangler.LoadAllComponents();
            Assembly sample = Sandbox.Component("One").GetType().Assembly;
            string strName = "";

            // Any path inside the components folder counts as a component, even one not listed
            // anywhere. strName receives the file name.
            Assert.True(ErrorHandler.IsThisFromAComponent(Path.Combine(Core.ComponentsPath, "One.dll"), ref strName));
            Assert.Equal("One.dll", strName);
            Assert.True(ErrorHandler.IsThisFromAComponent(Path.Combine(Core.ComponentsPath, "Unlisted.dll"), ref strName));
            // The library's own assembly is not a component but counts as a program module,
            // reported under the name "dashboard".
            Assert.False(ErrorHandler.IsThisFromAComponent(typeof(Core).Assembly.Location, ref strName));
            Assert.True(ErrorHandler.IsThisAProgramModule(typeof(Core).Assembly.Location, ref strName));
            Assert.Equal("dashboard", strName);

            // For a component's assembly the title "Sample Component" is returned. For a
            // non-component assembly the given type's full name is returned instead.
            Assert.Equal("Sample Component", ErrorHandler.GetComponentFromAssembly(typeof(string), sample));
            Assert.Equal("System.String", ErrorHandler.GetComponentFromAssembly(typeof(string), typeof(Core).Assembly));
        }

        [Fact]
        public void CheckCredentialsPassesTheSameAssemblyAndRefusesAnUnsignedOtherOne()
        {
            // Passing the same assembly twice raises nothing.
            IMainFormCred.CheckCredentials(typeof(Core).Assembly, typeof(Core).Assembly);

            Assembly sample = Assembly.LoadFrom(Path.Combine(Sandbox.Bin, "SampleComponent.dll"));
            // An unsigned different assembly throws DashboardSecurityException, and the exception
            // carries that offending assembly.
            Assert.Same(sample, Assert.Throws<DashboardSecurityException>(delegate { IMainFormCred.CheckCredentials(sample, typeof(Core).Assembly); }).Assembly);
        }

        #endregion

        #region PrefsClass

        [Fact]
        public void PrefsXmlIsWrittenWithTheDefaultsWhenMissingAndReadsBack()
        {
            // With prefs.xml deleted, DeserializePrefs writes a new one holding the defaults
            // checked next.
            File.Delete(Path.Combine(Core.AppDataPath, "prefs.xml"));
            Core.DeserializePrefs();
            Assert.True(File.Exists(Path.Combine(Core.AppDataPath, "prefs.xml")));
            Assert.Equal("V12|Right|Primary Screen|True", Core.Preferences.CurrentTheme + "|" + Core.Preferences.ScreenSide + "|" + Core.Preferences.DockScreen + "|" + Core.Preferences.AlwaysOnTop);

            Core.Preferences.DockScreen = "Screen 1";
            // The fourth argument true becomes the component's Minimized flag, read back below.
            Core.Preferences.AddComponent("A", "A.dll", PinLocation.Top, true);
            Core.SerializePrefs();
            Core.DeserializePrefs();
            Assert.Equal("Screen 1|A.dll|Top|True", Core.Preferences.DockScreen + "|" + Core.Preferences[0].ComponentMainFile + "|" + Core.Preferences[0].PinLocation + "|" + Core.Preferences[0].Minimized);
        }

        /// <summary>
        /// Creates components A, B and C, with only B pinned to Top. Each depends on its own DLL in
        /// the components folder and on one shared.png in the images folder, giving 6 dependencies
        /// with shared.png three times.
        /// </summary>
        private static PrefsClass ThreeComponents()
        {
            PrefsClass prefs = new PrefsClass();
            foreach (string name in new string[] { "A", "B", "C" })
            {
                PrefsComponent component = new PrefsComponent(name, name + ".dll", name == "B" ? PinLocation.Top : PinLocation.None, false);
                component.AddDependency(name + ".dll", DependencyFolder.Components);
                component.AddDependency("shared.png", DependencyFolder.Images);
                prefs.AddComponent(component);
            }
            return prefs;
        }

        /// <summary>
        /// Joins component names in index order; for example, A, B, C gives "ABC".
        /// </summary>
        private static string Order(PrefsClass prefs)
        {
            string strOrder = "";
            for (int i = 0; i < prefs.Count; i++)
                strOrder += prefs[i].ComponentName;
            return strOrder;
        }

        [Fact]
        public void RearrangeComponentsAppendsThatLocationsEntriesInTheGivenOrder()
        {
            PrefsClass prefs = ThreeComponents();

            // Starting from ABC, the None-pinned entries A and C are taken out and appended in the
            // given order, C then A. B, pinned to Top, stays in front, so the result is BCA.
            prefs.RearrangeComponents(PinLocation.None, new string[] { "C.dll", "A.dll" });
            Assert.Equal("BCA", Order(prefs));
            // A null order list leaves the components where they are.
            prefs.RearrangeComponents(PinLocation.None, null);
            Assert.Equal("BCA", Order(prefs));
        }

        [Fact]
        public void RemoveComponentListsItsFilesInDerelictTxtAndTheFindMethodsGiveTheFirstMatchOrNull()
        {
            PrefsClass prefs = ThreeComponents();

            Assert.Equal("B", prefs.FindComponentByFileName("B.dll").ComponentName);
            // shared.png belongs to all three components, and the first in list order, A, is
            // returned.
            Assert.Equal("A", prefs.FindComponentByDependency("shared.png").ComponentName);
            Assert.Null(prefs.FindComponentByName("D"));
            // Dependencies are flattened in component order, two per component, so index 3 is B's
            // second one, shared.png.
            Assert.Equal(6, prefs.GetAllDependencies().Length);
            Assert.Equal("shared.png", prefs.GetAllDependencies()[3].FileName);

            prefs.RemoveComponent("A");
            prefs.RemoveComponentWithFileName("C.dll");

            Assert.Equal("B", Order(prefs));
            // Each removal appends the removed component's dependency paths to derelict.txt, built
            // as folder, backslash, file name, in the order the components were removed.
            // shared.png is listed once for each removed component.
            string[] derelict = File.ReadAllLines(Path.Combine(Core.AppDataPath, "derelict.txt"));
            Assert.Equal(new string[] { Core.ComponentsPath + "\\A.dll", Core.ImagesPath + "\\shared.png", Core.ComponentsPath + "\\C.dll", Core.ImagesPath + "\\shared.png" }, derelict);
        }

        #endregion
    }
}
