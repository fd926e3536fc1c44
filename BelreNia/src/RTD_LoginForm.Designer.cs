namespace BelreNia
{
    partial class RTD_LoginForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // DALRITIX disposes the dialog in its handlers, while ShowDialog still runs: that ends
            // the dialog (Mono's ShowDialog runs on past a Dispose and blocks the next dialog).
            if (disposing && Modal)
            {
                DialogResult = System.Windows.Forms.DialogResult.OK;
                return;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbl_LoginMsg = new System.Windows.Forms.Label();
            this.lbl_UserID = new System.Windows.Forms.Label();
            this.txt_UserID = new System.Windows.Forms.TextBox();
            this.lbl_UserPsd = new System.Windows.Forms.Label();
            this.txt_UserPsd = new System.Windows.Forms.TextBox();
            this.btn_Login = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbl_LoginMsg
            // 
            this.lbl_LoginMsg.ForeColor = System.Drawing.Color.Red;
            this.lbl_LoginMsg.Location = new System.Drawing.Point(12, 9);
            this.lbl_LoginMsg.Name = "lbl_LoginMsg";
            this.lbl_LoginMsg.Size = new System.Drawing.Size(260, 36);
            this.lbl_LoginMsg.TabIndex = 0;
            // 
            // lbl_UserID
            // 
            this.lbl_UserID.Location = new System.Drawing.Point(12, 52);
            this.lbl_UserID.Name = "lbl_UserID";
            this.lbl_UserID.Size = new System.Drawing.Size(60, 20);
            this.lbl_UserID.TabIndex = 1;
            this.lbl_UserID.Text = "账号";
            // 
            // txt_UserID
            // 
            this.txt_UserID.Location = new System.Drawing.Point(78, 49);
            this.txt_UserID.Name = "txt_UserID";
            this.txt_UserID.Size = new System.Drawing.Size(194, 20);
            this.txt_UserID.TabIndex = 2;
            // 
            // lbl_UserPsd
            // 
            this.lbl_UserPsd.Location = new System.Drawing.Point(12, 82);
            this.lbl_UserPsd.Name = "lbl_UserPsd";
            this.lbl_UserPsd.Size = new System.Drawing.Size(60, 20);
            this.lbl_UserPsd.TabIndex = 3;
            this.lbl_UserPsd.Text = "密码";
            // 
            // txt_UserPsd
            // 
            this.txt_UserPsd.Location = new System.Drawing.Point(78, 79);
            this.txt_UserPsd.Name = "txt_UserPsd";
            this.txt_UserPsd.Size = new System.Drawing.Size(194, 20);
            this.txt_UserPsd.TabIndex = 4;
            this.txt_UserPsd.UseSystemPasswordChar = true;
            // 
            // btn_Login
            // 
            this.btn_Login.Location = new System.Drawing.Point(172, 112);
            this.btn_Login.Name = "btn_Login";
            this.btn_Login.Size = new System.Drawing.Size(100, 28);
            this.btn_Login.TabIndex = 5;
            this.btn_Login.Text = "登录";
            this.btn_Login.Click += new System.EventHandler(this.btn_Login_Click);
            // 
            // RTD_LoginForm
            // 
            this.AcceptButton = this.btn_Login;
            this.ClientSize = new System.Drawing.Size(284, 152);
            this.Controls.Add(this.lbl_LoginMsg);
            this.Controls.Add(this.lbl_UserID);
            this.Controls.Add(this.txt_UserID);
            this.Controls.Add(this.lbl_UserPsd);
            this.Controls.Add(this.txt_UserPsd);
            this.Controls.Add(this.btn_Login);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RTD_LoginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "权利通 行情助手 登录";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RTD_LoginForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lbl_LoginMsg;
        private System.Windows.Forms.Label lbl_UserID;
        private System.Windows.Forms.TextBox txt_UserID;
        private System.Windows.Forms.Label lbl_UserPsd;
        private System.Windows.Forms.TextBox txt_UserPsd;
        private System.Windows.Forms.Button btn_Login;
    }
}
