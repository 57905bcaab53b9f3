/*
 * Builds the repository list when the form opens by downloading components.txt from UpdateServer,
 * then every package it names, and reading each package's title, publisher and description.
 * Install writes the selected package's bytes to a temporary file and hands that file to
 * ComponentInstall.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using QuaviLor.Dashboard.Discovery;
using QuaviLor.Dashboard.Installer;

namespace QuaviLor.Dashboard.Repository
{
	/// <summary>
	/// Get New Components: lists the packages of the component repository at UpdateServer
	/// (components.txt, one package file name a line) with each one's title, publisher and
	/// description, and installs the chosen one.
	/// </summary>
	public class RepoForm : Form
	{
		private ListView lvComponents;
		private ColumnHeader colTitle;
		private ColumnHeader colPublisher;
		private ColumnHeader colDescription;
		private Button btnInstall;
		private Button btnClose;
		private WebClient client = new WebClient();

		public RepoForm()
		{
			InitializeComponent();

			// Trimming first leaves exactly one slash between the server and each file name.
			string strServer = Core.Preferences.UpdateServer.TrimEnd('/') + "/";
			string strList = client.DownloadString(strServer + "components.txt");
			foreach(string strLine in strList.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				// Each whole package is downloaded here and kept in the item's Tag, so installing
				// needs no second download.
				byte[] package = client.DownloadData(strServer + strLine.Trim());
				ComponentInformation info = new ComponentInformation();
				ComponentDiscovery.GetComponentInformation(new MemoryStream(package), ref info);
				ListViewItem item = new ListViewItem(new string[] { info.ComponentTitle, info.Publisher, info.InstallDescription });
				item.Tag = package;
				lvComponents.Items.Add(item);
			}
		}

		private void btnInstall_Click(object sender, EventArgs e)
		{
			// MultiSelect is off, so the first selected item is the only one.
			if(lvComponents.SelectedItems.Count == 0)
				return;

			// The name is made unique with a new Guid, because Install takes a file path rather
			// than bytes.
			string strPackage = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".pimsxml");
			File.WriteAllBytes(strPackage, (byte[])lvComponents.SelectedItems[0].Tag);
			ComponentInstall.Install(strPackage);
		}

		private void InitializeComponent()
		{
			this.lvComponents = new System.Windows.Forms.ListView();
			this.colTitle = new System.Windows.Forms.ColumnHeader();
			this.colPublisher = new System.Windows.Forms.ColumnHeader();
			this.colDescription = new System.Windows.Forms.ColumnHeader();
			this.btnInstall = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lvComponents
			// 
			this.lvComponents.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colTitle, this.colPublisher, this.colDescription });
			this.lvComponents.FullRowSelect = true;
			this.lvComponents.Location = new System.Drawing.Point(12, 12);
			this.lvComponents.MultiSelect = false;
			this.lvComponents.Name = "lvComponents";
			this.lvComponents.Size = new System.Drawing.Size(460, 220);
			this.lvComponents.View = System.Windows.Forms.View.Details;
			// 
			// colTitle
			// 
			this.colTitle.Text = "Component";
			this.colTitle.Width = 130;
			// 
			// colPublisher
			// 
			this.colPublisher.Text = "Publisher";
			this.colPublisher.Width = 100;
			// 
			// colDescription
			// 
			this.colDescription.Text = "Description";
			this.colDescription.Width = 225;
			// 
			// btnInstall
			// 
			this.btnInstall.Location = new System.Drawing.Point(316, 240);
			this.btnInstall.Name = "btnInstall";
			this.btnInstall.Size = new System.Drawing.Size(75, 23);
			this.btnInstall.Text = "Install";
			this.btnInstall.Click += new System.EventHandler(this.btnInstall_Click);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnClose.Location = new System.Drawing.Point(397, 240);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.Text = "Close";
			// 
			// RepoForm
			// 
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(484, 275);
			this.Controls.Add(this.lvComponents);
			this.Controls.Add(this.btnInstall);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RepoForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Get New Components";
			this.ResumeLayout(false);
		}
	}
}
