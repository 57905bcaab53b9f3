/*
 * A transparent Panel hosts an inner control that draws one of three images or icons (normal,
 * hover, pressed), with optional text to the right of the picture. The panel tracks the inner
 * control's size through its Resize event and through the Images and Icons setters. The inner
 * control forwards mouse down, mouse up and click to the panel through the Invoke methods, so
 * handlers attached to ComponentButton see them. A right-click also opens the panel's ContextMenu.
 * When LargeImage is set, hovering shows a separate 32x32 top-level preview window over the
 * button; clicking that window hides it and counts as a mouse down.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.Components.Controls {
	public class ComponentButton : Panel {
	    /// <summary>
	    /// The constructor creates this, so every pass-through property below can rely on it being
	    /// non-null.
	    /// </summary>
	    private InnerComponentButton button = null;
	    /// <summary>
	    /// The getter always reports Color.Empty and the setter ignores its value. The panel
	    /// therefore stays transparent and shows the parent's background around the inner button.
	    /// </summary>
	    public override Color BackColor {
	        get {
	            return Color.Empty;
	        }
	        set {
	            base.BackColor = Color.Transparent;
	        }
	    }
	    
	    public Icon LargeImage {
	        get { return button.LargeImage; }
	        set { button.LargeImage = value; }
	    }
	    
		public int PanelWidth {
			get {
				return this.Width;
			}
			// The inner Resize handler then copies the same width back, so the two sizes stay
			// equal.
			set {
				this.Width = value;
				button.Width = value;
			}
		}
		
		public int PanelHeight {
			get {
				return this.Height;
			}
			set {
				this.Height = value;
				button.Height = value;
			}
		}
				
		/// <summary>
		/// This hides Control.Text instead of overriding it. Through a Control reference the
		/// panel's own text is used, not the inner button's.
		/// </summary>
		public string Text {
			get {
				return button.Text;
			}
			set {
				button.Text = value;
			}
		}
		
		public  ComponentButton() {
			SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            
            button		= new InnerComponentButton();
            button.Top	= 0;
            button.Left = 0;
            // Parenting is required: the inner control casts Parent to ComponentButton in its
            // mouse handlers, and that cast fails with any other parent.
            button.Parent = this;
            // Whenever MeasureButton changes the inner size, this handler resizes the panel to
            // match.
            button.Resize += new EventHandler(button_Resize);
            button.Show();
        }
        
        public Bitmap[] Images {
            get {
                return button.Images;
            }
            set {
                // The inner setter already measured, so this second measurement gives the same
                // size; the explicit copy keeps the panel in step even if no Resize fired.
                button.Images = value;
                button.MeasureButton();
                this.Width = button.Width;
                this.Height = button.Height;
            }
        }
        
        public Icon[] Icons {
            get {
                return button.Icons;
            }
            set {
                button.Icons = value;
                button.MeasureButton();
                this.Width = button.Width;
                this.Height = button.Height;
            }
        }
        
        public bool DisplaceImage {
            // The inset only affects the size at the next measurement, so set it before Images,
            // Icons or Text.
            set { button.DisplaceImage = value; }
        }
        
        public Color ForeColor {
            get {
                return button.ForeColor;
            }
            set {
                button.ForeColor = value;
            }
        }
        
        public Color ExtraBackColor {
            get {
                return button.ExtraBackColor;
            }
            set {
                button.ExtraBackColor = value;
            }
        }
        
        public Color HighlightTextColor {
            get {
                return button.HighlightTextColor;
            }
            set {
                button.HighlightTextColor = value;
            }
        }
        
        public void InvokeClick() {
			// Raises the panel's own Click event. This is how the form's close handler, attached
			// to the panel, runs when the inner control is clicked.
			this.OnClick(new EventArgs());
		}
		
		public void InvokeMouseDown(MouseEventArgs e) {
			// The inner control sits at (0,0) inside the panel, so its mouse coordinates are also
			// valid panel coordinates for placing the menu.
			if(e.Button == MouseButtons.Right && this.ContextMenu != null)	this.ContextMenu.Show(this, new Point(e.X,e.Y));
			this.OnMouseDown(e);
		}
		
		public void InvokeMouseUp(MouseEventArgs e) {
			this.OnMouseUp(e);
		}
		
		#region Events
		
		private void button_Resize(object sender, EventArgs e) {
            this.Width	= button.Width;
            this.Height	= button.Height;
        }

		#endregion
	}

	#region Main Button Class

	internal class InnerComponentButton : Control {
		#region Private Variables

		/// <summary>
		/// An empty string means the button holds only a picture; MeasureButton then leaves out the
		/// text gap.
		/// </summary>
		private string		strText			= "";
		/// <summary>
		/// The inset in pixels on each side of the picture: 0 by default, or 2 once DisplaceImage
		/// is set.
		/// </summary>
		private int			nDisplace		= 0;
		private bool		bMouseDown		= false;
		private bool		bMouseOver		= false;

		/// <summary>
		/// Color.Empty means no fill is drawn behind the picture in the hover state.
		/// </summary>
		private Color		colBackColor	= Color.Empty;
		private Color		colForeColor	= SystemColors.ControlText;
		private Color		colHighText		= SystemColors.HighlightText;

		private Bitmap		bmpNormalImage	= null;
		private Bitmap		bmpHoverImage	= null;
		private Bitmap		bmpDownImage	= null;

		private Icon		icoNormalIcon	= null;
		private Icon		icoHoverIcon	= null;
		private Icon		icoDownIcon		= null;

        /// <summary>
        /// A top-level preview window owned by this button; Dispose releases it together with the
        /// control.
        /// </summary>
        private ComponentButtonForm _form = new ComponentButtonForm();
        private Icon _largeImage;
	    public Icon LargeImage {
	        get { return _largeImage; }
	        set { _largeImage = value; }
	    }

		#endregion
		#region Properties

		public bool DisplaceImage {
			set {
				// There is no way back: false leaves the current inset unchanged.
				if(value)	nDisplace = 2;
			}
		}
		
		public string Text {
			get {
				return strText;
			}
			set {
				strText = value;
				MeasureButton();
			}
		}
		
		public Color ForeColor {
			get {
				return colForeColor;
			}
			set {
				colForeColor = value;
			}
		}
		
		public Color ExtraBackColor {
			get {
				return colBackColor;
			}
			set {
				colBackColor = value;
			}
		}
		
		public Color HighlightTextColor {
			get {
				return colHighText;
			}
			set {
				colHighText = value;
			}
		}

		public Bitmap[] Images {
			get {
				// A fresh array is built on every call, so writing into it never changes the
				// button.
				Bitmap[] ret = new Bitmap[3];
				ret[0] = bmpNormalImage;
				ret[1] = bmpHoverImage;
				ret[2] = bmpDownImage;
				return ret;
			}
			set {
				// At least three non-null entries are required. Only the first three are used; any
				// extra entries are ignored.
				if(value == null)				throw new QuaviLor.Dashboard.DashboardThemeException("No images were passed to the ComponentButton."			);
				if(!(value.Length >= 3))		throw new QuaviLor.Dashboard.DashboardThemeException("Not enough images were passed to the ComponentButton."		);
				if(value[0] == null ||
				   value[1] == null ||
				   value[2] == null)			throw new QuaviLor.Dashboard.DashboardThemeException("One of the images passed to the ComponentButton is null."	);
				
				bmpNormalImage	= value[0];
				bmpHoverImage	= value[1];
				bmpDownImage	= value[2];
				
				MeasureButton();
				Invalidate();
			}
		}
		
		public Icon[] Icons {
			get {
				Icon[] ret = new Icon[3];
				ret[0] = icoNormalIcon;
				ret[1] = icoHoverIcon;
				ret[2] = icoDownIcon;
				return ret;
			}
			set {
				if(value == null)				throw new QuaviLor.Dashboard.DashboardThemeException("No icons were passed to the ComponentButton."			);
				if(!(value.Length >= 3))		throw new QuaviLor.Dashboard.DashboardThemeException("Not enough icons were passed to the ComponentButton."		);
				if(value[0] == null ||
				   value[1] == null ||
				   value[2] == null)			throw new ArgumentNullException("One of the images passed to the ComponentButton is null."	);
				
				icoNormalIcon	= value[0];
				icoHoverIcon	= value[1];
				icoDownIcon		= value[2];
				
				MeasureButton();
				Invalidate();
			}
		}

		#endregion

        
		public InnerComponentButton() : base() {
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);

            _form.Parent = null;
            _form.MouseDown += new MouseEventHandler(_form_MouseDown);
		}
		
		/// <summary>
		/// Measures the button.
		/// </summary>
		public void MeasureButton() {
			// With no picture set, the size stays where it was.
			if(bmpNormalImage == null && icoNormalIcon == null)		return;
			
			// If there is text
			if(strText != "") {
				// Get a graphics object
				Graphics g = this.CreateGraphics();
				
				// Get the size of the text
				SizeF size = g.MeasureString(strText, this.Font);
				g.Dispose();
				
				// If there is an image
				if(bmpNormalImage == null) {
					// For example, a 16 px icon with inset 2 and text measuring 40.4 px gives 16 +
					// 4 + 5 + 40 = 65 wide and 20 high. The text height is not part of the height.
					this.Width = icoNormalIcon.Width  + nDisplace * 2 + 5 + Convert.ToInt32(size.Width);
					this.Height = icoNormalIcon.Height + nDisplace * 2;
				} else {
					this.Width = bmpNormalImage.Width  + nDisplace * 2 + 5 + Convert.ToInt32(size.Width);
					this.Height = bmpNormalImage.Height + nDisplace * 2;
				}
			} else {
				if(bmpNormalImage == null) {
					this.Width = icoNormalIcon.Width  + nDisplace * 2;
					this.Height = icoNormalIcon.Height + nDisplace * 2;
				} else {
					this.Width = bmpNormalImage.Width  + nDisplace * 2;
					this.Height = bmpNormalImage.Height + nDisplace * 2;
				}
			}
		}
		
		#region Overrides
		
		protected override void OnPaint(PaintEventArgs e) {
			// If no images or icons are set, do nothing
			if(bmpNormalImage == null && icoNormalIcon == null)		return;
			
			// Some temp calcuations
			int imgWidth;
			
			// The text starts 4 px after the picture's natural width, and nDisplace is not added
			// to that position. Its top is (Height/2) - (Font.Height/2) in integer maths; with
			// Height 20 and a 13 px font that gives 10 - 6 = 4.
			if(bmpNormalImage == null) imgWidth = icoNormalIcon.Width; else imgWidth = bmpNormalImage.Width;
			
			if(bmpNormalImage == null) {
				// The pressed state is checked first, so it wins while the pointer is also over
				// the button; only the hover state gets the optional background fill.
				if(bMouseDown) {
					e.Graphics.DrawIcon(icoDownIcon, nDisplace, nDisplace);
					e.Graphics.DrawString(strText, this.Font, new SolidBrush(colHighText), imgWidth + 4, (this.Height/2) - (this.Font.Height / 2));
				} else if(bMouseOver) {
					if (colBackColor != Color.Empty) e.Graphics.FillRectangle(new SolidBrush(colBackColor), 0, 0, this.Width, this.Height);
					e.Graphics.DrawIcon(icoHoverIcon, nDisplace, nDisplace);
					e.Graphics.DrawString(strText, this.Font, new SolidBrush(colHighText), imgWidth + 4, (this.Height/2) - (this.Font.Height / 2));
				} else {
					e.Graphics.DrawIcon(icoNormalIcon, nDisplace, nDisplace);
					e.Graphics.DrawString(strText, this.Font, new SolidBrush(colForeColor), imgWidth + 4, (this.Height/2) - (this.Font.Height / 2));
				}
			} else {
				ImageAttributes imageAttr = new ImageAttributes();
				// Pixels of exactly 255,0,255 are left undrawn, so that colour acts as
				// transparency in the bitmaps.
				imageAttr.SetColorKey(Color.FromArgb(255, 0, 255), Color.FromArgb(255, 0, 255));
				
				if(bMouseDown) {
					// The picture is drawn at its natural size, offset by the inset, whatever the
					// control's current size.
					e.Graphics.DrawImage(bmpDownImage, new Rectangle(nDisplace, nDisplace, bmpDownImage.Width, bmpDownImage.Height), 0, 0, bmpDownImage.Width, bmpDownImage.Height, GraphicsUnit.Pixel, imageAttr);
					e.Graphics.DrawString(strText, this.Font, new SolidBrush(colHighText), imgWidth + 4, (this.Height/2) - (this.Font.Height / 2));
				} else if(bMouseOver) {
					if (colBackColor != Color.Empty) e.Graphics.FillRectangle(new SolidBrush(colBackColor), 0, 0, this.Width, this.Height);
					e.Graphics.DrawImage(bmpHoverImage, new Rectangle(nDisplace, nDisplace, bmpHoverImage.Width, bmpHoverImage.Height), 0, 0, bmpHoverImage.Width, bmpHoverImage.Height, GraphicsUnit.Pixel, imageAttr);
					e.Graphics.DrawString(strText, this.Font, new SolidBrush(colHighText), imgWidth + 4, (this.Height/2) - (this.Font.Height / 2));
				} else {
					e.Graphics.DrawImage(bmpNormalImage, new Rectangle(nDisplace, nDisplace, bmpNormalImage.Width, bmpNormalImage.Height), 0, 0, bmpNormalImage.Width, bmpNormalImage.Height, GraphicsUnit.Pixel, imageAttr);
					e.Graphics.DrawString(strText, this.Font, new SolidBrush(colForeColor), imgWidth + 4, (this.Height/2) - (this.Font.Height / 2));
				}
			}
		}
		
		protected override void OnMouseDown(MouseEventArgs e) {
			bMouseDown = true;
			base.OnMouseDown(e);

			((ComponentButton)Parent).InvokeMouseDown(e);
            
			Invalidate();
		}

        private void _form_MouseDown(object sender, MouseEventArgs e)
        {
            // The preview window lies over the button, so clicks land on it. It is hidden and the
            // click is forwarded as a mouse down on the panel; bMouseDown stays false, so the
            // pressed image is not shown.
            _form.Hide();

            ((ComponentButton)Parent).InvokeMouseDown(e);

            Invalidate();
        }
		
		protected override void OnMouseUp(MouseEventArgs e) {
			bMouseDown = false;
			base.OnMouseUp(e);
			try {
				((ComponentButton)Parent).InvokeMouseUp(e);
			} catch (NullReferenceException) { if(Parent != null) throw; }
			Invalidate();
		}

		protected override void OnMouseEnter(EventArgs e) {
			bMouseOver = true;
			base.OnMouseEnter (e);
			Invalidate();

		    if (_largeImage != null)
		    {
                // Left and Top are 0 because the control sits at the panel's origin, so this is
                // the button's top-left corner on screen.
                int loc_x = this.PointToScreen(new Point(this.Left, this.Top)).X;
                int loc_y = this.PointToScreen(new Point(this.Left, this.Top)).Y;
                _form.Image = _largeImage;
                _form.Width = 32;
                _form.Height = 32;
                // Moving the 32x32 window 8 px up and left centres it on a 16x16 button. For a
                // button at screen (100,200) the window spans 92..124 by 192..224.
                _form.Left = loc_x - 8;
                _form.Top = loc_y - 8;
                _form.Show();
		    }
		}
		
		protected override void OnMouseLeave(EventArgs e) {
			bMouseOver = false;
			base.OnMouseLeave (e);
			Invalidate();
		}
		
		protected override void OnClick(EventArgs e) {
			((ComponentButton)Parent).InvokeClick();
		}
		
		protected override void Dispose(bool disposing) {
			// The hover preview is a top-level form of its own.
			if(disposing)	_form.Dispose();
			base.Dispose(disposing);
		}
		
		#endregion
	}
	#endregion
}
