using Charting3;

namespace Parties
{
    /// <summary>A tick record of a history answer (a bid/ask quote; trades are ticks too).</summary>
    public class QuoteHistoryEntry : HistoryEntry
    {
        public QuoteHistoryEntry(BaseInterval interval)
            : base(interval)
        {
        }

        /// <summary>The quote's data.</summary>
        public Models.QuoteData ToQuoteData()
        {
            return new Models.QuoteData(this);
        }
    }
}
