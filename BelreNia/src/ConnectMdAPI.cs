/*
 * Connects to a market-data web service over WCF, logs the user in and keeps a local table of
 * price rows for subscribed contracts. The constructor pings the candidate channels in parallel
 * and picks the fastest one that answered. It then tries each port through ReConnection, and only
 * after a successful login loads the field maps, valid contracts, install path, the initial
 * "RequestId" subscription and contract aliases, in that order, before starting a background
 * upgrade check. RefreshData fetches gzip-compressed JSON, decodes it through deCompressData and
 * copies each subscribed contract's pipe-split row into AllMarketData. MdSubscribe and
 * MdUnSubscribe keep a quota-limited subscription list plus a pending queue, and raise
 * PendingSymbolRegister when room frees up.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using Microsoft.Win32;

namespace BelreNia
{
    public class ConnectMdAPI
    {
        // Variables of user information
        private string userAccount;
        /// <summary>
        /// Passed unchanged to UserLogin; userAccount is also sent with every later service call.
        /// </summary>
        private string userPassword;

        // Public Variables
        public string LoginMsg { get; private set; }
        /// <summary>
        /// Set by ReConnection from GetUrl, whose answer is also what proves that a port works.
        /// </summary>
        public string WebsiteURL { get; private set; }
        /// <summary>
        /// Path of the downloaded upgrade zip, or empty when there was none or the background work
        /// failed; set only when the upgrade worker completes.
        /// </summary>
        public string UpgradePackPath { get; private set; }
        /// <summary>
        /// Read from the registry Path value; file names are appended to it with no separator
        /// added.
        /// </summary>
        public string InstallPath { get; private set; }

        // 2016-12-05 add allowable contracts for users
        public Dictionary<string, int> AllContractField { get; private set; }
        /// <summary>
        /// AllContractField maps every upper-cased field name to its column position in a price
        /// row; this map gives the user's own fields the same positions.
        /// </summary>
        public Dictionary<string, int> UserContractField { get; private set; }
        /// <summary>
        /// Contract codes as returned by the service, case unchanged; MdSubscribe matches against
        /// it ignoring case.
        /// </summary>
        public List<string> VaildContract { get; private set; }

        /// <summary>
        /// Upper-cased codes whose first entry is always "RequestId"; the list also serves as the
        /// lock object for changes to itself and to AllMarketData.
        /// </summary>
        public List<string> SubscribedContract { get; private set; }
        /// <summary>
        /// Codes refused for quota, each held once and removed when a later MdSubscribe for it
        /// succeeds.
        /// </summary>
        public List<string> PendingSubscribe { get; private set; }
        /// <summary>
        /// Contract code to its row split into fields; the "RequestId" entry starts as "None" and
        /// its first item is sent back as the request id in GetResolve mode.
        /// </summary>
        public Dictionary<string, List<string>> AllMarketData { get; private set; }
        /// <summary>
        /// True after a Forced refresh and false after GetResolve; ResolveOnly leaves it as it was.
        /// </summary>
        public bool gotFullMkt { get; private set; }
        /// <summary>
        /// Set when a GetResolve call returned no data; the table is then left untouched.
        /// </summary>
        public bool noMkt { get; private set; }

        /// <summary>
        /// Alias to contract code, built once by setContractAlias after login.
        /// </summary>
        public Dictionary<string, string> ContractAlias { get; private set; }

        // Variables of HtmdApi  
        private EndpointAddress endpoint;
        /// <summary>
        /// Null until ReConnection finds a port that answers, and reset to null for each port that
        /// fails.
        /// </summary>
        private localhost.RtdServiceClient htMdApi;

        // Connection validation
        private ConcurrentDictionary<string, PingReply> teleChannel;
        /// <summary>
        /// Ports are tried in list order.
        /// </summary>
        private List<string> telePort;
        /// <summary>
        /// The reachable channel with the lowest round-trip time.
        /// </summary>
        private string bestChannelip;
        /// <summary>
        /// Port whose GetUrl call succeeded.
        /// </summary>
        private string connectedPort;

        // Upgrade check
        private bool newUpgrader;
        /// <summary>
        /// Folder of the newer upgrader inside the unpacked pack; set together with newUpgrader by
        /// the worker.
        /// </summary>
        private string upgraderPath;



        /// <summary>
        /// Last decoded map of code to pipe-joined row; deCompressData returns it again when no new
        /// bytes arrive, so a refresh without data reapplies the previous rows.
        /// </summary>
        private Dictionary<string, string> allMarketData;


        // Private Variables
        private int symbolQuota = 150;
        /// <summary>
        /// Only the admin account can clear this. symbolQuota counts the RequestId entry too, so at
        /// the default of 150 there is room for 149 contracts.
        /// </summary>
        private bool vaildUser = true;

        /// <summary>
        /// A failed connection shows a message box and returns early, leaving LoginMsg null and the
        /// data members unset; only LoginMsg equal to "" means everything below was loaded.
        /// </summary>
        public ConnectMdAPI(string userAccount, string userPassword)
        {
            // Setting user information
            this.userAccount = userAccount;
            this.userPassword = userPassword;
            string connectErr = "";

            // In a new instance the field is always null here, so this block always runs.
            if (htMdApi == null)
            {
                // Only the admin account goes through the network-location check; other accounts
                // keep vaildUser true.
                if (this.userAccount == "admin")
                {
                    Ping ping = new Ping();
                    string IP = "oa.company.example";
                    // A host name that can't be resolved leaves no reply: the admin is not inside.
                    PingReply reply = null;
                    try { reply = ping.Send(IP, 10); }
                    catch (PingException) { }
                    // The admin logs in with the password typed in, which the service checks.
                    if (reply != null && reply.Status == IPStatus.Success)
                    {
                        // A reply from this exact address lifts the subscription quota to 9999.
                        if (reply.Address.ToString() == "192.168.100.31")
                        {
                            symbolQuota = 9999;
                        }
                        else
                        {
                            // ping 192.168.195.145, 到达代表VPN已连接, 否则说明当前管理员非身处公司内网环境
                            string IP2 = "192.168.195.145";
                            // Resolved to some other address, the admin stays valid only if this
                            // second host answers within 2000 ms.
                            PingReply reply2 = ping.Send(IP2, 2000);
                            if (reply2.Status != IPStatus.Success)
                            {
                                vaildUser = false;
                            }
                        }
                    }
                    else
                    {
                        // No reply at all marks the admin invalid, so login below is replaced by a
                        // fixed message.
                        if (this.userAccount == "admin")
                        {
                            vaildUser = false;
                        }
                    }
                }

                // Telecom Network
                teleChannel = new ConcurrentDictionary<string, PingReply>();
                // HKLM\Software\Alnovo Futures\RTD Channel, when set, stands in for the coded addresses
                var channelSetting = Registry.LocalMachine.OpenSubKey(@"Software\Alnovo Futures\RTD", false)?.GetValue("Channel");
                // A registry value replaces the built-in channels with that single one.
                if (channelSetting != null)
                {
                    teleChannel.TryAdd(channelSetting.ToString(), null);
                }
                else
                {
                    // Each channel starts with a null reply until pingTest fills it in.
                    teleChannel.TryAdd("203.0.113.10", null);
                    teleChannel.TryAdd("203.0.113.11", null);
                }

                telePort = new List<string>();
                telePort.Add("56001");
                telePort.Add("56002");

                // Pings every channel at once; pingTest writes each reply back into teleChannel
                // from its own thread, which is why a ConcurrentDictionary is used.
                Parallel.ForEach(teleChannel, channel =>
                {
                    // a channel's error is kept, whichever channel finishes last
                    string pingErr = pingTest(channel.Key);
                    if (pingErr != "") { connectErr = pingErr; }
                });
                // Picks the successful reply with the lowest round-trip time, e.g. 40 ms and 25 ms
                // pick the 25 ms channel; with none, FirstOrDefault yields a default pair whose
                // Key is null.
                var firstChannel = teleChannel.Where(channel => channel.Value != null && channel.Value.Status == IPStatus.Success)
                    .OrderBy(channel => channel.Value.RoundtripTime)
                    .FirstOrDefault();

                // Goes on only if a channel answered and no ping threw.
                if (firstChannel.Key != null && connectErr == "")
                {
                    bestChannelip = firstChannel.Key;

                    if (connectErr == "")
                    {
                        // Tries each port until GetUrl answers; a non-empty result is the message
                        // to show.
                        connectErr = ReConnection();
                    }

                    if (connectErr == "")
                    {
                        if (vaildUser)
                        {
                            // The code treats an empty reply as a successful login and any other
                            // text as the reason for refusal.
                            LoginMsg = htMdApi.UserLogin(this.userAccount, this.userPassword);
                        }
                        else
                        {
                            LoginMsg = "admin用户請經VPN接入";
                        }

                        if (LoginMsg == "")
                        {
                            // Order matters: getUserContractField and setContractAlias index into
                            // AllContractField, MdSubscribe checks VaildContract, and
                            // setContractAlias passes SubscribedContract to the service.
                            getAllContractField(this.userAccount);
                            getUserContractField(this.userAccount);
                            getVaildContract(this.userAccount);
                            getInstallPath();

                            // Starting with an empty map gives deCompressData a non-null value to
                            // fall back on.
                            this.allMarketData = new Dictionary<string, string>();
                            this.AllMarketData = new Dictionary<string, List<string>>();
                            // The first GetResolve therefore sends "None", the same argument a
                            // Forced refresh uses.
                            this.AllMarketData.Add("RequestId", new List<string> { "None" });

                            // Creates both lists with "RequestId" as the first entry; the call
                            // itself returns 2, because that literal is never added through the
                            // normal path.
                            this.MdSubscribe("RequestId");
                            setContractAlias();

                            // Multi-Thread that checks if is the newest version
                            using (BackgroundWorker bgUpgrade = new BackgroundWorker())
                            {
                                bgUpgrade.DoWork += new DoWorkEventHandler(bgUpgrade_DoWork);
                                bgUpgrade.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgUpgrade_RunWorkerCompleted);
                                // RunWorkerAsync returns at once, so the constructor finishes
                                // before the upgrade check does.
                                bgUpgrade.RunWorkerAsync();
                            }
                        }
                    }
                    else
                    {
                        // The service could not be reached on any port; LoginMsg stays null.
                        MessageBox.Show(connectErr, "权利通 行情助手", MessageBoxButtons.OK);
                        return;
                    }

                }
                else
                {
                    if (firstChannel.Key == null && connectErr == "")
                    {
                        // No channel answered, yet no ping threw, so the network is reported as
                        // restricted.
                        MessageBox.Show("侦测当前网络受限, 请检查与互联网的连线", "权利通 行情助手", MessageBoxButtons.OK);
                        return;
                    }
                    else if (connectErr != "")
                    {
                        // A ping exception is shown, and the constructor ends without connecting.
                        MessageBox.Show(connectErr, "权利通 行情助手", MessageBoxButtons.OK);
                    }

                }
            }



        }

        // Function of ping internet sites to check connection
        private string pingTest(string IP)
        {
            // A timeout is no exception: it stores a reply with TimedOut status, which the
            // constructor's selection skips, while a PingException leaves the null entry and
            // returns a message.
            Ping pingSender = new Ping();

            try
            {
                teleChannel[IP] = pingSender.Send(IP, 1000);
                return "";
            }
            catch (PingException)
            {
                return "未连接至可用的网络, 请检查网线是否已正确连接";
            }
        }

        // Function of connecting to the service through the available ports
        public string ReConnection(int retryInterval = 2000)
        {
            // Reuses the bestChannelip chosen by the constructor, so it can be called again after
            // a lost connection.
            foreach (string port in telePort)
            {
                // Each attempt uses a new binding over plain HTTP (SecurityMode.None), with
                // message limits raised to 9999999 bytes.
                WSHttpBinding binding = new WSHttpBinding();
                binding.MaxBufferPoolSize = 9999999;
                binding.MaxReceivedMessageSize = 9999999;
                binding.Security.Mode = SecurityMode.None;

                try
                {
                    endpoint = new EndpointAddress(string.Format("http://{0}:{1}/RtdService/RtdService", bestChannelip, port));
                    htMdApi = new localhost.RtdServiceClient(binding, endpoint);
                    // Only if GetUrl returns without an exception is this port kept.
                    WebsiteURL = htMdApi.GetUrl(userAccount);
                    connectedPort = port;
                    return "";
                }
                catch (Exception)
                {
                    // A failed port clears the client and waits retryInterval ms, after the last
                    // port too, so two failing ports take at least 4000 ms on top of their own
                    // timeouts.
                    endpoint = null;
                    htMdApi = null;
                    Thread.Sleep(retryInterval);
                }
            }

            // A non-empty return tells the constructor to show it and stop.
            return "服务器未能响应, 请拨打400-555-0100, 由专人为您服务";
        }


        // 2016-12-05 add allowable contracts for users
        private void getAllContractField(string userAccount)
        {
            var allContractField = htMdApi.GetAllContractField(userAccount);
            var allField = allContractField.Split(new char[] { '|' });
            // Each upper-cased name maps to its position, e.g. "LAST|PREOI" gives LAST→0 and
            // PREOI→1; a name listed twice makes ToDictionary throw.
            AllContractField = allField.ToDictionary(field => field.ToUpper(), field => Array.IndexOf(allField, field));
        }
        private void getUserContractField(string userAccount)
        {
            var userContractField = htMdApi.GetUserContractField(userAccount);
            var userField = userContractField.Split(new char[] { '|' });
            // Each user field must exist in AllContractField, or the lookup throws
            // KeyNotFoundException.
            UserContractField = userField.ToDictionary(field => field.ToUpper(), field => AllContractField[field.ToUpper()]);
        }
        private void getVaildContract(string userAccount)
        {
            var vaildContract = htMdApi.GetVaildContract(userAccount);
            var vaildContractArr = vaildContract.Split(new char[] { '|' });
            VaildContract = vaildContractArr.ToList();
        }

        private void getInstallPath()
        {
            // OpenSubKey returns null for a missing key, so a missing key anywhere in the chain
            // throws NullReferenceException here.
            RegistryKey installedpath = Registry.LocalMachine.OpenSubKey(@"Software", false).OpenSubKey("Alnovo Futures", false).OpenSubKey("RTD", false);
            InstallPath = installedpath.GetValue("Path").ToString();
        }

        private void setContractAlias()
        {
            ContractAlias = new Dictionary<string, string>();

            // Fetches a snapshot with the "None" request id for the contracts subscribed so far,
            // decoded to code → pipe-joined row.
            var substitude = deCompressData(htMdApi.GetSubMktCompData(userAccount, "None", SubscribedContract));
            // Keeps plain codes only (not RequestId, no '-' or '&', at most 6 characters) and
            // groups them by the code with its digits removed, e.g. "ab2405" and "ab2409" into
            // group "ab".
            var getCategoric = from contract in substitude
                               where contract.Key.ToUpper() != "REQUESTID"
                                  && !contract.Key.Contains("-")
                                  && !contract.Key.Contains("&")
                                  && !(contract.Key.Length > 6)
                               group contract by Regex.Replace(contract.Key, @"\d", "") into contracts
                               select contracts;

            foreach (var category in getCategoric)
            {
                var getPreOI = new Dictionary<string, double>();
                foreach (var contract in category)
                {
                    var fullContractPriceArray = contract.Value.Split(new char[] { '|' });
                    var contractPriceArray = fullContractPriceArray.ToList();
                    if (!getPreOI.ContainsKey(contract.Key))
                    {
                        // The PREOI column index comes from AllContractField; a code that appears
                        // twice keeps its last value.
                        getPreOI.Add(contract.Key, Convert.ToDouble(contractPriceArray[AllContractField["PREOI"]]));
                    }
                    else
                    {
                        getPreOI[contract.Key] = Convert.ToDouble(contractPriceArray[AllContractField["PREOI"]]);
                    }
                }

                // Takes the digits of the code with the highest PREOI. Example: ab2405=100,
                // ab2409=300 and ab2501=200 give 2409.
                var mostActiveContract =
                getPreOI.OrderByDescending(contract => contract.Value).Select(contract => Convert.ToInt32(Regex.Replace(contract.Key, "[^0-9]", ""))).First();

                // Keeps codes numbered at or above that one, ordered by PREOI, so the example
                // gives ab2409 then ab2501, and ab2405 is dropped.
                var getContractsBetween = from contract in getPreOI
                                          where Convert.ToInt32(Regex.Replace(contract.Key, "[^0-9]", "")) >= mostActiveContract
                                          orderby contract.Value descending
                                          select contract.Key;
                var index = 1;
                foreach (var contract in getContractsBetween)
                {
                    // Aliases are the group key plus rank, e.g. ab1→ab2409 and ab2→ab2501; Add
                    // throws if an alias already exists.
                    ContractAlias.Add(category.Key + index, contract);
                    index++;
                }
            }

            // A second alias set comes from VaildContract, with the same filter and grouping.
            var currentContract = from contract in VaildContract
                                  where contract.ToUpper() != "REQUESTID"
                                     && !contract.Contains("-")
                                     && !contract.Contains("&")
                                     && !(contract.Length > 6)
                                  group contract by Regex.Replace(contract, @"\d", "") into contracts
                                  select contracts;

            foreach (var category in currentContract)
            {
                // Codes are ordered as strings, so equal-width numbers with the same letters come
                // out in numeric order.
                var contractSeq = from contract in category
                                  orderby contract.Trim()
                                  select contract;

                var index = 1;

                foreach (var contract in contractSeq)
                {
                    // Aliases are upper-cased with an "N", e.g. valid "ab2405" and "ab2409" give
                    // ABN1→AB2405 and ABN2→AB2409.
                    ContractAlias.Add(category.Key.ToUpper() + "N" + index, contract.ToUpper());
                    index++;
                }
            }
        }

        // Refresh Market Data
        public bool RefreshData(RefreshMode mode)
        {

            // Returns true only after a timeout or communication failure; in every mode the
            // previous map is reapplied whenever no new bytes arrive.
            byte[] jsonComp = null;
            noMkt = false;
            bool timeOut = false;
            // MdSubscribe and MdUnSubscribe change the subscriptions on Excel's thread meanwhile
            List<string> subscribed;
            lock (SubscribedContract) { subscribed = SubscribedContract.ToList(); }

            try
            {
                // SubscribedContract always holds "RequestId", so when the returned map has that
                // key its row refreshes the request id sent next time.
                if (mode == RefreshMode.GetResolve)
                {
                    jsonComp = htMdApi.GetSubMktCompData(userAccount, AllMarketData["RequestId"][0], subscribed);
                    gotFullMkt = false;

                    if (jsonComp == null)
                    {
                        // noMkt makes the copy loop below skip, so the table keeps its old rows.
                        noMkt = true;
                    }
                }
                else if (mode == RefreshMode.Forced)
                {
                    jsonComp = htMdApi.GetSubMktCompData(userAccount, "None", subscribed);
                    gotFullMkt = true;
                }
                else if (mode == RefreshMode.ResolveOnly)
                {
                    // No service call is made; the previous map is copied again, so a newly
                    // subscribed code already in it gets its row without a request.
                    jsonComp = null;
                }
            }
            catch (FaultException)
            {
                jsonComp = null;
            }
            catch (TimeoutException)
            {
                timeOut = true;
            }
            catch (CommunicationException)
            {
                timeOut = true;
            }

            // Null bytes give back the previous map.
            allMarketData = deCompressData(jsonComp);

            lock (SubscribedContract)
            {
                if (!noMkt)
                {
                    // Iterates the live list inside the lock; a code missing from the map keeps
                    // its old row.
                    foreach (string contract in SubscribedContract)
                    {
                        if (allMarketData.ContainsKey(contract))
                        {
                            // Split on '|' so that positions match the AllContractField indexes.
                            var contractPriceArr = allMarketData[contract].Split(new char[] { '|' });

                            var updatedFormat = contractPriceArr.ToList();
                            if (AllMarketData.ContainsKey(contract))
                            {
                                AllMarketData[contract] = updatedFormat;
                            }
                            else
                            {
                                AllMarketData.Add(contract, updatedFormat);
                            }
                        }
                    }
                }
            }



            return timeOut;
        }


        // 2016-12-07 add Decompress
        private Dictionary<string, string> deCompressData(byte[] jsonComp)
        {
            // Input is a gzip-compressed UTF-8 JSON object of string to string; null input returns
            // the current allMarketData unchanged.
            if (jsonComp != null)
            {
                string unzipString;
                using (MemoryStream msInput = new MemoryStream(jsonComp))
                using (MemoryStream msOutput = new MemoryStream())
                {
                    using (GZipStream zipper = new GZipStream(msInput, CompressionMode.Decompress))
                    {
                        zipper.CopyTo(msOutput);
                    }
                    unzipString = Encoding.UTF8.GetString(msOutput.ToArray());
                }

                var ser = new JavaScriptSerializer();
                return ser.Deserialize<Dictionary<string, string>>(unzipString);
            }

            return allMarketData;
        }

        // Function of Subscribe
        public int MdSubscribe(string symbol)
        {
            // The first call, made by the constructor, creates both lists with the "RequestId"
            // entry.
            if (SubscribedContract == null)
            {
                SubscribedContract = new List<string>();
                PendingSubscribe = new List<string>();

                SubscribedContract.Add("RequestId");
            }

            // Accepted only below quota, for a code found in VaildContract in any case, not yet
            // held in upper case and not the "RequestId" literal.
            if (SubscribedContract.Count < symbolQuota &&
                VaildContract.Contains(symbol, StringComparer.OrdinalIgnoreCase) &&
                !SubscribedContract.Contains(symbol.ToUpper()) && symbol != "RequestId")
            {
                // Only the add is locked, matching the lock RefreshData takes around its reads.
                lock (SubscribedContract) { SubscribedContract.Add(symbol.ToUpper()); }

                if (PendingSubscribe.Contains(symbol.ToUpper()))
                {
                    PendingSubscribe.Remove(symbol.ToUpper());
                }

                return 0;                   // Subscribe Successful
            }
            else if (SubscribedContract.Count >= symbolQuota)
            {
                // This branch is reached for any symbol once the list is full, and queues each
                // code only once; e.g. with quota 150 and 150 entries the call returns 1.
                if (!PendingSubscribe.Contains(symbol.ToUpper()))
                {
                    PendingSubscribe.Add(symbol.ToUpper());
                }

                return 1;                   // Quata Exceeded
            }
            else
            {
                // Also returned for a code that is not valid or is already subscribed.
                return 2;                   // Subscribed
            }
        }

        /// <summary>
        /// MdUnSubscribe raises this with the oldest pending code; only a later successful
        /// MdSubscribe for it removes the code from PendingSubscribe.
        /// </summary>
        public event EventHandler<PendingSymbolRegisterArgs> PendingSymbolRegister;

        // Function of unSubscribe
        public void MdUnSubscribe(string symbol)
        {
            // Checked ignoring case, but removed in upper case, the form in which MdSubscribe
            // stores it.
            if (SubscribedContract.Contains(symbol, StringComparer.OrdinalIgnoreCase) && symbol != "RequestId")
            {
                lock (SubscribedContract)
                {
                    SubscribedContract.Remove(symbol.ToUpper());

                    // Its row goes too, so the table holds only subscribed codes plus RequestId.
                    if (AllMarketData.ContainsKey(symbol.ToUpper()))
                    {
                        AllMarketData.Remove(symbol.ToUpper());
                    }
                }
            }

            // Raised whenever there is room and the queue is non-empty, even if this call removed
            // nothing.
            if (SubscribedContract.Count < symbolQuota && PendingSubscribe.Count != 0)
            {

                var symbolPending = PendingSubscribe.First();
                PendingSymbolRegisterArgs args = new PendingSymbolRegisterArgs(symbolPending);
                if (PendingSymbolRegister != null)
                    PendingSymbolRegister(this, args);
            }
        }

        // Function of Upgrade
        private string getUpgrade()
        {
            // Asks the service for a pack named by this assembly's file version, e.g.
            // "1.2.0.0.zip"; a null reply means no pack.
            string currentVersion =
            FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

            var upgradeFile = htMdApi.GetVersion(currentVersion + ".zip");
            var tempPath = System.IO.Path.GetTempPath();

            if (upgradeFile != null)
            {
                // A fixed name in the temp folder; FileMode.Create overwrites an earlier download.
                string fileFullPath = tempPath + "BelreNiaUpgrade.zip";

                // Request for file permission
                PermissionSet permSet = new PermissionSet(PermissionState.None);
                var writePermission = new FileIOPermission(FileIOPermissionAccess.Write, fileFullPath);
                permSet.AddPermission(writePermission);

                using (var fs = new FileStream(fileFullPath, FileMode.Create))
                {
                    fs.Write(upgradeFile, 0, upgradeFile.Length);
                    fs.Close();
                }

                return fileFullPath;
            }
            // An empty path tells DoWork that there is nothing to unpack.
            return "";
        }

        // Completed Upgrade
        private void bgUpgrade_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A pack that could not be saved or unpacked leaves nothing to install.
            this.UpgradePackPath = e.Error == null ? (string)e.Result : "";
            // Set by DoWork only when the pack carries an upgrader whose folder name differs from
            // AutoUpgrade.exe's file version.
            if (newUpgrader)
            {
                ProcessStartInfo upgrader = new ProcessStartInfo();
                upgrader.FileName = this.InstallPath + "UpgradeUpdater.exe";
                var paraUpgraderPath = "\"" + upgraderPath + "\"";
                var paraInstallPath = "\"" + InstallPath;
                upgrader.Arguments = String.Join(" ", paraUpgraderPath, paraInstallPath);
                // "runas" asks for elevation; a failure to start, such as declined elevation, is
                // ignored.
                upgrader.Verb = "runas";
                try
                {
                    Process.Start(upgrader);
                }
                catch { }
            }
        }

        private void bgUpgrade_DoWork(object sender, DoWorkEventArgs e)
        {
            // The path passed in e.Result reaches the completed handler; an exception here arrives
            // there as e.Error.
            e.Result = getUpgrade();

            if ((string)e.Result != "")
            {
                var zipPath = (string)e.Result;
                var unzipPath = Path.GetDirectoryName(zipPath) + "\\BelreNiaUpgrade";

                // An earlier extraction is deleted first, because ExtractToDirectory throws when a
                // file already exists.
                if (Directory.Exists(unzipPath))
                {
                    Directory.Delete(unzipPath, true);
                }

                ZipFile.ExtractToDirectory(zipPath, unzipPath);
                var packDirInfo = new DirectoryInfo(unzipPath).GetDirectories()[0];

                var newerPath = packDirInfo.FullName + "\\upgrader";

                var upgraderDirInfo = new DirectoryInfo(newerPath).GetDirectories()[0];

                if (upgraderDirInfo.Name != (FileVersionInfo.GetVersionInfo(this.InstallPath + "AutoUpgrade.exe").FileVersion))
                {
                    newUpgrader = true;
                    upgraderPath = upgraderDirInfo.FullName;
                }
            }

        }

        /// <summary>
        /// Forced asks with "None", GetResolve sends the stored request id, and ResolveOnly makes
        /// no call.
        /// </summary>
        public enum RefreshMode
        {
            Forced,
            GetResolve,
            ResolveOnly
        }
    }
}
