namespace TradeApi.History
{
    using Instruments;
    using ChartDataType = com.TalnoNor.Trading.cash.ChartDataType;

    /// <summary>
    /// What a series of history is built from: the instrument, the data type and, in the
    /// subclasses, the time frame. The program keys its bar stores by the period code, the history
    /// type and the chart data type that the request gives.
    /// </summary>
    public abstract class HistoricalRequest
    {
        /// <summary>
        /// Instrument of the series
        /// </summary>
        public Instrument Instrument { get; private set; }

        /// <summary>
        /// Data the bars are built from
        /// </summary>
        public DataType DataType { get; }

        /// <summary>
        /// Whether the bars include the hours outside the main session.
        /// </summary>
        public bool LoadExtendedSession { get; set; }

        /// <summary>
        /// Whether the series keeps updating with live quotes after it loads.
        /// </summary>
        public bool SubscribeToQuotes { get; set; } = true;

        protected HistoricalRequest(Instrument instrument, DataType dataType)
        {
            Instrument = instrument;
            DataType = dataType;
        }

        internal abstract string GetAdditionalData();

        internal abstract int GetPeriod();

        internal abstract ChartDataType GetChartDataType();

        /// <summary>
        /// The same request for another instrument.
        /// </summary>
        internal HistoricalRequest GetRequest(Instrument instrument)
        {
            var copy = (HistoricalRequest)MemberwiseClone();
            copy.Instrument = instrument;
            return copy;
        }

        /// <summary>
        /// The request that describes a bar store of the program: its period code and history type.
        /// </summary>
        internal static HistoricalRequest GetHistoricalRequest(Charting3.ChartHost ci, Instrument instrument = null)
        {
            if (ci == null)
                return null;
            var dataType = (DataType)ci.HistoryType;
            int value;
            var period = GetPeriod(ci.Period, out value);
            if (ci.ChartDataType == ChartDataType.HeikinAshi)
                return new HeikinAshiHistoricalRequest(instrument, dataType, period, value);
            return new TimeHistoricalRequest(instrument, dataType, period, value);
        }

        /// <summary>
        /// The program's period code: minutes for time frames, 0 for ticks, a negative number of
        /// ticks, or a multiple of Charting3.PeriodHelper.SecondPeriod for seconds.
        /// </summary>
        internal static int GetCustomPeriod(Period period, int value)
        {
            switch (period)
            {
                case Period.Tick:
                    return value > 1 ? -value : Charting3.PeriodHelper.TickPeriod;
                case Period.Second:
                    return value * Charting3.PeriodHelper.SecondPeriod;
                case Period.Hour:
                    return value * Charting3.PeriodHelper.OneHour;
                case Period.Day:
                    return value * Charting3.PeriodHelper._1day;
                case Period.Week:
                    return value * Charting3.PeriodHelper.OneWeek;
                case Period.Month:
                    return value * Charting3.PeriodHelper.OneMonth;
                case Period.Year:
                    return value * Charting3.PeriodHelper.OneYear;
                default:
                    return value;
            }
        }

        private static Period GetPeriod(int code, out int value)
        {
            if (code <= 0)
            {
                value = code < 0 ? -code : 1;
                return Period.Tick;
            }
            if (code % Charting3.PeriodHelper.SecondPeriod == 0)
            {
                value = code / Charting3.PeriodHelper.SecondPeriod;
                return Period.Second;
            }
            if (code % Charting3.PeriodHelper.OneYear == 0)
            {
                value = code / Charting3.PeriodHelper.OneYear;
                return Period.Year;
            }
            if (code % Charting3.PeriodHelper.OneMonth == 0)
            {
                value = code / Charting3.PeriodHelper.OneMonth;
                return Period.Month;
            }
            if (code % Charting3.PeriodHelper.OneWeek == 0)
            {
                value = code / Charting3.PeriodHelper.OneWeek;
                return Period.Week;
            }
            if (code % Charting3.PeriodHelper._1day == 0)
            {
                value = code / Charting3.PeriodHelper._1day;
                return Period.Day;
            }
            if (code % Charting3.PeriodHelper.OneHour == 0)
            {
                value = code / Charting3.PeriodHelper.OneHour;
                return Period.Hour;
            }
            value = code;
            return Period.Minute;
        }
    }
}
