/*
 * Drives the DALRITIX RTD server end to end through ExcelUser against a running MarketService. The
 * tests cover login and the agreement prompt, typed cell values and their updates, the
 * subscription quota, offline behaviour, the tray panel, and saving an upgrade pack at login. Each
 * test opens a fresh service and ExcelUser in using blocks, so both are torn down even when an
 * assertion fails. Values arrive asynchronously, so tests poll with WaitForValues or
 * MarketService.WaitFor instead of reading once.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace BelreNia.Tests
{
    /// <summary>The RTD server as the Excel stand-in joins it, with the market data service stand-in.</summary>
    public class DALRITIXTests
    {
        /// <summary>
        /// Market rows with every 3339.8 replaced by 3345.0, written to make a visible change in
        /// the feed.
        /// </summary>
        private static readonly string[] NewLast = MarketService.Contracts.Select(c => c.Replace("|3339.8|", "|3345.0|")).ToArray();

        [Fact]
        public void RightLoginOpensThePanel()
        {
            using (new MarketService())
            using (var excel = new ExcelUser())
            {
                // Start returns 1 once logged in, and the login dialog showed one, empty message.
                Assert.Equal(1, excel.Start("123456"));
                Assert.Equal(new[] { "" }, excel.LoginMessages);
                Assert.True(Application.OpenForms.OfType<RTD_UIForm>().Single().Visible);
            }
        }

        [Fact]
        public void WrongPasswordShowsTheServiceTextAndClosingEndsTheStart()
        {
            using (new MarketService())
            using (var excel = new ExcelUser())
            {
                // The dialog first shows an empty message and then the service's error; closing it
                // makes Start return 0.
                Assert.Equal(0, excel.Start("654321"));
                Assert.Equal(new[] { "", "账号或密码错误, 请重新输入" }, excel.LoginMessages);
            }
        }

        [Fact]
        public void AgreementIsShownUntilAgreed()
        {
            using (new MarketService())
            {
                foreach (var agree in new[] { false, true })
                {
                    using (var excel = new ExcelUser())
                    {
                        // Each round uses a fresh ExcelUser: the agreement is shown once whether
                        // it is declined or agreed, Start still returns 1, and UserAgree in the
                        // current user's registry reads 1 only after agreeing.
                        Assert.Equal(1, excel.Start(agree, "123456"));
                        Assert.Equal(1, excel.AgreementsShown);
                        Assert.Equal(agree, Registry.CurrentUser.OpenSubKey(@"Software\Alnovo Futures\RTD").GetValue("UserAgree").ToString() == "1");
                    }
                }
                using (var excel = new ExcelUser())
                {
                    // After the agreed round, a new start does not show the agreement.
                    Assert.Equal(1, excel.Start("123456"));
                    Assert.Equal(0, excel.AgreementsShown);
                }
            }
        }

        [Fact]
        public void CellsGetTypedValuesThenNewOnes()
        {
            // a user whose dates read 15.12.2016 and numbers 3339,8: the service's values still read
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            // The culture is reset in finally, so later tests in the process do not inherit de-DE.
            try
            {
                using (var service = new MarketService())
                using (var excel = new ExcelUser())
                {
                    int notifiedOn = 0;
                    // Records which thread raised Updated, compared below with the test's own
                    // thread.
                    excel.Host.Updated += () => notifiedOn = Thread.CurrentThread.ManagedThreadId;
                    excel.Start("123456");
                    // Known contracts and fields answer Loading...; names are matched regardless
                    // of case, and the aliases IF1 and IFN1 resolve. IF1612's OI and the unknown
                    // XX9999 answer N/A Access.
                    Assert.Equal("Loading...", excel.Connect(1, "if1701", "last"));
                    Assert.Equal("Loading...", excel.Connect(2, "IF1", "NAME"));
                    Assert.Equal("Loading...", excel.Connect(3, "IFN1", "TIME"));
                    Assert.Equal("Loading...", excel.Connect(4, "IC1701", "LASTTDATE"));
                    Assert.Equal("N/A Access", excel.Connect(5, "IF1612", "OI"));
                    Assert.Equal("N/A Access", excel.Connect(6, "XX9999", "LAST"));
                    // the market moves, as a live one does: a contract connected after the first fetch
                    // gets its quote with the next change
                    service.WriteMarket(MarketService.Contracts);

                    // Waits until both a number and a date have arrived. Values are typed despite
                    // de-DE: LAST is a double, NAME a string, and TIME and LASTTDATE are DateTime.
                    // IF1 resolves to IF1701, hence its name, and IFN1 to IF1612, hence its time.
                    var values = excel.WaitForValues(v => v[1] is double && v[4] is DateTime);
                    Assert.Equal(3339.8, values[1]);
                    Assert.Equal("沪深300股指期货1701", values[2]);
                    Assert.Equal(new DateTime(2016, 12, 15, 14, 59, 59, 500), values[3]);
                    Assert.Equal(new DateTime(2017, 1, 20), values[4]);
                    Assert.Equal("N/A Access", values[5]);
                    Assert.Equal("N/A Access", values[6]);
                    // UpdateNotify comes through Excel's message loop, on Excel's thread
                    Assert.True(MarketService.WaitFor(() => excel.Host.TakeNotified() > 0));
                    Assert.Equal(Thread.CurrentThread.ManagedThreadId, notifiedOn);

                    // A changed price reaches cell 1 without reconnecting.
                    service.WriteMarket(NewLast);
                    excel.WaitForValues(v => v[1].Equals(3345.0));
                }
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }

        [Fact]
        public void RemovingTheLastCellOfAContractGivesItsPlaceToAnOverQuotaOne()
        {
            // With RequestId holding one of 150 places, T0001 to T0149 fill the quota and T0150 is
            // over it.
            using (var service = new MarketService(MarketService.Numbered(150)))
            using (var excel = new ExcelUser())
            {
                excel.Start("123456");
                for (int n = 1; n <= 149; n++) { Assert.Equal("Loading...", excel.Connect(n, string.Format("T{0:0000}", n), "LAST")); }
                Assert.Equal("Over Quota", excel.Connect(150, "T0150", "LAST"));
                // A second cell on T0001 shares its subscription, so it needs no new place.
                Assert.Equal("Loading...", excel.Connect(151, "T0001", "VOLUME"));

                // Cell 151 still uses T0001, so removing cell 1 frees no place: a notification
                // comes, yet cell 150 stays Over Quota.
                excel.Disconnect(1);
                // Drains earlier notifications, so the wait below only sees ones raised after the
                // disconnect.
                excel.Host.TakeNotified();
                Assert.True(MarketService.WaitFor(() => excel.Host.TakeNotified() > 0));
                Assert.Equal("Over Quota", excel.WaitForValues(v => !v.ContainsKey(1))[150]);

                // Removing the last T0001 cell frees its place for T0150.
                excel.Disconnect(151);
                // the promoted contract's quote comes with the market's next change
                var moved = MarketService.Numbered(150);
                // Row 149 is T0150's; its 150 becomes 1500, so cell 150 shows 1500.0 once it is
                // subscribed.
                moved[149] = moved[149].Replace("|150|", "|1500|");
                service.WriteMarket(moved);
                excel.WaitForValues(v => v[150].Equals(1500.0));
            }
        }

        [Fact]
        public void HeartbeatAnswersOne()
        {
            // Heartbeat answers without a login or a running service.
            Assert.Equal(1, new Excel.RtdHost(typeof(DALRITIX).Assembly.Location).Heartbeat());
        }

        [Fact]
        public void OfflineKeepsTheLastValuesUntilTheServiceIsBack()
        {
            using (var service = new MarketService())
            using (var excel = new ExcelUser())
            {
                excel.Start("123456");
                excel.Connect(1, "IF1701", "LAST");
                excel.WaitForValues(v => v[1] is double);

                // Stopping the service makes the server show a message form, found here by its
                // title.
                service.Stop();
                Form message = null;
                Assert.True(MarketService.WaitFor(() => (message = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "权利通 行情助手")) != null));
                // While offline, a refresh still gives the last value, 3339.8.
                Assert.Equal(3339.8, excel.Host.Refresh()[1]);

                // The new price is written before the restart, so the first fetch afterwards
                // already differs. Close is invoked on the form's own thread, as WinForms
                // requires.
                service.WriteMarket(NewLast);
                service.Start();
                message.Invoke((Action)message.Close);
                excel.WaitForValues(v => v[1].Equals(3345.0));
            }
        }

        [Fact]
        public void PanelHidesToTheTrayAndComesBack()
        {
            using (new MarketService())
            using (var excel = new ExcelUser())
            {
                excel.Start("123456");
                var panel = Application.OpenForms.OfType<RTD_UIForm>().Single();
                // The tray icon is a private field, so it is read by reflection.
                var tray = (NotifyIcon)typeof(RTD_UIForm).GetField("notifyIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);

                ((Button)panel.Controls["btn_Hide"]).PerformClick();
                Assert.False(panel.Visible);
                Assert.True(tray.Visible);

                // The tray click handler is private, so it is invoked by reflection with a left
                // click.
                typeof(RTD_UIForm).GetMethod("notifyIcon_MouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(panel, new object[] { tray, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                Assert.True(panel.Visible);
                Assert.False(tray.Visible);

                // the drag goes through user32's ReleaseCapture and SendMessage
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(panel, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0) });
            }
        }

        [Fact]
        public void LoginSavesAndUnpacksANewerUpgradePack()
        {
            using (var service = new MarketService())
            {
                var pack = Path.Combine(service.DataDir, "upgrade", "9.9.9.9.zip");
                using (var zip = ZipFile.Open(pack, ZipArchiveMode.Create))
                {
                    foreach (var entry in new[] { "x86/BelreNia.dll", "x64/BelreNia.dll", "assembly/Manual.pdf", "upgrader/9.9.9.9/AutoUpgrade.exe" })
                    {
                        zip.CreateEntry("9.9.9.9/" + entry);
                    }
                }
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoUpgrade.exe"), service.InstallDir + "AutoUpgrade.exe");
                var saved = Path.Combine(Path.GetTempPath(), "BelreNiaUpgrade.zip");
                var unpacked = Path.Combine(Path.GetTempPath(), "BelreNiaUpgrade", "9.9.9.9", "upgrader", "9.9.9.9", "AutoUpgrade.exe");
                // Any saved copy from an earlier run is removed first, so the byte comparison
                // checks this run's save.
                File.Delete(saved);

                using (var excel = new ExcelUser())
                {
                    Assert.Equal(1, excel.Start("123456"));
                    // Unpacking finishes after Start returns, so the test polls for the unpacked
                    // upgrader.
                    Assert.True(MarketService.WaitFor(() => File.Exists(unpacked)));
                    Assert.Equal(File.ReadAllBytes(pack), File.ReadAllBytes(saved));
                }
            }
        }
    }
}
