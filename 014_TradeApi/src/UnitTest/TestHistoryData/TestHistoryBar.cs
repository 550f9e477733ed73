/*
 * Holds one test bar and turns it into a base interval of a given period.
 */
using System;
using MktDataBaseInterval = Charting3.BaseInterval;

namespace TradeApi.UnitTest.TestHistoryData
{
    internal class TestHistoryBar : ITestHistoryData
    {
        public MktDataBaseInterval GetBaseInterval(int period)
        {
            // The slot order is time, Open, Close, High, Low, Volume, Ticks, so Close comes before
            // High. Unlike the trade and quote items, left and right ticks are not set.
            return new MktDataBaseInterval(new double[] { this.TimeUtc.Ticks, Open, Close, High, Low, Volume, Ticks }, period, 0);
        }

        public DateTime TimeUtc { get; set; }
        public double Open { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Close { get; set; }

        public long Ticks { get; set; }
        public double Volume { get; set; }

        /// <summary>
        /// For example, High 12, Low 9 and Close 10.5 give 31.5 / 3 = 10.5.
        /// </summary>
        public double Typical { get => (High + Low + Close) / 3.0; }
    }
}
