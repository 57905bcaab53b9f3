/*
 * Holds one installed component for a list and owns the controls that go with it. It always has a
 * Remove button, and it has a link label for the support e-mail or web page only when that value
 * is non-empty. The object creates these controls but does not place them; the form that shows the
 * list adds them to its controls, and this object's Dispose frees them. Clicking Remove raises
 * RemoveButtonClicked with the component's DLL name and the object itself, and clicking a link
 * hands the address to the shell.
 */
namespace QuaviLor.Dashboard.UI.AssemblyEnumerator
{
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Removal callback that carries only the DLL name; RemoveButtonClickedDelegate2 also passes
	/// the object that raised it.
	/// </summary>
	public delegate void RemoveButtonClickedDelegate(string DLL);
	public delegate void RemoveButtonClickedDelegate2(string DLL,object sender);

	/// <summary>
	/// One entry of an AssemblyListBox: a component's title and icon, links to its support
	/// e-mail and web page (null when it gives none), and the button that removes it.
	/// </summary>
	public class AssemblyObject
	{
		private string strDLL;
		private string strComponentTitle;
		private string strSupportEmail;
		private string strSupportUrl;
		private object objComponentIcon;
		/// <summary>
		/// Set from outside; this class stores it and never reads it.
		/// </summary>
		private bool bSelected=false;
		private LinkLabel lblEmail=null;
		private LinkLabel lblUrl=null;
		private Button butRemove;

		public event RemoveButtonClickedDelegate2 RemoveButtonClicked;

		public AssemblyObject(string DLL,string ComponentTitle,string Publisher,string SupportEmail,string SupportUrl,Bitmap ComponentBitmap,Icon ComponentIcon)
		{
			strDLL=DLL;
			strComponentTitle=ComponentTitle;
			strSupportEmail=SupportEmail;
			strSupportUrl=SupportUrl;
			// The icon wins over the bitmap; the list draws whichever it is given.
			if ( ComponentIcon != null )
				objComponentIcon=ComponentIcon;
			else
				objComponentIcon=ComponentBitmap;

			if ( !String.IsNullOrEmpty(SupportEmail) )
			{
				lblEmail=new LinkLabel();
				lblEmail.AutoSize=true;
				lblEmail.Text=SupportEmail;
				lblEmail.LinkClicked+=new LinkLabelLinkClickedEventHandler(lblEmail_LinkClicked);
			}
			if ( !String.IsNullOrEmpty(SupportUrl) )
			{
				lblUrl=new LinkLabel();
				lblUrl.AutoSize=true;
				lblUrl.Text=SupportUrl;
				lblUrl.LinkClicked+=new LinkLabelLinkClickedEventHandler(lblUrl_LinkClicked);
			}

			butRemove=new Button();
			butRemove.Text="Remove";
			butRemove.Size=new Size(75,23);
			butRemove.Click+=new EventHandler(butRemove_Click);
		}

		public string ComponentTitle
		{
			get { return strComponentTitle; }
		}

		public string SupportEmail
		{
			get { return strSupportEmail; }
		}

		public string SupportUrl
		{
			get { return strSupportUrl; }
		}

		public object ComponentIcon
		{
			get { return objComponentIcon; }
		}

		public bool Selected
		{
			get { return bSelected; }
			set { bSelected=value; }
		}

		public LinkLabel EmailLink
		{
			get { return lblEmail; }
		}

		public LinkLabel UrlLink
		{
			get { return lblUrl; }
		}

		public Button RemoveButton
		{
			get { return butRemove; }
		}

		/// <summary>
		/// Frees the controls built in the constructor; the link labels are null when their value
		/// was empty, hence the checks. The icon or bitmap is not disposed here.
		/// </summary>
		public void Dispose()
		{
			if ( lblEmail != null )
				lblEmail.Dispose();
			if ( lblUrl != null )
				lblUrl.Dispose();
			butRemove.Dispose();
		}

		private void butRemove_Click(object sender,EventArgs e)
		{
			if ( RemoveButtonClicked != null )
				RemoveButtonClicked(strDLL,this);
		}

		private void lblEmail_LinkClicked(object sender,LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("mailto:"+strSupportEmail);
		}

		private void lblUrl_LinkClicked(object sender,LinkLabelLinkClickedEventArgs e)
		{
			Process.Start(strSupportUrl);
		}
	}
}
