using HistoryData;

namespace ReloadHistory
{
    /// <summary>
    /// Asks a stream for the id of the last change of a history (the request's params and id); the
    /// answer is set on it.
    /// </summary>
    internal class GetReloadHistoryRequestIdMsg
    {
        private readonly HistoryParams historyParams;

        private readonly long orderId;

        private ReloadHistoryIdInfo answer;

        public GetReloadHistoryRequestIdMsg(HistoryParams historyParams, long orderId)
        {
            this.historyParams = historyParams;
            this.orderId = orderId;
        }

        public HistoryParams GetHistoryParams()
        {
            return this.historyParams;
        }

        public long GetOrderId()
        {
            return this.orderId;
        }

        public void SetGetHistoryIDMsg(ReloadHistoryIdInfo answer)
        {
            this.answer = answer;
        }
    }
}
