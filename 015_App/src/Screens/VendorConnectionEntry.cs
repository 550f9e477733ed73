using System.Security;
using TradeHistory;

namespace Screens
{
    /// <summary>
    /// One trade connection of the session (a data cache of the trading data manager), as the change-password window
    /// walks them: its id (the route name the cache is keyed by), whether it logs in again by itself (the terminal's
    /// auto reconnect), the server kind, and the password it logs in with.
    /// </summary>
    public class VendorConnectionEntry
    {
        private readonly DataCache2 cache;
        private readonly int connectionCount;

        public VendorConnectionEntry(DataCache2 cache, int connectionCount)
        {
            this.cache = cache;
            this.connectionCount = connectionCount;
        }

        public string GetId()
        {
            return cache?.RouteName;
        }

        public TradeServerType GetTradeServerType()
        {
            return connectionCount > 1 ? TradeServerType.Multi : TradeServerType.Single;
        }

        public void SetPasswordSecure(SecureString password)
        {
            cache?.LoginInfo?.SetPassword(password == null ? null : SecureStringHelper.ToUnsecureString(password));
        }
    }
}
