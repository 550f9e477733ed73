/*
 * Declares a delegate that returns a SymbolInfo, a string containment test, and the runtime
 * surface a script sees. That surface holds its instrument, period, account, parent chart, report
 * and mode, counters of quotes and bars, and an optimization result. Four event and list pairs
 * expose print messages, trade messages, closed positions and order-book history both as events
 * and as kept lists.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using TradeHistory;
using Charting;

namespace Indicators
{
    public delegate SymbolInfo ScriptResultProvider();

    public interface IStringMatcher
    {
        bool Contains(string obj);
    }

    public interface IScriptRuntime
    {
        LorbeVik.Cache.Instruments.InstrumentDescription InstrumentDescription { get; set; }
        bool VisualizeBacktesting { get; }

        int Period { get; }

        com.TalnoNor.Trading.cache.Account AccountValueProperty { get; }

        Charting3.ChartHost Parent { get; set; }

        com.TalnoNor.Trading.util.StatisticReport Report { get; set; }

        ProjectModel.WatchKind RuntimeMode { get; set; }

        int QuotesProcessed { get; set; }

        /// <summary>
        /// QuotesIncomed has only a getter, while callers can set QuotesProcessed and
        /// BarsProcessed.
        /// </summary>
        int QuotesIncomed { get; }

        int BarsProcessed { get; set; }

        object OptimizationResult { get; set; }

        event PrintEventHandler PrintEvent;

        List<ScriptMessage> PrintMessages { get; }

        event TradeMessageEventHandler TradeMessageEvent;

        List<com.TalnoNor.Trading.message.TradeMessage> TradeMessages { get; }

        event ClosedPositionEventHandler ClosedPositionEvent;

        List<com.TalnoNor.Trading.cache.ClosedPosition> ClosedPositions { get; }

        event OrderBookEventHandler OrderBookMessageEvent;

        List<com.TalnoNor.Trading.cache.OrderHistory> OrderBookMessages { get; }

    }
}
