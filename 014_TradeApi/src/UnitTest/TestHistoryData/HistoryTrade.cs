/*
 * Holds one test trade and turns it into a base interval of a given period, with the aggressor
 * flag defaulting to None.
 */
using System;
using MktDataBaseInterval = Charting3.BaseInterval;
using AggressorFlag = com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType;

namespace TradeApi.UnitTest.TestHistoryData
{
    internal class HistoryTrade:ITestHistoryData
    {
        public DateTime TimeUtc { get; set; }
        public double Price { get; set; }
        public double Size { get; set; }
        public AggressorFlag Aggressor { get; set; } = AggressorFlag.None;
        public MktDataBaseInterval GetBaseInterval(int period)
        {
            var ticks = this.TimeUtc.Ticks;
            // The price fills both the second and third slots, zeros fill the fourth and fifth,
            // and the size goes last.
            var interval = new MktDataBaseInterval(new[] { ticks, Price, Price, 0.0, 0.0, Size }, period, 0);
            // Left and right ticks are both set to the trade time, so the interval covers a single
            // instant.
            interval.LeftTicks = interval.RightTicks = ticks;
            return interval;
        }
    }
}
