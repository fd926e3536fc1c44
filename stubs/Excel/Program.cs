// Stand-in for Excel: does Excel's part for the RTD server and no more. It creates the installed
// server of ProgId RenriTix (BelreNia.dll in the folder of HKLM\Software\Alnovo Futures\RTD Path)
// and calls ServerStart, then reads cells from standard input: "CONTRACT FIELD" connects a new topic,
// "-TopicID" disconnects one; the end of the input terminates the server. On UpdateNotify it calls
// RefreshData and prints each TopicID with its value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Excel
{
    class Program
    {
        [STAThread]
        static void Main()
        {
            var installPath = Registry.LocalMachine.OpenSubKey(@"Software\Alnovo Futures\RTD").GetValue("Path").ToString();
            var host = new RtdHost(Path.Combine(installPath, "BelreNia.dll"));
            int started = host.Start();
            Console.WriteLine("ServerStart {0}", started);
            if (started == 0)
            {
                return;
            }
            // Excel pulls the data later, on its own thread
            host.Updated += () => host.Excel.BeginInvoke((Action)(() =>
            {
                foreach (var value in host.Refresh()) { Console.WriteLine("{0} {1}", value.Key, value.Value); }
            }));
            // Excel asks for a heartbeat when no update has come for its heartbeat interval (15 s)
            var heartbeat = new System.Windows.Forms.Timer { Interval = 15000 };
            heartbeat.Tick += (sender, e) =>
            {
                if (host.TakeNotified() == 0) { Console.WriteLine("Heartbeat {0}", host.Heartbeat()); }
            };
            heartbeat.Start();
            new Thread(() => ReadCells(host)) { IsBackground = true }.Start();
            Application.Run();
        }

        static void ReadCells(RtdHost host)
        {
            var topics = new HashSet<int>();
            int topicID = 0;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var cell = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                host.Excel.Invoke((Action)(() =>
                {
                    int removed;
                    if (cell.Length == 1 && cell[0].StartsWith("-") && int.TryParse(cell[0].Substring(1), out removed) && topics.Remove(removed))
                    {
                        host.Disconnect(removed);
                        Console.WriteLine("{0} removed", removed);
                    }
                    else if (cell.Length == 2)
                    {
                        topics.Add(++topicID);
                        Console.WriteLine("{0} {1}", topicID, host.Connect(topicID, cell[0], cell[1]));
                    }
                }));
            }
            host.Excel.Invoke((Action)(() =>
            {
                host.Terminate();
                Application.ExitThread();
            }));
        }
    }
}
