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
                    Assert.Equal(item.Instrument.InstrumentDescription, history.InstrumentDescription);
                    Assert.InRange(history.Count, 100, 121);
                    Assert.True(history.b.All(b => b.Values[0] > 0));
                }

                // The replay: the window's instrument copied onto the tester's route with the tester's
                // session, and the history handed to the TESTER vendor, which counts the quotes it will replay.
                DataCache2 live = TradeApplication.Instance.TradeManager.DCache;
                BackTester.PrepareTesterInstruments(window.Items.Select(i => i.InstrumentDescription).Distinct().ToList(),
                    live, testerCache, TradeApplication.TradePanel.TradeManager.GetQuoteCache("TESTER"));
                Trading.Orders.IInstrument source = live.Instruments.FindInstrument(item.Instrument.InstrumentDescription);
                Assert.NotNull(testerCache.Instruments.FindInstrument(source.TradableId, -200));
                // The tester's all-day session, which the copied instrument trades in.
                Assert.Equal("TESTER SESSION", testerCache.GetSession(0)?.Name);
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

        /// <summary>An instrument made on the tester's route keeps its name, with the route after it.</summary>
        [Fact]
        public void TesterRouteInstrumentKeepsItsName()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            try
            {
                DataCache2 live = TradeApplication.Instance.TradeManager.DCache;
                var message = new com.TalnoNor.Trading.message.InstrumentMessage { Name = "EURUSD", Precision = 5, PointSize = 0.00001, LotSize = 1, InstrType = LorbeVik.Cache.Instruments.InstrumentTypeEnum.FOREX };
                var instrument = new Trading.Orders.CachedInstrument(live.QuoteController, live, message, "1001", -200);
                Assert.Equal("EURUSD:TESTER", instrument.FullName);
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The tester's login (the simulated account of its TESTER data cache) leaves the terminal's session on the
        /// terminal's account: the rights read through it, such as the script builder's by which the scripts lookup lists
        /// the strategies, stay the logged-in user's after a back test.
        /// </summary>
        [Fact]
        public void TesterLoginKeepsTheTerminalsSelectedAccount()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            bool silent = com.TalnoNor.Trading.util.Utils.IsSilentMode;
            com.TalnoNor.Trading.util.Utils.IsSilentMode = true;
            try
            {
                if (BuilderManager.Instance == null)
                    BuilderManager.Startup();
                var account = TradeApplication.Instance.Session.SelectedAccount;
                Assert.NotNull(account);
                Assert.True(BuilderManager.Instance.Tester.ConnectTester(), BuilderManager.Instance.Tester.pendingMessage);

                Assert.Same(account, TradeApplication.Instance.Session.SelectedAccount);
                Assert.True(UserSession.Current.IsFunctionAllowed("FUNCTION_BUILDER", null));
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
        /// at the tenth bar of the replayed window and closes the position at the thirtieth; the
        /// simulated server fills both and the run ends with one closed trade, its profit, in the
        /// strategy's report (the opening buy is no closed trade).
        /// </summary>
        [Fact]
        public void StrategyScriptTradesInTheTestRunAndEndsWithItsResult()
        {
            string strategyFile = CompileStrategy();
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

                BackTestSettings item = LastHour();
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => TradeApplication.Instance.TradeManager.DCache.CrossRates.GetCrossPrice("JPY", "USD") != 1d), "no rates");
                Assert.True(tester.RunTest(item, module), tester.pendingMessage);

                Indicators.CustomColumnFactory strategy = item.TestedStrategy;
                Assert.Equal(2, strategy.TradeMessages.Count);
                com.TalnoNor.Trading.message.TradeMessage buy = strategy.TradeMessages[0], close = strategy.TradeMessages[1];
                Assert.Equal(10000, buy.BuySell);
                Assert.Equal(2, buy.Amount);
                Assert.True(buy.Price > 0);
                Assert.False(buy.IsClosing);
                // The close sells the 2 at its bar's bid: the trade that carries the round trip's profit.
                Assert.True(close.IsClosing);
                Assert.Equal(10001, close.BuySell);
                Assert.NotEqual(0d, close.PnL);
                Assert.Equal(1, strategy.Report.NumberOfTrades.Total);
                // The closed position is a long one, though its closing trade sells: it counts under Long (Buy).
                Assert.Equal(1, strategy.Report.NumberOfTrades.Buy);
                Assert.Equal(10000d, strategy.Report.InitialBalance);
                Assert.Equal(close.PnL, strategy.Report.NetProfit.Total, 2);
                // The tester's account has the terminal's asset rates, which the server sends to the live session only.
                Assert.NotEqual(1d, TradeApplication.TradePanel.TradeManager.GetDataCache("TESTER").CrossRates.GetCrossPrice("JPY", "USD"));
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.IsSilentMode = silent;
                TradeApplication.TradePanel?.Connections.DisconnectAll();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The builder's run of a strategy (what the editor's Run does once the module is compiled) with the
        /// back tester's panel open: the back tester replays the active item's window and the panel shows the
        /// item's result, the strategy with its trade.
        /// </summary>
        [Fact]
        public void BuilderRunOfAStrategyShowsItsBackTestInTheBackTesterPanel()
        {
            string strategyFile = CompileStrategy();
            Tests.Core018.PositionTests.Connect(server.Address);
            bool silent = com.TalnoNor.Trading.util.Utils.IsSilentMode;
            com.TalnoNor.Trading.util.Utils.IsSilentMode = true;
            // The control the panels send their UI work to (the main window, in the program): one of this thread.
            System.Windows.Forms.Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            System.Windows.Forms.Control uiThread = new System.Windows.Forms.Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            TalnoNor.Workspaces.Workspace workspace = null;
            BuilderPanels.BuilderBackTesterPanel panel = null;
            try
            {
                if (BuilderManager.Instance == null)
                    BuilderManager.Startup();
                if (workspaces.ActiveWorkspace == null)
                {
                    workspaces.AddNewWorkspace();
                    workspace = workspaces.ActiveWorkspace;
                }
                panel = (BuilderPanels.BuilderBackTesterPanel)BuilderManager.Instance.CreatePanel("BUILDERBACKTESTERPANEL", false, false);
                Assert.Same(panel, Charting.AppContext.Instance.BackTesterPanel);
                var module = new App.Scripting.CSharpModule(BuilderManager.Instance.Solution);
                Assert.True(module.Load(strategyFile));
                BackTestSettings item = LastHour();
                Charting.AppContext.Instance.SetActiveItem(item);

                BuilderManager.Instance.RunModuleAsync(module).GetAwaiter().GetResult();

                Assert.True(BuilderManager.Instance.Runner.IsCompleted, BuilderManager.Instance.Tester.pendingMessage);
                Assert.Same(item, panel.testItem);
                Assert.Equal(item.Instrument.ToString(), panel.Chart.ViewSettings.Instrument?.ToString());
                var result = Assert.IsAssignableFrom<Indicators.CustomColumnFactory>(panel.CurrentPerformItems);
                Assert.Same(item.TestedStrategy, result);
                Assert.Equal(2, result.TradeMessages.Count);
                Assert.True(result.VisualizeBacktesting);

                // The quick back test (the run menu's quick back-testing command): the same run, its results at its end.
                new AccountLookup.ActionRegistry(null).Execute("BUILDER_BACKTESTING_QUICKBACKTESTING");
                BuilderManager.Instance.RunModuleAsync(module).GetAwaiter().GetResult();
                Assert.False(item.TestedStrategy.VisualizeBacktesting);
                Assert.Equal(2, item.TestedStrategy.TradeMessages.Count);
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.IsSilentMode = silent;
                Charting.AppContext.Instance.VisualizeBacktesting = true;
                Charting.AppContext.Instance.SetActiveItem(null);
                panel?.Dispose();
                if (workspace != null)
                    workspaces.CloseWorkspace(workspace, false);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.TradePanel?.Connections.DisconnectAll();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A strategy written against TradeApi.Trading (StrategyBuilder) in a test run: it places a limit buy far
        /// under the market, finds it among the working orders, moves it, cancels it, then buys at market and reads
        /// its position and account; the simulated server carries each request out.
        /// </summary>
        [Fact]
        public void TradeApiStrategySendsReplacesAndCancelsOrdersInTheTestRun()
        {
            string strategyFile = CompileStrategy("TradeApiRoundTrip", TradeApiStrategySource);
            Tests.Core018.PositionTests.Connect(server.Address);
            bool silent = com.TalnoNor.Trading.util.Utils.IsSilentMode;
            com.TalnoNor.Trading.util.Utils.IsSilentMode = true;
            // The user's order confirmation is on (the default): a test run's orders go ahead without asking.
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            com.TalnoNor.Trading.util.Utils.SilentConfirmation = true;
            try
            {
                if (BuilderManager.Instance == null)
                    BuilderManager.Startup();
                BackTester tester = BuilderManager.Instance.Tester;
                Assert.True(tester.ConnectTester(), tester.pendingMessage);
                var module = new App.Scripting.CSharpModule(BuilderManager.Instance.Solution);
                Assert.True(module.Load(strategyFile));

                BackTestSettings item = LastHour();
                Assert.True(tester.RunTest(item, module), tester.pendingMessage);

                Indicators.CustomColumnFactory strategy = item.TestedStrategy;
                var steps = (System.Collections.Generic.List<string>)strategy.Script.GetType().GetField("Steps").GetValue(strategy.Script);
                Assert.Equal(new[] { "placed", "working", "replaced", "moved", "cancelled", "gone", "bought", "position 2 Buy" }, steps.Take(8).ToArray());
                Assert.Equal(strategy.Account.AccountLogin, steps[8]);
                com.TalnoNor.Trading.message.TradeMessage buy = Assert.Single(strategy.TradeMessages);
                Assert.Equal(10000, buy.BuySell);
                Assert.Equal(2, buy.Amount);
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.IsSilentMode = silent;
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                TradeApplication.TradePanel?.Connections.DisconnectAll();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// An open trade in a test run is repriced on each replayed quote of its instrument: the strategy
        /// buys at its tenth bar and, at each later bar, notes its position's current price, which follows
        /// the replayed quotes instead of staying at the fill price.
        /// </summary>
        [Fact]
        public void OpenTradeIsRepricedOnEachReplayedQuote()
        {
            string strategyFile = CompileStrategy("RepricedPosition", RepricedPositionSource);
            Tests.Core018.PositionTests.Connect(server.Address);
            bool silent = com.TalnoNor.Trading.util.Utils.IsSilentMode;
            com.TalnoNor.Trading.util.Utils.IsSilentMode = true;
            // A paced replay (the back tester's speed below the fastest) updates its trades on every quote.
            int delay = com.TalnoNor.Trading.util.Utils.BacktestingDelay;
            com.TalnoNor.Trading.util.Utils.BacktestingDelay = 1;
            try
            {
                if (BuilderManager.Instance == null)
                    BuilderManager.Startup();
                BackTester tester = BuilderManager.Instance.Tester;
                Assert.True(tester.ConnectTester(), tester.pendingMessage);
                var module = new App.Scripting.CSharpModule(BuilderManager.Instance.Solution);
                Assert.True(module.Load(strategyFile));

                BackTestSettings item = LastHour();
                Assert.True(tester.RunTest(item, module), tester.pendingMessage);

                Indicators.CustomColumnFactory strategy = item.TestedStrategy;
                var prices = (System.Collections.Generic.List<double>)strategy.Script.GetType().GetField("Prices").GetValue(strategy.Script);
                Assert.InRange(prices.Count, 10, 60);
                Assert.True(prices.Distinct().Count() > prices.Count / 2, "the position's price: " + string.Join(" ", prices));
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.BacktestingDelay = delay;
                com.TalnoNor.Trading.util.Utils.IsSilentMode = silent;
                TradeApplication.TradePanel?.Connections.DisconnectAll();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The debugger's watch: a script stopped at a breakpoint set in its module's text hands the back
        /// tester's debugger its variables, and the watch reads them there by name (as the watch panel
        /// does for each row): a local, a field, an array element by index, and none for a name it
        /// does not hold.
        /// </summary>
        [Fact]
        public void WatchReadsTheVariablesOfAScriptStoppedAtABreakpoint()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            if (BuilderManager.Instance == null)
                BuilderManager.Startup();
            Optimization.RuntimeValueEvaluator debugger = BuilderManager.Instance.Tester.DebugControllerAccess;
            var module = new App.Scripting.ScriptModule(BuilderManager.Instance.Solution, "WatchedScript", Runtime.Shared.ProgramLanguage.CSharp);
            module.TextSource = new BreakpointDocument(12);
            var process = new ScriptHosting.ScriptHost();
            try
            {
                debugger.Reset();
                // Line 10 has no breakpoint: the run goes on; line 11 (the editor's line 12) stops.
                Assert.False(debugger.TryEnterBreakpoint(new ProjectModel.CodeLocation(10, 0, "this.Update"), process, module, f => null));
                Assert.True(debugger.TryEnterBreakpoint(new ProjectModel.CodeLocation(11, 0, "this.Update"), process, module,
                    f => new Hashtable { { "local.bars", 12 }, { "this.Total", 2.5 }, { "this.Closes", new[] { 1.5, 1.25 } } }));
                Assert.True(debugger.IsActive);

                bool readOnly;
                object value;
                Assert.Equal("12", debugger.GetRuntimeValue("bars", true, out readOnly, true, out value));
                Assert.False(readOnly);
                Assert.Equal("2.5", debugger.GetRuntimeValue("Total", true, out readOnly, true, out value));
                Assert.Equal("1.25", debugger.GetRuntimeValue("Closes[1]", true, out readOnly, true, out value));
                Assert.Null(debugger.GetRuntimeValue("missing", true, out readOnly, true, out value));
                Assert.Equal("12", debugger.GetRuntimeValues()["local.bars"]);
            }
            finally
            {
                debugger.DebuggingStep = StepMode.Run;
                debugger.Reset();
                module.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The watch's visualizer opened on a whole number shows it whole: 100, not 1.
        /// </summary>
        [Fact]
        public void WatchVisualizerShowsAWholeNumberWhole()
        {
            DebugVisualization.DebugVisualizerForm.ShowVisualizer(100, "bars");
            var form = System.Windows.Forms.Application.OpenForms.OfType<DebugVisualization.DebugVisualizerForm>().Last();
            try
            {
                Assert.EndsWith(" 100", form.Controls.Find("emptyLabel", true).Single().Text);
            }
            finally
            {
                form.Dispose();
            }
        }

        // A module's text as the editor holds it, with one breakpoint.
        private class BreakpointDocument : App.Scripting.IEditorDocument
        {
            private readonly int breakpointLine;

            public BreakpointDocument(int breakpointLine)
            {
                this.breakpointLine = breakpointLine;
            }

            public bool IsChanged { get { return false; } }
            public string GetText() { return ""; }
            public void SetChanged(bool changed) { }
            public bool ContainsLine(int line) { return true; }
            public bool IsBreakPointed(int line) { return line == breakpointLine; }
        }

        // The item's default instrument over the last hour.
        private static BackTestSettings LastHour()
        {
            BackTestSettings item = new BackTestSettings(null);
            DateTime now = DateTime.UtcNow;
            item.ApplyProperties(null, new ArrayList
            {
                new ChartStyles.PropertyItem("Range", (int)RangeType.Custom, 3, "property.General"),
                new ChartStyles.PropertyItem("RangeTime", Tuple.Create(now.AddHours(-1), now), 3, "property.General")
            });
            return item;
        }

        // The strategy below compiled by the program's compiler (on a worker thread: waiting for it on the
        // test's thread deadlocks); the library's path.
        internal static string CompileStrategy(string name = "BuyOnTenthBar", string text = StrategySource)
        {
            string work = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "backtest015-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(work);
            string source = System.IO.Path.Combine(work, name + ".cs");
            System.IO.File.WriteAllText(source, text);
            string programBin = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "019_RREB", "bin", "Debug"));
            var options = new BuildTools.CompileOptions(source, work, source);
            options.Outputs.Add(System.IO.Path.Combine(programBin, "RREB.exe"));
            options.Outputs.Add(System.IO.Path.Combine(programBin, "TradeApi.dll"));
            var compiled = System.Threading.Tasks.Task.Run(() => new BuildTools.ExternalCompiler().CompileAssemblyAsync(options)).GetAwaiter().GetResult();
            Assert.True(compiled.Item1, string.Join("; ", compiled.Item2.Select(e => e.Message)));
            return System.IO.Path.Combine(work, name + ".dll");
        }

        // Buys 2 at market when its tenth bar opens and closes that position (the id of its trade)
        // at its thirtieth. The place-order request carries the amount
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
        if (status != TickStatus.IsBar)
            return;
        DataCache2 cache = ScriptCache.DataCache;
        if (++bars == 30)
        {
            OrderDetailsMessage close = new OrderDetailsMessage();
            close.Account = cache.GetCurrentUser().Account;
            close.Comment = ((Indicators.CustomColumnFactory)ScriptCache.Indicator).TradeMessages[0].PositionID;
            cache.SendClosePosition(close);
        }
        if (bars != 10)
            return;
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

        // Buys 2 at market at its tenth bar; at each later bar notes its open position's current price.
        private const string RepricedPositionSource = @"
using System.Collections.Generic;
using App.Messages;
using Runtime.Script;
using ScriptRuntime.Script;
using TradeHistory;

public class RepricedPosition : NETStrategy
{
    public List<double> Prices = new List<double>();
    private int bars;

    public void Init()
    {
    }

    public void Update(TickStatus status)
    {
        if (status != TickStatus.IsBar)
            return;
        DataCache2 cache = ScriptCache.DataCache;
        if (++bars > 11 && cache.OpenOrdersCache.Positions.Count > 0)
        {
            Prices.Add(cache.OpenOrdersCache.Positions[0].AveragePrice);
        }
        if (bars != 10)
            return;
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

        // Places a limit buy 10% under the close at its 5th bar, moves it to 20% under at its 7th, cancels it at
        // its 9th, buys 2 at market at its 11th and reads its position and account at its 13th: each step notes
        // what the orders, positions and accounts it reads show.
        private const string TradeApiStrategySource = @"
using System.Collections.Generic;
using System.Linq;
using Runtime.Script;
using TradeApi.History;
using TradeApi.Trading;

public class TradeApiRoundTrip : StrategyBuilder
{
    public List<string> Steps = new List<string>();
    private int bars;
    private string id;

    public override void Update(TickStatus status)
    {
        if (status != TickStatus.IsBar)
            return;
        double close = HistoryDataSeries.GetValue(PriceType.Close);
        Order working = Orders.GetOrders(false, o => o.ID == id).FirstOrDefault();
        switch (++bars)
        {
            case 5:
                TradeResult placed = PlaceOrder(new OrderRequest(OrderType.Limit, null, null, OrderSide.Buy, 1, close * 0.9));
                id = placed.Id;
                Steps.Add(placed.HasError ? placed.Message : ""placed"");
                break;
            case 6:
                Steps.Add(working != null && working.Side == OrderSide.Buy ? ""working"" : ""not working"");
                break;
            case 7:
                Steps.Add(ReplaceOrder(new ReplaceOrderRequest(working, close * 0.8)).HasError ? ""not replaced"" : ""replaced"");
                break;
            case 8:
                Steps.Add(working != null && working.Price < close * 0.85 ? ""moved"" : ""not moved"");
                break;
            case 9:
                Steps.Add(CancelOrder(working).HasError ? ""not cancelled"" : ""cancelled"");
                break;
            case 10:
                Steps.Add(working == null ? ""gone"" : ""still working"");
                break;
            case 11:
                Steps.Add(PlaceOrder(new OrderRequest(OrderType.Market, null, null, OrderSide.Buy, 2)).HasError ? ""not bought"" : ""bought"");
                break;
            case 13:
                Position position = Positions.GetPositions().FirstOrDefault();
                Steps.Add(position == null ? ""no position"" : ""position "" + position.Quantity + "" "" + position.Side);
                Steps.Add(Accounts.Current.Name);
                break;
        }
    }
}
";
    }
}
