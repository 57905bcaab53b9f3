// Stand-in for JCMLib's NotifyIconEx (a tray icon with balloon tips): the same calls, handed on
// to WinForms' own NotifyIcon. Its events are raised with the NotifyIconEx as sender.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JCMLib
{
	public class NotifyIconEx
	{
		public enum NotifyInfoFlags
		{
			Info = ToolTipIcon.Info
		}

		private NotifyIcon notifyIcon = new NotifyIcon();

		public event EventHandler Click;
		public event EventHandler BalloonClick;

		public NotifyIconEx()
		{
			notifyIcon.Click += delegate(object sender, EventArgs e) { if(Click != null) Click(this, e); };
			notifyIcon.BalloonTipClicked += delegate(object sender, EventArgs e) { if(BalloonClick != null) BalloonClick(this, e); };
		}

		public Icon Icon
		{
			get { return notifyIcon.Icon; }
			set { notifyIcon.Icon = value; }
		}

		public bool Visible
		{
			get { return notifyIcon.Visible; }
			set { notifyIcon.Visible = value; }
		}

		public void ShowBalloon(string strTitle, string strText, NotifyInfoFlags type, int nTimeout)
		{
			notifyIcon.ShowBalloonTip(nTimeout, strTitle, strText, (ToolTipIcon)type);
		}

		/// <summary>
		/// Takes the icon out of the tray; it can be shown again.
		/// </summary>
		public void Remove()
		{
			notifyIcon.Visible = false;
		}
	}
}
