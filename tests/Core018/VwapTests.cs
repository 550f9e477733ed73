using System;
using System.Collections.Generic;
using Charting;
using Charting3;
using com.TalnoNor.Trading.VWAP;
using LorbeVik.Cache.Instruments;
using Xunit;

namespace Tests.Core018
{
    public class VwapTests
    {
        private static BaseInterval Bar(DateTime open, double high, double low, double close, double volume)
        {
            return new BaseInterval { Values = new[] { close, close, high, low }, LeftTicks = open.Ticks, RightTicks = open.AddMinutes(1).Ticks, Volume = volume };
        }

        private static double[] Line(VWAPCalculationCycle cycle, int length, List<BaseInterval> bars)
        {
            VwapData.VWAPSettings settings = new VwapData.VWAPSettings();
            settings.SetCalculationCycle(cycle);
            settings.SetCustomCycle(length);
            settings.SetIntradayCycle(length);
            InstrumentDescription instrument = InstrumentDescription.CreateInstrumentDescription(InstrumentTypeEnum.FOREX, "1001", "EURUSD", "1001", 1);
            VwapService.VwapCalculator calculator = new VwapService.VwapCalculator(1);
            calculator.Calculate(settings, new ExportedHistorySeries(instrument, null, new TimeFrameInfo(1, 1), bars, 0));
            return bars.ConvertAll(bar => Math.Round(calculator.GetItem(bar.RightTicks).GetValue(), 4)).ToArray();
        }

        /// <summary>
        /// The chart's VWAP line, calculated by the program's VWAP series: each bar's typical price
        /// (high, low and close) weighed by its volume, summed from the start of the cycle. A one-day
        /// custom cycle starts again on the next day, a 60-minute intraday cycle on the hour.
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
                Bar(ten.AddDays(1), 22, 18, 20, 2),     // the next day
            };
            Assert.Equal(new[] { 10, 11.5, 14.3333, 20 }, Line(VWAPCalculationCycle.Custom, 1, bars));
            Assert.Equal(new[] { 10, 11.5, 20, 20 }, Line(VWAPCalculationCycle.Intraday, 60, bars));
        }
    }
}
