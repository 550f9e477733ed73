namespace Trading.Orders
{
    public partial class CachedInstrument
    {
        /// <summary>The session's instruments come from more than one connection (the trade manager aggregates their caches).</summary>
        public static bool IsAggregatedProvider()
        {
            var manager = TradeHistory.TradeApplication.Instance?.TradeManager;
            return manager != null && manager.DataCaches.Count > 1;
        }
    }
}
