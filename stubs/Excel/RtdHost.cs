// Part of the stand-in for Excel (see Program.cs): Excel's side of an RTD server. It creates the
// class of ProgId RenriTix from the server's assembly and calls it as Excel calls an IRtdServer.
// Mono has no COM and no type equivalence, so the calls go late-bound and the IRTDUpdateEvent
// callback is a proxy for the server's own interface type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;

namespace Excel
{
    public class RtdHost
    {
        private readonly dynamic server;
        private readonly object callback;
        private int notified;

        /// <summary>Excel's main thread, where every call to the server is made.</summary>
        public readonly Control Excel;

        /// <summary>Raised on UpdateNotify, on the server's thread.</summary>
        public event Action Updated;

        /// <summary>Made on the thread that runs Excel's message loop.</summary>
        public RtdHost(string serverAssembly, string progId = "RenriTix")
        {
            // the files beside the server's assembly, as for an installed COM server
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                var file = Path.Combine(Path.GetDirectoryName(serverAssembly), new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            var assembly = Assembly.LoadFrom(serverAssembly);
            var rtdClass = assembly.GetTypes().First(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == progId));
            server = Activator.CreateInstance(rtdClass);
            callback = new UpdateEvent(assembly.GetType("Microsoft.Office.Interop.Excel.IRTDUpdateEvent"), this).GetTransparentProxy();
            // Mono's web requests hand their completion to the caller's SynchronizationContext, so the
            // server's calls to the service from this thread would wait on themselves under the one
            // that Windows Forms installs; here the thread keeps none, as Excel's own thread has none.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(null);
            Excel = new Control();
            Excel.CreateControl();
        }

        /// <summary>UpdateNotify calls since the last look.</summary>
        public int TakeNotified()
        {
            return Interlocked.Exchange(ref notified, 0);
        }

        public int Start()
        {
            // bound by reflection: the late binder goes by the proxy's own class, not the interface
            return (int)((object)server).GetType().GetMethod("ServerStart").Invoke(server, new[] { callback });
        }

        public object Connect(int topicID, string contract, string field)
        {
            Array strings = new object[] { contract, field };
            bool getNewValues = true;
            return server.ConnectData(topicID, ref strings, ref getNewValues);
        }

        public void Disconnect(int topicID)
        {
            server.DisconnectData(topicID);
        }

        /// <summary>RefreshData's values by TopicID.</summary>
        public Dictionary<int, object> Refresh()
        {
            int topicCount = 0;
            Array data = server.RefreshData(ref topicCount);
            var values = new Dictionary<int, object>();
            for (int i = 0; data != null && i < data.GetLength(1); i++)
            {
                values[(int)data.GetValue(0, i)] = data.GetValue(1, i);
            }
            return values;
        }

        public int Heartbeat()
        {
            return server.Heartbeat();
        }

        public void Terminate()
        {
            server.ServerTerminate();
        }

        /// <summary>IRTDUpdateEvent: its one method, UpdateNotify.</summary>
        private class UpdateEvent : RealProxy
        {
            private readonly RtdHost host;

            public UpdateEvent(Type updateEventInterface, RtdHost host) : base(updateEventInterface)
            {
                this.host = host;
            }

            public override IMessage Invoke(IMessage msg)
            {
                Interlocked.Increment(ref host.notified);
                if (host.Updated != null) { host.Updated(); }
                return new ReturnMessage(null, null, 0, null, (IMethodCallMessage)msg);
            }
        }
    }
}
