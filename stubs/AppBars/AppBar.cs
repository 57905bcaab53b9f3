// Stand-in for the AppBars library (Windows application bars through SHAppBarMessage, which
// Mono lacks): a borderless Form that places itself on the left or right edge of the primary
// screen's working area, at IdealSize width and full height, while it is registered.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AppBars
{
	public enum AppBarDockStyle
	{
		None,
		Left,
		Right
	}

	public class AppBar : Form
	{
		private bool bRegistered = false;
		private Size sizeIdeal = Size.Empty;
		private AppBarDockStyle dockStyle = AppBarDockStyle.None;

		public AppBar()
		{
			this.FormBorderStyle = FormBorderStyle.None;
		}

		public bool IsRegistered
		{
			get { return bRegistered; }
			set { bRegistered = value; }
		}

		public Size IdealSize
		{
			get { return sizeIdeal; }
			set { sizeIdeal = value; }
		}

		/// <summary>
		/// Setting the side docks the bar there at once when it is registered.
		/// </summary>
		public AppBarDockStyle AppBarDock
		{
			get { return dockStyle; }
			set
			{
				dockStyle = value;
				if(!bRegistered || dockStyle == AppBarDockStyle.None)
					return;
				Rectangle area = Screen.PrimaryScreen.WorkingArea;
				int nLeft = (dockStyle == AppBarDockStyle.Right) ? area.Right - sizeIdeal.Width : area.Left;
				this.Bounds = new Rectangle(nLeft, area.Top, sizeIdeal.Width, area.Height);
			}
		}

		public bool IsAppBarRegistered()
		{
			return bRegistered;
		}

		public void RegisterAppBar(IntPtr hWnd)
		{
			bRegistered = true;
		}

		public void UnregisterAppBar()
		{
			bRegistered = false;
		}
	}
}
