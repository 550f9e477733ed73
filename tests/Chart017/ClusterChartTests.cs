using System;
using System.Linq;
using System.Windows.Forms;
using Charting;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cash;
using Tests.Connect006;
using TradeHistory;
using Xunit;
using CashFilter = Charting3.CashFilter;
using ChartHost = Charting3.ChartHost;

namespace Tests.Chart017
{
    /// <summary>The chart's styles built from the instrument's trades.</summary>
    public class ClusterChartTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public ClusterChartTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The cluster style, chosen in the chart panel's time-frame selector on the chart of EUR/USD
        /// at the stand-in (which grants it), makes the chart load the instrument's trades and draw
        /// its bars with their clusters of volume at price.
        /// </summary>
        [Fact]
        public void ClusterStyleDrawsTheBarsClustersFromTheInstrumentsTrades()
        {
            Form form = null;
            try
            {
                DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), cache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(Pumped(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
                ChartHost timeBars = chart.CurrentSeries.CashItem;

                Parties.ClusterData cluster = new Parties.ClusterData(VolumeMode.TotalVolume, CashFilter.Default);
                chart.CommandProcessor.ExecuteCommand(new ChartCommand(ChartCommandType.RequestResetTimeFrame), new Parties.TimeFrame(1, -1, cluster, null, false));
                Assert.True(Pumped(() => !chart.IsLoading && chart.CurrentSeries.CashItem != timeBars), "the cluster style was not taken");
                Assert.Equal(AdvancedChartDrawingType.Cluster, chart.MainPriceRenderer.dhv);
                System.Drawing.Color border = App.Runtime.ThemeManager.Instance.ActiveTheme.Colors.Chart_ClusterBorderColor;
                Assert.True(Pumped(() =>
                {
                    ChartTests.Paint(chart);
                    return chart.CurrentSeries.Bars.Count(bar => bar.Clusters != null && bar.Clusters.Count > 0) > 3;
                }), "no bar was drawn with its clusters");
                Assert.True(ChartTests.Count(ChartTests.Paint(chart), border) > 100, "the bars' cluster boxes are not on the chart");
                // The rows stand at least one text line apart, so their values don't cover each other.
                var rows = chart.CurrentSeries.Bars.Where(bar => bar.Clusters != null && bar.Clusters.Count > 0)
                    .Select(bar => bar.Clusters[0].Texts.Keys.OrderBy(price => price).ToList()).OrderByDescending(prices => prices.Count).First();
                Assert.True(rows[1] - rows[0] >= chart.CurrentSeries.Settings.ClusterRowPriceHeight, "the cluster rows are drawn over each other");
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The market profile style on the chart of EUR/USD at the stand-in (hour profiles built
        /// from five-minute periods) draws the chart's bars, back to its first, with their profiles,
        /// and zooms in steps that fit a bar's letters.
        /// </summary>
        [Fact]
        public void MarketProfileStyleDrawsTheBarsProfiles()
        {
            Form form = null;
            try
            {
                DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), cache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(Pumped(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
                ChartHost timeBars = chart.CurrentSeries.CashItem;

                Charting3.ProfileAnalysis profile = new Charting3.ProfileAnalysis(TimePeriods.Minute, 5);
                chart.CommandProcessor.ExecuteCommand(new ChartCommand(ChartCommandType.RequestResetTimeFrame), new Parties.TimeFrame(60, -1, profile, null, false));
                Assert.True(Pumped(() => !chart.IsLoading && chart.CurrentSeries.CashItem != timeBars), "the market profile style was not taken");
                Assert.Equal(AdvancedChartDrawingType.Profile, chart.MainPriceRenderer.dhv);
                // It zooms in steps from the width of a bar's row of twelve letters (an hour of five-minute periods).
                Assert.Equal(ZoomMode.scsUseIntervalMsChart, chart.MainWindow.ZoomState);
                using (var bmp = new System.Drawing.Bitmap(1, 1))
                using (var gr = System.Drawing.Graphics.FromImage(bmp))
                    Assert.Equal((int)Math.Ceiling(gr.MeasureString("ABCDEFGHIJKL>", chart.MainPriceRenderer.profileFont).Width), chart.MainWindow.ZoomSteps[0]);
                Assert.True(Pumped(() =>
                {
                    ChartTests.Paint(chart);
                    return chart.CurrentSeries.Bars.Count(bar => bar.Profile != null) > 3;
                }), "no bar was drawn with its profile");
                // The profiles reach back to the chart's first bar, days before the newest one.
                Assert.True(Pumped(() =>
                {
                    chart.CurrentSeries.BuildBarInfos(0, chart.CurrentSeries.Count - 1, chart.CurrentInstrument);
                    return chart.CurrentSeries.Bars[0].Profile != null;
                }), "the oldest bars were drawn without a profile");
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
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
