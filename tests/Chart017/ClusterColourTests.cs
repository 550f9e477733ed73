using System;
using System.Drawing;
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
    /// <summary>The cluster cells coloured by their volume.</summary>
    public class ClusterColourTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public ClusterColourTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// In the cluster style coloured by volume, a bar's cell of the largest volume is filled with
        /// the scheme's colour itself and its smaller cells with the same colour, fainter.
        /// </summary>
        [Fact]
        public void ClusterCellsTakeTheSchemeColourByTheirVolume()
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

                AdvancedChartRenderer renderer = chart.MainPriceRenderer;
                Color scheme = Color.FromArgb(255, 0, 170, 255);
                renderer.colorScheme = ClusterColorScheme.BySelectedVolume;
                renderer.highlightMax = false;
                renderer.volumeSchemeBrush.Color = scheme;
                Assert.True(Pumped(() =>
                {
                    ChartTests.Paint(chart);
                    return chart.CurrentSeries.Bars.Count(bar => bar.Clusters != null && bar.Clusters.Count > 0) > 3;
                }), "no bar was drawn with its clusters");
                var colours = ChartTests.Paint(chart);
                Assert.True(ChartTests.Count(colours, scheme) > 20, "no cell is filled with the scheme's colour");
                // The fainter cells: the scheme's hue over the chart's back colour, neither of the two.
                Assert.Contains(colours.Where(kv => kv.Value > 20).Select(kv => Color.FromArgb(kv.Key)), c => c.R < c.G && c.G < c.B && c.ToArgb() != scheme.ToArgb());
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
