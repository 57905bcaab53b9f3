/*
 * Dialog that shows a fixed failure message above a read-only, scrollable box of error details,
 * closed by OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Dashboard
{
	/// <summary>
	/// Says that components failed, with the details in ExceptionText.
	/// </summary>
	public class ComponentLoadFailureForm : Form
	{
		private Label lblMessage;
		private TextBox txtException;
		private Button btnOK;

		public ComponentLoadFailureForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets the text shown in the details box; callers set it before ShowDialog.
		/// </summary>
		public string ExceptionText
		{
			get { return txtException.Text; }
			set { txtException.Text = value; }
		}

		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.txtException = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(12, 12);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(368, 32);
			this.lblMessage.Text = "One or more components failed and could not be used. The details are below.";
			// 
			// txtException
			// 
			this.txtException.Location = new System.Drawing.Point(12, 48);
			this.txtException.Multiline = true;
			this.txtException.Name = "txtException";
			this.txtException.ReadOnly = true;
			this.txtException.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtException.Size = new System.Drawing.Size(368, 150);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(305, 206);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "OK";
			// 
			// ComponentLoadFailureForm
			// 
			this.AcceptButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(392, 240);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.txtException);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ComponentLoadFailureForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Component Failure";
			this.ResumeLayout(false);
		}
	}
}
