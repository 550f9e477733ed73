using System;
using System.Collections;
using System.Linq;
using Builder;
using Charting;
using Optimization;
using Tests.Connect006;
using TradeHistory;
using Xunit;
using DataCache2 = TradeHistory.DataCache2;

namespace Tests.Backtest015
{
    /// <summary>
    /// The builder's back tester (Optimization.BackTester) as the builder makes it: its TESTER
    /// connection on the tester's application, the run settings the simulated server gives, the
    /// test window's histories loaded from the stand-in server for the item under test, and the
    /// window handed to the TESTER vendor for the replay.
    /// </summary>
    public class BackTesterTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public BackTesterTests(StandInServer server)
        {
            this.server = server;
        }

        [Fact]
        public void TesterConnectsAndLoadsTheTestWindowFromTheServer()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            bool silent = com.TalnoNor.Trading.util.Utils.IsSilentMode;
            com.TalnoNor.Trading.util.Utils.IsSilentMode = true;
            try
            {
                if (BuilderManager.Instance == null)
                    BuilderManager.Startup();
                BackTester tester = BuilderManager.Instance.Tester;
                Assert.True(tester.ConnectTester(), tester.pendingMessage);
                // The simulated server's account is the tester's current user's (the run's balance).
                DataCache2 testerCache = TradeApplication.TradePanel.TradeManager.GetDataCache("TESTER");
                Assert.NotNull(testerCache.GetCurrentUser()?.Account);

                // The run settings: the simulated account's properties, the history vendor's
                // modelling scheme and the run's switches.
                ArrayList settings = tester.GetTestSettings();
                DynProperty balance = settings.OfType<DynProperty>().Single(p => p.Name == "Balance, USD");
                Assert.Equal(10000d, Convert.ToDouble(balance.Value));
                Assert.Contains(settings.OfType<DynProperty>(), p => p.Name == "Modelling shema");
                Assert.Contains(settings.OfType<DynProperty>(), p => p.Name == "OrderTriggerMode");

                // The item's default instrument over the last two hours, in one-minute bars: the
                // bid, ask and trade histories of the server's walk.
                BackTestSettings item = new BackTestSettings(null);
                DateTime now = DateTime.UtcNow;
                item.ApplyProperties(null, new ArrayList
                {
                    new ChartStyles.PropertyItem("Range", (int)RangeType.Custom, 3, "property.General"),
                    new ChartStyles.PropertyItem("RangeTime", Tuple.Create(now.AddHours(-2), now), 3, "property.General")
                });
                Statistics.CashItemWindow window = BackTester.LoadTestData(item, null);
                Assert.Equal(new[] { 1, 1000, 4 }, window.Items.Select(i => i.HistoryType).ToArray());
                foreach (Charting3.ChartHost history in window.Items)
                {
                    Assert.Equal(item.MainInstrument.InstrumentDescription, history.InstrumentDescription);
                    Assert.InRange(history.Count, 100, 121);
                    Assert.True(history.GetBars().All(b => b.Values[0] > 0));
                }

                // The replay: the window's instrument copied onto the tester's route, and the
                // history handed to the TESTER vendor, which counts the quotes it will replay.
                DataCache2 live = TradeApplication.Instance.TradeManager.DCache;
                BackTester.PrepareTesterInstruments(window.Items.Select(i => i.InstrumentDescription).Distinct().ToList(),
                    live, testerCache, TradeApplication.TradePanel.TradeManager.GetQuoteCache("TESTER"));
                Trading.Orders.IInstrument source = live.Instruments.FindInstrument(item.MainInstrument.InstrumentDescription);
                Assert.NotNull(testerCache.Instruments.FindInstrument(source.TradableId, -200));
                int quotes = tester.SendTestDataRequest(window);
                Assert.True(quotes > window.Items[0].Count, "quotes " + quotes);
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.IsSilentMode = silent;
                TradeApplication.TradePanel?.Connections.DisconnectAll();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A strategy script run by the back tester: compiled by the program's compiler, it buys
        /// at the tenth bar of the replayed window, the simulated server fills the market order
        /// and the run ends with the trade in the strategy's report.
        /// </summary>
        [Fact]
        public void StrategyScriptTradesInTheTestRunAndEndsWithItsResult()
        {
            string work = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "backtest015-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(work);
            string source = System.IO.Path.Combine(work, "BuyOnTenthBar.cs");
            System.IO.File.WriteAllText(source, StrategySource);
            string programBin = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "019_RREB", "bin", "Debug"));
            var options = new BuildTools.CompileOptions(source, work, source);
            options.Outputs.Add(System.IO.Path.Combine(programBin, "RREB.exe"));
            var compiled = System.Threading.Tasks.Task.Run(() => new BuildTools.ExternalCompiler().CompileAssemblyAsync(options)).GetAwaiter().GetResult();
            Assert.True(compiled.Item1, string.Join("; ", compiled.Item2.Select(e => e.Message)));

            Tests.Core018.PositionTests.Connect(server.Address);
            bool silent = com.TalnoNor.Trading.util.Utils.IsSilentMode;
            com.TalnoNor.Trading.util.Utils.IsSilentMode = true;
            try
            {
                if (BuilderManager.Instance == null)
                    BuilderManager.Startup();
                BackTester tester = BuilderManager.Instance.Tester;
                Assert.True(tester.ConnectTester(), tester.pendingMessage);
                var module = new App.Scripting.CSharpModule(BuilderManager.Instance.Solution);
                Assert.True(module.Load(System.IO.Path.Combine(work, "BuyOnTenthBar.dll")));

                BackTestSettings item = new BackTestSettings(null);
                DateTime now = DateTime.UtcNow;
                item.ApplyProperties(null, new ArrayList
                {
                    new ChartStyles.PropertyItem("Range", (int)RangeType.Custom, 3, "property.General"),
                    new ChartStyles.PropertyItem("RangeTime", Tuple.Create(now.AddHours(-1), now), 3, "property.General")
                });
                Assert.True(tester.RunTest(item, module), tester.pendingMessage);

                Indicators.CustomColumnFactory strategy = item.TestedStrategy;
                com.TalnoNor.Trading.message.TradeMessage trade = Assert.Single(strategy.TradeMessages);
                Assert.Equal(10000, trade.BuySell);
                Assert.Equal(2, trade.Amount);
                Assert.True(trade.Price > 0);
                Assert.Equal(1, strategy.Report.NumberOfTrades.Total);
                Assert.Equal(10000d, strategy.Report.InitialBalance);
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.IsSilentMode = silent;
                TradeApplication.TradePanel?.Connections.DisconnectAll();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        // Buys 2 at market when its tenth bar opens. The place-order request carries the amount
        // in Price, the side in DisplayQuantity (10000 buy) and the order type in Priority.
        private const string StrategySource = @"
using App.Messages;
using Runtime.Script;
using ScriptRuntime.Script;
using TradeHistory;

public class BuyOnTenthBar : NETStrategy
{
    private int bars;

    public void Init()
    {
    }

    public void Update(TickStatus status)
    {
        if (status != TickStatus.IsBar || ++bars != 10)
            return;
        DataCache2 cache = ScriptCache.DataCache;
        OrderRequestMessage order = new OrderRequestMessage();
        order.Instrument = ScriptCache.Indicator.InstrumentDescription;
        order.Account = cache.GetCurrentUser().Account;
        order.DisplayQuantity = 10000;
        order.Priority = 10031;
        order.Price = 2;
        order.StopPrice = 0;
        order.LimitPrice = 0;
        order.TimeInForce = 10008;
        cache.ConnectionManager.PlaceOrder(order);
    }
}
";
    }
}
