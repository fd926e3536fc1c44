namespace BelreNia
{
    partial class RTD_UIForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RTD_UIForm));
            this.btn_Manual = new System.Windows.Forms.Button();
            this.btn_Sample = new System.Windows.Forms.Button();
            this.btn_Hide = new System.Windows.Forms.Button();
            this.btn_Website = new System.Windows.Forms.Button();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.SuspendLayout();
            // 
            // btn_Manual
            // 
            this.btn_Manual.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btn_Manual.BackColor = System.Drawing.Color.Transparent;
            this.btn_Manual.FlatAppearance.BorderSize = 0;
            this.btn_Manual.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btn_Manual.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btn_Manual.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Manual.Location = new System.Drawing.Point(118, 96);
            this.btn_Manual.Name = "btn_Manual";
            this.btn_Manual.Size = new System.Drawing.Size(110, 38);
            this.btn_Manual.TabIndex = 1;
            this.btn_Manual.UseVisualStyleBackColor = false;
            this.btn_Manual.Click += new System.EventHandler(this.btn_Manual_Click);
            // 
            // btn_Sample
            // 
            this.btn_Sample.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btn_Sample.BackColor = System.Drawing.Color.Transparent;
            this.btn_Sample.FlatAppearance.BorderSize = 0;
            this.btn_Sample.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btn_Sample.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btn_Sample.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Sample.Location = new System.Drawing.Point(2, 96);
            this.btn_Sample.Name = "btn_Sample";
            this.btn_Sample.Size = new System.Drawing.Size(110, 38);
            this.btn_Sample.TabIndex = 2;
            this.btn_Sample.UseVisualStyleBackColor = false;
            this.btn_Sample.Click += new System.EventHandler(this.btn_Sample_Click);
            // 
            // btn_Hide
            // 
            this.btn_Hide.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btn_Hide.BackColor = System.Drawing.Color.Transparent;
            this.btn_Hide.FlatAppearance.BorderSize = 0;
            this.btn_Hide.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btn_Hide.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btn_Hide.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Hide.Location = new System.Drawing.Point(3, 139);
            this.btn_Hide.Name = "btn_Hide";
            this.btn_Hide.Size = new System.Drawing.Size(110, 38);
            this.btn_Hide.TabIndex = 3;
            this.btn_Hide.UseVisualStyleBackColor = false;
            this.btn_Hide.Click += new System.EventHandler(this.btn_Hide_Click);
            // 
            // btn_Website
            // 
            this.btn_Website.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btn_Website.BackColor = System.Drawing.Color.Transparent;
            this.btn_Website.FlatAppearance.BorderSize = 0;
            this.btn_Website.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btn_Website.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btn_Website.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Website.Location = new System.Drawing.Point(118, 139);
            this.btn_Website.Name = "btn_Website";
            this.btn_Website.Size = new System.Drawing.Size(110, 38);
            this.btn_Website.TabIndex = 4;
            this.btn_Website.UseVisualStyleBackColor = false;
            this.btn_Website.Click += new System.EventHandler(this.btn_Website_Click);
            // 
            // notifyIcon
            // 
            this.notifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon.BalloonTipText = "轻轻的我走了，不带走一丝线程";
            this.notifyIcon.BalloonTipTitle = "行情助手进入隐身模式";
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseClick);
            // 
            // RTD_UIForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.BackgroundImage = global::BelreNia.Properties.Resources.RTD_UI_v2;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(400, 180);
            this.ControlBox = false;
            this.Controls.Add(this.btn_Website);
            this.Controls.Add(this.btn_Hide);
            this.Controls.Add(this.btn_Sample);
            this.Controls.Add(this.btn_Manual);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "RTD_UIForm";
            this.RightToLeftLayout = true;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "权利通行情助手";
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.WhiteSmoke;
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RTD_UIForm_MouseDown);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
