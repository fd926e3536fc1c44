using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Threading;

namespace AutoUpgrade
{
    class Program
    {
        #region DLL Handle
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        #endregion

        // impostazione variabili
        static string[] pathArgs;
        static System.Timers.Timer timer;
        static int updateRaised = 0;
        static IntPtr handle;

        static void Main(string[] args)
        {
            //Hide the Cmd.exe
            handle = GetConsoleWindow();
            ShowWindow(handle, SW_HIDE);

            Console.WriteLine("\n=== Alnovo RTD AutoUpgrade Process ===");

            // Invio degli argomenti alla classe
            pathArgs = args;

            // dichiaro e avvio il timer di polling su Excel
            timer = new System.Timers.Timer();
            timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
            timer.Interval = 400;
            timer.AutoReset = true;
            timer.Enabled = true;
            timer.Start();

            // The timer threads are background threads, so this read keeps the process alive.
            Console.ReadLine();
        }

        /// <summary>
        /// Quando Excel non è più in esecuzione invoca la classe di upgrade
        /// </summary>
        private static void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Faccio polling per vedere ogni 400 ms se sono uscito da Excel
            Process[] excels = Process.GetProcessesByName("EXCEL");
            // Elapsed runs on pool threads and can fire again before Stop takes effect; the flag,
            // tested and set in one step, keeps the upgrade to one run.
            if (excels.Count() == 0 && Interlocked.Exchange(ref updateRaised, 1) == 0)
            {
                // Se sono fuori da Excel mostro il Cmd
                ShowWindow(handle, SW_SHOW);

                // invoco procedura di upgrade
                timer.Stop();
                // The timer would swallow an exception: a pack that can't be installed is told.
                try
                {
                    new zipSetup(pathArgs);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("\nUpgrade Failed: " + ex.Message);
                    Console.WriteLine("\nPress Any Key to continue...");
                }
            }
        }
    }

    public class zipSetup
    {
        string zipPath;
        string zipDir;
        string installDir;
        string assemblyPath;

        /// <summary>
        /// constructor of the class, call zip expand and install
        /// </summary>
        /// <param name="argPath"></param>
        public zipSetup(string[] argPath)
        {
            // Expected argument order: archive path, assembly path, install folder.
            zipPath = argPath[0];
            zipDir = Path.GetDirectoryName(argPath[0]) + "\\BelreNiaUpgrade";
            assemblyPath = argPath[1];
            installDir = argPath[2];

            decompressExec();

            // Architecture comes from a path segment named exactly GAC_64 (x64) or GAC_MSIL (x86).
            // With neither, the archive is extracted but nothing is installed.
            string[] archWise = assemblyPath.Split('\\');
            if (archWise.Contains("GAC_64"))
            {
                setupExec(bitness.x64);
            }
            else if (archWise.Contains("GAC_MSIL"))
            {
                setupExec(bitness.x86);
            }
        }

        /// <summary>
        /// extract upgrade files and folders
        /// </summary>
        private void decompressExec()
        {
            // A previous extraction is removed first because ExtractToDirectory throws if any file
            // it would write already exists.
            if (Directory.Exists(zipDir))
            {
                Directory.Delete(zipDir, true);
            }
            ZipFile.ExtractToDirectory(zipPath, zipDir);
        }

        /// <summary>
        /// Handle plugin installation accordying to computer clr version architecture (x86, x64)
        /// </summary>
        private void setupExec(bitness bit)
        {
            string versionName;
            string versionPath;
            string bitnessDll = "";

            DirectoryInfo di = new DirectoryInfo(zipDir);
            DirectoryInfo[] dVersion = di.GetDirectories();

            // The first subfolder of the extraction is taken as the version. An empty archive
            // makes this index throw.
            versionName = dVersion[0].Name;
            versionPath = dVersion[0].FullName;

            // Update the BelreNia.dll in PIA folder
            bitnessDll = String.Format(@"{0}\{1}\BelreNia.dll", versionPath, bit.ToString());
            File.Copy(bitnessDll, assemblyPath, true);

            //Update BelreNia dependencies
            DirectoryInfo dAssembly = new DirectoryInfo(versionPath + @"\assembly");
            FileInfo[] fAssembly = dAssembly.GetFiles();

            foreach (FileInfo fInfo in fAssembly)
            {
                try
                {
                    // No separator is added, so installDir must end with a backslash, e.g.
                    // "C:\AddIn\" + "a.dll".
                    File.Copy(fInfo.FullName, installDir + fInfo.Name, true);
                }
                catch (UnauthorizedAccessException)
                {
                    File.SetAttributes(installDir + fInfo.Name, FileAttributes.Normal);
                    File.Copy(fInfo.FullName, installDir + fInfo.Name, true);
                }
            }

            Console.WriteLine(String.Format(">>Latest Version: {0}", versionName));
            Console.WriteLine(String.Format(">>Bitness Target: {0}", bit.ToString()));
            Console.WriteLine("\nUpgrade Completed!");
            Console.WriteLine("\nPress Any Key to continue...");
        }

        private enum bitness
        {
            x86,
            x64
        }
    }
}
