using System;
using com.TalnoNor.TradingOriginal.cache;
using TradeApi.Quotes;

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
            // Price is written twice in the two slots a quote uses for bid and ask, followed by
            // two zeros and the size.
            var interval = new MktDataBaseInterval(new[] { ticks, Price, Price, 0.0, 0.0, Size }, period, 0);
            // The tick range starts and ends at the trade's own time.
            interval.SetTicksRange(ticks, ticks);
            return interval;
        }
    }
}
