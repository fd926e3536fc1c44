/*
 * Shows a small borderless, always-on-top panel whose four buttons open the manual, open the
 * sample workbook in Excel, open a website, or hide the panel to a tray icon. Clicking the tray
 * icon brings the panel back. Because the form has no title bar, a mouse press anywhere on it
 * starts a window move through two user32 calls.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BelreNia.Properties;

namespace BelreNia
{
    public partial class RTD_UIForm : System.Windows.Forms.Form
    {
        private string installPath;
        private string version;
        private System.Windows.Forms.Button btn_Manual;
        private System.Windows.Forms.Button btn_Sample;
        private System.Windows.Forms.Button btn_Hide;
        private System.Windows.Forms.Button btn_Website;
        private System.Windows.Forms.NotifyIcon notifyIcon;

        public RTD_UIForm(string installPath)
        {
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Font = new System.Drawing.Font("Microsoft YaHei UI", 10.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(1)));
            version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            // File names are appended to this path directly, so it needs a trailing separator,
            // e.g. "C:\App\" + "Manual.pdf".
            this.installPath = installPath;
            InitializeComponent();
        }

        private void btn_Manual_Click(object sender, EventArgs e)
        {
            // The quotes keep spaces in the install path from splitting the file name.
            Process.Start("\"" + installPath + "Manual.pdf\"");
        }

        private void btn_Sample_Click(object sender, EventArgs e)
        {
            Process.Start("Excel.exe", "\"" + installPath + "Sample.xls\"");
        }

        private void btn_Hide_Click(object sender, EventArgs e)
        {
            // The version read in the constructor appears in the tray tooltip.
            notifyIcon.Text = string.Format("华岳经纪 权利通 Ver.{0}\r\n行情服务器：已连线\r\n本地用户端：已启动", version);
            this.Hide();
            notifyIcon.Icon = Resources.Icon_32x32;
            notifyIcon.Visible = true;
            notifyIcon.ShowBalloonTip(2000);
        }

        private void btn_Website_Click(object sender, EventArgs e)
        {
            Process.Start("http://www.futures-broker.example");
        }

        private void RTD_UIForm_MouseDown(object sender, MouseEventArgs e)
        {
            // Releasing mouse capture and then sending a move command with the caption hit-test
            // lets Windows drag the window as if its title bar were held.
            ReleaseCapture();
            SendMessage(this.Handle, WM_SYSCOMMAND, SC_MOVE + HTCAPTION, 0);
        }

        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            // The icon stays hidden while the panel is visible, and hiding the panel shows it
            // again.
            notifyIcon.Visible = false;
            WindowState = FormWindowState.Normal;
            this.Show();
        }

        //mouse drag form
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool ReleaseCapture();
        public const int WM_SYSCOMMAND = 0x112;
        public const int SC_MOVE = 0xF010;
        public const int HTCAPTION = 0x0002;
        [DllImport("user32.dll")]
        public static extern bool SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
    }
}
