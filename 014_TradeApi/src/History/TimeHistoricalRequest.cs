namespace TradeApi.History
{
    using Instruments;
    using ChartDataType = com.TalnoNor.Trading.cash.ChartDataType;

    /// <summary>
    /// Request for time bars: Value units of Period each.
    /// </summary>
    public sealed class TimeHistoricalRequest : HistoricalRequest
    {
        /// <summary>
        /// Unit of the bar
        /// </summary>
        public Period Period { get; }

        /// <summary>
        /// Number of units in one bar
        /// </summary>
        public int Value { get; }

        public TimeHistoricalRequest(Instrument instrument, DataType dataType, Period period, int value)
            : base(instrument, dataType)
        {
            Period = period;
            Value = value;
        }

        internal override string GetAdditionalData()
        {
            return "";
        }

        internal override int GetPeriod()
        {
            return GetCustomPeriod(Period, Value);
        }

        internal override ChartDataType GetChartDataType()
        {
            return ChartDataType.Default;
        }
    }
}
