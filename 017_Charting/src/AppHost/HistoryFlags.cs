using TradeHistory;

namespace AppHost
{
    /// <summary>
    /// How the charts' subscriptions are made, under the charts' names (values of
    /// TradeHistory.SubscriptionSource): None is the default, Request one the chart asked for itself.
    /// </summary>
    public static class HistoryFlags
    {
        public const SubscriptionSource None = SubscriptionSource.Default;
        public const SubscriptionSource Request = SubscriptionSource.Request;
    }
}
