namespace Connection
{
    /// <summary>
    /// The request for one instrument's quote snapshot (the snapshot window's Get button): the tradable and its quote
    /// route, sent as the route's quote request (Connections.QuoteRouteMessage, which carries exactly these two and
    /// goes to that route's quote stream). The answer is a MarketData.SnapshotMessage.
    /// </summary>
    public class SnapshotRequest : Connections.QuoteRouteMessage, IBrokerResponseCase
    {
        public SnapshotRequest(string tradableId, int quoteRouteId)
            : base(tradableId, quoteRouteId)
        {
        }

        public com.TalnoNor.Trading.message.Message WaitResponse()
        {
            return azpf as com.TalnoNor.Trading.message.Message;
        }

        public bool IsSuccessful()
        {
            return string.IsNullOrEmpty(azpe) && azpf != null;
        }

        public System.Collections.IEnumerable GetResults()
        {
            if (azpf == null)
                return new object[0];
            return azpf as System.Collections.IEnumerable ?? new object[] { azpf };
        }
    }
}
