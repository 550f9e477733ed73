namespace Charting
{
    /// <summary>
    /// Whether a series' quotes are history replayed rather than live: the chart panel passes it to its time-and-sales
    /// loader. Every quote cache of this program is a live one (none replays history), so false.
    /// </summary>
    public static class QuoteCacheHistoryNames
    {
        public static bool IsHistorical(this TradeHistory.QuoteCache cache)
        {
            return false;
        }
    }
}
