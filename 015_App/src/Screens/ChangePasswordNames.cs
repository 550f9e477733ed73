using TradeHistory;

namespace Screens
{
    /// <summary>The names the change-password window calls on a connection's data cache and on the application.</summary>
    internal static class ChangePasswordNames
    {
        extension(DataCache2 cache)
        {
            /// <summary>The trade server this cache is connected to.</summary>
            public TradeServerInfo GetTradeServerByID() => new TradeServerInfo(cache);

            /// <summary>The password the connection logged in with.</summary>
            public SessionPasswordStore GetAccountManager() => new SessionPasswordStore(cache);
        }

        extension(Charting.AppContext context)
        {
            /// <summary>The session's trade connections (the trading data manager's data caches).</summary>
            public VendorConnectionManager GetVendorConnectionManager() => new VendorConnectionManager(TradeApplication.Instance.TradeManager);

            /// <summary>The current connection; null while the terminal has no connection list.</summary>
            public CurrentConnection GetCurrentConnection()
            {
                var list = TradeApplication.Instance.Connections;
                return list == null ? null : new CurrentConnection(list.ActiveConnections);
            }
        }
    }
}
