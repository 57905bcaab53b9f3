using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.Repository;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Components.Controls;
using QuaviLor.Dashboard.UI.Controls.Menus;
using QuaviLor.Dashboard.Themer;
using QuaviLor.Dashboard.Installer;
using AppBars;
using JCMLib;

namespace QuaviLor.Dashboard.UI
{
	/// <summary>
	/// Dashboard main window.
	/// </summary>
	public class MainForm : AppBars.AppBar
	{
		#region Windows Initialization Code
		[DllImport("user32.dll" , EntryPoint = "SendMessage")]
		public static extern int SendMessage(
			int _WindowHandler ,
			int _WM_USER ,
			int _data ,
			int _id );

		private MELLANOContextMenu mainMenu = null;
		private bool bIgnoreRemoting = false;
		ArrayList alWndMessages = new ArrayList();
		SplashScreen mainSplash = null;
		private QuaviLor.Dashboard.Themer.ThemeClass currentTheme = null;
		private System.Windows.Forms.Panel panel1;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton button2;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton button1;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton button3;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton shutdownButton;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton restartButton;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton standbyButton;
		private Panel panel2;
		private Panel panel3;
		private ComponentButton logoffButton;
		private ComponentContainer componentContainer1;
		private ComponentContainer componentContainer2;
		private Panel panel4;
		private Timer timer1;
		private ComponentContainer componentContainer3;
		private System.ComponentModel.IContainer components;
		private string strScreen = "";
		private bool bAutoHide = false;
		System.Drawing.Icon hideImage = new System.Drawing.Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QuaviLor.Dashboard.Images.dbicon.ico"));
		NotifyIconEx hideIcon = new NotifyIconEx();
		private Bitmap bmpBackground = null;

		public MainForm(SplashScreen splashScreen)
		{
			InitializeComponent();
			this.SetStyle(ControlStyles.DoubleBuffer,true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint ,true);
			this.SetStyle(ControlStyles.UserPaint , true);

			mainSplash=splashScreen;
		}

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.SetStyle(ControlStyles.DoubleBuffer,true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint ,true);
			this.SetStyle(ControlStyles.UserPaint , true);
			this.TransparencyKey = Color.Fuchsia;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Windows API Calls

		internal const int SE_PRIVILEGE_ENABLED = 0x00000002;
		internal const int TOKEN_QUERY = 0x00000008;
		internal const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
		internal const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";
		internal const int EWX_LOGOFF = 0x00000000;
		internal const int EWX_SHUTDOWN = 0x00000001;
		internal const int EWX_REBOOT = 0x00000002;
		internal const int EWX_FORCE = 0x00000004;
		internal const int EWX_POWEROFF = 0x00000008;
		internal const int EWX_FORCEIFHUNG = 0x00000010;
			
		[StructLayout(LayoutKind.Sequential, Pack=1)]
			internal struct TokPriv1Luid
		{
			public int Count;
			public long Luid;
			public int Attr;
		}

		[DllImport("kernel32.dll", ExactSpelling=true)]
		internal static extern IntPtr GetCurrentProcess();

		[DllImport("advapi32.dll", ExactSpelling=true, SetLastError=true)]
		internal static extern bool OpenProcessToken(IntPtr h,int acc, ref IntPtr phtok);
		[DllImport("advapi32.dll", SetLastError=true)]
		internal static extern bool LookupPrivilegeValue(string host, string name, ref long pluid);[DllImport("advapi32.dll", ExactSpelling=true, SetLastError=true)]
		internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall,
			ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);[DllImport("user32.dll", ExactSpelling=true, SetLastError=true)]
		internal static extern bool ExitWindowsEx(int flg, uint rea);

		internal const uint SHTDN_REASON_FLAG_PLANNED = 0x80000000;

		// Suspend and hibernate stuff
		[DllImport("powrprof.dll")]
		public static extern bool SetSuspendState(bool Hibernate,bool ForceCritical, bool DisableWakeEvent);
		[DllImport("powrprof.dll")]
		public static extern bool IsPwrHibernateAllowed();
		[DllImport("powrprof.dll")]
		public static extern bool IsPwrSuspendAllowed();

		#endregion

		#region Windows Messaging
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			switch(m.Msg)
			{
				// Sent by the installer after it appends a component to the saved preferences:
				// prefs are reloaded from disk and the last entry is taken as the new component,
				// so this relies on the install always adding at the end.
				case 1024:
					QuaviLor.Dashboard.Core.DeserializePrefs();
					bool success = ComponentWrangler.LoadSingleComponent(QuaviLor.Dashboard.Core.Preferences[QuaviLor.Dashboard.Core.Preferences.Count - 1]);
					IntPtr l = m.LParam;

					// LParam 1 means the component cannot be loaded into the running process, so
					// the app relaunches itself with "/waitforit" and closes instead of
					// initialising it here.
					if(l.ToInt32() == 1)
					{
						// Set before Close so that MainForm_FormClosed records the flag in the
						// registry instead of asking to upload preferences during this restart.
						bIgnoreRemoting=true;
						MessageBox.Show("Dashboard must restart to complete installation of this component. Click OK to restart Dashboard.", "Restart Required", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						Process.Start(Core.ApplicationPath, "/waitforit");
						if(AfterDialogs(new MethodInvoker(this.Close)))
							return;
						this.Close();
						// Returns without calling base.WndProc, because the form is already
						// closing.
						return;
					}

					// Initialisation runs even when loading reported failure, and OrderReinit then
					// lets all three containers pick up the new component.
					ComponentWrangler.InitializeSingleComponent(QuaviLor.Dashboard.Core.Preferences[QuaviLor.Dashboard.Core.Preferences.Count - 1].ComponentMainFile);
					OrderReinit();

					if(success)
						MessageBox.Show("Component installation is complete.", "Install Done", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					else
					{
						// A new tray icon is made for each failure; IgnoreIcon_BalloonClick
						// removes it once the user has seen the details.
						NotifyIconEx ballonIcon = new NotifyIconEx();
						ballonIcon.Icon = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QuaviLor.Dashboard.Images.dbicon.ico"));
						ballonIcon.BalloonClick +=new EventHandler(IgnoreIcon_BalloonClick);
						ballonIcon.Click += new EventHandler(IgnoreIcon_BalloonClick);
						ballonIcon.Visible = true;
						ballonIcon.ShowBalloon("Component Load Failure", "Some components could not be loaded. Click here to view detailed information", NotifyIconEx.NotifyInfoFlags.Info, 10000);
					}
					break;

				// The component is already loaded, so the app relaunches with "/tryagaininstall"
				// and the pending component name so that the install can be retried after restart.
				case 1025:
					// Mono also sends 1025 (its WM_MOUSE_ENTER): only an install that found its
					// file in use names a package here.
					if(ComponentInstall.InstallingComponent == "")
						break;
					MessageBox.Show("That component is already installed and is in use. Codename: Dashboard must restart to install the component.", "Restart Required", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					Process.Start(Core.ApplicationPath, "/tryagaininstall "+ComponentInstall.InstallingComponent);
					if(AfterDialogs(new MethodInvoker(this.Close)))
						return;
					this.Close();
					return;

				case 1026:
					MessageBox.Show("Dashboard has failed to install the component you requested.", "Dashboard Failure", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					break;

				// Lets another process ask this instance to write the current preferences to disk.
				case 1027:
					Core.SerializePrefs();
					break;

				// Both of these messages re-dock or resize the bar, so that it follows changes in
				// the screen layout.
				case 0x007E:
					AdjustHeightAndReskin();
					break;

				case 26:
					AdjustHeightAndReskin();
					break;

				// Any other message is passed to components only if one of them registered for it
				// through RegisterWindowsMessageNotification. A number registered twice is
				// broadcast twice.
				default:
					for(int i = 0; i < alWndMessages.Count; i++)
					{
						if(Convert.ToInt32(alWndMessages[i]) == m.Msg)
						{
							ComponentWrangler.BroadcastWindowsMessage(m.Msg, (int)m.WParam, (int)m.LParam);
						}
					}
					break;
			}

			// Every message still reaches the base AppBar handler, including those handled above.
			base.WndProc(ref m);
		}

		/// <summary>
		/// Under Mono a form that a modal dialog has disabled ignores Close, and Application.Exit
		/// inside a dialog ends only the dialog's loop. So an open dialog is ended here, and the
		/// action runs on the bar's loop once the dialog's window is gone; false when none is open.
		/// </summary>
		internal static bool AfterDialogs(MethodInvoker action)
		{
			Form bar = null, dialog = null;
			foreach(Form form in Application.OpenForms)
			{
				if(form.Modal)
					dialog = form;
				else if(form is MainForm)
					bar = form;
			}
			if(dialog == null || bar == null)
				return false;
			dialog.HandleDestroyed += delegate { bar.BeginInvoke(action); };
			dialog.DialogResult = DialogResult.Cancel;
			return true;
		}

		#endregion

		#region Menu Functions

		private void InitializeMenu()
		{
			// The menu colour is sampled from the top-centre pixel of the theme's component
			// background. For example, a 156-pixel-wide image gives pixel (78, 0).
			Color mainColor = currentTheme.V2ComponentBackground.GetPixel(currentTheme.V2ComponentBackground.Width / 2, 0);
			mainMenu = new MELLANOContextMenu(this, mainColor, SystemColors.ControlLightLight, mainColor, currentTheme.V2FontColor, new Font(currentTheme.V2FontName, (float)8.5));
			
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Change Theme", new EventHandler(menuItem5_Click)));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Switch Side", new EventHandler(menuItem6_Click)));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Restart", new EventHandler(menuItem13_Click)));
			
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "-"));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Program Preferences", new EventHandler(menuItem8_Click)));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Get New Components", new System.EventHandler(menuItem1_Click)));

			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "-"));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Prefs Service Signup", new System.EventHandler(SignupClick)));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Store My Preferences", new System.EventHandler(UploadClick)));
			
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "-"));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "About...", new EventHandler(menuItem10_Click)));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Exit", new EventHandler(menuItem12_Click)));
		}

		private void SignupClick(Object sender, System.EventArgs e)
		{
			Process.Start("http://www.prefs-service.example/DashboardPrefsService/Signup.aspx");
		}

		private void UploadClick(Object sender, System.EventArgs e)
		{
			QuaviLor.Dashboard.UserService.Synch.SaveData();
		}

		/// <summary>
		/// Sequence: open this process's token, look up the shutdown privilege, enable it, then ask
		/// Windows to end the session. The privilege is required for shutdown and reboot. The
		/// return values are stored in ok but are not checked.
		/// </summary>
		private void DoExitWin(int flg)
		{
			bool ok;
			TokPriv1Luid tp;

			IntPtr hproc = GetCurrentProcess();
			IntPtr htok = IntPtr.Zero;
			ok = OpenProcessToken(hproc,
				TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref htok);
			// Count is 1 because the struct carries exactly one privilege entry. Pack=1 keeps the
			// layout that AdjustTokenPrivileges expects for a single LUID and its attributes.
			tp.Count = 1;
			tp.Luid = 0;
			tp.Attr = SE_PRIVILEGE_ENABLED;
			ok = LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, 
				ref tp.Luid);
			// Passing zero length and null buffers means the previous privilege state is not
			// returned.
			ok = AdjustTokenPrivileges(htok, false, 
				ref tp, 0, IntPtr.Zero, IntPtr.Zero);
			ok = ExitWindowsEx(flg, SHTDN_REASON_FLAG_PLANNED);
		}

		#endregion

		#region Application Bar Code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.componentContainer3 = new QuaviLor.Dashboard.ComponentContainer();
			this.componentContainer2 = new QuaviLor.Dashboard.ComponentContainer();
			this.componentContainer1 = new QuaviLor.Dashboard.ComponentContainer();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Transparent;
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(156, 24);
			this.panel1.TabIndex = 2;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Transparent;
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 24);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(156, 16);
			this.panel2.TabIndex = 3;
			this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.panel2_Paint);
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.Transparent;
			this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel3.Location = new System.Drawing.Point(0, 400);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(156, 32);
			this.panel3.TabIndex = 4;
			// 
			// panel4
			// 
			this.panel4.BackColor = System.Drawing.Color.Transparent;
			this.panel4.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel4.Location = new System.Drawing.Point(0, 392);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(156, 8);
			this.panel4.TabIndex = 7;
			this.panel4.Paint += new System.Windows.Forms.PaintEventHandler(this.panel3_Paint);
			// 
			// timer1
			// 
			this.timer1.Interval = 5000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// componentContainer3
			// 
			this.componentContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.componentContainer3.Location = new System.Drawing.Point(0, 40);
			this.componentContainer3.Name = "componentContainer3";
			this.componentContainer3.PinLocation = QuaviLor.Dashboard.PinLocation.None;
			this.componentContainer3.Size = new System.Drawing.Size(156, 352);
			this.componentContainer3.TabIndex = 8;
			// 
			// componentContainer2
			// 
			this.componentContainer2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.componentContainer2.Location = new System.Drawing.Point(0, 400);
			this.componentContainer2.Name = "componentContainer2";
			this.componentContainer2.PinLocation = QuaviLor.Dashboard.PinLocation.None;
			this.componentContainer2.Size = new System.Drawing.Size(156, 0);
			this.componentContainer2.TabIndex = 6;
			// 
			// componentContainer1
			// 
			this.componentContainer1.Dock = System.Windows.Forms.DockStyle.Top;
			this.componentContainer1.Location = new System.Drawing.Point(0, 24);
			this.componentContainer1.Name = "componentContainer1";
			this.componentContainer1.PinLocation = QuaviLor.Dashboard.PinLocation.None;
			this.componentContainer1.Size = new System.Drawing.Size(156, 0);
			this.componentContainer1.TabIndex = 5;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(156, 432);
			this.ControlBox = false;
			this.Controls.Add(this.componentContainer3);
			this.Controls.Add(this.panel4);
			this.Controls.Add(this.componentContainer2);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.componentContainer1);
			this.Controls.Add(this.panel1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Codename: Dashboard";
			this.Activated += new System.EventHandler(this.MainForm_Activated);
			this.Deactivate += new System.EventHandler(this.MainForm_Deactivate);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainForm_Paint);
			this.Resize += new System.EventHandler(this.MainForm_Resize);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Registers the bar only once; a later call changes just the docked side. Width is fixed
		/// at 156, and the height of 0 is left for the AppBar base to size.
		/// </summary>
		private void DockAppBar(string Side)
		{
			if(!IsAppBarRegistered())
				RegisterAppBar(this.Handle);

			IdealSize = new Size(156, 0);

			if(Side == "Right")
				AppBarDock = AppBarDockStyle.Right;
			else
				AppBarDock = AppBarDockStyle.Left;
		}

		private void UndockAppBar()
		{
			UnregisterAppBar();
			IsRegistered = false;
		}

		/// <summary>
		/// On the primary screen the bar docks as an appbar. Any other screen has no appbar
		/// registration, and the form height is simply set to that screen's full height.
		/// </summary>
		private void AdjustHeightAndReskin()
		{
			if(Core.Preferences.DockScreen == "Primary Screen")
				DockAppBar(Core.Preferences.ScreenSide.ToString());
			else
			{
				UndockAppBar();

				for(int i = 0; i < Screen.AllScreens.Length; i++)
				{
					// Screen names are matched as "Screen N", where N is the index into
					// Screen.AllScreens. If no index matches, the height stays the same.
					if(Core.Preferences.DockScreen == "Screen "+i.ToString())
					{
						this.Height = Screen.AllScreens[i].Bounds.Height;		
						break;
					}
				}
			}

			this.Invalidate();
		}

		#endregion

		/// <summary>
		/// Order matters: components must be loaded before the containers lay them out, the theme
		/// must exist before the menu and buttons read it, and CheckPreferences throws if the theme
		/// setting is null or empty.
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			ComponentWrangler.LoadAllComponents();

			componentContainer1.MainSplash = mainSplash;
			componentContainer2.MainSplash = mainSplash;
			componentContainer3.MainSplash = mainSplash;

			componentContainer1.PinLocation = PinLocation.Top;
			componentContainer2.PinLocation = PinLocation.Bottom;
			componentContainer3.PinLocation = PinLocation.None;

			componentContainer1.LoadApp();
			componentContainer2.LoadApp();
			componentContainer3.LoadApp();
						
			// Init components
			ComponentWrangler.InitializeAllComponents();

			// Load current theme, set background

			currentTheme = new ThemeClass(Core.Preferences.CurrentTheme, false);

			panel1.Height = currentTheme.ControlHeight;
			
			if(!currentTheme.ShowSep)
				panel2.Hide();
			else
				panel2.Show();

			// The splash screen is passed only by the SplashScreen constructor. With the
			// parameterless constructor, mainSplash stays null.
			mainSplash.BeginClose();
			CheckPreferences();
			InitializeMenu();
			InitializeButtons();
		}

		private void IgnoreIcon_BalloonClick(object sender, System.EventArgs e)
		{
			QuaviLor.Dashboard.ComponentLoadFailureForm info = new ComponentLoadFailureForm();
			// Detailed exception text is not passed from the load failure, so the dialog gets an
			// empty string.
			info.ExceptionText = "";
			info.ShowDialog();
			((NotifyIconEx)sender).Remove();
		}

		private void ThemeButtons()
		{
			button1.Images = new Bitmap[3]{ currentTheme.V2StartButton, currentTheme.V2StartButtonHighlight, currentTheme.V2StartButtonDown };
			button2.Images = new Bitmap[3]{ currentTheme.V2CloseButton, currentTheme.V2CloseButtonHighlight, currentTheme.V2CloseButtonDown };
			button3.Images = new Bitmap[3]{ currentTheme.V2ComponentMinimizeButton, currentTheme.V2ComponentMinimizeButtonHighlight, currentTheme.V2ComponentMinimizeButtonDown };

			shutdownButton.Images = new Bitmap[3]{ currentTheme.V2ShutdownButton, currentTheme.V2ShutdownButtonHighlight, currentTheme.V2ShutdownButtonDown };
			restartButton.Images = new Bitmap[3]{ currentTheme.V2RestartButton, currentTheme.V2RestartButtonHighlight, currentTheme.V2RestartButtonDown };
			standbyButton.Images = new Bitmap[3]{ currentTheme.V2StandbyButton, currentTheme.V2StandbyButtonHighlight, currentTheme.V2StandbyButtonDown };
			logoffButton.Images = new Bitmap[3]{ currentTheme.V2LogoffButton, currentTheme.V2LogoffButtonHighlight, currentTheme.V2LogoffButtonDown };

			// Each handler is removed before it is added, because ThemeButtons runs on every theme
			// change and would otherwise stack duplicate click handlers.
			shutdownButton.Click -= new EventHandler(shutdownButton_Click);
			shutdownButton.Click += new EventHandler(shutdownButton_Click);
			restartButton.Click -= new EventHandler(restartButton_Click);
			restartButton.Click += new EventHandler(restartButton_Click);
			standbyButton.Click -= new EventHandler(standbyButton_Click);
			standbyButton.Click += new EventHandler(standbyButton_Click);
			logoffButton.Click -= new EventHandler(logoffButton_Click);
			logoffButton.Click += new EventHandler(logoffButton_Click);
		}

		private void InitializeButtons()
		{
			// Buttons are created here rather than in InitializeComponent, so ThemeButtons can
			// only run after this point. The system buttons sit 20 px apart, starting 20 px above
			// the bottom of panel3.
			button1 = new ComponentButton();
			button1.Parent = panel1;
			button1.Dock = DockStyle.Left;
			button1.Top = 0;
			button1.Left = 0;
			button1.Click += new EventHandler(this.button1_Click);
			button1.Show();

			button2 = new ComponentButton();
			button2.Parent = panel1;
			// Positions assume the 156-pixel bar width; the right anchor keeps the close and
			// minimise buttons on the right edge.
			button2.Left = 136;
			button2.Top = 2;
			button2.Anchor = (AnchorStyles.Right | AnchorStyles.Top);
			button2.Click += new EventHandler(this.button2_Click);
			button2.Show();

			button3 = new ComponentButton();
			button3.Parent = panel1;
			button3.Left = 118;
			button3.Top = 2;
			button3.Anchor = (AnchorStyles.Right | AnchorStyles.Top);
			button3.Click += new EventHandler(this.button3_Click);
			button3.Show();

			shutdownButton = new ComponentButton();
			shutdownButton.Parent = panel3;
			shutdownButton.Left = 42;
			shutdownButton.Top = panel3.Height - 20;
			shutdownButton.Show();

			restartButton = new ComponentButton();
			restartButton.Parent = panel3;
			restartButton.Left = 62;
			restartButton.Top = panel3.Height - 20;
			restartButton.Show();

			standbyButton = new ComponentButton();
			standbyButton.Parent = panel3;
			standbyButton.Left = 82;
			standbyButton.Top = panel3.Height - 20;
			standbyButton.Show();

			logoffButton = new ComponentButton();
			logoffButton.Parent = panel3;
			logoffButton.Left = 102;
			logoffButton.Top = panel3.Height - 20;
			logoffButton.Show();

			ThemeButtons();
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			mainMenu.Show(this, new Point(button1.Left, button1.Top));
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			try
			{
				// A TargetInvocationException from the repository dialog is swallowed, so a
				// failing plug-in browser leaves the sidebar running.
				RepoForm rep = new RepoForm();
				rep.ShowDialog();
			}
			catch(System.Reflection.TargetInvocationException)
			{}
		}

		private void menuItem10_Click(object sender, System.EventArgs e)
		{
			// Auto-hide is suspended while the modal dialog is open, so the timer cannot hide the
			// bar behind it.
			bool autohideOnExit = bAutoHide;
			bAutoHide = false;
			timer1.Stop();

			new AboutForm().ShowDialog();
			bAutoHide = autohideOnExit;
		}

		private void menuItem8_Click(object sender, System.EventArgs e)
		{
			bool autohideOnExit = bAutoHide;
			bAutoHide = false;
			timer1.Stop();

			PrefsForm prefsForm = new PrefsForm();
			prefsForm.ShowDialog();

			// CheckPreferences reloads bAutoHide from the saved preferences, so the saved value is
			// not restored here.
			CheckPreferences();
			OrderReinit();
		}

		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			bool autohideOnExit = bAutoHide;
			bAutoHide = false;
			timer1.Stop();

			ChangeThemeForm themeForm = new ChangeThemeForm();
			themeForm.CurrentTheme = Core.Preferences.CurrentTheme;
			themeForm.ApplyTheme += new QuaviLor.Dashboard.UI.ChangeThemeForm.ApplyThemeHandler(this.ChangeThemeForm_ApplyTheme);
			themeForm.ShowDialog();

			bAutoHide = autohideOnExit;

			// The menu colours are rebuilt after the dialog, because ApplyTheme may have replaced
			// currentTheme.
			mainMenu.StartColor = currentTheme.V2ComponentBackground.GetPixel(currentTheme.V2ComponentBackground.Width / 2, 0);
			mainMenu.EndColor = SystemColors.ControlLightLight;
			mainMenu.SideColor = currentTheme.V2ComponentBackground.GetPixel(currentTheme.V2ComponentBackground.Width / 2, 0);
			mainMenu.FontColor = currentTheme.V2FontColor;
			mainMenu.Font = new Font(currentTheme.V2FontName, Convert.ToSingle(8.5));
			mainMenu.CreateActiveBackground(20);
		}

		private void menuItem12_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		internal void menuItem6_Click(object sender, System.EventArgs e)
		{
			// If it's on the right move to the left, vice versa
			if(Core.Preferences.ScreenSide.ToString() == "Right")
				Core.Preferences.ScreenSide = ScreenSide.Left;
			else
				Core.Preferences.ScreenSide = ScreenSide.Right;

			// Preferences are saved before CheckPreferences re-docks the bar on the new side.
			Core.SerializePrefs();
			CheckPreferences();
		}

		public void OrderReinit()
		{
			componentContainer1.ReinitializeComponents();
			componentContainer2.ReinitializeComponents();
			componentContainer3.ReinitializeComponents();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void CreateBackgroundImage()
		{
			// Rebuilt on every resize. The theme's background image is drawn every 3 px down the
			// form; for example, 432 px gives 147 passes, which runs slightly past the bottom
			// edge.
			if(bmpBackground != null)
				bmpBackground.Dispose();
			bmpBackground = new Bitmap(this.Width, this.Height);
			Graphics gBackground = Graphics.FromImage(bmpBackground);

			int Max = (bmpBackground.Height / 3) + 3;
			for(int i = 0; i < Max; i++)
			{
				try
				{
					// A missing theme background is tolerated here, and the bitmap keeps whatever
					// was drawn so far.
					gBackground.DrawImage(currentTheme.V2MainBackground, 0, i * 3, this.Width, currentTheme.V2MainBackground.Height);
				} catch(System.NullReferenceException){}
			}
			gBackground.Dispose();
		}
	
		private void MainForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Needs bmpBackground to exist, which depends on a Resize having run before the first
			// paint.
			e.Graphics.DrawImage(bmpBackground, 0,0);
		}

		private void panel2_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// A missing theme is reported and then thrown as DashboardThemeException, which the
			// caller treats as the signal to restart with the default theme.
			if(currentTheme == null)
			{
				MessageBox.Show("An error occurred with the current theme that Dashboard cannot recover from. Dashboard will now restart with the default theme applied.", "Theme Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				throw new DashboardThemeException("Theme Error");
			}

			// The two theme separator colours are drawn one pixel apart, 10 px above the panel
			// bottom and inset 20 px on each side.
			using(Pen penSep1 = new Pen(currentTheme.V2Sep1), penSep2 = new Pen(currentTheme.V2Sep2))
			{
				e.Graphics.DrawLine(penSep1, new Point(20, panel2.Height - 10), new Point(panel2.Width - 20, panel2.Height - 10));
				e.Graphics.DrawLine(penSep2, new Point(20, panel2.Height - 9), new Point(panel2.Width - 20, panel2.Height - 9));
			}
		}

		private void panel3_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if(currentTheme == null)
			{
				MessageBox.Show("An error occurred with the current theme that Dashboard cannot recover from. Dashboard will now restart with the default theme applied.", "Theme Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				throw new DashboardThemeException("Theme Error");
			}

			using(Pen penSep1 = new Pen(currentTheme.V2Sep1), penSep2 = new Pen(currentTheme.V2Sep2))
			{
				e.Graphics.DrawLine(penSep1, new Point(20, 0), new Point(panel3.Width - 20, 0));
				e.Graphics.DrawLine(penSep2, new Point(20, 1), new Point(panel3.Width - 20, 1));
			}
		}

		private void MainForm_Resize(object sender, System.EventArgs e)
		{
			CreateBackgroundImage();
		}

		private void shutdownButton_Click(object sender, EventArgs e)
		{
			ShutdownForm sdForm = new ShutdownForm(ShutdownType.Shutdown);

			if(sdForm.ShowDialog() == DialogResult.Yes)
			{
				DoExitWin(EWX_SHUTDOWN);
				this.Close();
			}
		}

		private void restartButton_Click(object sender, EventArgs e)
		{
			ShutdownForm sdForm = new ShutdownForm(ShutdownType.Restart);

			if(sdForm.ShowDialog() == DialogResult.Yes)
			{
				DoExitWin(EWX_REBOOT);
				this.Close();
			}
		}

		private void standbyButton_Click(object sender, EventArgs e)
		{
			ShutdownForm sdForm = new ShutdownForm(ShutdownType.Standby);

			DialogResult dr = sdForm.ShowDialog();

			if(dr == DialogResult.Yes)
			{
				// Yes means standby and No means hibernate. Each runs only when the power policy
				// allows it, and the dialog result is otherwise ignored.
				if(IsPwrSuspendAllowed())
				{
					SetSuspendState(false, false, false);
				}
			}
			else if(dr == DialogResult.No)
			{
				if(IsPwrHibernateAllowed())
				{
					SetSuspendState(true, false, false);
				}
			}
		}

		private void logoffButton_Click(object sender, EventArgs e)
		{
			ShutdownForm sdForm = new ShutdownForm(ShutdownType.Logoff);

			DialogResult dr = sdForm.ShowDialog();

			if(dr == DialogResult.Yes)
			{
				DoExitWin(EWX_LOGOFF);
				this.Close();
			}
			else if(dr == DialogResult.No)
			{	// Lock the workstation
				// No from the logoff dialog locks the workstation instead of ending the session.
				Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\rundll32.exe", "user32.dll,LockWorkStation");
			}
		}

		private void menuItem13_Click(object sender, System.EventArgs e)
		{
			Process.Start(Core.ApplicationPath, "/waitforit");
			this.Close();
		}

		public void RemoveSingleComponent(QuaviLor.Dashboard.Components.IComponentInterface objComponent)
		{
			ComponentWrangler.RemoveSingleComponent(objComponent.Tag);
		}

		public void ForceThemeChange()
		{
			ChangeThemeForm_ApplyTheme(Core.Preferences.CurrentTheme);
		}

		/// <summary>
		/// Containers are re-themed first, then the form's own theme object is replaced and
		/// everything that reads it is redrawn.
		/// </summary>
		private void ChangeThemeForm_ApplyTheme(string strTheme)
		{
			componentContainer1.ChangeTheme(strTheme);
			componentContainer2.ChangeTheme(strTheme);
			componentContainer3.ChangeTheme(strTheme);

			// Load current theme, set background
			currentTheme = new ThemeClass(strTheme, false);

			if(!currentTheme.ShowSep)
			{
				panel2.Hide();
				panel4.Hide();
			}
			else
			{
				panel2.Show();
				panel4.Show();
			}

			ThemeButtons();

			panel1.Height = currentTheme.ControlHeight;
			CreateBackgroundImage();
			this.Invalidate();
			panel1.Invalidate();
			panel2.Invalidate();
			panel3.Invalidate();
		}

		private void CheckPreferences()
		{
			// A null or empty theme name aborts via DashboardThemeException after telling the
			// user.
			if(Core.Preferences.CurrentTheme == null)
			{
				MessageBox.Show("An error occurred reading the selected theme. Dashboard will restart with the default theme.", "Error Reading Theme", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				throw new DashboardThemeException("An error occurred reading the selected theme.");
			}

			if(Core.Preferences.CurrentTheme == "")
			{
				MessageBox.Show("An error occurred reading the selected theme. Dashboard will restart with the default theme.", "Error Reading Theme", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				throw new DashboardThemeException("An error occurred reading the selected theme.");
			}

			// Load current theme
			ThemeClass theme = new ThemeClass(Core.Preferences.CurrentTheme, false);

			// Read up new settings
			if(Core.Preferences.StartWithWindows)
			{
				// The Run entry is written or removed on every call, so it always follows
				// StartWithWindows. DeleteValue with false does not throw if the entry is absent.
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run");
				if(key != null)
				{
					key.SetValue("Dashboard2", Core.ApplicationPath);
					key.Close();
				}
				else
					MessageBox.Show("There was an error setting Dashboard to start with Windows. Dashboard will not start up by itself the next time you boot your computer.", "Preferences Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else
			{
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run");
				if(key != null)
				{
					key.DeleteValue("Dashboard2", false);
					key.Close();
				}
			}

			bAutoHide = Core.Preferences.AutoHide;
			strScreen = Core.Preferences.DockScreen;

			// Guards against calls made before the designer panels exist.
			if(panel3 == null || panel4 == null)
				return;

			if(Core.Preferences.ShowSystemButtons)
			{
				panel3.Show();

				if(theme.ShowSep == false)
					panel4.Hide();
				else
					panel4.Show();
			}
			else
			{
				panel3.Hide();
				panel4.Hide();
			}

			this.TopMost = Core.Preferences.AlwaysOnTop;

			if(bAutoHide)
				timer1.Start();	
			else
				timer1.Stop();
			
			if(Core.Preferences.DockScreen == "Primary Screen")
				DockAppBar(Core.Preferences.ScreenSide.ToString());
			else
			{
				// Unlike AdjustHeightAndReskin, this also moves the form to the chosen screen's
				// top edge and to the left or right side, 156 px in from the right.
				for(int i = 0; i < Screen.AllScreens.Length; i++)
				{
					if(Core.Preferences.DockScreen == "Screen "+i.ToString())
					{
						UndockAppBar();
						this.Top = Screen.AllScreens[i].Bounds.Top;
						if(Core.Preferences.ScreenSide == ScreenSide.Right)
							this.Left = Screen.AllScreens[i].Bounds.Right - 156;
						else
							this.Left = Screen.AllScreens[i].Bounds.Left;
						AdjustHeightAndReskin();
					}
				}
			}
		}

		internal void MainForm_Deactivate(object sender, System.EventArgs e)
		{
			// Auto-hide counts 5 s, the timer interval, from losing focus. Activation cancels it.
			if(bAutoHide)
				timer1.Start();
		}

		internal void MainForm_Activated(object sender, System.EventArgs e)
		{
			timer1.Stop();
		}

		/// <summary>
		/// Hides the bar to the tray and releases the appbar space. The explanatory balloon is
		/// shown only while HideNoteShown is missing or "false", and it is then set to "true".
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			timer1.Stop();
			this.Hide();

			// A handler is added on every hide; hideIcon_Click takes it off again.
			hideIcon.Click +=new EventHandler(hideIcon_Click);
			hideIcon.Icon = (Icon)hideImage;
			hideIcon.Visible = true;

			// Show balloon message if needed
			bool shown = false;
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\QuaviLor Productions\\Dashboard");
			object o = key.GetValue("HideNoteShown");

			if(o == null)
				shown = true;
			else if(o.ToString() == "false")
				shown = true;

			if(shown)
			{
				hideIcon.ShowBalloon("Dashboard is still running", "Codename: Dashboard has minimized itself. Click this icon to restore the application. This setting can be changed in the Program Preferences.", NotifyIconEx.NotifyInfoFlags.Info, 10000);
				key.SetValue("HideNoteShown", "true");
			}

			key.Close();
			UndockAppBar();
		}

		internal void hideIcon_Click(object sender, System.EventArgs e)
		{
			this.Show();
			hideIcon.Click -= new EventHandler(hideIcon_Click);
			hideIcon.Remove();

			// Only the primary screen re-registers as an appbar; other screens stay as a plain
			// positioned window.
			if(strScreen == "Primary Screen")
			{
				DockAppBar(Core.Preferences.ScreenSide.ToString());
			}
		}

		public void RegisterWindowsMessageNotification(int MessageNumber)
		{
			alWndMessages.Add(MessageNumber);
		}

		private void button3_Click(object sender, System.EventArgs e)
		{
			timer1.Stop();
			this.Hide();

			hideIcon.Click +=new EventHandler(hideIcon_Click);
			hideIcon.Icon = (Icon)hideImage;
			hideIcon.Visible = true;

			UndockAppBar();
		}

		private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Components are closed and the appbar space is released before the window goes away.
			ComponentWrangler.CloseAllComponents();
			UndockAppBar();
		}

		private void MainForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			// On a restart triggered by installation, bIgnoreRemoting skips the upload prompt and
			// records IgnoreRemoting in the registry instead.
			if(Core.Preferences.UseRemotePrefs)
			{
				if(!bIgnoreRemoting)
				{
					DialogResult saveData = MessageBox.Show("Do you want to upload your components and data to the Preferences server before closing?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					
					if(saveData == DialogResult.Yes)
						QuaviLor.Dashboard.UserService.Synch.SaveData();
				}
				else
				{
					Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\QuaviLor Productions\\Dashboard");
					key.SetValue("IgnoreRemoting", "true");
					key.Close();
				}
			}
		}

    }
}
