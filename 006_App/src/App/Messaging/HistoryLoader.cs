namespace App.Messaging
{
    internal partial class HistoryLoader
    {
        /// <summary>
        /// The stream whose server the history is asked of (the per-server processor).
        /// </summary>
        internal App.Trading.Gateway.ZaltalixGateway Parent { get; private set; }

        /// <summary>
        /// Asks the server the id of the last change of the request's history (the reload id); the
        /// answer is set on the request.
        /// </summary>
        public void ReloadHistory(global::Connections.TradeMessage2 message)
        {
            HandleReloadHistoryId(message);
        }
    }
}
