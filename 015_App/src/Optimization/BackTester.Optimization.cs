using BacktestResultFile = BuilderPanels.BacktestResult;
using OptimizationTask = Optimization.FinanceOptimizer;
using System;
using System.Xml;
using System.IO;
using System.Linq;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Runtime.Script;
using Runtime.Shared;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using LorbeVik.Cache.Routes;
using LorbeVik.Cache.Instruments;
using App.Grid;
using App.Trading.Ui;
using AppPaths;
using BarData = Charting3;
using BrokerModels;
using BrokerResponses;
using DebugVisualization;
using ScriptHistory;
using Statistics;
using ScriptRuntime;
using Projects;
using Debugging;
using Scripting;
using Algorithms;
using Messages;
using TradingGateway;
using LargeData;
using Caching;
using Storage;
using ScriptModule = App.Scripting.ProjectModule;
using ProjectModule = App.Scripting.ProjectModule;
using CSharpModule = App.Scripting.CSharpModule;
using TesterHost = Builder.BuilderManager;
using StrategyItem = Builder.BackTestSettings;
using TradingStrategy = Indicators.CustomColumnFactory;
using ScriptInstance = Indicators.ScriptIndicator;
using ScriptProcess = ProjectModel.ErrorReporter;
using CashItem = Charting3.ChartHost;
using CashItemWindow = Statistics.CashItemWindow;
using QuoteCache = TradeHistory.QuoteCache;
using CacheManager = TradeHistory.TradingDataManager;
using IEmulatorHost = TradingGateway.IEmulatorAware;
using TradeServerEmulator = App.IxmevoHistory.EmulatorHandle;
using ExecutionMode = ProjectModel.WatchKind;
using TestConnection = Connections.VendorConnection;
using ConnectionState = Connections.ConnectionState;
using IVendor = Connections.TradeSession;
using IVendorChannel = Connections.ConnectionEndpoint;
using ServerConnection = Connections.ConnectionEndpoint;
using TestDataRequest = App.IxmevoHistory.Query;
using UpdateSettingsRequest = App.IxmevoHistory.VendorOptionsMessage;
using TestSettingsRequest = App.IxmevoHistory.ServerPropsMessage;
using ConnectMessage = App.IxmevoHistory.ConnectMessage;
using EmulationClock = App.IxmevoHistory.EmulationClock;
using StopTestingRequest = App.IxmevoHistory.StopTestingRequest;
using QuotePack = Charting.QuoteSnapshot;
using AssetMessage = App.Alerts.AssetTypeMessage;
using TesterWorkspace = Charting.AppContext;
using LoadResult = ProjectModel.ConnectionMode;
using DocumentVariantTwo = BuilderPanels.BuilderBackTesterPanel;
using IMainChart = Charting.IChartHost;
using ScriptPhase = Indicators.ScriptPhase;
using BreakpointInfo = ProjectModel.CodeLocation;
using DataSnapshotProvider = ProjectModel.MethodLookupHandler;
using ProjectHost = App.Scripting.Solution;
using ScriptContext = ScriptEngine.ScriptContext;
using IChartIndicator = Indicators.IScriptItem;
using ProjectEventHandler = App.Scripting.NotifyEventHandler;
using ProjectEventArgs = App.Scripting.ModuleEventArgs;
using ParameterUpdate = ProjectWizard.OptimizerItem;
using IStrategyResult = Indicators.IScriptRuntime;

namespace Optimization
{
    using Localization = global::Localization.Localizer;
    internal delegate void OptimizerPassHandler(OptimizationRunner optimizer, OptimizationProgressEventArgs e);

    /// <summary>A result of an optimization epoch or of a back test (the result file of the run).</summary>
    internal delegate void OptimizationEventHandler2(IStrategyResult result);

    /// <summary>
    /// The autonomous optimization of the back tester: the optimizer and the walk-forward runner,
    /// the check of the optimized parameters, the algorithm built from the item's settings and
    /// the passes it drives.
    /// </summary>
    internal partial class BackTester
    {
        private OptimizationRunner optimizer;
        private WalkForwardTester walkForward;
        private OptimizerPassHandler OptimizationStateChanged;
        internal event OptimizerPassHandler OptimizationStateUpdated
        {
            add
            {
                OptimizerPassHandler a = OptimizationStateChanged;
                OptimizerPassHandler b;
                do
                {
                    b = a;
                    OptimizerPassHandler c = (OptimizerPassHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref OptimizationStateChanged, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                OptimizerPassHandler a = OptimizationStateChanged;
                OptimizerPassHandler b;
                do
                {
                    b = a;
                    OptimizerPassHandler c = (OptimizerPassHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref OptimizationStateChanged, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        partial void CreateOptimizer()
        {
            optimizer = new OptimizationRunner(this);
            walkForward = new WalkForwardTester(this);
        }
        partial void DisposeOptimizer()
        {
            if (optimizer != null)
            {
                optimizer.Dispose();
                optimizer = null;
            }
        }
        partial void SetTaskStrategy(TradingStrategy strat)
        {
            ((OptimizationTask)(object)Optimizer.Algorithm.Scale).Strategy = strat;
        }
        partial void ValidateOptimization(StrategyItem item, ref bool isValid)
        {
            isValid = this.ValidateOptimizationParameters(item);
        }
        partial void PrepareOptimization(StrategyItem item, TradingStrategy testUnitStrategy, ref object algorithm)
        {
            Algorithms.IDataSeriesSource optAlgo;
            OptimizationTask obsInt = new OptimizationTask(testUnitStrategy);
            obsInt.Tester = this;
            obsInt.Targets = item.Targets;
            obsInt.SetInstrumentIds(item.InstrumentIds.ToArray());
            obsInt.IsBacktest = true;
            List<OptimizationParameter2> pvs = new List<OptimizationParameter2>();
            foreach (ParameterUpdate paramUpdValue in item.OptimizerItems)
            {
                if (paramUpdValue.Enabled)
                {
                    pvs.Add(paramUpdValue.Parameter);
                }
            }
            obsInt.SetParameters(pvs.ToArray());
            // Algorithm type 0 is sized by PopulationSize, every other type by
            // SampleSize.
            optAlgo = Algorithms.OptimizerBase.CreateAlgorithm((int)item.AlgorithmType, ((int)item.AlgorithmType == 0) ? item.PopulationSize : item.SampleSize, obsInt);
            Hashtable algoParams = item.GetOptimizationParameters();
            // MaxIterations overrides any "Maximum of iterations" value in the
            // stored settings.
            algoParams["Maximum of iterations"] = item.MaxIterations;
            optAlgo.Values = algoParams;
            totalIterations = CalculateIterations(item, obsInt);
            algorithm = optAlgo;
        }
        partial void StartOptimization(object algorithm, CashItemWindow testData, StrategyItem item, bool isSaveResult, ref bool isOk)
        {
            Algorithms.IDataSeriesSource optAlgo = (Algorithms.IDataSeriesSource)algorithm;
            if (isSaveResult)
            {
                isOk = this.RunWalkForward(optAlgo, testData, item);
            }
            else
            {
                isOk = this.RunOptimization(optAlgo, testData);
            }
        }
        /// <summary>
        /// Records one finished pass. The result is stored and the per-pass event raised even
        /// without an algorithm; logging and progress need the algorithm's iteration. Without
        /// currentItem, which is cleared when RunTest(StrategyItem, ScriptModule) returns, the
        /// result is dropped.
        /// </summary>
        internal void ReportOptimizationResult(TradingStrategy strat)
        {
            if (currentItem == null)
            {
                return;
            }
            ITableItem a = (ITableItem)(object)strat.OptimizationResult;
            currentItem.ResultList.Add(a);
            RaiseOneEpochOptimize(currentItem, strat);
            if (Optimizer.Algorithm == null)
            {
                return;
            }
            int b = Optimizer.Algorithm.Scale.Iteration;
            string c = null;
            string d = null;
            // The remaining time extrapolates the elapsed time linearly. Iteration 25 of 100 after
            // 10 minutes is 25 %, so (100 - 25) * 10 / 25 = 30 minutes remain. At 0 % no estimate
            // is produced.
            double e = (double)b / (double)totalIterations * 100;
            DateTime f = Utils.ServerTime;
            BackTestingProgressInfo g;
            if (e != 0)
            {
                long i = (f - startTime).Ticks;
                c = Utils.FormatTimeSpan(new TimeSpan((long)((100 - e) * i / e)), TimePeriodsStringFormat.SHORT_ALL_PERIODS);
            }
            d = Utils.FormatTimeSpan(f - startTime, TimePeriodsStringFormat.SHORT_ALL_PERIODS);
            TesterHost.Instance.BuilderSettings.Log(Charting.Localization2.Translate("builder.Tester.Optimization. Iteration:") + " " + b + "/" +
                totalIterations + ". " + Charting.Localization2.Translate("builder.Processing time") + ": " + d +
                ". " + Charting.Localization2.Translate("builder.Estimated time") + ": " + c);
            g = new BackTestingProgressInfo((int)e);
            g.OptimizationCurrentIteration = b.ToString();
            g.OptimizationTotalIteration = totalIterations.ToString();
            g.OptimizationProcessingTime = d;
            g.OptimizationEstimatedTime = c;
            RaiseProgress(g);
        }
        internal OptimizationRunner Optimizer
        {
            get
            {
                return optimizer;
            }
        }
        /// <summary>
        /// Progress is reported as 0 of totalIterations before the run and as totalIterations of
        /// totalIterations after it, whatever was reached. Any failure or abort resets progress and
        /// completes the test.
        /// </summary>
        internal bool RunOptimization(Algorithms.IDataSeriesSource algo, CashItemWindow td)
        {
            try
            {
                TesterHost.Instance.BuilderSettings.Log(Charting.Localization2.Translate("builder.Tester.Optimization started..."));
                RaiseProgress(new BackTestingProgressInfo(0) { OptimizationCurrentIteration = "0", OptimizationTotalIteration = totalIterations.ToString() });
                optimizationStartTicks = Utils.ServerTime.Ticks;
                bool isOk = optimizer.TryStartOptimization(algo, td);
                TesterHost.Instance.BuilderSettings.Log(Charting.Localization2.Translate("builder.Tester.Optimization finished.") + " " +
                    Charting.Localization2.Translate("builder.Processing time") + ": " +
                    Utils.FormatTimeSpan(Utils.ServerTime - startTime, TimePeriodsStringFormat.SHORT_ALL_PERIODS));
                RaiseProgress(new BackTestingProgressInfo(0) { OptimizationCurrentIteration = totalIterations.ToString(), OptimizationTotalIteration = totalIterations.ToString() });
                return isOk;
            }
            catch (ThreadAbortException)
            {
                this.AbortOptimization();
                return false;
            }
            catch (Exception tx)
            {
                ShowMessage(Charting.Localization2.Translate("builder.Tester.Error during the optimization!"), PlacementInfo.ErrorCaption());
                Utils.LogException("Error {0} during the optimization!", new object[] { tx.Message });
                this.AbortOptimization();
                return false;
            }
        }
        internal void RaiseOptimizationStateChanged(OptimizationProgressEventArgs oea)
        {
            if (OptimizationStateChanged != null)
            {
                OptimizationStateChanged(optimizer, oea);
            }
        }
        /// <summary>
        /// An enabled parameter with Min above Max fails at once, naming the parameter. With none
        /// enabled, the message depends on whether any parameters exist.
        /// </summary>
        internal bool ValidateOptimizationParameters(StrategyItem item)
        {
            bool isEnabled = false;
            for (int i = 0; i < item.OptimizerItems.Count; i++)
            {
                ParameterUpdate paramUpdate = item.OptimizerItems[i];
                var p = paramUpdate.Parameter;
                if (paramUpdate.Enabled && p.Min > p.Max)
                {
                    string msg = string.Format("{0} (\"{1}\")", Charting.Localization2.Translate("optimizator.invalidbounds"), p.DisplayName);
                    ShowMessage(msg, PlacementInfo.WarningCaption());
                    return false;
                }
                isEnabled = isEnabled || paramUpdate.Enabled;
            }
            if (!isEnabled)
            {
                if (item.OptimizerItems.Count > 0)
                {
                    ShowMessage(Charting.Localization2.Translate("optimizator.noparameterschecked"), PlacementInfo.WarningCaption());
                }
                else
                {
                    ShowMessage(Charting.Localization2.Translate("optimizator.noparameters"), PlacementInfo.WarningCaption());
                }
                return false;
            }
            int totalPeriod = 0;
            foreach (OptTarget bound in item.Targets)
            {
                // Weights are summed by absolute value, so +2 and -2 give 4 and pass. A non-empty
                // target list fails only when no used target has a nonzero weight, and an empty
                // list passes.
                if (bound.show) totalPeriod += Math.Abs(bound.position);
            }
            if (item.Targets.Count > 0 && totalPeriod == 0)
            {
                ShowMessage(Charting.Localization2.Translate("optimizator.noTargetParameters"), PlacementInfo.WarningCaption());
                return false;
            }
            return true;
        }
        /// <summary>
        /// Expected pass count, used for progress. Genetic gives MaxIterations * Generations, or
        /// MaxIterations * (Generations - 1) + 1 with KeepElite; with 20 and 10 that is 200 or 181.
        /// Random uses the plain product and brute force counts the grid combinations. Any other
        /// algorithm gives 0.
        /// </summary>
        internal static int CalculateIterations(StrategyItem item, OptimizationTask task)
        {
            if (item.AlgorithmType == OptimizationAlgorithm.Genetic)
            {
                if (!item.KeepElite)
                {
                    return item.MaxIterations * item.GetPopulationSize();
                }
                return item.MaxIterations * (item.GetPopulationSize() - 1) + 1;
            }
            if (item.AlgorithmType == OptimizationAlgorithm.BruteForce)
            {
                return Algorithms.OptimizerBase.
                    CountGridPoints(task.VariableCount,
                        task.LowerBounds, task.UpperBounds,
                        task.IntegerVariables);
            }
            if (item.AlgorithmType == OptimizationAlgorithm.ParticleSwarm)
            {
                return item.MaxIterations * item.GetPopulationSize();
            }
            return 0;
        }
        internal WalkForwardTester WalkForward
        {
            get
            {
                return walkForward;
            }
        }
        /// <summary>
        /// isWalkForward stays set for the whole run, so RunTest skips the trading reset between
        /// periods. AbortOptimization in finally always runs, on success too, and clears the flag
        /// again through CompleteTest.
        /// </summary>
        internal bool RunWalkForward(Algorithms.IDataSeriesSource algo, CashItemWindow td, StrategyItem item)
        {
            try
            {
                TesterHost.Instance.BuilderSettings.Log(Charting.Localization2.Translate("builder.Tester.Walk Forward testing started..."));
                isWalkForward = true;
                List<WalkForwardPeriod> periods = WalkForwardTester.BuildPeriods(td, item);
                if (periods.Count == 0)
                {
                    ShowMessage(Charting.Localization2.Translate("optimizer.noperiods"), PlacementInfo.ErrorCaption());
                    return false;
                }
                // GetOptimizationElapsedTicks measures from here, after the periods are built.
                optimizationStartTicks = Utils.ServerTime.Ticks;
                bool isOk = this.walkForward.RunWalkForward(algo, td, periods);
                TesterHost.Instance.BuilderSettings.Log(Charting.Localization2.Translate("builder.Tester.Walk Forward testing finished."));
                if (!isOk)
                {
                    ShowMessage(Charting.Localization2.Translate("optimizer.noperiods"), PlacementInfo.ErrorCaption());
                }
                return isOk;
            }
            catch (ThreadAbortException)
            {
                return false;
            }
            catch (Exception tx)
            {
                ShowMessage("Error during the Walk Forward testing!", PlacementInfo.ErrorCaption());
                Utils.LogException("Error {0} during the Walk Forward testing!", new object[] { tx.Message });
                return false;
            }
            finally
            {
                AbortOptimization();
            }
        }
        /// <summary>
        /// Measured from the last start of RunOptimization or RunWalkForward.
        /// </summary>
        internal long GetOptimizationElapsedTicks()
        {
            return Utils.ServerTime.Ticks - optimizationStartTicks;
        }
    }
}
