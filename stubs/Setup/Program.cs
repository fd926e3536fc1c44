// Stand-in for the product's installer package (BelreNia_x86.msi / _x64.msi), which is not part of
// the project: Setup.exe INSTALLDIR puts BelreNia.dll, UpgradeUpdater.exe, AutoUpgrade.exe and their
// files into INSTALLDIR and writes the registry values the package writes, and Channel = 127.0.0.1,
// which points the server at the market data service stand-in.
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Setup
{
    public class Program
    {
        static void Main(string[] args)
        {
            var installDir = Path.GetFullPath(args[0]).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(installDir);
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => !Path.GetFileName(f).StartsWith("Setup.")))
            {
                File.Copy(file, installDir + Path.GetFileName(file), true);
            }
            Register(installDir);
            Console.WriteLine("Installed into {0}", installDir);
        }

        /// <summary>The registry values the package writes for an install folder ending with a separator.</summary>
        public static void Register(string installDir)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Alnovo Futures\RTD"))
            {
                key.SetValue("Path", installDir);
                key.SetValue("Channel", "127.0.0.1");
            }
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Alnovo Futures\RTD"))
            {
                key.SetValue("UserAgree", 0, RegistryValueKind.DWord);
            }
        }
    }
}
