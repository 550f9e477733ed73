using System;
using com.TalnoNor.Trading;

namespace Connections {
    /// <summary>
    /// The connection's reconnect state under the names the reconnect manager (015 Reconnection)
    /// calls: whether a reconnect runs, the last status text and error body, the sessions it
    /// reconnects over.
    /// </summary>
    public partial class VendorConnection {
        private volatile bool reconnectInProgress;

        public bool IsReconnectInProgress() { return reconnectInProgress; }

        public void SetReconnectInProgress(bool value) { reconnectInProgress = value; }

        public void SetLastError(string value) { StatusMessage = value; }

        /// <summary>A connection that is no longer one of the list's active ones is not reconnected.</summary>
        public bool IsReconnectForbidden() { return Listener == null || !Listener.ActiveConnections.Contains(this); }

        /// <summary>After a failed attempt the connection counts as disconnected, so the next check retries it.</summary>
        public void ResetConnection() { currentState = ConnectionState.DISCONNECTED; }

        public TradeSession GetDefaultServer() { return VendorConnectionObject ?? VendorServices.GetOrderStream(VendorName); }
    }
}
