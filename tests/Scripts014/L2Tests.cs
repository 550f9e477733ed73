using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Charting;
using Indicators;
using Runtime.Script;
using Tests.Connect006;
using TradeHistory;
using Xunit;

namespace Tests.Scripts014
{
    /// <summary>
    /// The Level 2 script (012_L2) on the EUR/USD chart of a session with the stand-in server, which
    /// streams depth for the subscribed instruments: its whole output is the depth histogram it paints
    /// on the chart.
    /// </summary>
    public class L2Tests : IClassFixture<StandInServer>, IClassFixture<ScriptCompileFixture>
    {
        private readonly StandInServer server;
        private readonly ScriptCompileFixture scripts;

        public L2Tests(StandInServer server, ScriptCompileFixture scripts)
        {
            this.server = server;
            this.scripts = scripts;
        }

        /// <summary>
        /// Added to the chart, the script subscribes the instrument's Level 2 and the chart's paint
        /// draws a bar at the height of each depth level's price, in the asks' colour for an ask and
        /// the bids' colour for a bid, growing leftward from the window's right edge.
        /// </summary>
        [Fact]
        public void L2DrawsTheDepthLevelsAtTheirPrices()
        {
            ChartScriptTests.Connect(server);
            Form form = null;
            try
            {
                AdvancedChartControl chart = Tests.Chart017.ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(ChartScriptTests.WaitFor(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");

                Type type = scripts.Assemblies["012_L2/src/L2.cs"].GetType("L2.L2");
                ScriptIndicator indicator = ScriptIndicator.FromScript((ICSharpScript)Activator.CreateInstance(type));
                Assert.True(chart.AddIndicator(indicator, false, true, false, true));
                TradeApi.Instruments.MarketDepth depth = ((TradeApi.BaseScript)indicator.Script).InstrumentsManager.Current.MarketDepth;
                Assert.True(ChartScriptTests.WaitFor(() => depth.DepthAsk().Count > 0 && depth.DepthBid().Count > 0), "no depth reached the script's instrument");

                // The script draws each level one tick high (less a margin): the price scale is
                // stretched over the book, as a user zooms in on it, so that a tick spans pixels.
                // The book moves every server step: a paint is checked against the book it drew,
                // the same before and after it.
                ChartWindow window = chart.WindowsContainer.Windows2[0];
                double tick = ((TradeApi.BaseScript)indicator.Script).InstrumentsManager.Current.MinimalTickSize;
                string missing = null;
                for (int attempt = 0; ; attempt++)
                {
                    Assert.True(attempt < 20, missing ?? "the book never held still over a paint");
                    // A book step may leave a side empty for a moment: the levels are taken once both hold some.
                    List<double> asks = null, bids = null;
                    Assert.True(ChartScriptTests.WaitFor(() => (asks = depth.DepthAsk().Select(l => l.Price).ToList()).Count > 0 & (bids = depth.DepthBid().Select(l => l.Price).ToList()).Count > 0), "the book lost a side");
                    window.AutoScale = false;
                    window.SetMinMaxScale(asks.Max() + 3 * tick, bids.Min() - 3 * tick);
                    using (Bitmap picture = Picture(chart))
                    {
                        if (!asks.SequenceEqual(depth.DepthAsk().Select(l => l.Price)) || !bids.SequenceEqual(depth.DepthBid().Select(l => l.Price)))
                            continue;
                        Assert.Empty(indicator.Messages);
                        int right = window.ClientRectangle.Right;
                        // A paint that raced a book step is painted again.
                        missing = null;
                        foreach (var level in asks.Select(p => Tuple.Create(p, Color.IndianRed)).Concat(bids.Select(p => Tuple.Create(p, Color.DodgerBlue))))
                        {
                            int y = (int)Math.Round(window.Converter.PriceToValue(level.Item1));
                            // The row above and below count too: the last price's line may cross the
                            // bar at the level's own row.
                            if (!Enumerable.Range(right - 10, 8).Any(x => Enumerable.Range(y - 1, 3).Any(row => picture.GetPixel(x, row).ToArgb() == level.Item2.ToArgb())))
                                missing = missing ?? "no " + level.Item2.Name + " bar at " + level.Item1 + " (y " + y + ")";
                        }
                        if (missing == null)
                            return;
                    }
                }
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static Bitmap Picture(AdvancedChartControl chart)
        {
            chart.RenderTimer.Invalidated = true;
            chart.RenderTimer.RedrawIfNeeded();
            Bitmap bitmap = new Bitmap(chart.Width, chart.Height);
            chart.DrawToBitmap(bitmap, new Rectangle(Point.Empty, chart.Size));
            return bitmap;
        }
    }
}
