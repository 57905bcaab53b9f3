/*
 * Sets the question and button captions for the given ShutdownType. The caller reads the choice
 * from the dialog result, where Enter means Yes and Esc means Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.UI
{
	/// <summary>
	/// Asks before a power or session action. Yes goes on; for Standby, Yes means standby and No
	/// hibernate; for Logoff, Yes means log off and No lock; Cancel does nothing.
	/// </summary>
	public class ShutdownForm : Form
	{
		private Label lblQuestion;
		private Button btnYes;
		private Button btnNo;
		private Button btnCancel;

		public ShutdownForm(ShutdownType type)
		{
			InitializeComponent();

			// No is hidden by default and shown only for Standby and Logoff; a value not listed
			// here leaves the question and the Yes caption empty.
			switch(type)
			{
				case ShutdownType.Shutdown:
					lblQuestion.Text = "Are you sure you want to shut down your computer?";
					btnYes.Text = "Shut Down";
					break;
				case ShutdownType.Restart:
					lblQuestion.Text = "Are you sure you want to restart your computer?";
					btnYes.Text = "Restart";
					break;
				case ShutdownType.Standby:
					lblQuestion.Text = "Do you want to put your computer on standby, or hibernate it?";
					btnYes.Text = "Stand By";
					btnNo.Text = "Hibernate";
					btnNo.Show();
					break;
				case ShutdownType.Logoff:
					lblQuestion.Text = "Do you want to log off, or lock your computer?";
					btnYes.Text = "Log Off";
					btnNo.Text = "Lock";
					btnNo.Show();
					break;
			}
		}

		private void InitializeComponent()
		{
			this.lblQuestion = new System.Windows.Forms.Label();
			this.btnYes = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblQuestion
			// 
			this.lblQuestion.Location = new System.Drawing.Point(12, 12);
			this.lblQuestion.Name = "lblQuestion";
			this.lblQuestion.Size = new System.Drawing.Size(268, 40);
			// 
			// btnYes
			// 
			this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnYes.Location = new System.Drawing.Point(43, 60);
			this.btnYes.Name = "btnYes";
			this.btnYes.Size = new System.Drawing.Size(75, 23);
			// 
			// btnNo
			// 
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btnNo.Location = new System.Drawing.Point(124, 60);
			this.btnNo.Name = "btnNo";
			this.btnNo.Size = new System.Drawing.Size(75, 23);
			this.btnNo.Visible = false;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(205, 60);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			// 
			// ShutdownForm
			// 
			this.AcceptButton = this.btnYes;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(292, 95);
			this.Controls.Add(this.lblQuestion);
			this.Controls.Add(this.btnYes);
			this.Controls.Add(this.btnNo);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ShutdownForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Codename: Dashboard";
			this.ResumeLayout(false);
		}
	}
}
