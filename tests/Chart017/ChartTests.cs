using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using Charting3;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using LorbeVik.Cache.Instruments;
using TradeHistory;
using Xunit;

namespace Tests.Chart017
{
    public class ChartTests
    {
        /// <summary>
        /// The chart as the program makes one after logon: the start hands ThemeManager its loaders,
        /// the application object holds the data manager, and the connection's data cache is the
        /// active one (AddVendor on connect, ApplyActiveConnections with the connection list).
        /// </summary>
        private static AdvancedChartControl OpenChart(out Form form)
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            TradeApplication app = TradeApplication.Instance ?? new TradeApplication();
            if (app.Session == null)
            {
                app.Initialize();
            }
            if (app.TradeManager.DCache == null)
            {
                app.TradeManager.AddVendor("Local");
                app.TradeManager.ApplyActiveConnections(new List<Connections.VendorConnection> { new Connections.VendorConnection { Name = "Local" } });
            }

            form = new Form { Size = new Size(700, 450), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
            AdvancedChartControl chart = new AdvancedChartControl(null, (AppHost.AppContext)AppHost.AppContext.CurrentContext()) { Dock = DockStyle.Fill };
            form.Controls.Add(chart);
            form.Show();
            Application.DoEvents();
            return chart;
        }

        /// <summary>Minute bars from 1 Dec 2026, each moving the price by step from its open to its close.</summary>
        private static ExportedHistorySeries Bars(int count, double step)
        {
            List<BaseInterval> bars = new List<BaseInterval>();
            DateTime start = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc);
            double price = 100;
            for (int i = 0; i < count; i++)
            {
                double close = price + step;
                bars.Add(new BaseInterval
                {
                    Values = new[] { price, close, Math.Max(price, close) + 0.2, Math.Min(price, close) - 0.2 },
                    LeftTicks = start.AddMinutes(i).Ticks,
                    RightTicks = start.AddMinutes(i + 1).Ticks,
                    Volume = 100 + i
                });
                price = close;
            }
            InstrumentDescription instrument = InstrumentDescription.CreateInstrumentDescription(InstrumentTypeEnum.FOREX, "1001", "EURUSD", "1001", 1);
            return new ExportedHistorySeries(instrument, null, new TimeFrameInfo(1, 1), bars, 0);
        }

        /// <summary>The chart's picture as the control paints it, and the pixels of each colour in the main window.</summary>
        private static Dictionary<int, int> Paint(AdvancedChartControl chart)
        {
            chart.RenderTimer.Invalidated = true;
            chart.RenderTimer.Flush();
            Dictionary<int, int> colours = new Dictionary<int, int>();
            using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
            {
                chart.DrawToBitmap(bitmap, new Rectangle(Point.Empty, chart.Size));
                Rectangle area = chart.Area.ClientRectangle;
                for (int x = area.Left; x < area.Right; x++)
                {
                    for (int y = area.Top; y < area.Bottom; y++)
                    {
                        int argb = bitmap.GetPixel(x, y).ToArgb();
                        colours[argb] = colours.TryGetValue(argb, out int n) ? n + 1 : 1;
                    }
                }
            }
            return colours;
        }

        private static int Count(Dictionary<int, int> colours, Color colour)
        {
            return colours.TryGetValue(colour.ToArgb(), out int n) ? n : 0;
        }

        /// <summary>
        /// A bar series handed to the chart (ApplyCashItem, as the history load does) is drawn as
        /// candles in its main window: rising bars in the up colour only, falling ones in the down
        /// colour only.
        /// </summary>
        [Fact]
        public void ChartDrawsRisingAndFallingCandlesInTheirColours()
        {
            AdvancedChartControl chart = OpenChart(out Form form);
            try
            {
                Color up = chart.MainPriceRenderer.UpBrush.Color;
                Color down = chart.MainPriceRenderer.DownBrush.Color;
                Assert.NotEqual(up.ToArgb(), down.ToArgb());

                chart.ApplyCashItem(Bars(60, 0.5));
                Assert.Equal(60, chart.CurrentSeries.Count);
                Dictionary<int, int> rising = Paint(chart);
                Assert.True(Count(rising, up) > 500);
                Assert.Equal(0, Count(rising, down));

                chart.ApplyCashItem(Bars(60, -0.5));
                Dictionary<int, int> falling = Paint(chart);
                Assert.True(Count(falling, down) > 500);
                Assert.Equal(0, Count(falling, up));
            }
            finally
            {
                form.Close();
            }
        }
    }
}
