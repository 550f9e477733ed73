using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AccountLookup;
using OptionCharts;
using OptionTrading;
using OrderEntry2;
using Tests.Connect006;
using Tests.Scripts014;
using Trading.Orders;
using TradeHistory;
using Xunit;
using OptionTrader = PricingLibrary.OptionTrader;

namespace Tests.Panels015
{
    /// <summary>
    /// The option trader's charts over the stand-in's option chain (XYZ with calls and puts at five
    /// strikes), joined as the option trader panel joins them: its symbol lookup (option master mode)
    /// finds the option root by the underlier's name, the trader takes it and starts its updates.
    /// </summary>
    public class OptionTraderTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public OptionTraderTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The volatility smile solves the implied volatility of the chain's calls and puts from their
        /// quotes and draws both lines over the strikes (the call and the put colour appear).
        /// </summary>
        [Fact]
        public void SmileDrawsTheChainsVolatilities()
        {
            ChartScriptTests.Connect(server);
            OptionTrader trader = OpenTrader();
            VolatilitySmilePanel smile = new VolatilitySmilePanel(trader) { Size = new Size(600, 300) };
            try
            {
                Color call = Core2.AppContext2.Current2().ThemeColors.Colors.QuickTable_Side_BuyColor;
                Color put = Core2.AppContext2.Current2().ThemeColors.Colors.QuickTable_Side_SellColor;
                Assert.True(ChartScriptTests.WaitFor(() =>
                {
                    smile.Recalculate();
                    using (Bitmap bitmap = new Bitmap(smile.Width, smile.Height))
                    {
                        smile.DrawToBitmap(bitmap, new Rectangle(Point.Empty, smile.Size));
                        return Count(bitmap, call) > 50 && Count(bitmap, put) > 50;
                    }
                }), "the smile drew no calls' and puts' line");
            }
            finally
            {
                smile.Dispose();
                trader.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The analyzer draws the profit and loss at expiration of the papers typed into the chain: 100 bought
        /// in the 100 call's quantity cell lose the premium flat below the strike and gain above it.
        /// </summary>
        [Fact]
        public void AnalyzerDrawsTheChainsPaperProfitAndLoss()
        {
            ChartScriptTests.Connect(server);
            OptionTrader trader = OpenTrader();
            Form form = new Form { Size = new Size(900, 700) };
            OptionTraderAnalyzerControl analyzer = new OptionTraderAnalyzerControl(trader) { Dock = DockStyle.Fill };
            OptionChainTable chain = new OptionChainTable(trader) { Dock = DockStyle.Top, Height = 250 };
            form.Controls.Add(analyzer);
            form.Controls.Add(chain);
            try
            {
                form.Show();
                chain.Activate();
                trader.Reload(true);
                QuickTableControls.QuickTable calls = Descendants(chain).OfType<OptionChainControl>().Select(c => c.agvq).First(t => (int)t.Tag == 0);
                DateTime expiry = trader.__nb05cd79731d106b710779472.__n9fa38136a7a5e1a5795909be()[0].__n0a230322a202323c3b399276.Date;
                QuickTableControls.TableRow row = calls.FindRow(OptionTrader.MakeStrikeKey(expiry, "", 100m));
                QuickTableControls.QuickTableCell cell = row.Cells[3, true];
                NumericUpDown quantity = (NumericUpDown)calls.BeginCellEdit(cell.Style, cell, row);
                quantity.Value = 100;
                calls.EndEdit(true);
                OptionChart chart = analyzer.Controls.OfType<OptionChart>().First();
                Color line = chart.GetPlot().ColorStyleWidth.Color;
                Assert.True(ChartScriptTests.WaitFor(() =>
                {
                    analyzer.MarkChartDirty();
                    analyzer.RefreshChartIfNeeded();
                    using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
                    {
                        chart.DrawToBitmap(bitmap, new Rectangle(Point.Empty, chart.Size));
                        int left = Top(bitmap, line, chart.Width / 10), middle = Top(bitmap, line, chart.Width * 3 / 10);
                        int right = Top(bitmap, line, chart.Width * 9 / 10);
                        return left >= 0 && Math.Abs(left - middle) <= 2 && right >= 0 && right < left - 50;
                    }
                }), "the analyzer drew no flat, then rising line of the call's profit and loss");
            }
            finally
            {
                form.Close();
                trader.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandchild in Descendants(child))
                    yield return grandchild;
            }
        }

        /// <summary>The topmost row of the colour in the column (-1: none).</summary>
        private static int Top(Bitmap bitmap, Color color, int x)
        {
            for (int y = 0; y < bitmap.Height; y++)
                if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
                    return y;
            return -1;
        }

        /// <summary>The trader as the panel joins it: the option master lookup finds XYZ's option root by its underlier's name.</summary>
        private static OptionTrader OpenTrader()
        {
            OptionLookupDataProvider lookup = new OptionLookupDataProvider();
            lookup.SearchAsync("XYZ", null, null, true, false, default(LookupInstrumentType)).Wait();
            CachedInstrument root = lookup.LookupInstruments.OfType<CachedInstrument>().FirstOrDefault();
            Assert.NotNull(root);
            Assert.Equal("XYZ", root.ForwardBaseInstrument?.ShortName);
            OptionTrader trader = new OptionTrader();
            trader.SetInstrument(root);
            trader.StartUpdates();
            return trader;
        }

        private static int Count(Bitmap bitmap, Color color)
        {
            int count = 0;
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
                        count++;
            return count;
        }
    }
}
