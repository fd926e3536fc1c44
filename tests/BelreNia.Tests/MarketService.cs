using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelreNia.Tests
{
    /// <summary>
    /// The market data service stand-in, opened in this process on its own data folder, with the
    /// registry values the installer writes and Channel pointing ConnectMdAPI at 127.0.0.1.
    /// </summary>
    public sealed class MarketService : IDisposable
    {
        public const string Header = "CONTRACT|NAME|UNDERLYING|TIME|LASTTDATE|LAST|BID|ASK|VOLUME|OI|PREOI";
        public const string UserFields = "NAME,UNDERLYING,TIME,LASTTDATE,LAST,BID,ASK,VOLUME,PREOI";
        public static readonly string[] Contracts =
        {
            "IF1612|沪深300股指期货1612|000300|2016/12/15 14:59:59.500|2016/12/16|3350.2|3350.0|3350.4|21034|30122|35210",
            "IF1701|沪深300股指期货1701|000300|2016/12/15 14:59:59.500|2017/01/20|3339.8|3339.6|3340.0|38411|52230|50874",
            "IF1703|沪深300股指期货1703|000300|2016/12/15 14:59:59.000|2017/03/17|3321.4|3321.0|3321.8|5120|9874|9630",
            "IC1612|中证500股指期货1612|000905|2016/12/15 14:59:59.500|2016/12/16|6321.0|6320.8|6321.6|8843|12011|14562",
            "IC1701|中证500股指期货1701|000905|2016/12/15 14:59:58.500|2017/01/20|6285.2|6284.8|6285.6|9410|20135|18120",
        };

        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "rtd-data-" + Guid.NewGuid().ToString("N"));
        public readonly string InstallDir = Path.Combine(Path.GetTempPath(), "rtd-install-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        private ServiceHost host;
        private int written;

        public MarketService(params string[] contracts)
        {
            Directory.CreateDirectory(Path.Combine(DataDir, "upgrade"));
            Directory.CreateDirectory(InstallDir);
            File.WriteAllText(Path.Combine(DataDir, "users.txt"), "demo|123456||" + UserFields + "\n");
            WriteMarket(contracts.Length > 0 ? contracts : Contracts);
            Setup.Program.Register(InstallDir);
            Start();
        }

        /// <summary>A login as the demo user that waits for the background upgrade check to end.</summary>
        public static ConnectMdAPI Login(string password = "123456")
        {
            var api = new ConnectMdAPI("demo", password);
            WaitForUpgradeCheck(api);
            return api;
        }

        /// <summary>A login's upgrade check goes on in the background; the service must outlive it.</summary>
        public static void WaitForUpgradeCheck(ConnectMdAPI api)
        {
            WaitFor(() => api.LoginMsg != "" || api.UpgradePackPath != null);
        }

        /// <summary>Contracts T0001, T0002...: LAST and PREOI are the number.</summary>
        public static string[] Numbered(int count)
        {
            return Enumerable.Range(1, count).Select(n => string.Format("T{0:0000}|T|T|2016/12/15 09:30:00.000|2016/12/16|{0}|1|1|1|1|{0}", n)).ToArray();
        }

        /// <summary>Pumps this thread's messages until the condition holds, for 10 s at most.</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200; i++)
            {
                if (condition()) { return true; }
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return false;
        }

        public void WriteMarket(params string[] contracts)
        {
            var file = Path.Combine(DataDir, "market.txt");
            File.WriteAllLines(file, new[] { Header }.Concat(contracts));
            // a new last write each time, even within the file system's time resolution
            File.SetLastWriteTimeUtc(file, new DateTime(2016, 12, 15, 0, 0, 0, DateTimeKind.Utc).AddSeconds(++written));
        }

        public void Start()
        {
            host = RtdService.RtdService.Open(DataDir);
        }

        public void Stop()
        {
            host.Close();
        }

        public void Dispose()
        {
            if (host.State == CommunicationState.Opened) { host.Close(); }
            Directory.Delete(DataDir, true);
            Directory.Delete(InstallDir, true);
        }
    }
}
