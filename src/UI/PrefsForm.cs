/*
 * Copies each setting from Core.Preferences into its control when the form is built, and writes
 * them all back and saves only when OK is clicked; Cancel leaves the preferences untouched. The
 * dock-screen list holds a "Primary Screen" entry followed by one entry per monitor, numbered from
 * 0, and the stored name is reselected by matching its text. Each installed component becomes a
 * row of the component list, together with its Remove button and any link labels.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QuaviLor.Dashboard.UI.AssemblyEnumerator;

namespace QuaviLor.Dashboard.UI
{
	/// <summary>
	/// Edits the program's settings and saves them on OK; lists the installed components, and
	/// Remove uninstalls the selected one.
	/// </summary>
	public class PrefsForm : Form
	{
		private CheckBox chkStartWithWindows;
		private CheckBox chkShowSplash;
		private CheckBox chkAutoHide;
		private CheckBox chkShowSystemButtons;
		private CheckBox chkAlwaysOnTop;
		private CheckBox chkUseRemotePrefs;
		private Label lblDockScreen;
		private ComboBox cmbDockScreen;
		private Label lblSide;
		private ComboBox cmbSide;
		private Label lblComponents;
		private AssemblyListBox lstComponents;
		private Button btnOK;
		private Button btnCancel;

		public PrefsForm()
		{
			InitializeComponent();

			chkStartWithWindows.Checked = Core.Preferences.StartWithWindows;
			chkShowSplash.Checked = Core.Preferences.ShowSplash;
			chkAutoHide.Checked = Core.Preferences.AutoHide;
			chkShowSystemButtons.Checked = Core.Preferences.ShowSystemButtons;
			chkAlwaysOnTop.Checked = Core.Preferences.AlwaysOnTop;
			chkUseRemotePrefs.Checked = Core.Preferences.UseRemotePrefs;

			// With two monitors the items are "Primary Screen", "Screen 0" and "Screen 1"; a
			// stored name that matches none of them leaves nothing selected.
			cmbDockScreen.Items.Add("Primary Screen");
			for(int i = 0; i < Screen.AllScreens.Length; i++)
				cmbDockScreen.Items.Add("Screen " + i.ToString());
			cmbDockScreen.SelectedItem = Core.Preferences.DockScreen;

			cmbSide.Items.Add(ScreenSide.Right);
			cmbSide.Items.Add(ScreenSide.Left);
			cmbSide.SelectedItem = Core.Preferences.ScreenSide;

			foreach(AssemblyObject obj in new QuaviLor.Dashboard.AssemblyEnumerator().GetInstalledAssemblies())
			{
				lstComponents.AddItem(obj);
				// The entry's controls become children of the list so that they are shown with it.
				lstComponents.Controls.Add(obj.RemoveButton);
				if(obj.EmailLink != null)
					lstComponents.Controls.Add(obj.EmailLink);
				if(obj.UrlLink != null)
					lstComponents.Controls.Add(obj.UrlLink);
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			Core.Preferences.StartWithWindows = chkStartWithWindows.Checked;
			Core.Preferences.ShowSplash = chkShowSplash.Checked;
			Core.Preferences.AutoHide = chkAutoHide.Checked;
			Core.Preferences.ShowSystemButtons = chkShowSystemButtons.Checked;
			Core.Preferences.AlwaysOnTop = chkAlwaysOnTop.Checked;
			Core.Preferences.UseRemotePrefs = chkUseRemotePrefs.Checked;
			// If nothing is selected, the stored dock screen is kept rather than cleared.
			if(cmbDockScreen.SelectedItem != null)
				Core.Preferences.DockScreen = (string)cmbDockScreen.SelectedItem;
			Core.Preferences.ScreenSide = (ScreenSide)cmbSide.SelectedItem;
			Core.SerializePrefs();
		}

		/// <summary>
		/// Uninstalls a component: its files are listed in derelict.txt for the next start, and it
		/// leaves the bar and the preferences.
		/// </summary>
		private void lstComponents_RemoveButtonClicked(string DLL)
		{
			// The preferences are saved only after the component has been dropped from them and
			// removed, so the written file no longer lists it; the row goes last.
			Core.Preferences.RemoveComponentWithFileName(DLL);
			ComponentWrangler.RemoveSingleComponent(DLL);
			Core.SerializePrefs();
			lstComponents.RemoveItem(lstComponents.SelectedIndex);
		}

		private void InitializeComponent()
		{
			this.chkStartWithWindows = new System.Windows.Forms.CheckBox();
			this.chkShowSplash = new System.Windows.Forms.CheckBox();
			this.chkAutoHide = new System.Windows.Forms.CheckBox();
			this.chkShowSystemButtons = new System.Windows.Forms.CheckBox();
			this.chkAlwaysOnTop = new System.Windows.Forms.CheckBox();
			this.chkUseRemotePrefs = new System.Windows.Forms.CheckBox();
			this.lblDockScreen = new System.Windows.Forms.Label();
			this.cmbDockScreen = new System.Windows.Forms.ComboBox();
			this.lblSide = new System.Windows.Forms.Label();
			this.cmbSide = new System.Windows.Forms.ComboBox();
			this.lblComponents = new System.Windows.Forms.Label();
			this.lstComponents = new QuaviLor.Dashboard.UI.AssemblyEnumerator.AssemblyListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// chkStartWithWindows
			// 
			this.chkStartWithWindows.Location = new System.Drawing.Point(12, 12);
			this.chkStartWithWindows.Name = "chkStartWithWindows";
			this.chkStartWithWindows.Size = new System.Drawing.Size(300, 20);
			this.chkStartWithWindows.Text = "Start Dashboard with Windows";
			// 
			// chkShowSplash
			// 
			this.chkShowSplash.Location = new System.Drawing.Point(12, 34);
			this.chkShowSplash.Name = "chkShowSplash";
			this.chkShowSplash.Size = new System.Drawing.Size(300, 20);
			this.chkShowSplash.Text = "Show the splash screen at start";
			// 
			// chkAutoHide
			// 
			this.chkAutoHide.Location = new System.Drawing.Point(12, 56);
			this.chkAutoHide.Name = "chkAutoHide";
			this.chkAutoHide.Size = new System.Drawing.Size(300, 20);
			this.chkAutoHide.Text = "Hide the bar when it loses focus";
			// 
			// chkShowSystemButtons
			// 
			this.chkShowSystemButtons.Location = new System.Drawing.Point(12, 78);
			this.chkShowSystemButtons.Name = "chkShowSystemButtons";
			this.chkShowSystemButtons.Size = new System.Drawing.Size(300, 20);
			this.chkShowSystemButtons.Text = "Show the system buttons";
			// 
			// chkAlwaysOnTop
			// 
			this.chkAlwaysOnTop.Location = new System.Drawing.Point(12, 100);
			this.chkAlwaysOnTop.Name = "chkAlwaysOnTop";
			this.chkAlwaysOnTop.Size = new System.Drawing.Size(300, 20);
			this.chkAlwaysOnTop.Text = "Always on top";
			// 
			// chkUseRemotePrefs
			// 
			this.chkUseRemotePrefs.Location = new System.Drawing.Point(12, 122);
			this.chkUseRemotePrefs.Name = "chkUseRemotePrefs";
			this.chkUseRemotePrefs.Size = new System.Drawing.Size(300, 20);
			this.chkUseRemotePrefs.Text = "Keep my preferences on the Preferences server";
			// 
			// lblDockScreen
			// 
			this.lblDockScreen.Location = new System.Drawing.Point(12, 150);
			this.lblDockScreen.Name = "lblDockScreen";
			this.lblDockScreen.Size = new System.Drawing.Size(100, 20);
			this.lblDockScreen.Text = "Dock on:";
			// 
			// cmbDockScreen
			// 
			this.cmbDockScreen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDockScreen.Location = new System.Drawing.Point(112, 148);
			this.cmbDockScreen.Name = "cmbDockScreen";
			this.cmbDockScreen.Size = new System.Drawing.Size(200, 21);
			// 
			// lblSide
			// 
			this.lblSide.Location = new System.Drawing.Point(12, 178);
			this.lblSide.Name = "lblSide";
			this.lblSide.Size = new System.Drawing.Size(100, 20);
			this.lblSide.Text = "Screen side:";
			// 
			// cmbSide
			// 
			this.cmbSide.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSide.Location = new System.Drawing.Point(112, 176);
			this.cmbSide.Name = "cmbSide";
			this.cmbSide.Size = new System.Drawing.Size(200, 21);
			// 
			// lblComponents
			// 
			this.lblComponents.Location = new System.Drawing.Point(12, 208);
			this.lblComponents.Name = "lblComponents";
			this.lblComponents.Size = new System.Drawing.Size(300, 20);
			this.lblComponents.Text = "Installed components:";
			// 
			// lstComponents
			// 
			this.lstComponents.Location = new System.Drawing.Point(12, 230);
			this.lstComponents.Name = "lstComponents";
			this.lstComponents.Size = new System.Drawing.Size(300, 150);
			this.lstComponents.RemoveButtonClicked += new QuaviLor.Dashboard.UI.AssemblyEnumerator.RemoveButtonClickedDelegate(this.lstComponents_RemoveButtonClicked);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(156, 390);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(237, 390);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			// 
			// PrefsForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(324, 425);
			this.Controls.Add(this.chkStartWithWindows);
			this.Controls.Add(this.chkShowSplash);
			this.Controls.Add(this.chkAutoHide);
			this.Controls.Add(this.chkShowSystemButtons);
			this.Controls.Add(this.chkAlwaysOnTop);
			this.Controls.Add(this.chkUseRemotePrefs);
			this.Controls.Add(this.lblDockScreen);
			this.Controls.Add(this.cmbDockScreen);
			this.Controls.Add(this.lblSide);
			this.Controls.Add(this.cmbSide);
			this.Controls.Add(this.lblComponents);
			this.Controls.Add(this.lstComponents);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PrefsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Program Preferences";
			this.ResumeLayout(false);
		}
	}
}
