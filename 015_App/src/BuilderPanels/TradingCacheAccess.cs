namespace BuilderPanels
{
    /// <summary>The back tester's trade source reads a data cache's order book by the strategy's account.</summary>
    internal static class TradingCacheAccess
    {
        /// <summary>The cache's order book (DataCache2.GetOrders()) read by account.</summary>
        internal static Core2.TradingCache GetTradingCache(this TradeHistory.DataCache2 cache)
        {
            return new Core2.TradingCache(cache != null ? cache.OpenOrdersCache : null);
        }
    }
}
