using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Excel;
using Xunit;

namespace BelreNia.Tests
{
    /// <summary>
    /// The server under test in the Excel stand-in's RTD host, on the test's thread, with a user who
    /// answers its dialogs from a Windows Forms timer on that thread.
    /// </summary>
    public sealed class ExcelUser : IDisposable
    {
        public readonly RtdHost Host = new RtdHost(typeof(DALRITIX).Assembly.Location);
        public readonly List<string> LoginMessages = new List<string>();
        public int AgreementsShown;
        private readonly List<int> topics = new List<int>();

        /// <summary>
        /// ServerStart: each login dialog gets the demo account and the next password, or is closed
        /// when none is left; the agreement is agreed to or declined.
        /// </summary>
        public int Start(bool agree, params string[] passwords)
        {
            var answers = new Queue<string>(passwords);
            var answered = new HashSet<Form>();
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !answered.Contains(f) && (f is RTD_LoginForm || f is dl_UserAgreement));
                    if (form != null)
                    {
                        answered.Add(form);
                        // answered from the message loop: a dialog that the answer opens holds up a tick
                        form.BeginInvoke((Action)(() => Answer(form, agree, answers)));
                    }
                };
                timer.Start();
                int started = Host.Start();
                MarketService.WaitForUpgradeCheck((ConnectMdAPI)typeof(DALRITIX).GetField("mdAPI", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
                return started;
            }
        }

        private void Answer(Form form, bool agree, Queue<string> answers)
        {
            if (form is dl_UserAgreement)
            {
                AgreementsShown++;
                ((Button)form.Controls[agree ? "btn_Agree" : "btn_Decline"]).PerformClick();
                return;
            }
            LoginMessages.Add(form.Controls["lbl_LoginMsg"].Text);
            if (answers.Count == 0)
            {
                form.Close();
                return;
            }
            form.Controls["txt_UserID"].Text = "demo";
            form.Controls["txt_UserPsd"].Text = answers.Dequeue();
            ((Button)form.Controls["btn_Login"]).PerformClick();
        }

        public int Start(params string[] passwords)
        {
            return Start(true, passwords);
        }

        public object Connect(int topicID, string contract, string field)
        {
            topics.Add(topicID);
            return Host.Connect(topicID, contract, field);
        }

        public void Disconnect(int topicID)
        {
            topics.Remove(topicID);
            Host.Disconnect(topicID);
        }

        /// <summary>RefreshData's values, once they meet the condition.</summary>
        public Dictionary<int, object> WaitForValues(Func<Dictionary<int, object>, bool> condition)
        {
            Dictionary<int, object> values = null;
            Assert.True(MarketService.WaitFor(() =>
            {
                try { return condition(values = Host.Refresh()); }
                catch (KeyNotFoundException) { return false; }
            }), "values not refreshed");
            return values;
        }

        public void Dispose()
        {
            foreach (var topicID in topics) { Host.Disconnect(topicID); }
            Host.Terminate();
        }
    }
}
