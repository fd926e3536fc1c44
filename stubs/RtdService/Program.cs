// Stand-in for the market data service (a WCF server that can't be had here): a small working
// replacement that answers the calls BelreNia's ConnectMdAPI makes, computed from plain data files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Web.Script.Serialization;

namespace RtdService
{
    [ServiceContract(Namespace = "http://tempuri.org/", Name = "IRtdService")]
    public interface IRtdService
    {
        [OperationContract]
        string UserLogin(string UserAccount, string Password);
        [OperationContract]
        string GetUrl(string UserAccount);
        [OperationContract]
        string GetAllContractField(string UserAccount);
        [OperationContract]
        string GetUserContractField(string UserAccount);
        [OperationContract]
        string GetVaildContract(string UserAccount);
        [OperationContract]
        byte[] GetSubMktCompData(string UserAccount, string RequestId, List<string> SubscribedContract);
        [OperationContract]
        byte[] GetVersion(string VersionCode);
    }

    /// <summary>
    /// The data folder holds users.txt (account|password|website|field,field,...), market.txt (a
    /// header CONTRACT|FIELD|FIELD|... then a line a contract) and upgrade/VERSION.zip packs.
    /// Every call reads them anew, so edits show at once.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class RtdService : IRtdService
    {
        public const string Address = "http://127.0.0.1:56001/RtdService/RtdService";
        private readonly string dataDir;

        public RtdService(string dataDir)
        {
            this.dataDir = dataDir;
        }

        public static ServiceHost Open(string dataDir)
        {
            var host = new ServiceHost(new RtdService(dataDir));
            host.AddServiceEndpoint(typeof(IRtdService), new WSHttpBinding(SecurityMode.None), Address);
            host.Open();
            return host;
        }

        private string[] lines(string file)
        {
            return File.ReadAllLines(Path.Combine(dataDir, file)).Where(l => l.Trim() != "" && !l.StartsWith("#")).ToArray();
        }

        // account, password, website, fields; null for an unknown account
        private string[] user(string account)
        {
            return lines("users.txt").Select(l => l.Split('|')).FirstOrDefault(u => u[0] == account);
        }

        private string[] header()
        {
            return lines("market.txt")[0].Split('|');
        }

        private IEnumerable<string[]> contracts()
        {
            return lines("market.txt").Skip(1).Select(l => l.Split('|'));
        }

        public string UserLogin(string UserAccount, string Password)
        {
            var u = user(UserAccount);
            return u != null && u[1] == Password ? "" : "账号或密码错误, 请重新输入";
        }

        public string GetUrl(string UserAccount)
        {
            var u = user(UserAccount);
            return u == null ? "" : u[2];
        }

        public string GetAllContractField(string UserAccount)
        {
            return string.Join("|", header().Skip(1));
        }

        public string GetUserContractField(string UserAccount)
        {
            return string.Join("|", user(UserAccount)[3].Split(','));
        }

        public string GetVaildContract(string UserAccount)
        {
            return string.Join("|", contracts().Select(c => c[0]));
        }

        /// <summary>
        /// The request id follows the market file's last write: a caller that already has the
        /// current id gets null (no new data).
        /// </summary>
        public byte[] GetSubMktCompData(string UserAccount, string RequestId, List<string> SubscribedContract)
        {
            var requestId = File.GetLastWriteTimeUtc(Path.Combine(dataDir, "market.txt")).Ticks.ToString();
            if (RequestId == requestId)
            {
                return null;
            }
            var data = contracts()
                .Where(c => RequestId == "None" || SubscribedContract.Contains(c[0], StringComparer.OrdinalIgnoreCase))
                .ToDictionary(c => c[0], c => string.Join("|", c.Skip(1)));
            data["RequestId"] = requestId;
            var json = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(data));
            using (var output = new MemoryStream())
            {
                using (var zipper = new GZipStream(output, CompressionMode.Compress))
                {
                    zipper.Write(json, 0, json.Length);
                }
                return output.ToArray();
            }
        }

        /// <summary>VersionCode is the client's FileVersion + ".zip"; the newest pack if it is newer.</summary>
        public byte[] GetVersion(string VersionCode)
        {
            var current = new Version(Path.GetFileNameWithoutExtension(VersionCode));
            var newest = Directory.GetFiles(Path.Combine(dataDir, "upgrade"), "*.zip")
                .Select(f => new { File = f, Version = new Version(Path.GetFileNameWithoutExtension(f)) })
                .OrderByDescending(p => p.Version)
                .FirstOrDefault();
            return newest != null && newest.Version > current ? File.ReadAllBytes(newest.File) : null;
        }
    }

    class Program
    {
        static void Main(string[] args)
        {
            var dataDir = args.Length > 0 ? args[0]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "data");
            var host = RtdService.Open(Path.GetFullPath(dataDir));
            Console.WriteLine("Market data service stand-in at {0}, data in {1}; Enter stops it.", RtdService.Address, Path.GetFullPath(dataDir));
            Console.ReadLine();
            host.Close();
        }
    }
}
