using System;
using com.TalnoNor.Trading.util;
using TradingStrategy = Indicators.CustomColumnFactory;
using CashItemWindow = Statistics.CashItemWindow;

namespace Optimization
{
    /// <summary>
    /// The passes of an autonomous optimization and of a walk-forward run (OptimizationRunner, WalkForwardTester): the
    /// strategy copy the passes run on, the end of the optimization, the end of a walk-forward re-test, the results of
    /// the item and the trading days of a window.
    /// </summary>
    internal partial class BackTester
    {
        /// <summary>The strategy instance the optimization's passes run on (TryPrepare builds it).</summary>
        internal TradingStrategy AlgorithmCopy { get; private set; }

        /// <summary>The results of the item under optimization (null between runs).</summary>
        internal System.Collections.Generic.List<ITableItem> ResultList
        {
            get { return currentItem != null ? currentItem.ResultList : null; }
        }

        /// <summary>
        /// Takes the optimization's window and builds the copy of the strategy its passes run on, with the strategy's
        /// settings and input values (RecreateStrategy). False when the window holds no history.
        /// </summary>
        internal bool TryPrepare(Indicators.IScriptRuntime strategy, CashItemWindow data, bool isOptimize)
        {
            if (data == null || data.Items.Count == 0 || !(strategy is TradingStrategy))
            {
                return false;
            }
            testData = data;
            AlgorithmCopy = isOptimize ? RecreateStrategy((TradingStrategy)strategy) : (TradingStrategy)strategy;
            currentProcess = AlgorithmCopy;
            return AlgorithmCopy != null;
        }

        /// <summary>
        /// Ends a walk-forward re-test: RunTest of a pass only requests the window's quotes and leaves the strategy off its
        /// bars, so the strategy, with the inputs set for it, joins its bars and the quotes are replayed to it as a back
        /// test; the tester no longer counts it as running, and the window's history stays for the next period.
        /// </summary>
        internal void FinishBacktest(bool isOptimize)
        {
            if (dataRequest != null && dataRequest.getQuotesCount() > 0)
            {
                TradingStrategy strategy = CurrentTestStrategy;
                if (strategy != null && strategy.Parent != null && !strategy.Parent.ContainsIndicator(strategy))
                {
                    strategy.Parent.AddIndicator(strategy);
                }
                StartTestRun(false);
            }
            isTestRunning = false;
        }

        /// <summary>The weekdays from the window's start to its end (as Utils.GetStartDateBackByTradingDays counts them).</summary>
        internal int CountTradingDays(CashItemWindow data)
        {
            int days = 0;
            for (DateTime day = data.StartTime.Date; day < data.EndTime; day = day.AddDays(1))
            {
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)
                {
                    days++;
                }
            }
            return days;
        }
    }
}
