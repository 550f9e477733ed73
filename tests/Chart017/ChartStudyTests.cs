using System;
using System.Linq;
using System.Windows.Forms;
using Charting;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using Tests.Connect006;
using TradeHistory;
using Xunit;

namespace Tests.Chart017
{
    /// <summary>
    /// The chart's studies that need more than the chart's own bars: the bar statistics table
    /// (the instrument's trades).
    /// </summary>
    public class ChartStudyTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public ChartStudyTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The bar statistics (the chart menu's study, through the action processor) on the chart of
        /// EUR/USD at the stand-in: the instrument's trades are loaded and the chart's bars get their
        /// volume at price, which the table shows.
        /// </summary>
        [Fact]
        public void BarStatisticsFillTheBarsFromTheInstrumentsTrades()
        {
            Form form = null;
            try
            {
                AdvancedChartControl chart = OpenEurUsd(out form);
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.BarStatistics, null, true));
                Assert.True(chart.OrderRenderer.Visible);
                Assert.True(Pumped(() => chart.CurrentSeries.CashItem.b.Count(bar => bar.Info != null) > 3), "no bar got its statistics");
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>The chart of EUR/USD at the stand-in, account and instrument as the chart panel hands them, with its bars.</summary>
        private AdvancedChartControl OpenEurUsd(out Form form)
        {
            DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
            AdvancedChartControl chart = ChartTests.OpenChart(out form);
            chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
            chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), cache.Instruments.GetInstrumentByName("EUR/USD"));
            Assert.True(Pumped(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
            return chart;
        }

        /// <summary>Waits for the condition, pumping the chart's thread's messages meanwhile.</summary>
        private static bool Pumped(Func<bool> condition)
        {
            return Tests.Core018.PositionTests.WaitFor(() =>
            {
                Application.DoEvents();
                return condition();
            });
        }
    }
}
