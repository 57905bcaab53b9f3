/*
 * A ListBox that draws its AssemblyObject items itself. An unselected row shows an icon and title,
 * and a selected row grows taller, shows a bold title and places the item's link labels and remove
 * button over it. Changing the selection hides every item's controls, marks the selected items,
 * forces the rows to be measured again and repaints. A remove click from an item is passed on
 * through RemoveButtonClicked with its DLL string, and the item is then disposed. Items are also
 * disposed along with the list.
 */
namespace QuaviLor.Dashboard.UI.AssemblyEnumerator
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class AssemblyListBox : ListBox
	{
		private System.Drawing.Imaging.ImageAttributes attr;

		public event RemoveButtonClickedDelegate RemoveButtonClicked;

		public AssemblyListBox() : base()
		{
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			SelectionMode = SelectionMode.One;
			// OwnerDrawVariable makes the list call OnMeasureItem for each item, so selected rows
			// can be taller than others.
			DrawMode = DrawMode.OwnerDrawVariable;

			attr = new System.Drawing.Imaging.ImageAttributes();
			// Fuchsia pixels in bitmap icons are drawn as transparent.
			attr.SetColorKey(Color.Fuchsia, Color.Fuchsia);
		}

		protected override void Dispose(bool disposing)
		{
			if ( disposing )
				for ( int i=0; i < Items.Count; ++i )
					((AssemblyObject)Items[i]).Dispose();

			base.Dispose (disposing);
		}

		/// <summary>
		/// The item's controls start hidden and are shown only when OnDrawItem draws the item as
		/// selected.
		/// </summary>
		public void AddItem(AssemblyObject obj)
		{
			if ( obj.EmailLink != null )
				obj.EmailLink.Hide();
			if ( obj.UrlLink != null )
				obj.UrlLink.Hide();
			
			obj.RemoveButton.Hide();

			obj.RemoveButtonClicked += new RemoveButtonClickedDelegate2(obj_RemoveButtonClicked);
			
			Items.Add(obj);
		}

		public void RemoveItem(AssemblyObject obj)
		{
			Items.Remove(obj);
		}

		public void RemoveItem(int Index)
		{
			Items.RemoveAt(Index);
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			try
			{
				// With a Font.Height of 13, a selected row is 10+39 = 49 px tall and an unselected
				// row 17 px; an index outside Items leaves the height as it is.
				if ( ((AssemblyObject)Items[e.Index]).Selected )
					e.ItemHeight = (10+((Font.Height)*3));
				else
					e.ItemHeight = (Font.Height)+4;
			}
			catch ( ArgumentOutOfRangeException )
			{
			}

			base.OnMeasureItem(e);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			AssemblyObject tmpListItem;

			try
			{
				tmpListItem = (AssemblyObject)Items[e.Index];
			}
			catch ( ArgumentOutOfRangeException )
			{
				return;
			}
			
			string strComponentTitle=tmpListItem.ComponentTitle;
			Icon icoComponentIcon=null;
			Bitmap bitComponentIcon=null;
			LinkLabel lblEmail=tmpListItem.EmailLink;
			LinkLabel lblUrl=tmpListItem.UrlLink;
			Button butRemove=tmpListItem.RemoveButton;
			Color colBackground;

			// Any value that is not an Icon is cast to Bitmap, so a null icon leaves both locals
			// null and no icon is drawn.
			if ( tmpListItem.ComponentIcon is Icon )
				icoComponentIcon=(Icon)tmpListItem.ComponentIcon;
			else
				bitComponentIcon=(Bitmap)tmpListItem.ComponentIcon;

			if ( !tmpListItem.Selected )
			{
				e.Graphics.FillRectangle(Brushes.White,e.Bounds.Left,e.Bounds.Top,e.Bounds.Width,e.Bounds.Height);

				// The 20 px offset leaves room for the 16 px icon drawn at Left+2.
				e.Graphics.DrawString(strComponentTitle,Font,SystemBrushes.ControlText,(e.Bounds.Left+20),(e.Bounds.Top+2));

				colBackground=Color.White;
			}
			else
			{
				e.Graphics.FillRectangle(SystemBrushes.Highlight,e.Bounds.Left,e.Bounds.Top,e.Bounds.Width,e.Bounds.Height);

				using ( Font fonBold=new Font(Font.FontFamily,Font.Size,FontStyle.Bold) )
					e.Graphics.DrawString(strComponentTitle,fonBold,SystemBrushes.HighlightText,(e.Bounds.Left+20),(e.Bounds.Top+2));

				colBackground=SystemColors.Highlight;
				try
				{
					// With a Font.Height of 13, the links sit at Top+30, on the third line of the
					// row; a missing URL link is skipped through the catch.
					lblUrl.Top=e.Bounds.Top+4+(Font.Height*2);
					lblUrl.Left=e.Bounds.Left+20;
					lblUrl.BackColor=colBackground;
					lblUrl.Show();
				}
				catch ( NullReferenceException ) { }

				try
				{
					lblEmail.Top=e.Bounds.Top+4+(Font.Height*2);
					// The e-mail link is placed right of the URL link, or in its place when there
					// is none.
					lblEmail.Left=e.Bounds.Left+20+(lblUrl==null ? 0 : 5+lblUrl.Width);
					lblEmail.BackColor=colBackground;
					lblEmail.Show();
				}
				catch ( NullReferenceException ) { }

				try
				{
					// Anchors the button 2 px in from the row's bottom-right corner.
					butRemove.Top=e.Bounds.Bottom-(butRemove.Height+2);
					butRemove.Left=e.Bounds.Right-(butRemove.Width+2);
					butRemove.Show();
				}
				catch ( NullReferenceException ) { }
			}
			
			if ( icoComponentIcon != null )
				e.Graphics.DrawIcon(icoComponentIcon,e.Bounds.Left+2,e.Bounds.Top+2);
			else
				if ( bitComponentIcon != null )
					e.Graphics.DrawImage(bitComponentIcon,new Rectangle(e.Bounds.Left+2,e.Bounds.Top+2,16,16),0,0,bitComponentIcon.Width,bitComponentIcon.Height,GraphicsUnit.Pixel,attr);

			base.OnDrawItem (e);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			for ( int i=0; i < Items.Count; ++i )
			{
				((AssemblyObject)Items[i]).Selected=false;
				((AssemblyObject)Items[i]).RemoveButton.Hide();

				if ( ((AssemblyObject)Items[i]).EmailLink != null )
					((AssemblyObject)Items[i]).EmailLink.Hide();
				if ( ((AssemblyObject)Items[i]).UrlLink != null )
					((AssemblyObject)Items[i]).UrlLink.Hide();
			}

			for ( int i=0; i < SelectedItems.Count; ++i )
				((AssemblyObject)SelectedItems[i]).Selected=true;

			// Switching DrawMode away from OwnerDrawVariable and back recreates the list's handle,
			// so OnMeasureItem runs again with the new Selected flags; Invalidate alone would only
			// repaint with the old heights.
			DrawMode=DrawMode.Normal;
			DrawMode=DrawMode.OwnerDrawVariable;

			Invalidate();
			base.OnSelectedIndexChanged (e);
		}
		
		/// <summary>
		/// Forwards the item's DLL string to subscribers before disposing the item that raised the
		/// click.
		/// </summary>
		private void obj_RemoveButtonClicked(string DLL,object sender)
		{
			if ( RemoveButtonClicked != null )
				RemoveButtonClicked(DLL);
			
			((AssemblyObject)sender).Dispose();
		}

	}
}
