/*
 * A borderless form with no taskbar entry that paints its own frame: a themed header and footer
 * strip 34 px tall, a black outline with separator lines, and a bold title. The top-right corner
 * holds a 13x13 close button. The constructor reads the current theme's gradient bitmap, text
 * colour and close-button images. OnLoad and OnSizeChanged keep the button at Width - 26. Clicking
 * it cancels a modal dialog or closes a modeless form.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using QuaviLor.Dashboard.Components.Controls;
using QuaviLor.Dashboard.Themer;

namespace QuaviLor.Dashboard.Components
{
	internal enum MovingDirectionEnum
	{
		Minimize,
		Maximize,
		None
	}

	public class ComponentForm : Form
	{
		#region Win32 API's and Structs

		[Flags]
		private enum AnimateWindowFlags
		{
			AW_HOR_POSITIVE	= 0x00000001,
			AW_HOR_NEGATIVE	= 0x00000002,
			AW_VER_POSITIVE	= 0x00000004,
			AW_VER_NEGATIVE	= 0x00000008,
			AW_CENTER		= 0x00000010,
			AW_HIDE			= 0x00010000,
			AW_ACTIVATE		= 0x00020000,
			AW_SLIDE		= 0x00040000,
			AW_BLEND		= 0x00080000,
		}

		[DllImport("user32.dll")]
		private static extern bool AnimateWindow(IntPtr hwnd, int dwTime, AnimateWindowFlags dwFlags);

		#endregion
		
		#region Private Variables
		
		private ComponentButton closeButton;
		private Bitmap bmpGradient;
		private string strTitle;
		private Color ComponentTextColor;
		
		#endregion
		#region Properties

		public string Title {
			get {
				return strTitle;
			}
			set {
				strTitle = value;
			}
		}

		public int ParentLeft {
			set {
				nParentLeft = value;
			}
		}
		#endregion

		/// <summary>
		/// Holds -1 until ParentLeft is set; derived forms read it directly because the property
		/// has no getter.
		/// </summary>
		protected int nParentLeft = -1;
		public ComponentForm() : base() {
			InitializeComponent();
			
			// Any failure here is swallowed so the form still opens. closeButton may then stay
			// null, which OnLoad and OnSizeChanged test for, and a null bmpGradient makes
			// DrawImage in OnPaint throw into its own catch.
			try {
				ThemeClass theme = new ThemeClass(Core.Preferences.CurrentTheme, false);
				this.bmpGradient = theme.V2MainBackground;
				this.ComponentTextColor = theme.V2FontColor;
			
				this.closeButton = new ComponentButton();	
				this.closeButton.Images = new Bitmap[]{theme.V2CloseButton,theme.V2CloseButtonHighlight,theme.V2CloseButtonDown};
				// A 13 px button at Width - 26 leaves a 13 px margin on the right, matching the 13
				// px top offset. With Width 304 it spans x 278..291.
				this.closeButton.Location = new Point(this.Width - 26,13);
				this.closeButton.Size = new Size(13,13);
				this.closeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				this.closeButton.Click += new EventHandler(closeButton_Click);
				this.Controls.Add(this.closeButton);
			}
			catch (Exception) {}

			this.BackColor = Color.White;
		}

		public virtual void InitializeForm() {
		}

		#region Overridden
		
		protected override void OnLoad(EventArgs e) {
			base.OnLoad (e);
			try {
				// Mono scales the form and its controls by AutoScaleBaseSize before Load, which
				// moves the close button out of the form: it goes back to the top right, 13x13.
				if(closeButton != null)
					closeButton.Bounds = new Rectangle(this.Width - 26, 13, 13, 13);
			} catch {}
		}

		protected override void OnClosed(EventArgs e) {
			base.OnClosed (e);
			try {
			} catch {}
		}
		
		private void InitializeComponent() {
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(304, 150);
			this.ControlBox = false;
			this.ForeColor = System.Drawing.Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ComponentForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "ComponentPrefsForm";
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
			base.OnPaint(e);
			
			// Create the drawing tools
			Pen					p = new Pen(Color.Black, 1);
			SolidBrush			b = new SolidBrush(Color.FromArgb(98,119,181));
			Font				f;
			try {
				f = new Font("Verdana", 7.5f, FontStyle.Bold);
			} catch (ArithmeticException) {
				f = this.Font;
			}
			SolidBrush   		fb = new SolidBrush(ComponentTextColor);

			// Draw the images
			try {
				// The same bitmap is stretched over both 34 px strips. With Height 150 the footer
				// covers y 116..149.
				e.Graphics.DrawImage(bmpGradient, 0, 0, this.Width, 34);
				e.Graphics.DrawImage(bmpGradient, 0, this.Height - 34, this.Width, 34);
			} catch (Exception) {}
			
			// Draw the borders
			e.Graphics.DrawLine(p, 0, 0, this.Width, 0);
			e.Graphics.DrawLine(p, 0, 0, 0, this.Height);
			// The right and bottom lines use Width - 1 and Height - 1 because the last visible
			// pixel is one less than the size.
			e.Graphics.DrawLine(p, this.Width - 1, 0, this.Width - 1, this.Height);
			e.Graphics.DrawLine(p, 0, this.Height - 1, this.Width, this.Height - 1);
			
			e.Graphics.DrawLine(p, 0, 34, this.Width, 34);
			// With Height 150 this line is at y 115, directly above the footer strip that starts
			// at 116.
			e.Graphics.DrawLine(p, 0, this.Height - 35, this.Width, this.Height - 35);
			
			// Write the title
			try {
				// A null title or a GDI+ failure leaves the header without text instead of
				// breaking the paint.
				e.Graphics.DrawString(this.strTitle, f, fb, new Point(10, 13));
			} catch (NullReferenceException) {
			} catch (System.Runtime.InteropServices.ExternalException) {
			}
			p.Dispose();
			b.Dispose();
			fb.Dispose();
			if(f != this.Font)	f.Dispose();
		}

		#endregion
		
		#region Events
		
		private void closeButton_Click(object sender, EventArgs e) {
			// Setting DialogResult on a modal form ends ShowDialog with Cancel, so Close is needed
			// only when the form is modeless.
			if(Modal)	this.DialogResult = DialogResult.Cancel;
			else		this.Close();
		}
		
		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged (e);

			// Set the position of the close button
			if(closeButton != null) {
				closeButton.Location = new Point(this.Width - 26,13);
			}
		}		
		#endregion
	}
}
