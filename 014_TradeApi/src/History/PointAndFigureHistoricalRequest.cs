namespace TradeApi.History
{
    using Instruments;
    using ChartDataType = com.TalnoNor.Trading.cash.ChartDataType;

    /// <summary>
    /// Request for PointAndFigure bars built from the price that BuildFrom names, Value points a box.
    /// </summary>
    public sealed class PointAndFigureHistoricalRequest : HistoricalRequest
    {
        /// <summary>
        /// Price the series is built from
        /// </summary>
        public BuildFrom BuildFrom { get; }

        /// <summary>
        /// Size of a step in points
        /// </summary>
        public int Value { get; }

        public PointAndFigureHistoricalRequest(Instrument instrument, DataType dataType, BuildFrom buildFrom, int value)
            : base(instrument, dataType)
        {
            BuildFrom = buildFrom;
            Value = value;
        }

        internal override string GetAdditionalData()
        {
            return "";
        }

        internal override int GetPeriod()
        {
            return Value;
        }

        internal override ChartDataType GetChartDataType()
        {
            return ChartDataType.TicTac;
        }
    }
}
