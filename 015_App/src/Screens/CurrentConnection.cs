using System.Collections.Generic;

namespace Screens
{
    /// <summary>
    /// The terminal's current connection as the change-password dialog opens on it: its trading accounts are the active
    /// vendor connections (TradeApplication's connection list), the first of which the dialog takes.
    /// </summary>
    public class CurrentConnection
    {
        public List<Connections.VendorConnection> TradingAccounts { get; }

        public CurrentConnection(List<Connections.VendorConnection> connections)
        {
            TradingAccounts = connections ?? new List<Connections.VendorConnection>();
        }
    }
}
