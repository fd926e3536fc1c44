using System;
using System.Windows.Forms;

namespace BelreNia
{
    public partial class RTD_LoginForm : System.Windows.Forms.Form
    {
        public event EventHandler<LoginEventArgs> UserLogin;
        public event EventHandler<EventArgs> LoginClosed;
        // Set once the login button is pressed, so the closing that follows is not a cancel.
        private bool loginRaised = false;

        public RTD_LoginForm(string loginMsg)
        {
            InitializeComponent();
            // empty the first time; the service's error text after a failed login
            lbl_LoginMsg.Text = loginMsg;
        }

        private void btn_Login_Click(object sender, EventArgs e)
        {
            loginRaised = true;
            if (UserLogin != null)
                UserLogin(this, new LoginEventArgs(txt_UserID.Text, txt_UserPsd.Text));
        }

        private void RTD_LoginForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (!loginRaised && LoginClosed != null)
                LoginClosed(this, EventArgs.Empty);
        }
    }
}
