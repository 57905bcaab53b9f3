/*
 * Main window of the dashboard: a side bar registered as a desktop application bar that holds
 * three component containers, a themed title strip and a row of power buttons. On load it has
 * ComponentWrangler load the components, fills the top, bottom and center containers, and
 * initializes the components. It then loads the theme from Core.Preferences and builds the menu
 * and buttons, both of which read that theme. CheckPreferences applies docking, auto-hide,
 * always-on-top and the startup registry entry, and it runs again after the preferences dialog or
 * a side switch. WndProc turns custom window messages into component install steps and forwards
 * messages that components asked for. The bar can hide to a tray icon, either by timer or by its
 * minimize button, and gives up its appbar space while hidden.
 */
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
		/// <summary>
		/// P/Invoke binding for user32 SendMessage, with the window handle and both message
		/// parameters passed as 32-bit ints.
		/// </summary>
		[DllImport("user32.dll" , EntryPoint = "SendMessage")]
		public static extern int SendMessage(
			int hWnd ,
			int Msg ,
			int wParam ,
			int lParam );

		/// <summary>
		/// Built by InitializeMenu from the current theme's colors; ChangeThemeClick recolors it in
		/// place instead of rebuilding it.
		/// </summary>
		private MELLANOContextMenu mainMenu = null;
		/// <summary>
		/// Set only on the restart-after-install path in WndProc; MainForm_FormClosed then records
		/// IgnoreRemoting in the registry instead of asking to upload data.
		/// </summary>
		private bool bIgnoreRemoting = false;
		/// <summary>
		/// Boxed int message numbers added by RegisterWindowsMessageNotification; a number added
		/// twice is broadcast twice by the default branch of WndProc.
		/// </summary>
		ArrayList alWndMessages = new ArrayList();
		/// <summary>
		/// Null when the parameterless constructor is used; MainForm_Load passes it to the
		/// containers and calls BeginClose on it.
		/// </summary>
		SplashScreen mainSplash = null;
		/// <summary>
		/// Null until MainForm_Load builds it; the separator paint handlers treat null as an
		/// unrecoverable theme error.
		/// </summary>
		private QuaviLor.Dashboard.Themer.ThemeClass currentTheme = null;
		private System.Windows.Forms.Panel topPanel;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton closeButton;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton startButton;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton minimizeButton;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton shutdownButton;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton restartButton;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton standbyButton;
		private Panel topSeparatorPanel;
		private Panel systemButtonsPanel;
		private ComponentButton logoffButton;
		private ComponentContainer topContainer;
		private ComponentContainer bottomContainer;
		private Panel bottomSeparatorPanel;
		private Timer hideTimer;
		private ComponentContainer centerContainer;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Copy of Preferences.DockScreen taken by CheckPreferences; hideIcon_Click re-docks only
		/// when it is "Primary Screen".
		/// </summary>
		private string strScreen = "";
		/// <summary>
		/// Copy of Preferences.AutoHide; the modal dialogs clear it while open so the timer cannot
		/// hide the bar behind them.
		/// </summary>
		private bool bAutoHide = false;
		/// <summary>
		/// Tray icon image for the hidden bar, read once from an embedded manifest resource.
		/// </summary>
		System.Drawing.Icon hideImage = new System.Drawing.Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QuaviLor.Dashboard.Images.dbicon.ico"));
		/// <summary>
		/// One tray icon reused for every hide; hideIcon_Click removes it when the bar is restored.
		/// </summary>
		NotifyIconEx hideIcon = new NotifyIconEx();
		/// <summary>
		/// Cached full-window background; CreateBackgroundImage rebuilds it and MainForm_Paint only
		/// copies it to the screen.
		/// </summary>
		private Bitmap bmpBackground = null;

		public MainForm(SplashScreen splashScreen)
		{
			// Double buffering, full painting in WM_PAINT and user painting together let
			// MainForm_Paint draw the cached bitmap without flicker.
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
			// Pixels of this color become see-through; this constructor sets it and the
			// splash-screen constructor does not.
			this.TransparencyKey = Color.Fuchsia;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are disposed; the base class then tears down the window and
			// appbar state.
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

		/// <summary>
		/// Standard Win32 values for token access rights, enabling a privilege, and the
		/// ExitWindowsEx action flags used by DoExitWin.
		/// </summary>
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
			
		/// <summary>
		/// Sequential layout with Pack=1 gives the TOKEN_PRIVILEGES shape with a single entry: a
		/// count, an 8-byte LUID, then its attributes.
		/// </summary>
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

		/// <summary>
		/// Passed as the ExitWindowsEx reason so the shutdown is recorded as planned.
		/// </summary>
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
				// Message number sent on component install: preferences are re-read from disk, and
				// the last entry in Preferences is taken as the new component.
				case 1024:
					QuaviLor.Dashboard.Core.DeserializePrefs();
					bool success = ComponentWrangler.LoadSingleComponent(QuaviLor.Dashboard.Core.Preferences[QuaviLor.Dashboard.Core.Preferences.Count - 1]);
					// LParam 1 asks for a restart. A new instance starts with /waitforit, and this
					// one closes without passing the message to base.WndProc.
					if(m.LParam.ToInt32() == 1)
					{
						bIgnoreRemoting=true;
						MessageBox.Show("Dashboard must restart to complete installation of this component. Click OK to restart Dashboard.", "Restart Required", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						Process.Start(Core.ApplicationPath, "/waitforit");
						if(AfterDialogs(new MethodInvoker(this.Close)))
							return;
						this.Close();
						return;
					}

					// Without a restart the new component is initialized in place, and every
					// container rebuilds its components so the new one appears.
					ComponentWrangler.InitializeSingleComponent(QuaviLor.Dashboard.Core.Preferences[QuaviLor.Dashboard.Core.Preferences.Count - 1].ComponentMainFile);
					OrderReinit();

					if(success)
						MessageBox.Show("Component installation is complete.", "Install Done", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					else
					{
						// On a failed load a separate tray icon shows a balloon for 10 seconds;
						// clicking either the balloon or the icon opens the failure form and
						// removes the icon.
						NotifyIconEx balloonIcon = new NotifyIconEx();
						balloonIcon.Icon = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QuaviLor.Dashboard.Images.dbicon.ico"));
						balloonIcon.BalloonClick +=new EventHandler(IgnoreIcon_BalloonClick);
						balloonIcon.Click += new EventHandler(IgnoreIcon_BalloonClick);
						balloonIcon.Visible = true;
						balloonIcon.ShowBalloon("Component Load Failure", "Some components could not be loaded. Click here to view detailed information", NotifyIconEx.NotifyInfoFlags.Info, 10000);
					}
					break;

				case 1025:
					// Mono also sends 1025 (its WM_MOUSE_ENTER): only an install that found its
					// file in use names a package here.
					if(ComponentInstall.InstallingComponent == "")
						break;
					MessageBox.Show("That component is already installed and is in use. Codename: Dashboard must restart to install the component.", "Restart Required", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					// The new instance receives the package name after /tryagaininstall; this
					// instance then closes as on the other restart path.
					Process.Start(Core.ApplicationPath, "/tryagaininstall "+ComponentInstall.InstallingComponent);
					if(AfterDialogs(new MethodInvoker(this.Close)))
						return;
					this.Close();
					return;

				case 1026:
					MessageBox.Show("Dashboard has failed to install the component you requested.", "Dashboard Failure", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					break;

				// Asks this process to write its preferences to disk.
				case 1027:
					Core.SerializePrefs();
					break;

				// Both this message and 26 re-dock the bar or resize it to its chosen screen,
				// since screen geometry or settings may have changed.
				case 0x007E:
					AdjustHeightAndReskin();
					break;

				case 26:
					AdjustHeightAndReskin();
					break;

				default:
					// Only message numbers that components registered are forwarded; everything
					// still reaches base.WndProc below.
					for(int i = 0; i < alWndMessages.Count; i++)
					{
						if(Convert.ToInt32(alWndMessages[i]) == m.Msg)
						{
							ComponentWrangler.BroadcastWindowsMessage(m.Msg, (int)m.WParam, (int)m.LParam);
						}
					}
					break;
			}

			base.WndProc(ref m);
		}

		/// <summary>
		/// Under Mono a form that a modal dialog has disabled ignores Close, and Application.Exit
		/// inside a dialog ends only the dialog's loop. So an open dialog is ended here, and the
		/// action runs on the bar's loop once the dialog's window is gone; false when none is open.
		/// </summary>
		internal static bool AfterDialogs(MethodInvoker action)
		{
			// If several modal forms are open, the one found last in OpenForms is taken as the
			// dialog.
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
			// HandleDestroyed fires only once the dialog's window is gone, and BeginInvoke queues
			// the action instead of running it inside the dialog's teardown.
			dialog.HandleDestroyed += delegate { bar.BeginInvoke(action); };
			// Setting DialogResult on a modal form ends its ShowDialog loop.
			dialog.DialogResult = DialogResult.Cancel;
			return true;
		}

		#endregion

		#region Menu Functions

		private void InitializeMenu()
		{
			// The menu's main color is the pixel at the top-row middle of the component
			// background, for example x = 78 for a 156-pixel-wide image.
			Color mainColor = currentTheme.V2ComponentBackground.GetPixel(currentTheme.V2ComponentBackground.Width / 2, 0);
			mainMenu = new MELLANOContextMenu(this, mainColor, SystemColors.ControlLightLight, mainColor, currentTheme.V2FontColor, new Font(currentTheme.V2FontName, 8.5f));
			
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Change Theme", new EventHandler(ChangeThemeClick)));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Switch Side", new EventHandler(SwitchSideClick)));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Restart", new EventHandler(RestartClick)));
			
			// An item with the text "-" acts as a separator between groups.
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "-"));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Program Preferences", new EventHandler(PreferencesClick)));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Get New Components", new System.EventHandler(GetComponentsClick)));

			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "-"));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Prefs Service Signup", new System.EventHandler(SignupClick)));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Store My Preferences", new System.EventHandler(UploadClick)));
			
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "-"));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "About...", new EventHandler(AboutClick)));
			mainMenu.MenuItems.Add(new MELLANOMenuItem(mainMenu, "Exit", new EventHandler(ExitClick)));
		}

		private void SignupClick(Object sender, System.EventArgs e)
		{
			Process.Start("http://www.prefs-service.example/DashboardPrefsService/Signup.aspx");
		}

		private void UploadClick(Object sender, System.EventArgs e)
		{
			// Uploads the user's components and data to the preferences service; the same call
			// runs on close when the user agrees.
			QuaviLor.Dashboard.UserService.Synch.SaveData();
		}

		/// <summary>
		/// Sequence: open this process's token, look up the shutdown privilege, enable it, then ask
		/// Windows to end the session. The privilege is required for shutdown and reboot. The
		/// return values are not checked.
		/// </summary>
		private void DoExitWin(int flg)
		{
			// The struct is filled field by field before use: Count 1, the privilege enabled, and
			// its LUID filled in by LookupPrivilegeValue.
			TokPriv1Luid tp;

			IntPtr hproc = GetCurrentProcess();
			IntPtr htok = IntPtr.Zero;
			OpenProcessToken(hproc,
				TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref htok);
			tp.Count = 1;
			tp.Luid = 0;
			tp.Attr = SE_PRIVILEGE_ENABLED;
			LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, 
				ref tp.Luid);
			AdjustTokenPrivileges(htok, false, 
				ref tp, 0, IntPtr.Zero, IntPtr.Zero);
			// flg chooses the action; the handlers below pass EWX_SHUTDOWN, EWX_REBOOT or
			// EWX_LOGOFF.
			ExitWindowsEx(flg, SHTDN_REASON_FLAG_PLANNED);
		}

		#endregion

		#region Application Bar Code

		/// <summary>
		/// Docked controls are laid out from the last added to the first. So topPanel (0-24),
		/// topContainer and topSeparatorPanel (24-40) take the top, and systemButtonsPanel
		/// (400-432), bottomContainer and bottomSeparatorPanel (392-400) take the bottom.
		/// centerContainer, added first, fills 40-392.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.topPanel = new System.Windows.Forms.Panel();
			this.topSeparatorPanel = new System.Windows.Forms.Panel();
			this.systemButtonsPanel = new System.Windows.Forms.Panel();
			this.bottomSeparatorPanel = new System.Windows.Forms.Panel();
			this.hideTimer = new System.Windows.Forms.Timer(this.components);
			this.centerContainer = new QuaviLor.Dashboard.ComponentContainer();
			this.bottomContainer = new QuaviLor.Dashboard.ComponentContainer();
			this.topContainer = new QuaviLor.Dashboard.ComponentContainer();
			this.SuspendLayout();
			// 
			// topPanel
			// 
			this.topPanel.BackColor = System.Drawing.Color.Transparent;
			this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.topPanel.Location = new System.Drawing.Point(0, 0);
			this.topPanel.Name = "topPanel";
			this.topPanel.Size = new System.Drawing.Size(156, 24);
			this.topPanel.TabIndex = 2;
			// 
			// topSeparatorPanel
			// 
			this.topSeparatorPanel.BackColor = System.Drawing.Color.Transparent;
			this.topSeparatorPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.topSeparatorPanel.Location = new System.Drawing.Point(0, 24);
			this.topSeparatorPanel.Name = "topSeparatorPanel";
			this.topSeparatorPanel.Size = new System.Drawing.Size(156, 16);
			this.topSeparatorPanel.TabIndex = 3;
			this.topSeparatorPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.topSeparatorPanel_Paint);
			// 
			// systemButtonsPanel
			// 
			this.systemButtonsPanel.BackColor = System.Drawing.Color.Transparent;
			this.systemButtonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.systemButtonsPanel.Location = new System.Drawing.Point(0, 400);
			this.systemButtonsPanel.Name = "systemButtonsPanel";
			this.systemButtonsPanel.Size = new System.Drawing.Size(156, 32);
			this.systemButtonsPanel.TabIndex = 4;
			// 
			// bottomSeparatorPanel
			// 
			this.bottomSeparatorPanel.BackColor = System.Drawing.Color.Transparent;
			this.bottomSeparatorPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomSeparatorPanel.Location = new System.Drawing.Point(0, 392);
			this.bottomSeparatorPanel.Name = "bottomSeparatorPanel";
			this.bottomSeparatorPanel.Size = new System.Drawing.Size(156, 8);
			this.bottomSeparatorPanel.TabIndex = 7;
			this.bottomSeparatorPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.bottomSeparatorPanel_Paint);
			// 
			// hideTimer
			// 
			this.hideTimer.Interval = 5000;
			this.hideTimer.Tick += new System.EventHandler(this.hideTimer_Tick);
			// 
			// centerContainer
			// 
			this.centerContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.centerContainer.Location = new System.Drawing.Point(0, 40);
			this.centerContainer.Name = "centerContainer";
			this.centerContainer.PinLocation = QuaviLor.Dashboard.PinLocation.None;
			this.centerContainer.Size = new System.Drawing.Size(156, 352);
			this.centerContainer.TabIndex = 8;
			// 
			// bottomContainer
			// 
			this.bottomContainer.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomContainer.Location = new System.Drawing.Point(0, 400);
			this.bottomContainer.Name = "bottomContainer";
			this.bottomContainer.PinLocation = QuaviLor.Dashboard.PinLocation.None;
			this.bottomContainer.Size = new System.Drawing.Size(156, 0);
			this.bottomContainer.TabIndex = 6;
			// 
			// topContainer
			// 
			this.topContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.topContainer.Location = new System.Drawing.Point(0, 24);
			this.topContainer.Name = "topContainer";
			this.topContainer.PinLocation = QuaviLor.Dashboard.PinLocation.None;
			this.topContainer.Size = new System.Drawing.Size(156, 0);
			this.topContainer.TabIndex = 5;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(156, 432);
			this.ControlBox = false;
			this.Controls.Add(this.centerContainer);
			this.Controls.Add(this.bottomSeparatorPanel);
			this.Controls.Add(this.bottomContainer);
			this.Controls.Add(this.topSeparatorPanel);
			this.Controls.Add(this.systemButtonsPanel);
			this.Controls.Add(this.topContainer);
			this.Controls.Add(this.topPanel);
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

		private void DockAppBar(string Side)
		{
			// Registration happens once; UndockAppBar clears IsRegistered so the next call
			// registers again.
			if(!IsAppBarRegistered())
				RegisterAppBar(this.Handle);

			// Only the width is requested from the appbar, 156 pixels as in the designer layout;
			// the height follows from docking.
			IdealSize = new Size(156, 0);

			// Any side string other than "Right" docks left.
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

		private void AdjustHeightAndReskin()
		{
			// "Primary Screen" docks as an appbar. A "Screen N" name undocks and takes screen N's
			// full height; a name that matches no screen leaves the height unchanged.
			if(Core.Preferences.DockScreen == "Primary Screen")
				DockAppBar(Core.Preferences.ScreenSide.ToString());
			else
			{
				UndockAppBar();

				for(int i = 0; i < Screen.AllScreens.Length; i++)
				{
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

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// All components are loaded before the containers call LoadApp, and initialized after,
			// so the containers can place them first.
			ComponentWrangler.LoadAllComponents();

			topContainer.MainSplash = mainSplash;
			bottomContainer.MainSplash = mainSplash;
			centerContainer.MainSplash = mainSplash;

			topContainer.PinLocation = PinLocation.Top;
			bottomContainer.PinLocation = PinLocation.Bottom;
			centerContainer.PinLocation = PinLocation.None;

			// PinLocation must be set before LoadApp so each container loads the components pinned
			// to its own position.
			topContainer.LoadApp();
			bottomContainer.LoadApp();
			centerContainer.LoadApp();
						
			// Init components
			ComponentWrangler.InitializeAllComponents();

			// Load current theme, set background

			currentTheme = new ThemeClass(Core.Preferences.CurrentTheme, false);

			topPanel.Height = currentTheme.ControlHeight;
			
			if(!currentTheme.ShowSep)
				topSeparatorPanel.Hide();
			else
				topSeparatorPanel.Show();

			// Closing the splash comes only after components and theme have loaded.
			// CheckPreferences may throw a theme exception. Menu and buttons come last because
			// both read currentTheme.
			mainSplash.BeginClose();
			CheckPreferences();
			InitializeMenu();
			InitializeButtons();
		}

		/// <summary>
		/// Raised by both the balloon and the icon itself; the sender is the temporary icon made in
		/// WndProc, removed after the form closes.
		/// </summary>
		private void IgnoreIcon_BalloonClick(object sender, System.EventArgs e)
		{
			QuaviLor.Dashboard.ComponentLoadFailureForm info = new ComponentLoadFailureForm();
			info.ExceptionText = "";
			info.ShowDialog();
			((NotifyIconEx)sender).Remove();
		}

		private void ThemeButtons()
		{
			startButton.Images = new Bitmap[3]{ currentTheme.V2StartButton, currentTheme.V2StartButtonHighlight, currentTheme.V2StartButtonDown };
			closeButton.Images = new Bitmap[3]{ currentTheme.V2CloseButton, currentTheme.V2CloseButtonHighlight, currentTheme.V2CloseButtonDown };
			minimizeButton.Images = new Bitmap[3]{ currentTheme.V2ComponentMinimizeButton, currentTheme.V2ComponentMinimizeButtonHighlight, currentTheme.V2ComponentMinimizeButtonDown };

			shutdownButton.Images = new Bitmap[3]{ currentTheme.V2ShutdownButton, currentTheme.V2ShutdownButtonHighlight, currentTheme.V2ShutdownButtonDown };
			restartButton.Images = new Bitmap[3]{ currentTheme.V2RestartButton, currentTheme.V2RestartButtonHighlight, currentTheme.V2RestartButtonDown };
			standbyButton.Images = new Bitmap[3]{ currentTheme.V2StandbyButton, currentTheme.V2StandbyButtonHighlight, currentTheme.V2StandbyButtonDown };
			logoffButton.Images = new Bitmap[3]{ currentTheme.V2LogoffButton, currentTheme.V2LogoffButtonHighlight, currentTheme.V2LogoffButtonDown };

			// Removing before adding keeps exactly one click handler per button, however many
			// times a theme change calls this method.
			shutdownButton.Click -= new EventHandler(shutdownButton_Click);
			shutdownButton.Click += new EventHandler(shutdownButton_Click);
			restartButton.Click -= new EventHandler(restartButton_Click);
			restartButton.Click += new EventHandler(restartButton_Click);
			standbyButton.Click -= new EventHandler(standbyButton_Click);
			standbyButton.Click += new EventHandler(standbyButton_Click);
			logoffButton.Click -= new EventHandler(logoffButton_Click);
			logoffButton.Click += new EventHandler(logoffButton_Click);
		}

		/// <summary>
		/// In a 32-pixel-high panel each system button gets Top = 12, at Left 42, 62, 82 and 102.
		/// </summary>
		private void InitializeButtons()
		{
			// Buttons are created here rather than in InitializeComponent, so ThemeButtons can
			// only run after this point. The system buttons sit 20 px apart, starting 20 px above
			// the bottom of systemButtonsPanel.
			startButton = new ComponentButton();
			startButton.Parent = topPanel;
			startButton.Dock = DockStyle.Left;
			startButton.Top = 0;
			startButton.Left = 0;
			startButton.Click += new EventHandler(this.startButton_Click);
			startButton.Show();

			closeButton = new ComponentButton();
			closeButton.Parent = topPanel;
			// The close and minimize buttons start at 136 and 118 in the 156-wide strip and are
			// right-anchored, so they follow the right edge.
			closeButton.Left = 136;
			closeButton.Top = 2;
			closeButton.Anchor = (AnchorStyles.Right | AnchorStyles.Top);
			closeButton.Click += new EventHandler(this.closeButton_Click);
			closeButton.Show();

			minimizeButton = new ComponentButton();
			minimizeButton.Parent = topPanel;
			minimizeButton.Left = 118;
			minimizeButton.Top = 2;
			minimizeButton.Anchor = (AnchorStyles.Right | AnchorStyles.Top);
			minimizeButton.Click += new EventHandler(this.minimizeButton_Click);
			minimizeButton.Show();

			shutdownButton = new ComponentButton();
			shutdownButton.Parent = systemButtonsPanel;
			shutdownButton.Left = 42;
			shutdownButton.Top = systemButtonsPanel.Height - 20;
			shutdownButton.Show();

			restartButton = new ComponentButton();
			restartButton.Parent = systemButtonsPanel;
			restartButton.Left = 62;
			restartButton.Top = systemButtonsPanel.Height - 20;
			restartButton.Show();

			standbyButton = new ComponentButton();
			standbyButton.Parent = systemButtonsPanel;
			standbyButton.Left = 82;
			standbyButton.Top = systemButtonsPanel.Height - 20;
			standbyButton.Show();

			logoffButton = new ComponentButton();
			logoffButton.Parent = systemButtonsPanel;
			logoffButton.Left = 102;
			logoffButton.Top = systemButtonsPanel.Height - 20;
			logoffButton.Show();

			ThemeButtons();
		}

		private void startButton_Click(object sender, System.EventArgs e)
		{
			// The start button sits in topPanel at the form's origin, so its coordinates also
			// place the menu in form coordinates.
			mainMenu.Show(this, new Point(startButton.Left, startButton.Top));
		}

		private void GetComponentsClick(object sender, System.EventArgs e)
		{
			try
			{
				RepoForm rep = new RepoForm();
				rep.ShowDialog();
			}
			catch(System.Reflection.TargetInvocationException)
			{}
		}

		private void AboutClick(object sender, System.EventArgs e)
		{
			// Auto-hide is switched off while the dialog is open and then put back to its earlier
			// value.
			bool autohideOnExit = bAutoHide;
			bAutoHide = false;
			hideTimer.Stop();

			new AboutForm().ShowDialog();
			bAutoHide = autohideOnExit;
		}

		private void PreferencesClick(object sender, System.EventArgs e)
		{
			// Auto-hide is not restored here; CheckPreferences resets it from the saved
			// preferences once the dialog closes.
			bAutoHide = false;
			hideTimer.Stop();

			PrefsForm prefsForm = new PrefsForm();
			prefsForm.ShowDialog();

			CheckPreferences();
			OrderReinit();
		}

		private void ChangeThemeClick(object sender, System.EventArgs e)
		{
			bool autohideOnExit = bAutoHide;
			bAutoHide = false;
			hideTimer.Stop();

			ChangeThemeForm themeForm = new ChangeThemeForm();
			themeForm.CurrentTheme = Core.Preferences.CurrentTheme;
			themeForm.ApplyTheme += new QuaviLor.Dashboard.UI.ChangeThemeForm.ApplyThemeHandler(this.ChangeThemeForm_ApplyTheme);
			themeForm.ShowDialog();

			// ApplyTheme may have replaced currentTheme while the dialog was open, so the menu
			// colors are taken again from the theme now in use.
			bAutoHide = autohideOnExit;

			mainMenu.StartColor = currentTheme.V2ComponentBackground.GetPixel(currentTheme.V2ComponentBackground.Width / 2, 0);
			mainMenu.EndColor = SystemColors.ControlLightLight;
			mainMenu.SideColor = currentTheme.V2ComponentBackground.GetPixel(currentTheme.V2ComponentBackground.Width / 2, 0);
			mainMenu.FontColor = currentTheme.V2FontColor;
			mainMenu.Font = new Font(currentTheme.V2FontName, 8.5f);
			mainMenu.CreateActiveBackground(20);
		}

		private void ExitClick(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Any side other than Right becomes Right. The new side is saved before CheckPreferences
		/// re-docks with it.
		/// </summary>
		internal void SwitchSideClick(object sender, System.EventArgs e)
		{
			// If it's on the right move to the left, vice versa
			if(Core.Preferences.ScreenSide.ToString() == "Right")
				Core.Preferences.ScreenSide = ScreenSide.Left;
			else
				Core.Preferences.ScreenSide = ScreenSide.Right;

			Core.SerializePrefs();
			CheckPreferences();
		}

		/// <summary>
		/// The containers rebuild their components in order: top, bottom, then center.
		/// </summary>
		public void OrderReinit()
		{
			topContainer.ReinitializeComponents();
			bottomContainer.ReinitializeComponents();
			centerContainer.ReinitializeComponents();
		}

		private void closeButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void CreateBackgroundImage()
		{
			if(bmpBackground != null)
				bmpBackground.Dispose();
			bmpBackground = new Bitmap(this.Width, this.Height);
			Graphics gBackground = Graphics.FromImage(bmpBackground);

			// The theme background is tiled every 3 pixels down the window. For a height of 432,
			// Max = 144 + 3 = 147, so copies are drawn at y = 0, 3, up to 438, a few rows past the
			// bottom.
			int Max = (bmpBackground.Height / 3) + 3;
			for(int i = 0; i < Max; i++)
			{
				try
				{
					gBackground.DrawImage(currentTheme.V2MainBackground, 0, i * 3, this.Width, currentTheme.V2MainBackground.Height);
				} catch(System.NullReferenceException){}
			}
			gBackground.Dispose();
		}
	
		private void MainForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Draws the bitmap that the Resize handler and theme changes keep in step with the
			// window size.
			e.Graphics.DrawImage(bmpBackground, 0,0);
		}

		private void topSeparatorPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if(currentTheme == null)
			{
				MessageBox.Show("An error occurred with the current theme that Dashboard cannot recover from. Dashboard will now restart with the default theme applied.", "Theme Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				throw new DashboardThemeException("Theme Error");
			}

			using(Pen penSep1 = new Pen(currentTheme.V2Sep1), penSep2 = new Pen(currentTheme.V2Sep2))
			{
				// The two lines sit 10 and 9 pixels above the panel's bottom (y = 6 and 7 at
				// height 16), inset 20 pixels from each side.
				e.Graphics.DrawLine(penSep1, new Point(20, topSeparatorPanel.Height - 10), new Point(topSeparatorPanel.Width - 20, topSeparatorPanel.Height - 10));
				e.Graphics.DrawLine(penSep2, new Point(20, topSeparatorPanel.Height - 9), new Point(topSeparatorPanel.Width - 20, topSeparatorPanel.Height - 9));
			}
		}

		private void bottomSeparatorPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if(currentTheme == null)
			{
				MessageBox.Show("An error occurred with the current theme that Dashboard cannot recover from. Dashboard will now restart with the default theme applied.", "Theme Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				throw new DashboardThemeException("Theme Error");
			}

			using(Pen penSep1 = new Pen(currentTheme.V2Sep1), penSep2 = new Pen(currentTheme.V2Sep2))
			{
				// These lines use the width of systemButtonsPanel, which is docked full width like
				// this panel.
				e.Graphics.DrawLine(penSep1, new Point(20, 0), new Point(systemButtonsPanel.Width - 20, 0));
				e.Graphics.DrawLine(penSep2, new Point(20, 1), new Point(systemButtonsPanel.Width - 20, 1));
			}
		}

		private void MainForm_Resize(object sender, System.EventArgs e)
		{
			CreateBackgroundImage();
		}

		private void shutdownButton_Click(object sender, EventArgs e)
		{
			ShutdownForm sdForm = new ShutdownForm(ShutdownType.Shutdown);

			// Only Yes acts: privileges are enabled, the system is asked to shut down, and the bar
			// closes.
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

			// Yes suspends and No hibernates, each only when the power settings allow it; any
			// other result does nothing.
			if(dr == DialogResult.Yes)
			{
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

			// Yes logs off and closes the bar; No locks the workstation through rundll32 in the
			// system folder.
			if(dr == DialogResult.Yes)
			{
				DoExitWin(EWX_LOGOFF);
				this.Close();
			}
			else if(dr == DialogResult.No)
			{	// Lock the workstation
				Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\rundll32.exe", "user32.dll,LockWorkStation");
			}
		}

		private void RestartClick(object sender, System.EventArgs e)
		{
			// The new instance is started with /waitforit before this one closes.
			Process.Start(Core.ApplicationPath, "/waitforit");
			this.Close();
		}

		public void RemoveSingleComponent(QuaviLor.Dashboard.Components.IComponentInterface objComponent)
		{
			// Components are identified to ComponentWrangler by their Tag.
			ComponentWrangler.RemoveSingleComponent(objComponent.Tag);
		}

		public void ForceThemeChange()
		{
			// Re-applies the theme named in Preferences, through the same path as the theme
			// dialog.
			ChangeThemeForm_ApplyTheme(Core.Preferences.CurrentTheme);
		}

		private void ChangeThemeForm_ApplyTheme(string strTheme)
		{
			// The containers are re-themed first; then this form loads its own copy of the theme
			// for the separators, buttons and background.
			topContainer.ChangeTheme(strTheme);
			bottomContainer.ChangeTheme(strTheme);
			centerContainer.ChangeTheme(strTheme);

			// Load current theme, set background
			currentTheme = new ThemeClass(strTheme, false);

			if(!currentTheme.ShowSep)
			{
				topSeparatorPanel.Hide();
				bottomSeparatorPanel.Hide();
			}
			else
			{
				topSeparatorPanel.Show();
				bottomSeparatorPanel.Show();
			}

			ThemeButtons();

			// The strip height comes from the theme, and the background must be rebuilt because it
			// caches the old theme image.
			topPanel.Height = currentTheme.ControlHeight;
			CreateBackgroundImage();
			this.Invalidate();
			topPanel.Invalidate();
			topSeparatorPanel.Invalidate();
			systemButtonsPanel.Invalidate();
		}

		private void CheckPreferences()
		{
			// A null or empty theme name shows a message and throws DashboardThemeException, so
			// nothing after it is applied.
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
				// The current user's Run key gets a Dashboard2 value that holds the application
				// path.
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
					// Passing false means a missing Dashboard2 value raises no error.
					key.DeleteValue("Dashboard2", false);
					key.Close();
				}
			}

			bAutoHide = Core.Preferences.AutoHide;
			strScreen = Core.Preferences.DockScreen;

			// These panels are null only before InitializeComponent; in that case nothing from
			// here on is applied.
			if(systemButtonsPanel == null || bottomSeparatorPanel == null)
				return;

			if(Core.Preferences.ShowSystemButtons)
			{
				systemButtonsPanel.Show();

				// The bottom separator shows only when system buttons are shown and the theme asks
				// for separators.
				if(theme.ShowSep == false)
					bottomSeparatorPanel.Hide();
				else
					bottomSeparatorPanel.Show();
			}
			else
			{
				systemButtonsPanel.Hide();
				bottomSeparatorPanel.Hide();
			}

			this.TopMost = Core.Preferences.AlwaysOnTop;

			// The timer is started at once here, so auto-hide also fires 5 seconds after
			// preferences are applied if the bar is not activated again.
			if(bAutoHide)
				hideTimer.Start();	
			else
				hideTimer.Stop();
			
			if(Core.Preferences.DockScreen == "Primary Screen")
				DockAppBar(Core.Preferences.ScreenSide.ToString());
			else
			{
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
			// Losing focus with auto-hide on starts the 5-second countdown; the Activated handler
			// below cancels it.
			if(bAutoHide)
				hideTimer.Start();
		}

		internal void MainForm_Activated(object sender, System.EventArgs e)
		{
			hideTimer.Stop();
		}

		/// <summary>
		/// Hides the bar to the tray and releases the appbar space. The explanatory balloon is
		/// shown only while HideNoteShown is missing or "false", and it is then set to "true".
		/// </summary>
		private void hideTimer_Tick(object sender, System.EventArgs e)
		{
			hideTimer.Stop();
			this.Hide();

			// A handler is added on every hide; hideIcon_Click takes it off again.
			hideIcon.Click +=new EventHandler(hideIcon_Click);
			hideIcon.Icon = hideImage;
			hideIcon.Visible = true;

			// Show balloon message if needed
			bool shown = false;
			// A missing HideNoteShown value, or "false", shows the note; writing "true" afterwards
			// keeps it from showing on later hides.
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
			// Giving up the appbar lets other windows use the space while the bar is hidden.
			UndockAppBar();
		}

		internal void hideIcon_Click(object sender, System.EventArgs e)
		{
			this.Show();
			hideIcon.Click -= new EventHandler(hideIcon_Click);
			hideIcon.Remove();

			// Only the primary-screen mode is re-docked; the bar on a secondary screen keeps the
			// position CheckPreferences gave it.
			if(strScreen == "Primary Screen")
			{
				DockAppBar(Core.Preferences.ScreenSide.ToString());
			}
		}

		public void RegisterWindowsMessageNotification(int MessageNumber)
		{
			// Later messages with this number are passed to ComponentWrangler by WndProc.
			alWndMessages.Add(MessageNumber);
		}

		private void minimizeButton_Click(object sender, System.EventArgs e)
		{
			// Same hide steps as the timer tick, without the balloon note.
			hideTimer.Stop();
			this.Hide();

			hideIcon.Click +=new EventHandler(hideIcon_Click);
			hideIcon.Icon = hideImage;
			hideIcon.Visible = true;

			UndockAppBar();
		}

		private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Components are closed and the appbar released before the window goes, while the form
			// is still there.
			ComponentWrangler.CloseAllComponents();
			UndockAppBar();
		}

		private void MainForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			// Nothing happens here unless remote preferences are in use. After an install restart,
			// the flag is written to the registry instead of the upload prompt.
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
