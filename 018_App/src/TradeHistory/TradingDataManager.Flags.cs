using System.Collections.Generic;

namespace TradeHistory
{
    public partial class TradingDataManager
    {
        /// <summary>Whether any connection has user groups (MessageList: all caches' groups).</summary>
        public bool HaveGroups()
        {
            return this.MessageList.Count > 0;
        }

        /// <summary>
        /// The decoders also write account operations, margin calls and dialogs as reports
        /// (DetailMessage) for the web journal while this is on; off until set.
        /// </summary>
        public bool IsTraceMessagesToWeb { get; set; }

        /// <summary>
        /// The server-side report service the order reports (DetailMessage) go to is on: the decoders
        /// build each order's reports (read from the session's data cache), which the event log lists.
        /// </summary>
        public bool IsSsrServiceEnabled { get; set; } = true;

        #region the basket lists under the names the basket panel uses (AppContext.Baskets)

        #endregion
    }
}
