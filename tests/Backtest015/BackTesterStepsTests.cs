using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Builder;
using Optimization;
using Tests.Connect006;
using TradeHistory;
using Xunit;
using DataCache2 = TradeHistory.DataCache2;

namespace Tests.Backtest015
{
    /// <summary>
    /// Steps of a back test: the test window's main chart, the history of a large range, and the quotes replayed
    /// during an order's latency.
    /// </summary>
    public class BackTesterStepsTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public BackTesterStepsTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// With an additional instrument chosen as the one the back tester's chart shows, the test
        /// window's main chart is that instrument's history of the item's period and main history type.
        /// </summary>
        [Fact]
        public void TestWindowMainChartIsTheAdditionalInstrumentTheChartShows()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            bool silent = com.TalnoNor.Trading.util.Utils.IsSilentMode;
            com.TalnoNor.Trading.util.Utils.IsSilentMode = true;
            try
            {
                if (BuilderManager.Instance == null)
                    BuilderManager.Startup();
                Assert.True(BuilderManager.Instance.Tester.ConnectTester(), BuilderManager.Instance.Tester.pendingMessage);
                var gbp = TradeApplication.Instance.TradeManager.DCache.Instruments.GetAllInstruments().First(i => i.ShortName == "GBP/USD");
                BackTestSettings item = new BackTestSettings(null);
                DateTime now = DateTime.UtcNow;
                item.ApplyProperties(null, new ArrayList
                {
                    new ChartStyles.PropertyItem("Range", (int)RangeType.Custom, 3, "property.General"),
                    new ChartStyles.PropertyItem("RangeTime", Tuple.Create(now.AddHours(-1), now), 3, "property.General"),
                    new ChartStyles.PropertyItem("Additional Data", new List<com.TalnoNor.Trading.util.ScripItemBackTestingData>
                    {
                        new com.TalnoNor.Trading.util.ScripItemBackTestingData { instrument = gbp, HistoryType = 0 }
                    }, 176, "property.General")
                });
                Assert.Null(BackTester.LoadTestData(item, null).MainItem);

                item.SymbolIndex = 0;
                Statistics.CashItemWindow window = BackTester.LoadTestData(item, null);
                Assert.NotNull(window.MainItem);
                Assert.Contains(window.MainItem, window.Items);
                Assert.Equal(gbp.InstrumentDescription, window.MainItem.InstrumentDescription);
                Assert.Equal(item.Instrument.DefaultChartHistoryType, window.MainItem.HistoryType);
                Assert.Equal(item.TimeFrameInfo.Period, window.MainItem.Period);
                Assert.True(window.MainItem.Count > 0);
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.IsSilentMode = silent;
                TradeApplication.TradePanel?.Connections.DisconnectAll();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The history of a large range, as a back test loads it (StreamingCashItem): every one-minute
        /// bar of 80 days, more than one history answer keeps (its latest 100,000), each bar once.
        /// </summary>
        [Fact]
        public void LargeRangeHistoryGetsAllItsBars()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            try
            {
                var manager = TradeApplication.Instance.TradeManager;
                var eur = manager.DCache.Instruments.GetAllInstruments().First(i => i.ShortName == "EUR/USD");
                DateTime now = DateTime.UtcNow;
                var request = new Charting3.HistoryRequest();
                request.Options = new Charting3.TimeFrameInfo(1, 1, TradeApplication.Instance.Session.SelectedSpreadPlan);
                request.StartTicks = now.AddDays(-80).Ticks;
                request.EndTicks = now.Ticks;
                request.SetInstrument(eur);
                var history = new LargeData.StreamingCashItem(eur.InstrumentDescription, manager.ActiveCache, request.Options);
                history.Load(request);

                var bars = history.b;
                Assert.True(bars.Count > Charting3.ChartHost.MaxBarsCount, "bars " + bars.Count);
                Assert.InRange(bars[0].LeftTicks, request.StartTicks - TimeSpan.TicksPerMinute, request.StartTicks);
                Assert.InRange(bars[bars.Count - 1].LeftTicks, request.EndTicks - 2 * TimeSpan.TicksPerMinute, request.EndTicks);
                Assert.Equal(bars.Count - 1, (bars[bars.Count - 1].LeftTicks - bars[0].LeftTicks) / TimeSpan.TicksPerMinute);
                Assert.True(history.PotentiallyBigData);
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A tick test with latency: the quotes replayed while an order the strategy sends waits out the latency
        /// reach its chart, but its calculation on a quote does not run for them inside the one that sent the order.
        /// </summary>
        [Fact]
        public void QuotesReplayedDuringAnOrdersLatencyDoNotRunTheStrategyAgain()
        {
            string strategyFile = BackTesterTests.CompileStrategy("LatencyOrder", LatencyOrderSource);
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
                Assert.True(module.Load(strategyFile));
                BackTestSettings item = new BackTestSettings(null);
                DateTime now = DateTime.UtcNow;
                item.ApplyProperties(null, new ArrayList
                {
                    new ChartStyles.PropertyItem("Range", (int)RangeType.Custom, 3, "property.General"),
                    new ChartStyles.PropertyItem("RangeTime", Tuple.Create(now.AddMinutes(-20), now), 3, "property.General"),
                    new ChartStyles.PropertyItem("TFInfo", new Parties.TimeFrame(0, 0), 0, "property.General"),
                    new ChartStyles.PropertyItem("Latency", 60000, 0, "property.General")
                });
                Assert.True(tester.RunTest(item, module), tester.pendingMessage);

                object script = item.TestedStrategy.Script;
                Assert.Equal(1, item.TestedStrategy.TradeMessages.Count);
                Assert.Equal(0, (int)script.GetType().GetField("Nested").GetValue(script));
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.IsSilentMode = silent;
                TradeApplication.TradePanel?.Connections.DisconnectAll();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The tester's connection takes the connection settings of the terminal's: the history types its
        /// server allows.
        /// </summary>
        [Fact]
        public void TesterConnectionTakesTheHistoryTypesTheTerminalsServerAllows()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            bool silent = com.TalnoNor.Trading.util.Utils.IsSilentMode;
            com.TalnoNor.Trading.util.Utils.IsSilentMode = true;
            DataCache2 live = TradeApplication.Instance.TradeManager.DCache;
            int[] allowed = live.AllowedHistoryTypeIds;
            try
            {
                live.ApplyHashtableSettings(OrderTypes.InstrumentSettingsStore.CreateAllowedHistoryTypes(new[] { 4, 1000 }));
                if (BuilderManager.Instance == null)
                    BuilderManager.Startup();
                Assert.True(BuilderManager.Instance.Tester.ConnectTester(), BuilderManager.Instance.Tester.pendingMessage);
                Assert.Equal(new[] { 4, 1000 }, TradeApplication.TradePanel.TradeManager.GetDataCache("TESTER").AllowedHistoryTypeIds);
            }
            finally
            {
                live.ApplyHashtableSettings(OrderTypes.InstrumentSettingsStore.CreateAllowedHistoryTypes(allowed));
                com.TalnoNor.Trading.util.Utils.IsSilentMode = silent;
                TradeApplication.TradePanel?.Connections.DisconnectAll();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The test of a compiled module runs its library as it is on disk: one built again since the module
        /// was opened.
        /// </summary>
        [Fact]
        public void ModuleTestRunsTheLibraryBuiltAgain()
        {
            string file = BackTesterTests.CompileStrategy("Rebuilt", RebuiltSource.Replace("BUILD", "1"));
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
                Assert.True(module.Load(file));
                System.IO.File.Copy(BackTesterTests.CompileStrategy("Rebuilt", RebuiltSource.Replace("BUILD", "2")), file, true);
                BackTestSettings item = new BackTestSettings(null);
                DateTime now = DateTime.UtcNow;
                item.ApplyProperties(null, new ArrayList
                {
                    new ChartStyles.PropertyItem("Range", (int)RangeType.Custom, 3, "property.General"),
                    new ChartStyles.PropertyItem("RangeTime", Tuple.Create(now.AddMinutes(-20), now), 3, "property.General")
                });
                tester.RunTest(module, item);

                object script = ((Indicators.CustomColumnFactory)item.ActiveProcess).Script;
                Assert.Equal(2, (int)script.GetType().GetField("Build").GetValue(script));
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.IsSilentMode = silent;
                TradeApplication.TradePanel?.Connections.DisconnectAll();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        // Does nothing; Build tells which build of the library runs.
        private const string RebuiltSource = @"
using App.Messages;
using Runtime.Script;
using ScriptRuntime.Script;
using TradeHistory;

public class Rebuilt : NETStrategy
{
    public int Build = BUILD;

    public void Init()
    {
    }

    public void Update(TickStatus status)
    {
    }
}
";

        // Buys 2 at market at its twentieth call; counts its calculations on a quote run inside that one.
        private const string LatencyOrderSource = @"
using App.Messages;
using Runtime.Script;
using ScriptRuntime.Script;
using TradeHistory;

public class LatencyOrder : NETStrategy
{
    public int Nested;
    private int quotes, depth;

    public void Init()
    {
    }

    public void Update(TickStatus status)
    {
        if (depth > 0 && status == TickStatus.IsQuote)
            Nested++;
        if (++quotes != 20)
            return;
        depth++;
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
        depth--;
    }
}
";
    }
}
