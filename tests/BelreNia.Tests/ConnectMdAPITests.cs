/*
 * Checks ConnectMdAPI against a MarketService started by each test: login results, the contract
 * field tables and aliases, refreshing market data, and the subscription quota with its pending
 * queue. Every test opens the service in a using block, so it is disposed even when an assertion
 * fails, and gets the API object from MarketService.Login.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace BelreNia.Tests
{
    public class ConnectMdAPITests
    {
        [Fact]
        public void RightLoginReadsFieldsContractsAndAliases()
        {
            using (new MarketService())
            {
                var api = MarketService.Login();

                Assert.Equal("", api.LoginMsg);
                // Ordering AllContractField by its column values must give the header's names
                // after the first, so the first header column is no field and the columns keep
                // header order.
                Assert.Equal(MarketService.Header.Split('|').Skip(1), api.AllContractField.OrderBy(f => f.Value).Select(f => f.Key));
                // The user's field list keeps its given order, and each of its fields has the same
                // column as in the full table.
                Assert.Equal(MarketService.UserFields.Split(','), api.UserContractField.Keys);
                Assert.Equal(api.AllContractField["PREOI"], api.UserContractField["PREOI"]);
                // The exact order of valid contracts is checked, not just their set.
                Assert.Equal(new[] { "IF1612", "IF1701", "IF1703", "IC1612", "IC1701" }, api.VaildContract);
                // IF1, IF2...: from the contract with the largest PREOI on, by PREOI; IFN1...: by code
                var aliases = new Dictionary<string, string>
                {
                    { "IF1", "IF1701" }, { "IF2", "IF1703" }, { "IC1", "IC1701" },
                    { "IFN1", "IF1612" }, { "IFN2", "IF1701" }, { "IFN3", "IF1703" }, { "ICN1", "IC1612" }, { "ICN2", "IC1701" },
                };
                // Both sides are sorted by key because dictionary order is not part of what is
                // checked. IF1612 lies before IF1701, the contract with the largest PREOI, so it
                // gets IFN1 but no IFn alias.
                Assert.Equal(aliases.OrderBy(a => a.Key), api.ContractAlias.OrderBy(a => a.Key));
            }
        }

        [Fact]
        public void WrongPasswordKeepsTheServiceText()
        {
            using (new MarketService())
            {
                // The service's error text comes through unchanged as LoginMsg.
                Assert.Equal("账号或密码错误, 请重新输入", MarketService.Login("654321").LoginMsg);
            }
        }

        [Fact]
        public void AnUpgradePackThatCannotBeUnpackedLeavesNothingToInstall()
        {
            using (var service = new MarketService())
            {
                // a newer pack with no version folder in it
                ZipFile.Open(Path.Combine(service.DataDir, "upgrade", "9.9.9.9.zip"), ZipArchiveMode.Create).Dispose();

                // A newer pack that cannot be unpacked is not offered: UpgradePackPath stays
                // empty.
                Assert.Equal("", MarketService.Login().UpgradePackPath);
            }
        }

        [Fact]
        public void RefreshDataBringsSubscribedValuesAndOnlyNewOnes()
        {
            using (var service = new MarketService())
            {
                var api = MarketService.Login();
                api.MdSubscribe("IF1701");
                // Column index of LAST, used to read a row of AllMarketData.
                int last = api.AllContractField["LAST"];

                // Forced returns false here; only the subscribed IF1701 gets a row, and the
                // unsubscribed IF1612 gets none.
                Assert.False(api.RefreshData(ConnectMdAPI.RefreshMode.Forced));
                Assert.Equal("3339.8", api.AllMarketData["IF1701"][last]);
                Assert.False(api.AllMarketData.ContainsKey("IF1612"));

                api.RefreshData(ConnectMdAPI.RefreshMode.GetResolve);
                // With no write to the market since the forced fetch, GetResolve finds nothing new
                // and sets noMkt.
                Assert.True(api.noMkt);

                // Replacing 3339.8 with 3345.0 in the rows makes the next GetResolve see a change
                // and clear noMkt.
                service.WriteMarket(MarketService.Contracts.Select(c => c.Replace("|3339.8|", "|3345.0|")).ToArray());
                api.RefreshData(ConnectMdAPI.RefreshMode.GetResolve);
                Assert.False(api.noMkt);
                Assert.Equal("3345.0", api.AllMarketData["IF1701"][last]);
            }
        }

        [Fact]
        public void SubscribePastTheQuotaWaitsUntilAPlaceIsFree()
        {
            using (new MarketService(MarketService.Numbered(152)))
            {
                var api = MarketService.Login();
                string registering = null;
                api.PendingSymbolRegister += (sender, e) => registering = e.RegisteringSymbol;

                // MdSubscribe returns 0 for a new subscription. It returns 2 for T0001, which
                // matches t0001 regardless of case, and 2 again for IF1612.
                Assert.Equal(0, api.MdSubscribe("t0001"));
                Assert.Equal(2, api.MdSubscribe("T0001"));
                Assert.Equal(2, api.MdSubscribe("IF1612"));
                // RequestId holds one of the 150 places
                for (int n = 2; n <= 149; n++) { Assert.Equal(0, api.MdSubscribe(string.Format("T{0:0000}", n))); }
                // T0001 to T0149 take 149 places and RequestId one more, 150 in all, so T0150
                // returns 1 and is queued.
                Assert.Equal(1, api.MdSubscribe("T0150"));
                Assert.Equal(new[] { "T0150" }, api.PendingSubscribe);

                // Unsubscribing frees a place, and the queued symbol is announced through
                // PendingSymbolRegister.
                api.MdUnSubscribe("T0001");
                Assert.Equal("T0150", registering);
            }
        }
    }
}
