using HistoryData;
using Trading.Orders;

namespace Messages3
{
    /// <summary>
    /// Bars the server pushes for an instrument's history request, with their period and history type.
    /// </summary>
    internal class ReceiveHistoryBarsArrayMessage : BrokerResponseWriter
    {
        private readonly IInstrument instrument;

        private readonly HistoryDescription historyInfo;

        private readonly HistoryParams historyParams;

        private readonly int aggregationValue;

        private readonly int historyType;

        public ReceiveHistoryBarsArrayMessage(IInstrument instrument, HistoryDescription historyInfo, HistoryParams historyParams, int aggregationValue, int historyType)
        {
            this.instrument = instrument;
            this.historyInfo = historyInfo;
            this.historyParams = historyParams;
            this.aggregationValue = aggregationValue;
            this.historyType = historyType;
        }

        public override BrokerMessageType GetMessageType()
        {
            return BrokerMessageType.ReceiveHistoryBarsArray;
        }

        public IInstrument GetInstrument()
        {
            return this.instrument;
        }

        public HistoryDescription GetHistoryInfo()
        {
            return this.historyInfo;
        }

        public HistoryParams GetHistoryParams()
        {
            return this.historyParams;
        }

        public int GetAggregationValue()
        {
            return this.aggregationValue;
        }

        public int GetHistoryType()
        {
            return this.historyType;
        }
    }
}
