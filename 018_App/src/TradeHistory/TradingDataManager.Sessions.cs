using System.Linq;

namespace TradeHistory
{
    /// <summary>
    /// The data caches as the reconnect manager (015 Reconnection) reaches them: one account session
    /// a connection, found by the connection's route; Reset clears them before the login is redone.
    /// </summary>
    public partial class TradingDataManager
    {
        public DataCache2 FindByAccount(string routeName)
        {
            return this.dataCaches.Values.FirstOrDefault((DataCache2 cache) => cache.RouteName == routeName);
        }
    }
}
