using System;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.UserService
{
    /// <summary>
    /// Asks for the user name and password of a new preferences service account: the login
    /// form under its own title.
    /// </summary>
    public class SignupForm : AuthForm
    {
        public SignupForm()
        {
            this.Name = "SignupForm";
            this.Text = "Preferences Service Signup";
        }

        public string UserName
        {
            get { return Username; }
            set { Username = value; }
        }
    }
}
