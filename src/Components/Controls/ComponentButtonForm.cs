using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.Components.Controls {
	/// <summary>
	/// Borderless popup, kept out of the taskbar, that paints one icon: the hover preview of a
	/// ComponentButton's LargeImage.
	/// </summary>
	internal class ComponentButtonForm : Form {
		private Icon icoImage = null;

		public Icon Image {
			get {
				return icoImage;
			}
			set {
				icoImage = value;
				Invalidate();
			}
		}

		public ComponentButtonForm() : base() {
			InitializeComponent();
		}

		private void InitializeComponent() {
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ComponentButtonForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if(icoImage != null)	e.Graphics.DrawIcon(icoImage, this.ClientRectangle);
		}
	}
}
