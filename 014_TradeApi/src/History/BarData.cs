using System;

namespace TradeApi.History
{
    /// <summary>
    /// Represents the Bars data when requesting specific symbol's historical data.
    /// </summary>
    public sealed class BarData : HistoricalData
    {
        /// <summary>
        /// Gets historical open data.
        /// </summary>
        /// <param name="offset">Offset must be less than 'Count' parameter</param>
        public double GetOpen(int offset = 0)
        {
            // Offset 0 is the newest bar: with Count 100, offset 0 reads index 99 and offset 99
            // reads index 0.
            Check(offset);
            return cashItem[Count - 1 - offset, com.TalnoNor.Trading.cash.PriceType.Open];
        }

        /// <summary>
        /// Gets historical high data.
        /// </summary>
        public double GetHigh(int offset = 0)
        {
            Check(offset);
            return cashItem[Count - 1 - offset, com.TalnoNor.Trading.cash.PriceType.High];
        }

        /// <summary>
        /// Gets historical low data.
        /// </summary>
        public double GetLow(int offset = 0)
        {
            Check(offset);
            return cashItem[Count - 1 - offset, com.TalnoNor.Trading.cash.PriceType.Low];
        }

        /// <summary>
        /// Gets historical close data.
        /// </summary>
        public double GetClose(int offset = 0)
        {
            Check(offset);
            return cashItem[Count - 1 - offset, com.TalnoNor.Trading.cash.PriceType.Close];
        }

        /// <summary>
        /// Gets historical time data.
        /// </summary>
        public override DateTime GetTimeUtc(int offset = 0)
        {
            Check(offset);
            var dt = cashItem.GetOpenTime(Count - 1 - offset);
            // A negative stored open time is returned as DateTime.MinValue rather than passed to
            // the constructor, which rejects negative ticks.
            if (dt < 0) return DateTime.MinValue;
            // The stored value is read as DateTime ticks in UTC.
            return new DateTime(dt, DateTimeKind.Utc);
        }

        /// <summary>
        /// Gets volume data of specific bar. Unit of measure may vary depending on the symbol.
        /// </summary>
        /// <param name="offset">Offset must be less than 'Count' parameter</param>
        public double GetVolume(int offset = 0)
        {
            Check(offset);
            cashItem.GetVolumeAndTicks(Count - 1 - offset, out var volume, out _);
            // A bar without stored volume gives NaN rather than 0, so missing volume stays
            // distinguishable from zero volume.
            return volume ?? double.NaN;
        }

        /// <summary>
        /// Gets ticks data of specific bar.
        /// </summary>
        /// <param name="offset">Offset must be less than 'Count' parameter</param>
        public double GetTicks(int offset = 0)
        {
            Check(offset);
            cashItem.GetVolumeAndTicks(Count - 1 - offset, out _, out var ticks);
            // Missing tick counts give NaN as well.
            return ticks ?? double.NaN;
        }

        internal BarData(ScriptEngine.ScriptContext cache,
            Instruments.Instrument instrument,
            Charting3.ChartHost cashItem, HistoricalRequest historicalRequest) : base(cache,
            instrument, cashItem, historicalRequest)
        {

        }
    }
}
