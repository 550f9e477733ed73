using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Builder;
using com.TalnoNor.Trading.controls.builder.cache;
using ProjectWizard;
using Tests.Connect006;
using Optimization;
using Optimization.Algorithms;
using Optimization.Representation;
using Statistics;
using Trading.Extras;
using Xunit;
using CashItemInfo = Charting3.ChartHost;

namespace Tests.Backtest015
{
    /// <summary>
    /// The optimizer's searches (the algorithm family the back tester builds from an item's settings: genetic,
    /// particle swarm and brute force over the optimized inputs' ranges) and the walk-forward windows of an item.
    /// </summary>
    public class OptimizerTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public OptimizerTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Two integer inputs, x in 0..5 and y in 0..4, scored -(x-3)^2-(y-2)^2 and maximized: as the strategy
        /// optimizer's results do (FinanceOptimizer.ProcessResult), a chromosome's fitness is the negated score.
        /// </summary>
        private class TwoInputs : OptimizationProblem
        {
            internal int Evaluations;

            internal TwoInputs()
            {
                variableCount = 2;
                lowerBounds = new double[] { 0, 0 };
                upperBounds = new double[] { 5, 4 };
                integerVariables = new int[] { 0, 0 };
            }

            protected override double SuitabilityFunction(Chromosome xChr)
            {
                Evaluations++;
                return -Math.Pow(xChr[0] - 3, 2) - Math.Pow(xChr[1] - 2, 2);
            }
        }

        [Fact]
        public void EachSearchFindsTheBestInputsOfASmallRange()
        {
            foreach (OptimizationAlgorithm type in new[] { OptimizationAlgorithm.BruteForce, OptimizationAlgorithm.Genetic, OptimizationAlgorithm.ParticleSwarm })
            {
                var problem = new TwoInputs();
                // As BackTester.PrepareOptimization: the item's search settings, the item's iteration limit.
                Hashtable settings = new BackTestSettings(null).GetOptimizationParameters(type);
                settings["Maximum of iterations"] = 10;
                IDataSeriesSource search = OptimizerBase.CreateAlgorithm((int)type, 20, problem);
                search.Values = settings;
                // As OptimizationRunner.RunOptimization for each walk-forward window: the first epoch, then the next ones
                // until the search ends; a later window's search runs as many epochs as the first's.
                var epochs = new int[2];
                for (int window = 0; window < 2; window++)
                {
                    search.Refresh();
                    while (search.IsReady())
                        epochs[window]++;
                }
                Assert.True(epochs[1] == epochs[0], type + " ran " + epochs[0] + " then " + epochs[1] + " epochs");
                Chromosome best = search.Source;
                if (type == OptimizationAlgorithm.BruteForce)
                {
                    // Every one of the 6 x 5 points is scored once the search ends.
                    Assert.Equal(new[] { 3d, 2d }, new[] { best[0], best[1] });
                    Assert.True(problem.Evaluations >= 30);
                }
                // The search maximizes: the kept fitness is the negated score, and the best is at the optimum or next to it.
                Assert.True(-best.Fitness >= -1, type + " found " + best);
                Assert.InRange(best[0], 0, 5);
                Assert.InRange(best[1], 0, 4);
            }
        }

        [Fact]
        public void WalkForwardWindowsTileTheTestRange()
        {
            var item = new BackTestSettings(null);
            // Monday to the Friday two weeks later; the item's windows: 3 trading days in sample, 1 out of sample.
            var window = new CashItemWindow(new List<CashItemInfo>()) { StartTime = new DateTime(2024, 3, 4), EndTime = new DateTime(2024, 3, 15, 23, 0, 0) };
            List<WalkForwardPeriod> periods = WalkForwardTester.BuildPeriods(window, item);
            Assert.True(periods.Count >= 2);
            for (int i = 0; i < periods.Count; i++)
            {
                WalkForwardPeriod p = periods[i];
                Assert.True(p.InSampleStart >= window.StartTime && p.InSampleStart < p.InSampleEnd);
                Assert.Equal(p.InSampleEnd, p.OutSampleStart);
                Assert.True(p.OutSampleStart < p.OutSampleEnd);
                if (i > 0)
                    Assert.Equal(periods[i - 1].OutSampleEnd, p.OutSampleStart);
            }
            Assert.Equal(window.EndTime, periods[periods.Count - 1].OutSampleEnd);
        }

        /// <summary>
        /// A result saved where the decimal separator is a comma reads back with its values: the results file keeps
        /// its numbers (the table's and the inputs') with a point, as the results list reads them.
        /// </summary>
        [Fact]
        public void AResultSavedUnderACommaCultureReadsBackItsValues()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".xml");
            var doc = new System.Xml.XmlDocument();
            System.Xml.XmlElement header = (System.Xml.XmlElement)doc.AppendChild(doc.CreateElement("header"));
            header.SetAttribute("symbol", LorbeVik.Cache.Instruments.InstrumentDescription.CreateInstrumentDescription(LorbeVik.Cache.Instruments.InstrumentTypeEnum.FOREX, "1", "EURUSD", "1", 1).Serialize());
            header.SetAttribute("account", "demo");
            foreach (string count in new[] { "period", "qotesProcessed", "qotesIncomed", "barsProcessed" })
                header.SetAttribute(count, "1");
            header.SetAttribute("moduleFileName", "RoundTrips");
            header.SetAttribute("tableData", "");
            System.Xml.XmlElement parameter = doc.CreateElement("parameter");
            parameter.SetAttribute("value", "1.5");
            header.AppendChild(doc.CreateElement("parameters")).AppendChild(parameter);
            doc.Save(file);
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                var saved = new BuilderPanels.BacktestResult(file);
                for (int column = 0; column < saved.Values.Count; column++)
                    saved.Values[column] = 2.5;
                saved.Save();
                var result = new BuilderPanels.BacktestResult(file);
                Assert.Equal(2.5, result.Values[2]);
                Assert.Equal(1.5, result.ParameterValues[0]);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                System.IO.File.Delete(file);
            }
        }

        /// <summary>
        /// The back tester takes an optimization only with an enabled input whose range is not reversed and a used
        /// target of some weight; the passes it expects are the search's (genetic: iterations x population, one kept
        /// chromosome a generation less with elitism; brute force: the grid's points).
        /// </summary>
        [Fact]
        public void AnOptimizationNeedsAnEnabledRangeAndAWeightedTarget()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            bool silent = com.TalnoNor.Trading.util.Utils.IsSilentMode;
            com.TalnoNor.Trading.util.Utils.IsSilentMode = true;
            try
            {
                if (BuilderManager.Instance == null)
                    BuilderManager.Startup();
                BackTester tester = BuilderManager.Instance.Tester;
                var item = new BackTestSettings(null);
                var range = new OptimizationParameter2 { Name = "Period", DisplayName = "Period", Min = 1, Max = 5 };
                var input = new OptimizerItem(range, null);
                item.OptimizerItems = new List<OptimizerItem> { input };
                Assert.True(tester.ValidateOptimizationParameters(item));

                var task = new FinanceOptimizer(null);
                task.SetParameters(new[] { range });
                Assert.Equal(10 * (20 - 1) + 1, BackTester.CalculateIterations(item, task));
                item.ApplyProperties(null, new ArrayList { new ChartStyles.PropertyItem("OptAlgoType", (int)OptimizationAlgorithm.BruteForce, 185, "property.General") });
                Assert.Equal(5, BackTester.CalculateIterations(item, task));

                range.Min = 6;
                Assert.False(tester.ValidateOptimizationParameters(item));
                range.Min = 1;
                input.Enabled = false;
                Assert.False(tester.ValidateOptimizationParameters(item));
                input.Enabled = true;
                item.Targets = new List<OptTarget> { new OptTarget(Target.Profit, true, 0) };
                Assert.False(tester.ValidateOptimizationParameters(item));
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.IsSilentMode = silent;
            }
        }

        /// <summary>
        /// An optimization as the builder's run starts it in optimization mode (the compiled strategy run with the IDE's
        /// item, the optimizer panel open, whose inputs' ranges and targets the run takes): the builder optimizes walk-forward, so for each window the
        /// search (exhaustive, or particle swarm) over the strategy's round trips (1 to 3, scored by the trades) runs its passes as back
        /// tests on script agents (ScriptAgent.exe, logged in to the simulated server with the saved connection), each
        /// with its own inputs; the window's best, 3 round trips (1 when the item minimizes its target), is re-tested on the
        /// window's check days, and both are reported to the optimizer panel's walk-forward table. The particle swarm's
        /// moved particles meet passes already run, whose scores and results the optimizer reuses.
        /// </summary>
        [Theory]
        [InlineData(OptimizationAlgorithm.BruteForce, OptimizeDirection.Maximize)]
        [InlineData(OptimizationAlgorithm.ParticleSwarm, OptimizeDirection.Maximize)]
        [InlineData(OptimizationAlgorithm.BruteForce, OptimizeDirection.Minimize)]
        public void AnOptimizationRunsItsPassesOnScriptAgentsAndReportsItsWindows(OptimizationAlgorithm algorithm, OptimizeDirection direction)
        {
            int best = direction == OptimizeDirection.Maximize ? 3 : 1;
            string strategy = BackTesterTests.CompileStrategy("RoundTrips", StrategySource);
            Action restoreSettings = Tests.ScriptAgent013.AgentRoundTripTests.LogInForAgents(server);
            int[] agentsBefore = Tests.ScriptAgent013.AgentRoundTripTests.RunningAgents();
            bool silent = com.TalnoNor.Trading.util.Utils.IsSilentMode;
            // The run leaves the terminal in the optimization mode (the trade caches keep no fills), as the back tester sets it.
            bool optimizing = com.TalnoNor.Trading.util.Utils.IsOptimizing;
            com.TalnoNor.Trading.util.Utils.IsSilentMode = true;
            System.Windows.Forms.Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            System.Windows.Forms.Control uiThread = new System.Windows.Forms.Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            TalnoNor.Workspaces.Workspace workspace = null;
            App.Panels.ApplicationPanelBase panel = null;
            var optimized = new List<BuilderPanels.BacktestResult>();
            var retested = new List<BuilderPanels.BacktestResult>();
            OptimizationEventHandler2 onOptimized = result => optimized.Add((BuilderPanels.BacktestResult)result);
            OptimizationEventHandler2 onRetested = result => retested.Add((BuilderPanels.BacktestResult)result);
            try
            {
                if (BuilderManager.Instance == null)
                    BuilderManager.Startup();
                if (workspaces.ActiveWorkspace == null)
                {
                    workspaces.AddNewWorkspace();
                    workspace = workspaces.ActiveWorkspace;
                }
                panel = BuilderManager.Instance.CreatePanel("BUILDEROPTIMIZERPANEL", false, false);
                var module = new App.Scripting.CSharpModule(BuilderManager.Instance.Solution);
                Assert.True(module.Load(strategy));
                Charting.AppContext.Instance.BuildMode = RssManagement.BuildMode.Optimization;
                BuilderManager.Instance.Runner.WalkForward.OptimizationCompleted += onOptimized;
                BuilderManager.Instance.Runner.WalkForward.BacktestingCompleted += onRetested;
                var item = new BackTestSettings(null);
                DateTime now = DateTime.UtcNow;
                item.ApplyProperties(null, new ArrayList
                {
                    new ChartStyles.PropertyItem("Range", (int)RangeType.Custom, 3, "property.General"),
                    new ChartStyles.PropertyItem("RangeTime", Tuple.Create(now.AddDays(-7), now), 3, "property.General"),
                    new ChartStyles.PropertyItem("OptAlgoType", (int)algorithm, 185, "property.General"),
                    new ChartStyles.PropertyItem("Optimize", (int)direction, 0, "property.General"),
                    new ChartStyles.PropertyItem("ISPeriod", 1, 0, "property.General"),
                    new ChartStyles.PropertyItem("OSPeriod", 1, 0, "property.General")
                });
                item.Targets = new List<OptTarget> { new OptTarget(Target.Trades, true, 1) };
                // The item's inputs come from the strategy's process (as the agent's runner gives them); the range kept
                // for Rounds is 1 to 3. The optimizer panel shows them, and the run optimizes the panel's inputs.
                item.ActiveProcess = BuilderManager.Instance.Tester.CreateProcess(module, false);
                com.TalnoNor.Trading.controls.InputVarDescriptorOptimizatorSettings rounds = Assert.Single(item.OptimizationSettings);
                rounds.Use = true;
                rounds.Min = 1;
                rounds.Max = 3;
                Charting.AppContext.Instance.SetActiveItem(item);

                // The builder's run, on the program's thread as its run command calls it.
                Charting.AppContext.Instance.RunModule(module);

                Assert.True(BuilderManager.Instance.Runner.IsCompleted, BuilderManager.Instance.Tester.pendingMessage);
                Assert.Same(item, ((BuilderPanels.ObbemexOptimizerPanel)panel).Optimizer.ScriptItem);
                OptimizerItem optimizedInput = Assert.Single(item.OptimizerItems);
                Assert.Equal(3, optimizedInput.Parameter.Max);
                Assert.NotEmpty(optimized);
                Assert.Equal(optimized.Count, retested.Count);
                for (int i = 0; i < optimized.Count; i++)
                {
                    // The window's best is the most round trips (the fewest when minimized), as the passes ran their own
                    // (with the strategy's default every pass makes one): the best pass made its trades, and is re-tested
                    // with its round trips.
                    Assert.Equal(best, Convert.ToInt32(optimized[i].ParameterValues[0]));
                    Assert.Equal(best, Convert.ToInt32(optimized[i].Values[17]));
                    Assert.Equal(Convert.ToDouble(optimized[i].Values[17]), optimized[i].ResultValue, 6);
                    Assert.Equal(optimized[i].ParameterValues[0], retested[i].ParameterValues[0]);
                    // The re-test on the window's check days (the first window's too, at the start of the loaded
                    // history) replays them to the strategy with the best inputs: its round trips.
                    Assert.Equal(best, Convert.ToInt32(retested[i].Values[17]));
                }
                Assert.NotEmpty(Tests.ScriptAgent013.AgentRoundTripTests.RunningAgents().Except(agentsBefore));
            }
            finally
            {
                BuilderManager.Instance.Runner.WalkForward.OptimizationCompleted -= onOptimized;
                BuilderManager.Instance.Runner.WalkForward.BacktestingCompleted -= onRetested;
                com.TalnoNor.Trading.util.Utils.IsSilentMode = silent;
                com.TalnoNor.Trading.util.Utils.IsOptimizing = optimizing;
                Charting.AppContext.Instance.SetActiveItem(null);
                Charting.AppContext.Instance.BuildMode = RssManagement.BuildMode.Default;
                panel?.Dispose();
                if (workspace != null)
                    workspaces.CloseWorkspace(workspace, false);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                Tests.ScriptAgent013.AgentRoundTripTests.EndAgents(agentsBefore);
                restoreSettings();
                TradeHistory.TradeApplication.TradePanel?.Connections.DisconnectAll();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The optimizer panel's results chart: each result the strategy optimizer scores is listed in the panel (the
        /// runner's AddResult, as FinanceOptimizer.ProcessResult hands it on), and the panel's chart draws the results as
        /// its line (the first chart type) of the two columns its axis lists pick, the first result at the plot's left.
        /// </summary>
        [Fact]
        public void TheOptimizerPanelsChartDrawsTheListedResults()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            System.Windows.Forms.Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            System.Windows.Forms.Control uiThread = new System.Windows.Forms.Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            TalnoNor.Workspaces.Workspace workspace = null;
            App.Panels.ApplicationPanelBase panel = null;
            try
            {
                if (BuilderManager.Instance == null)
                    BuilderManager.Startup();
                if (workspaces.ActiveWorkspace == null)
                {
                    workspaces.AddNewWorkspace();
                    workspace = workspaces.ActiveWorkspace;
                }
                panel = BuilderManager.Instance.CreatePanel("BUILDEROPTIMIZERPANEL", false, false);
                var item = new BackTestSettings(null);
                ((BuilderPanels.ObbemexOptimizerPanel)panel).Optimizer.ScriptItem = item;
                BuilderManager.Instance.Runner.Settings = item;
                for (int i = 1; i <= 3; i++)
                {
                    var result = new BuilderPanels.BacktestResult(null);
                    var row = new BuilderPanels.OptimizationRow(result, Charting.AppContext.Instance.GetSettings());
                    // Each column's value of the pass, of the column's type; the values grow from pass to pass.
                    for (int column = 0; column < 41; column++)
                    {
                        var type = row.GetDataType(column);
                        result.Values.Add(type == com.TalnoNor.Trading.util.QuickTableComparingType.Double ? (object)(double)(i * i + column) : type == com.TalnoNor.Trading.util.QuickTableComparingType.Int ? (object)(i + column)
                            : type == com.TalnoNor.Trading.util.QuickTableComparingType.Long ? (object)(long)(i + column) : i.ToString());
                    }
                    result.OptimizationResult = row;
                    BuilderManager.Instance.Runner.AddResult(result);
                }
                panel.RecalculateTotal();

                var chart = Find<AdvancedCharts.AdvancedObbemexOptimizerChart>(panel);
                Assert.True(chart.HasCorrectData);
                int red = 0, left = int.MaxValue;
                using (System.Drawing.Bitmap bitmap = chart.ToBitmap(new System.Drawing.Size(600, 300)))
                {
                    for (int x = 0; x < bitmap.Width; x++)
                        for (int y = 0; y < bitmap.Height; y++)
                            if (bitmap.GetPixel(x, y).ToArgb() == System.Drawing.Color.Red.ToArgb())
                            {
                                red++;
                                left = Math.Min(left, x);
                            }
                }
                Assert.True(red > 0, "the results' line is not drawn");
                // The first pass's point stands at the plot's left, not shifted toward its right edge.
                Assert.True(left < 600 / 3, "the results' line starts at x " + left);
            }
            finally
            {
                BuilderManager.Instance.Runner.Settings = null;
                panel?.Dispose();
                if (workspace != null)
                    workspaces.CloseWorkspace(workspace, false);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static T Find<T>(System.Windows.Forms.Control parent) where T : System.Windows.Forms.Control
        {
            foreach (System.Windows.Forms.Control child in parent.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        // Makes its round trips from the tenth bar on: buys 1 at market every tenth bar and closes that position five
        // bars later, as many times as its input asks.
        private const string StrategySource = @"
using App.Messages;
using Runtime.Script;
using ScriptRuntime.Script;
using TradeHistory;

public class RoundTrips : NETStrategy
{
    [InputParameter(InputType.Integer, ""Round trips"", 0)]
    [SimpleNumeric(1, 10)]
    public int Rounds = 1;

    private int bars;

    public void Init()
    {
    }

    public void Update(TickStatus status)
    {
        if (status != TickStatus.IsBar)
            return;
        DataCache2 cache = ScriptCache.DataCache;
        bars++;
        if (bars / 10 > Rounds)
            return;
        if (bars % 10 == 5 && bars > 10)
        {
            var trades = ((Indicators.CustomColumnFactory)ScriptCache.Indicator).TradeMessages;
            OrderDetailsMessage close = new OrderDetailsMessage();
            close.Account = cache.GetCurrentUser().Account;
            close.Comment = trades[trades.Count - 1].PositionID;
            cache.SendClosePosition(close);
        }
        if (bars % 10 != 0 || bars / 10 > Rounds)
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
    }
}
