using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace Performance
{
    /// <summary>
    /// What a run of a strategy leaves to look at, whether it is running on an account, a back-test in progress
    /// (App.Panels.BacktestContext) or a stored back-test result (BuilderPanels.BacktestResult): its account,
    /// its statistics report, the trades, closed positions and order-book history it produced, and the events
    /// by which the builder's result panels follow it while it runs.
    /// </summary>
    public interface IPerformItems
    {
        /// <summary>The account the run trades on (null for a stored result that has none).</summary>
        Account AccountValueProperty { get; }

        StatisticReport Report { get; }

        /// <summary>Whether the run is a back-test whose bars are drawn on the back-tester's chart.</summary>
        bool VisualizeBacktesting { get; }

        List<TradeMessage> TradeMessages { get; }

        List<ClosedPosition> ClosedPositions { get; }

        List<OrderHistory> OrderBookMessages { get; }

        /// <summary>The optimizer's row for this run, when the run is one pass of an optimization.</summary>
        object OptimizationResult { get; set; }

        event TradeMessageEventHandler TradeMessageEvent;

        event ClosedPositionEventHandler ClosedPositionEvent;

        event PositionClosedDelegate PositionClosed;
    }
}
