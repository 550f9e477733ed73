namespace Core2
{
    /// <summary>The local history store of the session's connection (its binary history database).</summary>
    public static class __ndedc5a2273d8f4a8068139f1
    {
        public static HistoryLoading.IHistoryLoader __n512f9b27a7439f3bfa36efd1()
        {
            return TradeHistory.ConnectionManager.CacheStore;
        }
    }
}
