namespace BelreNia
{
    partial class dl_UserAgreement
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
            this.txt_Agreement = new System.Windows.Forms.TextBox();
            this.btn_Agree = new System.Windows.Forms.Button();
            this.btn_Decline = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txt_Agreement
            // 
            this.txt_Agreement.Location = new System.Drawing.Point(12, 12);
            this.txt_Agreement.Multiline = true;
            this.txt_Agreement.Name = "txt_Agreement";
            this.txt_Agreement.ReadOnly = true;
            this.txt_Agreement.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txt_Agreement.Size = new System.Drawing.Size(360, 200);
            this.txt_Agreement.TabIndex = 0;
            this.txt_Agreement.TabStop = false;
            this.txt_Agreement.Text = "用户协议\r\n\r\n1. 本软件所提供的行情数据仅供参考, 不构成任何投资建议。\r\n2. 用户不得将行情数据转发、出售或用于其他商业用途。\r\n3. 因网络或系统故障导致的数据延迟或中断, 本公司不承担任何责任。\r\n\r\n点击【同意】即表示您已阅读并接受上述条款。";
            // 
            // btn_Agree
            // 
            this.btn_Agree.Location = new System.Drawing.Point(166, 222);
            this.btn_Agree.Name = "btn_Agree";
            this.btn_Agree.Size = new System.Drawing.Size(100, 28);
            this.btn_Agree.TabIndex = 1;
            this.btn_Agree.Text = "同意";
            this.btn_Agree.Click += new System.EventHandler(this.btn_Agree_Click);
            // 
            // btn_Decline
            // 
            this.btn_Decline.Location = new System.Drawing.Point(272, 222);
            this.btn_Decline.Name = "btn_Decline";
            this.btn_Decline.Size = new System.Drawing.Size(100, 28);
            this.btn_Decline.TabIndex = 2;
            this.btn_Decline.Text = "不同意";
            this.btn_Decline.Click += new System.EventHandler(this.btn_Decline_Click);
            // 
            // dl_UserAgreement
            // 
            this.AcceptButton = this.btn_Agree;
            this.ClientSize = new System.Drawing.Size(384, 262);
            this.Controls.Add(this.txt_Agreement);
            this.Controls.Add(this.btn_Agree);
            this.Controls.Add(this.btn_Decline);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dl_UserAgreement";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "权利通 行情助手 新用户协议";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txt_Agreement;
        private System.Windows.Forms.Button btn_Agree;
        private System.Windows.Forms.Button btn_Decline;
    }
}
