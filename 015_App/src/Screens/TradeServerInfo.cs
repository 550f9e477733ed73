using TradeHistory;

namespace Screens
{
    /// <summary>
    /// The trade server a data cache is connected to, as the change-password window asks it: whether it is the main
    /// one (the trading data manager's own cache; the others are the further servers of a multi-server login).
    /// </summary>
    public class TradeServerInfo
    {
        private readonly DataCache2 cache;

        public TradeServerInfo(DataCache2 cache)
        {
            this.cache = cache;
        }

        public bool IsMainServer()
        {
            DataCache2 main = TradeApplication.Instance.TradeManager?.DCache;
            return main == null || ReferenceEquals(main, cache);
        }
    }
}
