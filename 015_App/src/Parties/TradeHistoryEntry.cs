using Charting3;

namespace Parties
{
    /// <summary>A trade record of a history answer (a tick record, as the quote ticks are).</summary>
    public class TradeHistoryEntry : QuoteHistoryEntry
    {
        public TradeHistoryEntry(BaseInterval interval)
            : base(interval)
        {
        }

        /// <summary>The trade's data.</summary>
        public Models.TradeData ToTradeData()
        {
            return new Models.TradeData(this);
        }
    }
}
