using System.Collections.Generic;

namespace Reconnection
{
    partial class ReconnectManager
    {
        private Dictionary<Connections.VendorConnection, ReconnectState> statesByConnection;

        /// <summary>The account sessions (the data caches) reset before a connection logs in again.</summary>
        private TradeHistory.TradingDataManager sessions;
    }
}
