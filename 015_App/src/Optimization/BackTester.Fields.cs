using System.Collections.Generic;
using ScriptProcess = ProjectModel.ErrorReporter;

namespace Optimization
{
    internal partial class BackTester
    {
        /// <summary>The script process under test (CreateProcess's result; null between runs).</summary>
        private ScriptProcess currentProcess;

        /// <summary>The module of the script under test.</summary>
        private App.Scripting.ProjectModule currentModule;

        /// <summary>The strategy item whose results the run collects.</summary>
        private StrategyItem currentItem;

        /// <summary>The chart data attached to the run (cleared when it ends).</summary>
        private List<CashItem> attachedCharts;

        /// <summary>The terminal's context the tester registers its connection and caches with.</summary>
        private TerminalCore.ApplicationContext appContext;

        /// <summary>The tester's own connection (the TESTER route).</summary>
        private Strategy.TestConnection testConnection;

        /// <summary>The data caches of the run: the TESTER route's (appContext.Caches.GetDataCache), the one the tester
        /// works on (the same cache) and the tested instrument's own vendor's (its source of history).</summary>
        private TradeHistory.DataCache2 testerDataCache;

        private TradeHistory.DataCache2 testerCache;

        private TradeHistory.DataCache2 sourceCache;
    }
}
