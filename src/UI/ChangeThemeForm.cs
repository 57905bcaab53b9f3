/*
 * Fills a sorted list with the names of the theme folders. On Apply it stores the chosen name in
 * the preferences, writes them out, and only then raises ApplyTheme, so handlers see the saved
 * value. Apply leaves the dialog open; Close or Esc ends it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.UI
{
	/// <summary>
	/// Lists the themes in the Themes folder (each folder that holds a theme.xml). Applying one
	/// saves it as the current theme and raises ApplyTheme with its name.
	/// </summary>
	public class ChangeThemeForm : Form
	{
		public delegate void ApplyThemeHandler(string strTheme);
		public event ApplyThemeHandler ApplyTheme;

		private ListBox lstThemes;
		private Button btnApply;
		private Button btnClose;

		public ChangeThemeForm()
		{
			InitializeComponent();

			foreach(string strFolder in Directory.GetDirectories(Core.ThemesPath))
				if(File.Exists(Path.Combine(strFolder, "theme.xml")))
					lstThemes.Items.Add(Path.GetFileName(strFolder));
		}

		public string CurrentTheme
		{
			get { return (string)lstThemes.SelectedItem; }
			set { lstThemes.SelectedItem = value; }
		}

		private void btnApply_Click(object sender, EventArgs e)
		{
			// With nothing selected, Apply neither saves nor raises the event.
			if(lstThemes.SelectedItem == null)
				return;

			Core.Preferences.CurrentTheme = CurrentTheme;
			Core.SerializePrefs();

			if(ApplyTheme != null)
				ApplyTheme(CurrentTheme);
		}

		private void InitializeComponent()
		{
			this.lstThemes = new System.Windows.Forms.ListBox();
			this.btnApply = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstThemes
			// 
			this.lstThemes.Location = new System.Drawing.Point(12, 12);
			this.lstThemes.Name = "lstThemes";
			this.lstThemes.Size = new System.Drawing.Size(218, 160);
			this.lstThemes.Sorted = true;
			// 
			// btnApply
			// 
			this.btnApply.Location = new System.Drawing.Point(74, 180);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(75, 23);
			this.btnApply.Text = "Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnClose.Location = new System.Drawing.Point(155, 180);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.Text = "Close";
			// 
			// ChangeThemeForm
			// 
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(242, 215);
			this.Controls.Add(this.lstThemes);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChangeThemeForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Change Theme";
			this.ResumeLayout(false);
		}
	}
}
