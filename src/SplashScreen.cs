/*
 * Borderless start window that shows the program name and a status line, which SetText replaces
 * while components load.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Dashboard
{
	/// <summary>
	/// Start window: the program's name and one status line that the containers write while the
	/// components load.
	/// </summary>
	public class SplashScreen : WranglerForm
	{
		private Label lblTitle;
		private Label lblStatus;

		public SplashScreen()
		{
			InitializeComponent();
		}

		public override void SetText(string Text)
		{
			lblStatus.Text = Text;
			// Refresh repaints the label at once, so each status shows even while the thread is
			// busy loading.
			lblStatus.Refresh();
		}

		public void BeginClose()
		{
			this.Close();
		}

		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblStatus = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblTitle.Font = new System.Drawing.Font("Verdana", 14F, System.Drawing.FontStyle.Bold);
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Text = "Codename: Dashboard";
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblStatus
			// 
			this.lblStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblStatus.ForeColor = System.Drawing.Color.White;
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(320, 24);
			this.lblStatus.Text = "Starting...";
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// SplashScreen
			// 
			this.BackColor = System.Drawing.Color.FromArgb(98, 119, 181);
			this.ClientSize = new System.Drawing.Size(320, 120);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.lblStatus);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SplashScreen";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Codename: Dashboard";
			this.ResumeLayout(false);
		}
	}
}
