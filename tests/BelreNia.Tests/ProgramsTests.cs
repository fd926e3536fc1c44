/*
 * Runs the upgrade and install programs as separate mono processes and checks their effects on
 * files and output. Each test gets its own temp folder, created in the constructor and deleted
 * with its contents in Dispose. Run starts a program with redirected input and output, optionally
 * waits until its output meets a condition, then closes its input and waits for it to exit. Pack
 * builds an upgrade zip and an old install and returns the matching command line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace BelreNia.Tests
{
    /// <summary>UpgradeUpdater, AutoUpgrade and InstallWizard, each run as its own program under mono.</summary>
    public class ProgramsTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "rtd-programs-" + Guid.NewGuid().ToString("N"));

        public ProgramsTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>Runs a program; its standard input stays open until done holds of its output, then ends.</summary>
        public static string Run(string program, string arguments, Func<string, bool> done = null)
        {
            // The program path is quoted, so a base directory with spaces stays one argument.
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // MONO_IOMAP=all lets mono map Windows-style paths, with their backslashes and
            // mismatched case, to real files.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            var text = new StringBuilder();
            using (var process = new Process { StartInfo = info })
            {
                // Output lines arrive on another thread, so the builder is locked here and in
                // Output.
                process.OutputDataReceived += (sender, e) => { lock (text) { text.Append(e.Data).Append('\n'); } };
                process.Start();
                process.BeginOutputReadLine();
                // from its first line on
                if (done != null) { Assert.True(MarketService.WaitFor(() => { var output = Output(text); return output.Length > 0 && done(output); })); }
                process.StandardInput.Close();
                // The parameterless WaitForExit also waits for the redirected output to reach its
                // end, so the returned text holds every line.
                process.WaitForExit();
                return Output(text);
            }
        }

        private static string Output(StringBuilder text)
        {
            lock (text) { return text.ToString(); }
        }

        [Fact]
        public void UpgradeUpdaterCopiesTopLevelFilesOverReadOnlyOnes()
        {
            Directory.CreateDirectory(Path.Combine(dir, "source", "sub"));
            Directory.CreateDirectory(Path.Combine(dir, "dest"));
            File.WriteAllText(Path.Combine(dir, "source", "AutoUpgrade.exe"), "new");
            File.WriteAllText(Path.Combine(dir, "source", "sub", "deep.txt"), "deep");
            File.WriteAllText(Path.Combine(dir, "dest", "AutoUpgrade.exe"), "old");
            // A read-only target checks that the updater can still overwrite it.
            File.SetAttributes(Path.Combine(dir, "dest", "AutoUpgrade.exe"), FileAttributes.ReadOnly);

            Run("UpgradeUpdater.exe", string.Format("\"{0}\" \"{1}\"", Path.Combine(dir, "source"), Path.Combine(dir, "dest")));

            Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "dest", "AutoUpgrade.exe")));
            // Only top-level files are copied, so the sub folder never appears in dest.
            Assert.False(Directory.Exists(Path.Combine(dir, "dest", "sub")));
        }

        [Theory]
        [InlineData("GAC_64", "x64")]
        [InlineData("GAC_MSIL", "x86")]
        [InlineData("Assembly", "old")]
        public void AutoUpgradeInstallsForTheBitnessThePathNames(string gac, string installed)
        {
            // The pack is unpacked beside its zip, into a folder named after it.
            var unpacked = Path.Combine(dir, "BelreNiaUpgrade", "1.0.1.0", "upgrader", "1.0.1.0", "AutoUpgrade.exe");
            var output = Run("AutoUpgrade.exe", Pack(gac),
                text => File.Exists(unpacked) && (installed == "old" ? Wait() : File.Exists(Path.Combine(dir, "install", "Manual.pdf"))));

            // Each entry's text is its top folder, so GAC_64 gets x64 and GAC_MSIL gets x86, while
            // Assembly keeps old.
            Assert.Equal(installed, File.ReadAllText(Path.Combine(dir, "install", gac, "BelreNia.dll")));
            Assert.Equal(installed != "old", File.Exists(Path.Combine(dir, "install", "Manual.pdf")));
            Assert.Equal(installed != "old", output.Contains("Upgrade Completed!"));
        }

        [Fact]
        public void AutoUpgradeWaitsWhileExcelRuns()
        {
            // the Excel stand-in at its login dialog, run by the copy of the runtime named EXCEL
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            Setup.Program.Register(baseDir);
            using (var excel = Process.Start(new ProcessStartInfo(Path.Combine(baseDir, "EXCEL"), "\"" + Path.Combine(baseDir, "Excel.exe") + "\"") { UseShellExecute = false, RedirectStandardInput = true }))
            {
                // Waits until a process named EXCEL is listed before the upgrader starts.
                Assert.True(MarketService.WaitFor(() => Process.GetProcessesByName("EXCEL").Length > 0));
                bool unpackedWhileExcelRan = true;
                Run("AutoUpgrade.exe", Pack("GAC_64"), text =>
                {
                    if (!excel.HasExited)
                    {
                        // nothing to wait for: its 400 ms polls go by while Excel runs
                        Wait();
                        // Records whether the pack was already unpacked while Excel still ran.
                        unpackedWhileExcelRan = Directory.Exists(Path.Combine(dir, "BelreNiaUpgrade"));
                        excel.Kill();
                        excel.WaitForExit();
                    }
                    // Once Excel is killed, the install goes on, and the condition then waits for
                    // Manual.pdf.
                    return File.Exists(Path.Combine(dir, "install", "Manual.pdf"));
                });

                Assert.False(unpackedWhileExcelRan);
                Assert.Equal("x64", File.ReadAllText(Path.Combine(dir, "install", "GAC_64", "BelreNia.dll")));
            }
        }

        [Fact]
        public void AutoUpgradeTellsWhenThePackCannotBeInstalled()
        {
            var arguments = Pack("GAC_64");
            // a pack with no version folder in it
            File.Delete(Path.Combine(dir, "BelreNiaUpgrade.zip"));
            // Pack runs first so the install and arguments exist; its zip is then replaced with an
            // empty one.
            ZipFile.Open(Path.Combine(dir, "BelreNiaUpgrade.zip"), ZipArchiveMode.Create).Dispose();

            Run("AutoUpgrade.exe", arguments, text => text.Contains("Upgrade Failed"));
            // The failed install leaves the old dll in place.
            Assert.Equal("old", File.ReadAllText(Path.Combine(dir, "install", "GAC_64", "BelreNia.dll")));
        }

        /// <summary>An upgrade pack 1.0.1.0 and an install under GAC; AutoUpgrade's arguments for them.</summary>
        private string Pack(string gac)
        {
            // Each entry's text is its top folder name, so an installed file shows which folder it
            // came from.
            var zip = Path.Combine(dir, "BelreNiaUpgrade.zip");
            using (var pack = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                foreach (var entry in new[] { "x86/BelreNia.dll", "x64/BelreNia.dll", "assembly/Manual.pdf", "upgrader/1.0.1.0/AutoUpgrade.exe" })
                {
                    using (var writer = new StreamWriter(pack.CreateEntry("1.0.1.0/" + entry).Open()))
                    {
                        writer.Write(entry.Split('/')[0]);
                    }
                }
            }
            Directory.CreateDirectory(Path.Combine(dir, "install", gac));
            File.WriteAllText(Path.Combine(dir, "install", gac, "BelreNia.dll"), "old");

            // backslash paths; the install folder ends with '\', doubled before the closing quote
            var windowsDir = dir.Replace('/', '\\');
            // For a dir of /tmp/x and GAC_64, the last argument is "\tmp\x\install\\". The doubled
            // backslash keeps the closing quote from being escaped under Windows argument rules.
            return string.Format(@"""{0}\BelreNiaUpgrade.zip"" ""{0}\install\{1}\BelreNia.dll"" ""{0}\install\\""", windowsDir, gac);
        }

        private static bool Wait()
        {
            // A fixed one-second pause; it returns true, so it can end a done condition.
            Thread.Sleep(1000);
            return true;
        }

        [Theory]
        [InlineData(null, "本产品须搭配Microsoft Office Excel运行")]
        [InlineData("Excel.Application.99", "无法侦测到Office位元数资讯")]
        public void InstallWizardTellsWhatItCannotFind(string curVer, string message)
        {
            // Removing Excel.Application makes Excel look absent. With only CurVer set to an
            // unknown version, the wizard finds Excel but not its bitness.
            Registry.ClassesRoot.DeleteSubKeyTree("Excel.Application", false);
            if (curVer != null)
            {
                using (var key = Registry.ClassesRoot.CreateSubKey(@"Excel.Application\CurVer")) { key.SetValue("", curVer); }
            }
            try
            {
                // The message is checked only at the start of the output.
                Assert.StartsWith(message, Run("InstallWizard.exe", ""));
            }
            finally
            {
                // The key is removed again, so later tests find no leftover registration.
                Registry.ClassesRoot.DeleteSubKeyTree("Excel.Application", false);
            }
        }
    }
}
