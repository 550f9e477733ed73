/*
 * Holds one test best bid and offer and turns it into a base interval of a given period, in the
 * same shape as a test trade.
 */
using System;
using MktDataBaseInterval = Charting3.BaseInterval;

namespace TradeApi.UnitTest.TestHistoryData
{
    internal class TestHistoryBbo : ITestHistoryData
    {
        public DateTime TimeUtc { get; set; }
        public double Bid { get; set; }
        public double Ask { get; set; }
        public double Volume { get; set; }

        public MktDataBaseInterval GetBaseInterval(int period)
        {
            var ticks = this.TimeUtc.Ticks;
            // Bid goes in the second slot, Ask in the third, zeros in the fourth and fifth, and
            // Volume in the sixth.
            var interval = new MktDataBaseInterval(new[] { ticks, Bid, Ask, 0.0, 0.0, Volume }, period, 0);
            interval.LeftTicks = interval.RightTicks = ticks;
            return interval;
        }
    }
}
