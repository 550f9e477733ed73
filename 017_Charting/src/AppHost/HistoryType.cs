using TradeHistory;

namespace AppHost
{
    /// <summary>
    /// The quote streams the charts subscribe an instrument for, under the charts' names
    /// (values of TradeHistory.SubscriptionFlags): the last quote and the market depth, and the
    /// streams of trade and of quote history.
    /// </summary>
    public static class HistoryType
    {
        public const SubscriptionFlags LastQuote = SubscriptionFlags.Quote;
        public const SubscriptionFlags Level2 = SubscriptionFlags.Level2;

        /// <summary>
        /// The streams a chart's series follows: the trades for a chart of trade history (history
        /// type 4), the quotes for any other.
        /// </summary>
        public const SubscriptionFlags Session = SubscriptionFlags.Trades;
        public const SubscriptionFlags Regular = SubscriptionFlags.Quotes;
    }
}
