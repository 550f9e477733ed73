/*
 * Exposes bar open, high, low, close, time, volume and tick count by offset back from the newest
 * bar, reading each from the wrapped cash item at index Count - 1 - offset.
 */
using TradeLogic.Cache;
using TradeLogic.Cash;
using System;
namespace TradeApi.History
{
    /// <summary>
    /// Represents historical data for an instrument with bar granularity.
    /// </summary>
    public sealed class BarData : HistoricalData
    {
        /// <summary>
        /// Gets the open price of the bar corresponding to the given offset. 
        /// </summary>
        public double GetOpen(int offset = 0)
        {
            Check(offset);

            // Offset 0 is the newest bar: with Count 50 and offset 2 the read goes to index 47.
            return cashItem[Count - 1 - offset, com.TalnoNor.Trading.cash.PriceType.Open];
        }

        public double GetHigh(int offset = 0)
        {
            Check(offset);
            return cashItem[Count - 1 - offset, com.TalnoNor.Trading.cash.PriceType.High];
        }
        public double GetLow(int offset = 0)
        {
            Check(offset);
            return cashItem[Count - 1 - offset, com.TalnoNor.Trading.cash.PriceType.Low];
        }
        public double GetClose(int offset = 0)
        {
            Check(offset);
            return cashItem[Count - 1 - offset, com.TalnoNor.Trading.cash.PriceType.Close];
        }
        public override DateTime GetTimeUtc(int offset = 0)
        {
            Check(offset);
            var t = cashItem.GetOpenTime(Count - 1 - offset);

            // A negative open time marks a bar with no time and comes back as DateTime.MinValue;
            // any other value is taken as ticks in UTC.
            if (t < 0)
                return DateTime.MinValue;

            return new DateTime(t, DateTimeKind.Utc);
        }
        public double GetVolume(int offset = 0)
        {
            Check(offset);
            cashItem.GetVolumeAndTicks(Count - 1 - offset, out var volume, out var ticks);

            // Volume and ticks come from one call; a missing volume is returned as NaN, which
            // keeps it apart from a real zero, and GetTicks does the same for ticks.
            if (volume == null)
                return double.NaN;

            return volume.Value;
        }
        public double GetTicks(int offset = 0)
        {
            Check(offset);
            cashItem.GetVolumeAndTicks(Count - 1 - offset, out var volume, out var ticks);

            if (ticks == null)
                return double.NaN;

            return ticks.Value;
        }

        internal BarData(CashBar cache, Instruments.Instrument instrument, CashItem cashItem, HistoricalRequest historicalRequest) : base(cache, instrument, cashItem, historicalRequest)
        {

        }
    }
}
