using System;
using System.Collections.Generic;
using System.Threading;
using Charting;
using Charting3;
using com.TalnoNor.Trading.VWAP;
using MarketData;
using Trading.Orders;
using Trading.Scheduling;
using Xunit;

namespace Tests.Core018
{
    public class VwapTests
    {
        private static BaseInterval Bar(DateTime open, double high, double low, double close, double volume)
        {
            return new BaseInterval { Values = new[] { close, close, high, low }, LeftTicks = open.Ticks, RightTicks = open.AddMinutes(1).Ticks, Volume = volume };
        }

        /// <summary>A chart line's settings, the bars its history holds and the last update it took.</summary>
        private class Line : IVwapConsumer, IVwapProvider
        {
            public VwapSettings Settings;
            public List<BaseInterval> Bars;
            public OperationResult Update;

            public VwapSettings GetVWAPSettings() => Settings;
            public void UpdateVWAP(OperationResult info) { Update = info; }
            public DateTime LastUpdate => Bars[Bars.Count - 1].RightTime;
            public DateTime ComputeVwapTime(DateTime dateTime) => dateTime;
            public List<BaseInterval> GetVwapQuotes(VwapSettings vwapSettings, Interval<long> borders, DateTime quoteSubscriptionTime, CancellationToken token) => Bars;
        }

        private static double[] Calculate(VWAPCalculationCycle cycle, int length, List<BaseInterval> bars)
        {
            Line line = new Line { Bars = bars, Settings = new VwapSettings { Cycle = cycle, StartOffset = length, EndOffset = length, Period = new Interval<TimeSpan>(TimeSpan.Zero, TimeSpan.FromDays(1)) } };
            VwapIndicator indicator = new VwapIndicator(line, line);
            indicator.CalculateVwap();
            return bars.ConvertAll(bar => Math.Round(indicator.GetVwapAt(bar.RightTicks).Vwap, 4)).ToArray();
        }

        /// <summary>
        /// A live bid after the history (within the last bar's minute, on a one-day line of the bid history)
        /// continues the average with the price of the bar it updates: (high 22 + low 18 + close 20) / 3 = 20
        /// weighs one, so (86 + 20) / 7.
        /// </summary>
        [Fact]
        public void ALiveQuoteContinuesTheAverage()
        {
            DateTime ten = new DateTime(2026, 12, 1, 10, 0, 0);
            List<BaseInterval> bars = new List<BaseInterval> { Bar(ten, 12, 9, 9, 1), Bar(ten.AddMinutes(59), 13, 11, 12, 3), Bar(ten.AddMinutes(60), 22, 18, 20, 2) };
            Line line = new Line { Bars = bars, Settings = new VwapSettings { Cycle = VWAPCalculationCycle.Custom, EndOffset = 1, Period = new Interval<TimeSpan>(TimeSpan.Zero, TimeSpan.FromDays(1)), HistorySettings = new MarketData.DateRange(ten, ten.AddMinutes(61)) { Step = 1 } } };
            VwapIndicator indicator = new VwapIndicator(line, line);
            indicator.CalculateVwap();

            indicator.newQuote(new com.TalnoNor.Trading.message.Quote1Message { Bid = 20, Ask = 20.1, cTime = ten.AddMinutes(60.5) });

            Assert.Equal(MarketData.Priority.Critical, line.Update.Status);
            Assert.Equal(15.1429, Math.Round(line.Update.Data.Vwap, 4));
        }

        /// <summary>
        /// The chart's VWAP line, calculated by the program's VWAP indicator: each bar's typical price
        /// (high, low and close) weighed by its volume, summed from the start of the cycle. A one-day
        /// custom cycle runs all day, a 60-minute intraday cycle starts again on the hour.
        /// </summary>
        [Fact]
        public void TheAverageStartsAgainWithEachCycle()
        {
            DateTime ten = new DateTime(2026, 12, 1, 10, 0, 0);
            List<BaseInterval> bars = new List<BaseInterval>
            {
                Bar(ten, 12, 9, 9, 1),                  // typical 10
                Bar(ten.AddMinutes(59), 13, 11, 12, 3), // typical 12: (10 + 36) / 4 = 11.5
                Bar(ten.AddMinutes(60), 22, 18, 20, 2), // typical 20 at 11:00: (46 + 40) / 6
            };
            Assert.Equal(new[] { 10, 11.5, 14.3333 }, Calculate(VWAPCalculationCycle.Custom, 1, bars));
            Assert.Equal(new[] { 10, 11.5, 20 }, Calculate(VWAPCalculationCycle.Intraday, 60, bars));
        }
    }
}
