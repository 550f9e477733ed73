using System;
using com.TalnoNor.Trading.commons.cache.Algorithm.HighLow;

namespace App.HighLowList
{
    /// <summary>
    /// One entry of the high / low list the high-low algorithm sends: the instrument (symbol, instrument id,
    /// tradable id on a quote route, symbol id on a route, exchange and market), what happened (a new high or
    /// low, or a retest of one), the last price with its change and change in percent, the volume and the
    /// time, and whether it is a monthly (rather than daily) high or low. Plain data: the list panel filters
    /// and shows it, HighLowItem is its table row.
    /// </summary>
    public class HighLowData
    {
        public string Symbol { get; set; }
        public string InstrumentId { get; set; }
        public long TradableId { get; set; }
        public int QuoteRouteId { get; set; }
        public long SymbolId { get; set; }
        public int RouteId { get; set; }
        public string Exchange { get; set; }
        public string ExchangeName { get; set; }
        public string Market { get; set; }
        public HighLowEventType EventType { get; set; }
        public double Last { get; set; }
        public double Change { get; set; }
        public double ChangePercentage { get; set; }
        public double Volume { get; set; }
        public DateTime Time { get; set; }
        public bool Monthly { get; set; }

        /// <summary>The exchange's name as the table shows it (the code when no name came).</summary>
        public string GetExchangeName() => string.IsNullOrEmpty(ExchangeName) ? Exchange : ExchangeName;

    }
}
