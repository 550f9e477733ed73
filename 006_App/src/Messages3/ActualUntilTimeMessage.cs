using System;
using HistoryData;

namespace Messages3
{
    /// <summary>
    /// The server's notice up to which time the history of a request is actual.
    /// </summary>
    internal class ActualUntilTimeMessage : BrokerResponseWriter
    {
        private readonly HistoryDescription historyInfo;

        private readonly HistoryParams historyParams;

        private readonly DateTime actualUntilTime;

        public ActualUntilTimeMessage(HistoryDescription historyInfo, HistoryParams historyParams, DateTime actualUntilTime)
        {
            this.historyInfo = historyInfo;
            this.historyParams = historyParams;
            this.actualUntilTime = actualUntilTime;
        }

        public override BrokerMessageType GetMessageType()
        {
            return BrokerMessageType.ActualUntilTime;
        }

        public HistoryDescription GetHistoryInfo()
        {
            return this.historyInfo;
        }

        public HistoryParams GetHistoryParams()
        {
            return this.historyParams;
        }

        public DateTime GetActualUntilTime()
        {
            return this.actualUntilTime;
        }
    }
}
