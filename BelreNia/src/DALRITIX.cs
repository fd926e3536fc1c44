using System;
using System.Linq;
using System.ServiceModel;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using BelreNia.localhost;
using Microsoft.Win32;
using Microsoft.Office.Interop.Excel;
using System.Timers;
using BelreNia.Properties;
using System.Windows.Forms;

namespace BelreNia
{
    #region RTD define
    /// <summary>
    /// COM-visible RTD server registered under this ProgId; a worksheet RTD() call names it as its
    /// first argument, and every topic in the session goes through this class.
    /// </summary>
    [ComVisible(true)]
    [ProgId("RenriTix")]
    [Guid("4B4FE309-A7D0-4572-8625-A787F70A70EB")]
    public class DALRITIX : IRtdServer
    {
        /// <summary>
        /// Keyed by Excel's TopicID. Its enumeration order sets the column order of mdData, and it
        /// is static, so it is shared by every instance.
        /// </summary>
        private static Dictionary<int, TopicField> topicBook = new Dictionary<int, TopicField>();
        private enum infoType { Login = 0, Logout, Survey }
        #region var declaration
        string assemblyPath;
        SynchronizationContext excelContext = null;
        IRTDUpdateEvent rtdCallBack = null;
        // BackgroundWorker
        static BackgroundWorker bgRefresh = null;
        static ConnectMdAPI mdAPI = null;
        bool svcDisconnected;
        bool svcRetryConnecting;
        // sampling timer declare
        static System.Timers.Timer rfTimer = null;
        // login form
        RTD_LoginForm loginWinForm = null;
        RTD_UIForm appWinForm = null;
        dl_UserAgreement agreeWinForm = null;
        string userID, userPsd, userMAC;
        // server refresh
        bool isNewRequest = false;
        /// <summary>
        /// Row 0 holds TopicIDs and row 1 holds values, one column per topic. This is the array
        /// returned to Excel from RefreshData.
        /// </summary>
        static object[,] mdData;
        #endregion

        #region RTD Server block
        /// <summary>
        /// Strings[0] is a contract code or alias and Strings[1] is a field name. Both are
        /// upper-cased, so cell arguments are case-insensitive. The returned LinkMsg text fills the
        /// cell until the first refresh.
        /// </summary>
        public object ConnectData(int TopicID, ref Array Strings, ref bool GetNewValues)
        {
            TopicField tmp = new TopicField();
            tmp.FuncName = Strings.GetValue(1).ToString().ToUpper();
            // new login  mdApi already exists
            if (mdAPI != null && mdAPI.LoginMsg == "")
            {
                // resolve alias to the correct symbol
                if (mdAPI.ContractAlias.ContainsKey(Strings.GetValue(0).ToString().ToUpper()))
                {
                    // Aliases resolve to the real symbol, so cells using either name share one
                    // subscription.
                    tmp.Symbol = mdAPI.ContractAlias[Strings.GetValue(0).ToString().ToUpper()];
                }
                else
                {
                    tmp.Symbol = Strings.GetValue(0).ToString().ToUpper();
                }

                // A topic is served only if the user may query the field and the symbol is in the
                // valid list, compared case-insensitively.
                if (mdAPI.UserContractField.ContainsKey(tmp.FuncName) &&
                    mdAPI.VaildContract.Contains(tmp.Symbol, StringComparer.OrdinalIgnoreCase))
                {
                    if (!mdAPI.SubscribedContract.Contains(tmp.Symbol))
                    {  // first time query symbol, registed with API requery qutoa
                        // 0 means subscribed and 1 means over quota. Any other code leaves Status
                        // at its default, Successful (enum value 0).
                        int regStatus = mdAPI.MdSubscribe(tmp.Symbol);
                        if (regStatus == 0)
                        {
                            tmp.Status = TopicField.LinkType.Successful;
                        }
                        else if (regStatus == 1)
                        {
                            // OverQuota topics can be promoted later in
                            // mdAPI_PendingSymbolRegister.
                            tmp.Status = TopicField.LinkType.OverQuota;
                        }
                    }
                    else
                    {  // symbol already subscribed
                        tmp.Status = TopicField.LinkType.Successful;
                    }
                }
                else
                {
                    tmp.Status = TopicField.LinkType.NAAccess;
                }
            }
            else
            {
                tmp.Status = TopicField.LinkType.NAConnection;
            }
            // On the failure paths Symbol is still unset. The raw upper-cased text is stored so
            // DisconnectData can still match topics by symbol.
            if (string.IsNullOrEmpty(tmp.Symbol))
            {
                tmp.Symbol = Strings.GetValue(0).ToString().ToUpper();
            }

            // update data book
            lock (topicBook)
            {
                if (!topicBook.ContainsKey(TopicID)) { topicBook.Add(TopicID, tmp); }
                else { topicBook[TopicID] = tmp; }
                // Makes the next DoWork reallocate mdData to the new topic count.
                isNewRequest = true;
            }
            return TopicField.LinkMsg[(int)tmp.Status];
        }
        /// <summary>
        /// Several cells (different fields) share one symbol subscription, so it is released only
        /// when the last topic on that symbol goes.
        /// </summary>
        public void DisconnectData(int TopicID)
        {
            lock (topicBook)
            {
                TopicField tmp = new TopicField();
                tmp.Symbol = topicBook[TopicID].Symbol;
                tmp.FuncName = topicBook[TopicID].FuncName;
                if (topicBook.ContainsKey(TopicID)) { topicBook.Remove(TopicID); }
                // no other topic on this symbol, release its subscription
                if (topicBook.Values.Where(topic => topic.Symbol == tmp.Symbol).Count() == 0)
                {
                    mdAPI.MdUnSubscribe(tmp.Symbol);
                }
                isNewRequest = true;
            }
        }
        public int Heartbeat()
        {
            return 1;
        }
        /// <summary>
        /// Excel calls this after UpdateNotify and receives the table last built in
        /// bgRefresh_DoWork.
        /// </summary>
        public Array RefreshData(ref int TopicCount)
        {
            // not while bgRefresh_DoWork reallocates and rebuilds the table
            lock (topicBook)
            {
                TopicCount = topicBook.Count;
                return mdData;
            }
        }
        /// <summary>
        /// Blocks on a modal login dialog. Returning 1 keeps the server running; returning 0 makes
        /// Excel treat start-up as failed. A successful login is signalled by mdAPI existing with
        /// an empty LoginMsg.
        /// </summary>
        public int ServerStart(IRTDUpdateEvent CallbackObject)
        {
            rtdCallBack = CallbackObject;
            // UI form thread: Send runs UpdateNotify on Excel's thread, which calls ServerStart
            excelContext = new WindowsFormsSynchronizationContext();
            // create login form
            loginWinForm = new RTD_LoginForm("");
            loginWinForm.UserLogin += new EventHandler<LoginEventArgs>(loginWinForm_UserLogin);
            loginWinForm.LoginClosed += new EventHandler<EventArgs>(loginWinForm_LoginClosed);
            loginWinForm.ShowDialog();
            if (mdAPI != null)
            {
                if (mdAPI.LoginMsg == "")
                {  // APP init here
                    assemblyPath = Assembly.GetExecutingAssembly().Location;
                    userMAC = getUserMAC();
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {  // user shutdown app 
                return 0;  // return 0 for shutdown ProgID
            }
        }
        public void ServerTerminate()
        {
            if (rfTimer != null) { rfTimer.Dispose(); rfTimer = null; }
            if (bgRefresh != null) { bgRefresh.CancelAsync(); bgRefresh.Dispose(); bgRefresh = null; }
            if (appWinForm != null) { appWinForm.Dispose(); appWinForm = null; }
            rtdCallBack = null;
            excelContext = null;
            // run AutoPatch update by temp bat process
            if (mdAPI != null && mdAPI.UpgradePackPath != null && mdAPI.UpgradePackPath != "")
            {
                ProcessStartInfo p = new ProcessStartInfo();
                // InstallPath is concatenated directly, so it must end with a path separator.
                p.FileName = mdAPI.InstallPath + "AutoUpgrade.exe";
                string arg1 = "\"" + mdAPI.UpgradePackPath + "\"";
                string arg2 = "\"" + assemblyPath + "\"";
                // The closing quote is left off. With a trailing backslash, \" would be parsed as
                // an escaped quote, while an unclosed quote runs to the end of the command line.
                string arg3 = "\"" + mdAPI.InstallPath;   // need slash for folder
                p.Arguments = string.Join(" ", arg1, arg2, arg3);
                mdAPI = null;
                // run as Admin to write registry
                p.Verb = "runas";
                // Process.Start throws when the elevation prompt is declined, and shutdown then
                // continues without upgrading.
                try { Process.Start(p); }
                catch  // user cancel UAC
                {  }
            }
        }
        #endregion

        #region event handler
        /// <summary>
        /// UpdateNotify only tells Excel that data is ready; Excel then pulls it through
        /// RefreshData. Cancelled or failed runs send no notification.
        /// </summary>
        private void bgRefresh_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // notify Excel on its own thread
            if (!e.Cancelled && e.Error == null && rtdCallBack != null)
            {
                try  // no exception handler for RTD Cast to UI form handle
                {
                    // indicate network outage 
                    if (svcDisconnected && !svcRetryConnecting)
                    {
                        MessageBox.Show("侦测到网络环境变更, 已为您切换离线模式\r\n(一旦发现可用的连线将自动切换为实时模式)", "权利通 行情助手", MessageBoxButtons.OK);
                    }

                    // runs when Excel's thread gets to it, which may be after ServerTerminate
                    excelContext.Send(obj => { if (rtdCallBack != null) rtdCallBack.UpdateNotify(); }, null);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
            }
        }
        /// <summary>
        /// Runs for each timer tick. It picks a RefreshData mode from the current state, then
        /// rebuilds mdData.
        /// </summary>
        private void bgRefresh_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;
            if (!bw.CancellationPending)
            {
                // create cdd table only topic in book
                int cntIdx = 0;
                if (isNewRequest || svcDisconnected)
                {  // 1.new request; 2.service outage; 3.service comming, MktData to initiate new ( not null or N/A Quote)

                    if (mdAPI.gotFullMkt || svcDisconnected)
                    {  // full market already received, only resolve new issues
                        // The result is ignored in this mode, so an outage flag set earlier stays
                        // set until rfTimer_Elapsed reconnects.
                        mdAPI.RefreshData(ConnectMdAPI.RefreshMode.ResolveOnly);  // MktData to resolve
                    }
                    else
                    {  // RefreshMode.Forced refresh mktData
                        // The return value is the disconnected flag: true means the service could
                        // not be reached.
                        svcDisconnected = mdAPI.RefreshData(ConnectMdAPI.RefreshMode.Forced);
                    }
                }
                else if (!svcDisconnected)
                {
                    // MktData only get
                    svcDisconnected = mdAPI.RefreshData(ConnectMdAPI.RefreshMode.GetResolve);
                }

                // Reallocation, rebuild and clearing the flag hold the lock that ConnectData and
                // DisconnectData take, so a topic that comes meanwhile waits for the next run.
                lock (topicBook)
                {
                    // new market comming refresh service Array
                    if (isNewRequest)
                    { mdData = new object[2, topicBook.Count]; }   // IDX 0, VALUE 1
                    // rebuild the table on a new request or new market data
                    if (isNewRequest || !mdAPI.noMkt)
                    {
                        // TopicID goes in row 0 beside each value, so Excel matches values to cells by
                        // ID rather than by position.
                        foreach (var tmpTopic in topicBook)
                        {
                            mdData[0, cntIdx] = tmpTopic.Key;
                            if (tmpTopic.Value.Status == TopicField.LinkType.Successful)
                            {
                                if (mdAPI.AllMarketData.ContainsKey(tmpTopic.Value.Symbol))
                                {
                                    // Values arrive as strings. NAME and UNDERLYING stay text, TIME
                                    // and LASTTDATE become DateTime, and everything else is parsed as
                                    // a number.
                                    if (tmpTopic.Value.FuncName == "NAME" || tmpTopic.Value.FuncName == "UNDERLYING")
                                    {
                                        mdData[1, cntIdx] = mdAPI.AllMarketData[tmpTopic.Value.Symbol][mdAPI.UserContractField[tmpTopic.Value.FuncName]];
                                    }
                                    else if (tmpTopic.Value.FuncName == "TIME")  // OnRTNDepthMarketData
                                    {
                                        // The service's dates use '/', read with the invariant
                                        // culture whatever the user's date separator. The
                                        // milliseconds are required. A parse failure ends this run,
                                        // and BackgroundWorker passes the exception to the completed
                                        // handler.
                                        mdData[1, cntIdx] = DateTime.ParseExact(mdAPI.AllMarketData[tmpTopic.Value.Symbol][mdAPI.UserContractField[tmpTopic.Value.FuncName]], "yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    else if (tmpTopic.Value.FuncName == "LASTTDATE")
                                    {
                                        mdData[1, cntIdx] = DateTime.ParseExact(mdAPI.AllMarketData[tmpTopic.Value.Symbol][mdAPI.UserContractField[tmpTopic.Value.FuncName]], "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    else
                                    {
                                        // The service's numbers use '.', read with the invariant
                                        // culture whatever the user's decimal separator.
                                        mdData[1, cntIdx] = double.Parse(mdAPI.AllMarketData[tmpTopic.Value.Symbol][mdAPI.UserContractField[tmpTopic.Value.FuncName]], System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                }
                                else
                                { mdData[1, cntIdx] = "N/A Quote"; }
                            }
                            else
                            { mdData[1, cntIdx] = TopicField.LinkMsg[(int)tmpTopic.Value.Status]; }
                            cntIdx++;
                        }
                    }
                    // With the flag cleared, later ticks take the GetResolve path.
                    isNewRequest = false;
                }
            }
        }
        /// <summary>
        /// Fires every 2 seconds on a pool thread. The IsBusy check skips a tick rather than
        /// overlapping runs.
        /// </summary>
        void rfTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (!bgRefresh.IsBusy) { bgRefresh.RunWorkerAsync(); }
                // off line retry connection
                if (svcDisconnected)
                {
                    svcRetryConnecting = true;
                    // An empty string means success, the same convention as LoginMsg.
                    if (mdAPI.ReConnection(0) == "")
                    {
                        svcDisconnected = false;
                        // retry flag can't be reset outside mdAPI's connection
                        svcRetryConnecting = false;
                    }
                }
            }
            catch (NullReferenceException)
            {  // in case excel session is killed
            }
        }

        /// <summary>
        ///  user login event handler
        /// </summary>
        #region User Login
        private void loginWinForm_UserLogin(object sender, LoginEventArgs e)
        {
            // close login from
            loginWinForm.UserLogin -= new EventHandler<LoginEventArgs>(loginWinForm_UserLogin);
            loginWinForm.LoginClosed -= new EventHandler<EventArgs>(loginWinForm_LoginClosed);
            // Both handlers are detached before disposal, because a retry builds a new form and
            // subscribes again.
            loginWinForm.Dispose();
            userID = e.UserID;
            userPsd = e.UserPsd;

            // create Main app
            mdAPI = new ConnectMdAPI(userID, userPsd);
            // An empty LoginMsg means success; anything else is the error text shown on the next
            // login form.
            if (mdAPI.LoginMsg == "")
            {  // register user
                // check new user agreement
                if (Registry.CurrentUser.OpenSubKey("Software", false).OpenSubKey("Alnovo Futures", false).OpenSubKey("RTD", false).GetValue("UserAgree").ToString() != "1")
                {
                    // Shown only until UserAgree reads "1". It is stored as DWORD 1, whose
                    // ToString() is "1".
                    agreeWinForm = new dl_UserAgreement();
                    agreeWinForm.AgreeComfirm += new EventHandler<AgreeEventArgs>(agreeWinForm_AgreeComfirm);
                    agreeWinForm.ShowDialog();
                }
                // MarketNews
                appWinForm = new RTD_UIForm(mdAPI.InstallPath);
                appWinForm.Show();
                Uri websiteUri;
                // Only absolute http or https URLs from the service are passed to the shell.
                if (Uri.TryCreate(mdAPI.WebsiteURL, UriKind.Absolute, out websiteUri) &&
                    (websiteUri.Scheme == Uri.UriSchemeHttp || websiteUri.Scheme == Uri.UriSchemeHttps))
                {
                    System.Diagnostics.Process.Start(websiteUri.AbsoluteUri);
                }

                // create bg thread for updating
                bgRefresh = new BackgroundWorker();
                bgRefresh.WorkerReportsProgress = false;
                bgRefresh.WorkerSupportsCancellation = true;
                bgRefresh.DoWork += new DoWorkEventHandler(bgRefresh_DoWork);
                bgRefresh.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgRefresh_RunWorkerCompleted);
                mdAPI.PendingSymbolRegister += new EventHandler<PendingSymbolRegisterArgs>(mdAPI_PendingSymbolRegister);

                // update topicBook async
                rfTimer = new System.Timers.Timer();
                // 2000 ms period. The timer starts only after the worker and the
                // PendingSymbolRegister handler exist, because the first tick uses the worker.
                rfTimer.Interval = 2000;
                rfTimer.AutoReset = true;
                rfTimer.Elapsed += new ElapsedEventHandler(rfTimer_Elapsed);
                rfTimer.Start();
            }
            else
            {  // invalid logon
                // This dialog nests inside the ShowDialog in ServerStart, which returns only after
                // the final attempt.
                loginWinForm = new RTD_LoginForm(mdAPI.LoginMsg);
                loginWinForm.UserLogin += new EventHandler<LoginEventArgs>(loginWinForm_UserLogin);
                loginWinForm.LoginClosed += new EventHandler<EventArgs>(loginWinForm_LoginClosed);
                loginWinForm.ShowDialog();
            }
        }

        /// <summary>
        ///  user agree event handler
        /// </summary>
        #region New User Agreement 
        private void agreeWinForm_AgreeComfirm(object sender, AgreeEventArgs e)
        {
            // close agreement form
            agreeWinForm.AgreeComfirm -= new EventHandler<AgreeEventArgs>(agreeWinForm_AgreeComfirm);
            agreeWinForm.Dispose();

            // update registry
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Alnovo Futures\RTD", true);
            // Declining writes nothing, so the agreement appears again at the next login.
            if (e.UserAgreed)
            { regKey.SetValue("UserAgree", "1", RegistryValueKind.DWord); }
            regKey.Close();
        }

        #endregion
        /// <summary>
        /// On a successful subscription, promotes that symbol's OverQuota topics whose field is
        /// allowed, then refreshes without waiting for the timer.
        /// </summary>
        void mdAPI_PendingSymbolRegister(object sender, PendingSymbolRegisterArgs e)
        {
            var symbol = e.RegisteringSymbol;
            if (mdAPI.MdSubscribe(symbol) == 0)  // successful
            {
                foreach (var tmpTopic in topicBook.Where(topic => topic.Value.Symbol == symbol && topic.Value.Status== TopicField.LinkType.OverQuota))
                {   // more topics
                    if (mdAPI.UserContractField.ContainsKey(tmpTopic.Value.FuncName))
                    { tmpTopic.Value.Status = TopicField.LinkType.Successful; }
                }
                if (!bgRefresh.IsBusy) { bgRefresh.RunWorkerAsync(); }
            }
        }
        /// <summary>
        /// Closing without logging in leaves no successful mdAPI, so ServerStart returns 0.
        /// </summary>
        private void loginWinForm_LoginClosed(object sender, EventArgs e)
        {
            // close login from
            loginWinForm.UserLogin -= new EventHandler<LoginEventArgs>(loginWinForm_UserLogin);
            loginWinForm.LoginClosed -= new EventHandler<EventArgs>(loginWinForm_LoginClosed);
            loginWinForm.Dispose();
        }
        #endregion
        #endregion

        #region function block
        private string getVersionInfo()
        {
            // A missing FileVersion formats as an empty string.
            return string.Format("{0}", FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion);
        }

        /// <summary>
        /// MAC address get
        /// </summary>
        /// <returns></returns>
        private string getUserMAC()
        {
            // Returns the MAC of the first IP-enabled adapter in WMI enumeration order, or "" if
            // there is none.
            var mc = new System.Management.ManagementClass("WIN32_NetworkAdapterConfiguration");
            var moc = mc.GetInstances();
            foreach (System.Management.ManagementObject mo in moc)
            {
                if ((bool)mo["IPEnabled"])
                {
                    return mo["MacAddress"].ToString();
                }
            }
            return "";
        }
        #endregion
    }
    #endregion
}
