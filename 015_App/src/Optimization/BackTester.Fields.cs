using System.Collections.Generic;
using ScriptProcess = ProjectModel.ErrorReporter;
using StrategyItem = Builder.BackTestSettings;
using CashItem = Charting3.ChartHost;
using TestConnection = Connections.VendorConnection;

namespace Optimization
{
    internal partial class BackTester
    {
        /// <summary>The script process under test (CreateProcess's result; null between runs).</summary>
        private ScriptProcess currentProcess;

        /// <summary>The module of the script under test.</summary>
        private App.Scripting.ProjectModule currentModule;

        /// <summary>The module of the script under test while a test of settings runs (RunTest(item, module)).</summary>
        internal App.Scripting.ProjectModule TestedModule
        {
            get { return currentModule; }
        }

        /// <summary>The strategy item whose results the run collects.</summary>
        private StrategyItem currentItem;

        /// <summary>The chart data attached to the run (cleared when it ends).</summary>
        private List<CashItem> attachedCharts;

        /// <summary>The tester's application (TradeApplication.TradePanel): its connections and caches are the tester's own.</summary>
        private TradeHistory.TesterConfigurator appContext;

        /// <summary>The tester's own connection (the TESTER route).</summary>
        private TestConnection testConnection;

        /// <summary>The data caches of the run: the TESTER route's (appContext.Caches.GetDataCache), the one the tester
        /// works on (the same cache) and the tested instrument's own vendor's (its source of history).</summary>
        private TradeHistory.DataCache2 testerDataCache;

        private TradeHistory.DataCache2 testerCache;

        private TradeHistory.DataCache2 sourceCache;

        /// <summary>The TESTER route's quote cache (appContext.Caches.GetQuoteCache): the replayed quotes and the strategy's bars.</summary>
        private TradeHistory.QuoteCache testerQuoteCache;

        /// <summary>The tester connection's vendor (the simulated trade server's facade), set by GetTestSettings.</summary>
        private Connections.TradeSession vendor;

        /// <summary>The strategy's module for an autonomous optimization: each pass builds a new instance from it (RecreateStrategy).</summary>
        private ProjectModel.ProjectEntry optimizationModule;

        /// <summary>The builder's settings the tester applies to its connection.</summary>
        private BuilderSettings builderSettings;

        /// <summary>The history request of the run (SendTestDataRequest): its probe replays the quotes.</summary>
        private App.IxmevoHistory.Query dataRequest;

        private System.Action<Indicators.ScriptIndicator> indicatorLoaded;

        private EpochOptimizedHandler OneEpochOptimize;
        private QuoteProcessedHandler OnQuoteProcessed;
        private OptimizationStartingHandler OnOptimizationStarted;
        private AnimationHandler OnAnimationStarted;
        private DebugStartHandler StartDebugEvent;
        private OptimizationStoppedHandler OptimizationStopped;
        private LoadingProgressHandler LoadingHistoryProgress;
    }
}
