using TradeHistory;

namespace AppHost
{
    /// <summary>
    /// The quote streams the charts subscribe an instrument for, under the charts' names
    /// (values of TradeHistory.SubscriptionFlags): the last quote and the market depth.
    /// </summary>
    public static class HistoryType
    {
        public const SubscriptionFlags LastQuote = SubscriptionFlags.Quote;
        public const SubscriptionFlags Level2 = SubscriptionFlags.Level2;
    }
}
