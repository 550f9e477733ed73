using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.util;

namespace Screens
{
    /// <summary>
    /// The request to close the user's account, as the close-account screen shows it: its status on the server (none
    /// sent, sent and waiting for the broker, cancelled by the user, confirmed by the broker). Sending and cancelling
    /// go through the data cache's connection (Connections.AccountStateRequest); the status follows the server's
    /// answer, and each change is passed to the listeners on the thread that sent the request.
    /// </summary>
    public class CloseAccountRequest
    {
        /// <summary>The values travel as the request's status on the wire.</summary>
        public enum CloseAccountStatus
        {
            STATUS_NOT_STARTED = 0,
            STATUS_REQ_CANCELED = 1,
            STATUS_REQ_CREATED = 2,
            STATUS_CONFIRMED = 3
        }

        private readonly TradeHistory.DataCache2 dataCache;
        private readonly List<Action> listeners = new List<Action>();
        private CloseAccountStatus status = CloseAccountStatus.STATUS_NOT_STARTED;

        public CloseAccountRequest(TradeHistory.DataCache2 dataCache)
        {
            this.dataCache = dataCache;
        }

        public CloseAccountStatus STATUS
        {
            get { return status; }
        }

        public void AddPropertyChangeListener(Action listener)
        {
            lock (listeners)
                listeners.Add(listener);
        }

        public void RemovePropertyListener(Action listener)
        {
            lock (listeners)
                listeners.Remove(listener);
        }

        public void SendCloseAccountRequest()
        {
            Send(CloseAccountStatus.STATUS_REQ_CREATED);
        }

        public void SendCancelCloseAccountRequest()
        {
            Send(CloseAccountStatus.STATUS_REQ_CANCELED);
        }

        /// <summary>
        /// Asks the server for the request's status only.
        /// </summary>
        public void Refresh()
        {
            Send(null);
        }

        /// <summary>
        /// A refused request (its status does not allow it, or the server does not know it) leaves the status as it
        /// was and logs the server's text.
        /// </summary>
        private void Send(CloseAccountStatus? requested)
        {
            Connections.AccountStateRequest message = new Connections.AccountStateRequest { RequestedStatus = (int?)requested };
            dataCache.SendToVendor(message);
            if (!string.IsNullOrEmpty(message.azpe))
            {
                Utils.Log("CloseAccountRequest: " + message.azpe);
            }
            if (!message.Status.HasValue || (CloseAccountStatus)message.Status.Value == status)
            {
                return;
            }
            status = (CloseAccountStatus)message.Status.Value;
            Action[] current;
            lock (listeners)
                current = listeners.ToArray();
            foreach (Action listener in current)
            {
                listener();
            }
        }
    }
}
