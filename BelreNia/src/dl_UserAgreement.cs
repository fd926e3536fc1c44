/*
 * A form whose two click handlers report the user's choice through AgreeComfirm: Agree raises it
 * with true, Decline with false. With no subscriber, either click does nothing, and the form
 * itself never closes.
 */
using System;
using System.Windows.Forms;

namespace BelreNia
{
    public partial class dl_UserAgreement : System.Windows.Forms.Form
    {
        public event EventHandler<AgreeEventArgs> AgreeComfirm;

        public dl_UserAgreement()
        {
            InitializeComponent();
        }

        private void btn_Agree_Click(object sender, EventArgs e)
        {
            if (AgreeComfirm != null)
                AgreeComfirm(this, new AgreeEventArgs(true));
        }

        private void btn_Decline_Click(object sender, EventArgs e)
        {
            if (AgreeComfirm != null)
                AgreeComfirm(this, new AgreeEventArgs(false));
        }
    }
}
