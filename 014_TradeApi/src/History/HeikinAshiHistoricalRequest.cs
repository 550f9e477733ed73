namespace TradeApi.History
{
    using ChartDataType = com.TalnoNor.Trading.cash.ChartDataType;
    using Instruments;

    /// <summary>
    /// Heikin Ashi request for bar data
    /// </summary>
    public sealed class HeikinAshiHistoricalRequest : HistoricalRequest
    {
        #region public properties

        /// <summary>
        /// Period for candle
        /// </summary>
        public Period Period { get; }
        /// <summary>
        /// Time value in <see cref="Period"/>
        /// </summary>
        public int Value { get; }

        #endregion

        #region constructors

        public HeikinAshiHistoricalRequest(Instrument instrument, DataType dataType, Period period, int value) :
            base(instrument,
                dataType)
        {
            Period = period;
            Value = value;
        }
        #endregion
        #region internal methods

        internal override string GetAdditionalData()
        {
            // Every Heikin Ashi request shares the same, empty, additional key.
            return "";
        }

        internal override int GetPeriod()
        {
            // Period and Value are encoded into one custom period number.
            return GetCustomPeriod(Period, Value);
        }

        internal override ChartDataType GetChartDataType()
        {
            // Makes the factory build BarData for these requests.
            return ChartDataType.HeikinAshi;
        }
        #endregion
    }
}
