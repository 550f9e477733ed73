using com.TalnoNor.Trading.cash;
using Xunit;
using ChartFactory = App.Commands.ChartFactory;
using TimeFrameRequest = Core.jd;

namespace Tests.ClientApi004
{
    public class ChartFactoryTests
    {
        /// <summary>
        /// charts/set/timeframe's time frames as ChartFactory builds them from the request: a time
        /// chart counts its period in minutes of the period kind, a tick chart stores its count
        /// negated and keeps its level 2 switch, renko and Heikin-Ashi carry their chart mode with
        /// the period of their base kind, and a chart type the factory does not know gives null.
        /// </summary>
        [Fact]
        public void RequestedTimeFramesBecomeTheChartsTimeFrames()
        {
            var hours = ChartFactory.CreateChart(new TimeFrameRequest { bgd = "time", bgg = (int)TimePeriods.Hour, bge = 4 });
            Assert.Equal(240, hours.Period);
            Assert.Equal(ChartDataType.Default, hours.ChartDataType);

            var ticks = ChartFactory.CreateChart(new TimeFrameRequest { bgd = "tick", bge = 5, bgl = true });
            Assert.Equal(-5, ticks.Period);
            Assert.True(ticks.IsLevel2Visible);

            var renko = ChartFactory.CreateChart(new TimeFrameRequest { bgd = "renkoNew", bgf = (int)TimePeriods.Minute, bge = 15 });
            Assert.Equal(15, renko.Period);
            Assert.Equal(ChartDataType.Renco, renko.ChartDataType);

            var heikinAshi = ChartFactory.CreateChart(new TimeFrameRequest { bgd = "HeikenAshi", bgf = (int)TimePeriods.Day, bge = 1 });
            Assert.Equal(1440, heikinAshi.Period);
            Assert.Equal(ChartDataType.HeikinAshi, heikinAshi.ChartDataType);

            Assert.Null(ChartFactory.CreateChart(new TimeFrameRequest { bgd = "no-such-chart", bge = 1 }));
        }
    }
}
