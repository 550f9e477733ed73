using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using Charting3;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.AdvancedChartNamespace;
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
        internal static AdvancedChartControl OpenChart(out Form form, Func<Charting.AppContext, AdvancedChartControl> make = null)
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
            Charting.AppContext context = (Charting.AppContext)Charting.AppContext.Instance;
            AdvancedChartControl chart = make != null ? make(context) : new AdvancedChartControl(null, context);
            chart.Dock = DockStyle.Fill;
            form.Controls.Add(chart);
            form.Show();
            Application.DoEvents();
            return chart;
        }

        /// <summary>Minute bars from 1 Dec 2026, each moving the price by step from its open to its close.</summary>
        internal static ExportedHistorySeries Bars(int count, double step)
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

        /// <summary>An instrument of the active data cache, built from its message as the cache builds the server's.</summary>
        internal static Trading.Orders.CachedInstrument EurUsd()
        {
            TradingDataManager manager = TradeApplication.Instance.TradeManager;
            com.TalnoNor.Trading.message.InstrumentMessage message = new com.TalnoNor.Trading.message.InstrumentMessage { Name = "EURUSD", Descr = "Euro", Precision = 2, PointSize = 0.01, LotSize = 1, InstrType = InstrumentTypeEnum.FOREX };
            return new Trading.Orders.CachedInstrument(manager.ActiveCache, manager.DCache, message, "1001", 1);
        }

        /// <summary>The chart's picture as the control paints it, and the pixels of each colour in the main window.</summary>
        internal static Dictionary<int, int> Paint(AdvancedChartControl chart)
        {
            chart.RenderTimer.Invalidated = true;
            chart.RenderTimer.RedrawIfNeeded();
            Dictionary<int, int> colours = new Dictionary<int, int>();
            using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
            {
                chart.DrawToBitmap(bitmap, new Rectangle(Point.Empty, chart.Size));
                Rectangle area = chart.MainWindow2.ClientRectangle;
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

        internal static int Count(Dictionary<int, int> colours, Color colour)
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

        /// <summary>
        /// Choosing the line style in the chart model (as the panel's style box does) makes the
        /// bar renderer draw the closes as one line in its line colour, and no candle bodies.
        /// </summary>
        [Fact]
        public void LineStyleDrawsTheClosesAsALine()
        {
            AdvancedChartControl chart = OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(Bars(60, 0.5));
                chart.ViewSettings.DrawingType = AdvancedChartDrawingType.Line;
                Assert.Equal(AdvancedChartDrawingType.Line, chart.MainPriceRenderer.dhv);
                Dictionary<int, int> line = Paint(chart);
                Assert.True(Count(line, chart.MainPriceRenderer.linePen.Color) > 200);
                Assert.Equal(0, Count(line, chart.MainPriceRenderer.UpBrush.Color));
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// The line style's hover dot: the mouse passed over the bars at the right and then moved
        /// onto the price scale leaves the picture drawn with the mouse there from the start, with
        /// no dot on a bar hovered before.
        /// </summary>
        [Fact]
        public void LineHoverDotGoesWhenTheMouseLeavesTheBars()
        {
            AdvancedChartControl chart = OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(Bars(200, 0.5));
                chart.ViewSettings.DrawingType = AdvancedChartDrawingType.Line;
                Paint(chart);
                Rectangle area = chart.MainWindow2.ClientRectangle;
                int y = area.Top + area.Height / 2;
                Mouse(chart, "OnMouseMove", MouseButtons.None, area.Right + 10, y);
                Dictionary<int, int> away = Paint(chart);

                for (int x = area.Right - 1; x > area.Right - 10 * (int)chart.MainWindow.BarSpacing; x--)
                {
                    Mouse(chart, "OnMouseMove", MouseButtons.None, x, y);
                    chart.RenderTimer.Invalidated = true;
                    chart.RenderTimer.RedrawIfNeeded();
                }
                Mouse(chart, "OnMouseMove", MouseButtons.None, area.Right + 10, y);
                Dictionary<int, int> back = Paint(chart);
                int changed = away.Keys.Union(back.Keys).Sum(c => Math.Abs((away.TryGetValue(c, out int a) ? a : 0) - (back.TryGetValue(c, out int b) ? b : 0)));
                Assert.True(changed == 0, changed + " pixels differ from the picture with the mouse on the price scale");
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// A chart's settings as the panel saves them with the workspace (its property list) and
        /// hands back to a new chart when the workspace opens (callBack): the style and the volume
        /// study come back.
        /// </summary>
        [Fact]
        public void SettingsSavedFromAChartRestoreStyleAndVolumeOnANewOne()
        {
            AdvancedChartControl chart = OpenChart(out Form form);
            AdvancedChartControl restored = null;
            try
            {
                chart.ApplyCashItem(Bars(60, 0.5));
                chart.ViewSettings.DrawingType = AdvancedChartDrawingType.Bar;
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.VolumeBars, null, true));
                System.Collections.ArrayList saved = chart.Properties;

                restored = new AdvancedChartControl(null, (Charting.AppContext)Charting.AppContext.Instance);
                Assert.Equal(AdvancedChartDrawingType.Candle, restored.MainPriceRenderer.dhv);
                Assert.False(restored.VolumeRenderer.Visible);
                restored.callBack(saved);
                Assert.Equal(AdvancedChartDrawingType.Bar, restored.MainPriceRenderer.dhv);
                Assert.True(restored.VolumeRenderer.Visible);
            }
            finally
            {
                restored?.Dispose();
                form.Close();
            }
        }

        /// <summary>
        /// The volume bars action (the chart menu's command, through the chart's action processor)
        /// shows the volume study: columns in the theme's volume colours appear under the bars, and
        /// the same action hides them again.
        /// </summary>
        [Fact]
        public void VolumeBarsActionShowsAndHidesTheVolumeColumns()
        {
            AdvancedChartControl chart = OpenChart(out Form form);
            try
            {
                ThemeColors theme = App.Runtime.ThemeManager.Instance.ActiveTheme.Colors;
                Func<Dictionary<int, int>, int> volume = colours => Count(colours, theme.Chart_VolumeUpColor) + Count(colours, theme.Chart_VolumeDownColor) + Count(colours, theme.Chart_VolumeFixedColor);
                chart.ApplyCashItem(Bars(60, 0.5));
                Assert.Equal(0, volume(Paint(chart)));

                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.VolumeBars, null, true));
                Assert.True(chart.VolumeRenderer.Visible);
                Assert.True(volume(Paint(chart)) > 1000);

                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.VolumeBars, null, true));
                Assert.Equal(0, volume(Paint(chart)));
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// A trend line drawn as the user draws it: the drawing tools' line command (the chart's
        /// action processor) and two clicks on the chart of an instrument. The line is stored with
        /// the times and prices under the clicks (the later click right and lower) and drawn in
        /// its colour.
        /// </summary>
        [Fact]
        public void TwoClicksWithTheLineToolDrawATrendLine()
        {
            AdvancedChartControl chart = OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(Bars(60, 0.5));
                chart.ViewSettings.Instrument = EurUsd();
                // The first picture settles the scroll position (as the render timer's frames do
                // before a user can click).
                Paint(chart);
                Mouse(chart, "OnMouseMove", MouseButtons.None, 500, 350);
                Color[] before = Segment(chart, new Point(100, 100), new Point(500, 350));

                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.DrawingTool, com.TalnoNor.Trading.cache.Tools.DataCacheToolToolType.Line, true));
                Click(chart, 100, 100);
                Mouse(chart, "OnMouseMove", MouseButtons.None, 300, 250);
                Click(chart, 500, 350);

                List<ChartDrawing> drawings = chart.MainWindow2.Tools.Tools;
                Assert.Single(drawings);
                double[][] points = drawings[0].Tool.Points;
                Assert.Equal(2, points.Length);
                Assert.True(points[1][0] > points[0][0], "times " + points[0][0] + " " + points[1][0]);
                Assert.True(points[1][1] < points[0][1], "prices " + points[0][1] + " " + points[1][1]);
                Color[] after = Segment(chart, new Point(100, 100), new Point(500, 350));
                int changed = 0;
                for (int i = 0; i < after.Length; i++)
                {
                    if (after[i] != before[i])
                    {
                        changed++;
                    }
                }
                Assert.True(changed > after.Length * 3 / 4, "changed " + changed + " of " + after.Length);
            }
            finally
            {
                foreach (ChartDrawing drawing in new List<ChartDrawing>(chart.MainWindow2.Tools.Tools))
                {
                    ChartTools.ToolManager.Instance.RemoveTool(drawing.Tool);
                }
                form.Close();
            }
        }

        /// <summary>
        /// The chart menu's export command (through the chart's action processor) writes the
        /// chart's bars to a CSV file in the program's export folder: a header and one row per bar
        /// with its prices.
        /// </summary>
        [Fact]
        public void ExportDataWritesTheChartsBarsToACsvFile()
        {
            AdvancedChartControl chart = OpenChart(out Form form);
            string file = null;
            try
            {
                Trading.Orders.CachedInstrument instrument = EurUsd();
                chart.ApplyCashItem(new InstrumentBars(Bars(60, 0.5), instrument));
                chart.ViewSettings.Instrument = instrument;
                // The chart's history range starts with the bars' day.
                chart.ViewSettings.RangeStart = new DateTime(2026, 12, 1);
                com.TalnoNor.Trading.util.Utils.ExportSettings = null;
                Assert.True(chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.ExportData, null, true)));

                string folder = com.TalnoNor.Trading.util.Utils.ExportSettings.DirectoryName;
                file = System.IO.Directory.GetFiles(folder, "*.csv").OrderByDescending(System.IO.File.GetLastWriteTimeUtc).First();
                string[] lines = System.IO.File.ReadAllLines(file);
                Assert.Equal(61, lines.Length);
                Assert.Equal(6, lines[0].Split(',').Length);
                // date and time, open, close, low, high, volume of the first bar
                string[] first = lines.Single(line => line.StartsWith("2026-12-01 10:00,")).Split(',');
                Assert.Equal(new[] { 100.0, 100.5, 99.8, 100.7, 100.0 }, first.Skip(1).Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)));
            }
            finally
            {
                if (file != null)
                {
                    System.IO.File.Delete(file);
                }
                form.Close();
            }
        }

        /// <summary>
        /// An export whose numbered name is taken (the second of three exports deleted, so the count of
        /// the base name's files gives the third's number) goes to a free name: the third stays as it was.
        /// </summary>
        [Fact]
        public void ExportKeepsAnEarlierExportOfTheNumberItCounts()
        {
            AdvancedChartControl chart = OpenChart(out Form form);
            List<string> files = new List<string>();
            try
            {
                Trading.Orders.CachedInstrument instrument = EurUsd();
                chart.ApplyCashItem(new InstrumentBars(Bars(60, 0.5), instrument));
                chart.ViewSettings.Instrument = instrument;
                chart.ViewSettings.RangeStart = new DateTime(2026, 12, 1);
                com.TalnoNor.Trading.util.Utils.ExportSettings = null;
                Assert.True(chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.ExportData, null, true)));
                string first = System.IO.Directory.GetFiles(com.TalnoNor.Trading.util.Utils.ExportSettings.DirectoryName, "*.csv").OrderByDescending(System.IO.File.GetLastWriteTimeUtc).First();
                files.Add(first);
                string third = first.Substring(0, first.Length - 4) + "3.csv";
                files.Add(third);
                System.IO.File.WriteAllText(third, "earlier");
                string[] before = System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(first), "*.csv");
                Assert.True(chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.ExportData, null, true)));
                files.AddRange(System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(first), "*.csv").Except(before));
                Assert.Equal("earlier", System.IO.File.ReadAllText(third));
                Assert.Equal(3, files.Count);
            }
            finally
            {
                files.ForEach(System.IO.File.Delete);
                form.Close();
            }
        }

        /// <summary>
        /// The data box switched to follow the cursor (the chart menu's data box command, through
        /// the action processor) shows the prices and volume of the bar under the mouse, and of
        /// another bar when the mouse moves on.
        /// </summary>
        [Fact]
        public void DataBoxShowsTheBarUnderTheCursor()
        {
            AdvancedChartControl chart = OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(Bars(60, 0.5));
                chart.ViewSettings.Instrument = EurUsd();
                Paint(chart);
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.InfoWindowDisplayMode, null, true));
                Assert.Equal(DataBoxWindow.InfoWindowDisplayMode.Floated, chart.ChartSession.DisplayMode);

                foreach (int x in new[] { 300, 100 })
                {
                    Mouse(chart, "OnMouseMove", MouseButtons.None, x, 200);
                    Paint(chart);
                    int bar = (int)chart.CurrentSeries.TimeToIndex(chart.MainWindow.fie.PixelToTime(x), null);
                    double open = 100 + 0.5 * bar;
                    Assert.Equal(new[] { open, open + 0.5, open + 0.7, open - 0.2, 100.0 + bar },
                        new[] { "Open", "Close", "High", "Low", "Volume" }.Select(item => DataBoxValue(chart, item)));
                }
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// On a tick chart of a future, with the function that shows the settlement in place of the
        /// close allowed, the data box still names the last price of a bar Close: only whole-day
        /// bars end at a settlement.
        /// </summary>
        [Fact]
        public void DataBoxNamesTheCloseOfATickChartClose()
        {
            AdvancedChartControl chart = OpenChart(out Form form);
            com.TalnoNor.Trading.cache.Rules rules = UserSession.Current.DCache.Rules;
            try
            {
                rules.AddGlobalRule("FUNCTION_USE_SETTLEMENT_PRICE_INSTEAD_CLOSE", "1");
                List<BaseInterval> ticks = new List<BaseInterval>();
                DateTime start = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc);
                for (int i = 0; i < 60; i++)
                {
                    double price = 100 + 0.5 * i;
                    ticks.Add(new BaseInterval { Values = new[] { price, price, price, price }, LeftTicks = start.AddSeconds(i).Ticks, RightTicks = start.AddSeconds(i).Ticks, Volume = 1 });
                }
                InstrumentDescription description = InstrumentDescription.CreateInstrumentDescription(InstrumentTypeEnum.FUTURES, "1002", "ESZ6", "1002", 1);
                chart.ApplyCashItem(new ExportedHistorySeries(description, null, new TimeFrameInfo(0, 1), ticks, 0));
                Assert.Equal(0, chart.CurrentSeries.CashItem.Period);
                TradingDataManager manager = TradeApplication.Instance.TradeManager;
                com.TalnoNor.Trading.message.InstrumentMessage message = new com.TalnoNor.Trading.message.InstrumentMessage { Name = "ESZ6", Descr = "E-mini", Precision = 2, PointSize = 0.25, LotSize = 1, InstrType = InstrumentTypeEnum.FUTURES };
                Trading.Orders.CachedInstrument future = new Trading.Orders.CachedInstrument(manager.ActiveCache, manager.DCache, message, "1002", 1);
                chart.ViewSettings.Instrument = future;
                chart.ChartSession.Instrument = future;
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.InfoWindowDisplayMode, null, true));
                Mouse(chart, "OnMouseMove", MouseButtons.None, 300, 200);
                Paint(chart);
                System.Collections.IDictionary items = (System.Collections.IDictionary)typeof(DataBoxWindow).GetField("drawItems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(chart.ChartSession);
                string label = null;
                foreach (System.Collections.DictionaryEntry entry in items)
                {
                    if (entry.Key.ToString() == "Close")
                    {
                        label = (string)entry.Value.GetType().GetProperty("Label").GetValue(entry.Value);
                    }
                }
                Assert.NotNull(label);
                Assert.NotEqual(Localization2.Translate("chart.infoWindow.Items.Settlement"), label);
            }
            finally
            {
                rules.AddGlobalRule("FUNCTION_USE_SETTLEMENT_PRICE_INSTEAD_CLOSE", null);
                form.Close();
            }
        }

        /// <summary>
        /// Zoom by rectangle (the chart's zoom command, through the action processor) and a drag
        /// over part of the bars: the window then shows about the dragged bars, wider, ending at the
        /// drag's right edge; the scroll command (a drag of the time scale to the right) shows older
        /// bars.
        /// </summary>
        [Fact]
        public void RectangleZoomShowsTheDraggedBarsAndScrollingShowsOlderOnes()
        {
            AdvancedChartControl chart = OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(Bars(200, 0.5));
                Paint(chart);
                int lastBar = (int)chart.CurrentSeries.TimeToIndex(chart.MainWindow.fie.PixelToTime(400), null);
                int firstBar = (int)chart.CurrentSeries.TimeToIndex(chart.MainWindow.fie.PixelToTime(200), null);

                Assert.True(chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.ZoomByRect, null, true)));
                Mouse(chart, "OnMouseMove", MouseButtons.None, 200, 150);
                Mouse(chart, "OnMouseDown", MouseButtons.Left, 200, 150);
                Mouse(chart, "OnMouseMove", MouseButtons.Left, 400, 300);
                Mouse(chart, "OnMouseUp", MouseButtons.Left, 400, 300);
                Paint(chart);
                Assert.InRange(chart.MainWindow.VisibleBarCount, (lastBar - firstBar) * 0.7, (lastBar - firstBar) * 1.5);
                Assert.InRange(chart.MainWindow.LastBar, lastBar - 1, lastBar);

                double position = chart.MainWindow.LastBar;
                Assert.True(chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.ScrollChart, new ChartActionArgs(ChartDragDirection.Right), true)));
                Paint(chart);
                Assert.True(chart.MainWindow.LastBar < position);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// The mouse wheel over the chart (its zoom buttons' wheel handler; the wheel's event as Mono's
        /// message loop gives it) zooms in a notch up, so the window shows fewer bars, and out again a
        /// notch down.
        /// </summary>
        [Fact]
        public void MouseWheelZoomsTheChartInAndOut()
        {
            AdvancedChartControl chart = OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(Bars(300, 0.5));
                Paint(chart);
                double shown = chart.MainWindow.VisibleBarCount;
                System.Reflection.MethodInfo wheel = typeof(Control).GetMethod("OnMouseWheel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                wheel.Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.None, 0, 300, 200, 120) });
                Paint(chart);
                Assert.True(chart.MainWindow.VisibleBarCount < shown, "the wheel did not zoom in");
                wheel.Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.None, 0, 300, 200, -120) });
                Paint(chart);
                Assert.Equal(shown, chart.MainWindow.VisibleBarCount, 1);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// A drag down the price scale widens the price range by the dragged share of the scale's
        /// height, measured from the range at the press, however many mouse moves the drag takes.
        /// </summary>
        [Fact]
        public void PriceScaleDragZoomsByTheDragsLength()
        {
            AdvancedChartControl chart = OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(Bars(100, 0.5));
                Paint(chart);
                PriceScaleRenderer2 scale = new[] { chart.MainWindow.PriceScale, chart.MainWindow.LeftPriceScale }.First(s => s.Visible && s.Rectangle.Width > 0);
                Rectangle bounds = scale.Rectangle;
                int x = bounds.X + bounds.Width / 2, y = bounds.Y + bounds.Height / 3;
                double range = chart.MainWindow.MaxValueForRediwie - chart.MainWindow.MinValueForRediwie;

                Mouse(chart, "OnMouseMove", MouseButtons.None, x, y);
                Mouse(chart, "OnMouseDown", MouseButtons.Left, x, y);
                for (int dy = 0; dy <= 60; dy += 20)
                {
                    Mouse(chart, "OnMouseMove", MouseButtons.Left, x, y + dy);
                }
                Mouse(chart, "OnMouseUp", MouseButtons.Left, x, y + 60);

                double expected = range * (1 + 60.0 / bounds.Height);
                Assert.Equal(expected, chart.MainWindow.MaxValueForRediwie - chart.MainWindow.MinValueForRediwie, 6);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// A line-style setting of the chart (the cross-hair's) written as the workspace writes the
        /// chart's settings and read back as it restores them gives the chart the saved colour and width.
        /// </summary>
        [Fact]
        public void LineStyleSettingComesBackFromTheSavedChart()
        {
            AdvancedChartControl chart = OpenChart(out Form form);
            try
            {
                ChartStyles.PropertyItem saved = ChartStyles.PropertyItem.Find(chart.Properties, "property.trackShowCrossHair");
                ((ChartStyles.LineStyle)saved.Value).Set(new ChartStyles.LineStyle(Color.Orange, 2, 3) { visible = true });
                chart.callBack(new System.Collections.ArrayList { new ChartStyles.PropertyItem(saved.ToXmlNode()) });

                ChartStyles.LineStyle restored = (ChartStyles.LineStyle)ChartStyles.PropertyItem.Find(chart.Properties, "property.trackShowCrossHair").Value;
                Assert.Equal(Color.Orange.ToArgb(), restored.lineColor.ToArgb());
                Assert.Equal(3, restored.width);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// The left volume profile's date range, written as the workspace writes the chart's settings and
        /// read back as it restores them at a restart, gives the profile the saved range.
        /// </summary>
        [Fact]
        public void VolumeProfileRangeComesBackFromTheSavedChart()
        {
            AdvancedChartControl chart = OpenChart(out Form form);
            try
            {
                var range = new Tuple<DateTime, DateTime>(new DateTime(2026, 12, 1, 9, 30, 0), new DateTime(2026, 12, 1, 16, 0, 0));
                ChartStyles.PropertyItem saved = ChartStyles.PropertyItem.Find(chart.Properties, "LeftVolumeProfile.RangeDate");
                saved.Value = range;
                chart.callBack(new System.Collections.ArrayList { new ChartStyles.PropertyItem(saved.ToXmlNode()) });

                Assert.Equal(range, ChartStyles.PropertyItem.Find(chart.Properties, "LeftVolumeProfile.RangeDate").Value);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>The value a data box row shows (its item named as InfoWindowItemType).</summary>
        private static double DataBoxValue(AdvancedChartControl chart, string item)
        {
            System.Collections.IDictionary items = (System.Collections.IDictionary)typeof(DataBoxWindow).GetField("drawItems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(chart.ChartSession);
            foreach (System.Collections.DictionaryEntry entry in items)
            {
                if (entry.Key.ToString() == item)
                {
                    string text = (string)entry.Value.GetType().GetProperty("Value").GetValue(entry.Value);
                    return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value) ? value : double.NaN;
                }
            }
            return double.NaN;
        }

        /// <summary>Bars of an instrument of the cache (as the chart's series of a loaded instrument resolve it).</summary>
        internal sealed class InstrumentBars : ExportedHistorySeries
        {
            public InstrumentBars(ExportedHistorySeries bars, Trading.Orders.IInstrument instrument)
                : base(bars.InstrumentDescription, null, new TimeFrameInfo(1, 1), new List<BaseInterval>(bars.b), 0)
            {
                baseInstrument = instrument;
            }
        }

        /// <summary>The painted pixels along the inner part of a segment (its ends left out).</summary>
        internal static Color[] Segment(AdvancedChartControl chart, Point from, Point to)
        {
            chart.RenderTimer.Invalidated = true;
            chart.RenderTimer.RedrawIfNeeded();
            List<Color> pixels = new List<Color>();
            using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
            {
                chart.DrawToBitmap(bitmap, new Rectangle(Point.Empty, chart.Size));
                for (int step = 10; step <= 90; step++)
                {
                    pixels.Add(bitmap.GetPixel(from.X + (to.X - from.X) * step / 100, from.Y + (to.Y - from.Y) * step / 100));
                }
            }
            return pixels.ToArray();
        }

        internal static void Mouse(Control control, string handler, MouseButtons button, int x, int y)
        {
            typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(button, button == MouseButtons.None ? 0 : 1, x, y, 0) });
        }

        internal static void Click(Control control, int x, int y)
        {
            Mouse(control, "OnMouseMove", MouseButtons.None, x, y);
            Mouse(control, "OnMouseDown", MouseButtons.Left, x, y);
            Mouse(control, "OnMouseUp", MouseButtons.Left, x, y);
        }
    }
}
