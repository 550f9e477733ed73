using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Panels;
using Charting;
using Charting3;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.cash;
using TradeHistory;
using Xunit;

namespace Tests.Chart017
{
    /// <summary>
    /// Chart jobs a new user meets first, on the chart (and the chart panel) of EUR/USD at the stand-in
    /// trading server: a Renko chart, the drawing toolbar's first buttons, and the quick-trade bar's time in force.
    /// </summary>
    public class ChartFaultsTests : IClassFixture<Tests.Connect006.StandInServer>
    {
        private readonly Tests.Connect006.StandInServer server;

        public ChartFaultsTests(Tests.Connect006.StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Renko on ticks with the time-frame editor's default settings (the panel's reset-time-frame request):
        /// the chart builds its bricks from the tick history, each brick (the forming last one left out) moving
        /// 10 points with its high and low at its open and close, and follows a live quote 40 points higher with
        /// bricks up to it (handed to the chart by the connection's quote cache); each brick's volume is the sum of
        /// its ticks' sizes.
        /// </summary>
        [Fact]
        public void RenkoOnTicksBuildsBricksAndFollowsTheMarket()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            Form form = null;
            try
            {
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(Pumped(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
                ChartHost timeBars = chart.CurrentSeries.CashItem;

                // The editor's Renko: built from 1 tick (period 0), box 10, classic, extension and inversion 50, no wicks, current bar built.
                var renko = new RenkoSettings(RenkoStyle.Classic, 10, 50, 50, false, true, false);
                chart.CommandProcessor.ExecuteCommand(new ChartCommand(ChartCommandType.RequestResetTimeFrame), new Parties.TimeFrame(0, -1, renko, null, false));
                Assert.True(Pumped(() => !chart.IsLoading && chart.CurrentSeries.CashItem != timeBars && chart.CurrentSeries.Count > 10), "no renko bricks reached the chart");
                ChartHost bricks = chart.CurrentSeries.CashItem;
                double point = chart.ChartModel.Instrument.PointSize;
                Func<int, PriceType, double> v = (i, price) => Math.Round(bricks[i, price] / point);
                for (int i = 0; i < bricks.Count - 1; i++)
                {
                    double open = v(i, PriceType.Open), close = v(i, PriceType.Close);
                    Assert.Equal(10, Math.Abs(close - open));
                    Assert.True(v(i, PriceType.High) == Math.Max(open, close) && v(i, PriceType.Low) == Math.Min(open, close), "brick " + i + " high/low " + v(i, PriceType.High) + "/" + v(i, PriceType.Low));
                }

                // A quote as the connection's quote cache takes it from the server (of the size of the server's quotes) and
                // hands it to the chart's series; the bricks are read as that quote leaves them (the server's next live
                // quote, on the quote cache's thread, may bring them back to the market right after).
                double last = bricks[bricks.Count - 1, PriceType.Close];
                var instrument = chart.ChartModel.Instrument;
                double size = instrument.Level1.getBidSize(false);
                var quote = new com.TalnoNor.Trading.message.Quote1Message { TradableId = instrument.TradableId, QuoteRouteId = instrument.QuoteRouteId, Bid = last + 40 * point, Ask = last + 40 * point, BidSize = size, AskSize = size, cTime = DateTime.UtcNow.AddSeconds(1) };
                double followed = double.NaN;
                Action<ChartHost, com.TalnoNor.Trading.message.QuoteMessage> received = (series, message) => { if (message == quote) followed = series[series.Count - 1, PriceType.Close]; };
                bricks.QuoteReceived += received;
                bricks.Quotes.ProcessQuote(quote);
                bricks.QuoteReceived -= received;
                Assert.True(followed >= last + 30 * point, "the bricks stay at " + followed + " under a quote at " + (last + 40 * point));

                // The data box's volume of each brick, the forming one too, is the sum of its ticks' sizes, as the tick chart shows them.
                Func<int, double> excess = i =>
                {
                    double? volume;
                    long? ticks;
                    bricks.GetVolumeAndTicks(i, out volume, out ticks);
                    return (volume ?? 0) - (ticks ?? 0) * size;
                };
                Func<int> wrong = () => Enumerable.Range(0, bricks.Count).Where(i => excess(i) != 0).DefaultIfEmpty(-1).First();
                Assert.True(size > 0 && Pumped(() => wrong() < 0), "brick " + wrong() + " of " + bricks.Count + " has a volume of " + excess(Math.Max(0, wrong())) + " over its ticks of " + size);
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The chart panel's drawing toolbar: its first button (selection) puts an armed drawing tool away,
        /// the second switches the cross-hair, the third the drawings' magnet (snap to the bars), and the
        /// fourth deletes all drawings.
        /// </summary>
        [Fact]
        public void DrawingToolbarFirstButtonsSelectCrosshairMagnetAndDeleteAll()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            try
            {
                DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
                panel = OpenPanel(form, cache);
                AdvancedChartControl chart = panel.Chart;
                var toolbar = (ToolStrip)typeof(AdvancedChartPanel2).GetField("chartToolBar", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                Action<int> click = index => typeof(ToolStripItem).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(toolbar.Items[index], new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
                ChartTests.Paint(chart);

                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Line, true));
                click(0);
                Assert.Null(chart.ToolCreator.CurrentTool);
                Assert.True(chart.ActionProcessor.GetAdvancedChartActionState(((OrderEntry2.DrawingToolbarButton)toolbar.Items[0].Tag).Action).IsChecked, "the selection button is not shown checked");

                // The cross-hair's lines through the pointer are drawn, and after the click they are not.
                typeof(Control).GetMethod("OnMouseEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(chart, new object[] { EventArgs.Empty });
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, 300, 200);
                Func<int> crosshair = () =>
                {
                    var colours = ChartTests.Paint(chart);
                    return ChartTests.Count(colours, chart.GridRenderer.HorizontalLineColor) + ChartTests.Count(colours, chart.GridRenderer.VerticalLineColor);
                };
                int shown = crosshair();
                Assert.True(shown > 100, "no cross-hair drawn");
                click(1);
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, 300, 200);
                Assert.True(crosshair() < shown / 2, "the cross-hair's lines are drawn in " + crosshair() + " pixels, before in " + shown);

                bool magnet = chart.SnapModeEnabled;
                click(2);
                Assert.NotEqual(magnet, chart.SnapModeEnabled);

                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Line, true));
                ChartTests.Click(chart, 100, 100);
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, 300, 200);
                ChartTests.Click(chart, 400, 250);
                Assert.Single(chart.MainWindow2.Tools.Tools);
                click(3);
                Assert.Empty(chart.MainWindow2.Tools.Tools);
            }
            finally
            {
                if (panel != null)
                    foreach (ChartDrawing drawing in panel.Chart.MainWindow2.Tools.Tools.ToList())
                        ChartTools.ToolManager.Instance.RemoveTool(drawing.Tool);
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                Tests.OrderEntry015.WorkingOrderTests.DisposeReplacedMarginBlocks();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A slow click on the drawing toolbar's magnet button, a button without a group popup, held for three GUI ticks
        /// before it is let go, still switches the magnet.
        /// </summary>
        [Fact]
        public void DrawingToolbarPlainButtonHeldBeforeItsReleaseStillActs()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            try
            {
                DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
                panel = OpenPanel(form, cache);
                var toolbar = (OrderEntry2.DrawingToolbar)typeof(AdvancedChartPanel2).GetField("chartToolBar", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                var press = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
                bool magnet = panel.Chart.SnapModeEnabled;

                typeof(ToolStripItem).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(toolbar.Items[2], new object[] { press });
                for (int tick = 0; tick < 3; tick++)
                    typeof(OrderEntry2.DrawingToolbar).GetMethod("OnGuiTick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(toolbar, null);
                typeof(ToolStripItem).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(toolbar.Items[2], new object[] { press });

                Assert.NotEqual(magnet, panel.Chart.SnapModeEnabled);
            }
            finally
            {
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                Tests.OrderEntry015.WorkingOrderTests.DisposeReplacedMarginBlocks();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// With the magnet on (as the chart panel starts), a horizontal line placed 5 px below a bar's low is placed
        /// on the low, as a dragged drawing snaps.
        /// </summary>
        [Fact]
        public void MagnetSnapsANewlyPlacedHorizontalLineToTheBarsLow()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            try
            {
                DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
                panel = OpenPanel(form, cache);
                AdvancedChartControl chart = panel.Chart;
                ChartTests.Paint(chart);
                Assert.True(chart.SnapModeEnabled, "the magnet is off");
                ChartHost bars = chart.CurrentSeries.CashItem;
                int bar = bars.Count - 20;
                ICoordinateMapper converter = chart.MainWindow2.PointsConverter;
                int x = (int)converter.TimeToPixel((decimal)(bars.GetOpenTime(bar) + bars.GetCloseTime(bar)) / 2);
                int low = (int)converter.PriceToValue(bars[bar, PriceType.Low]);

                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.HorizontalLine, true));
                ChartTests.Click(chart, x, low + 5);

                double placed = chart.MainWindow2.Tools.Tools.Single().Tool.Points[0][1];
                Assert.True(Math.Abs(converter.PriceToValue(placed) - low) < 1, "the line is at " + placed + " (y " + converter.PriceToValue(placed) + "), the bar's low at " + bars[bar, PriceType.Low] + " (y " + low + ")");
            }
            finally
            {
                if (panel != null)
                    foreach (ChartDrawing drawing in panel.Chart.MainWindow2.Tools.Tools.ToList())
                        ChartTools.ToolManager.Instance.RemoveTool(drawing.Tool);
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                Tests.OrderEntry015.WorkingOrderTests.DisposeReplacedMarginBlocks();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// With the chart's mouse trading on, the order of a click in the chart takes the time in force that
        /// the quick-trade bar shows (GTC), not the one of the panel's order entry (Day).
        /// </summary>
        [Fact]
        public void MouseTradingOrderTakesTheQuickTradeBarsTif()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            DataCache2 cache = null;
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            try
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
                cache = Tests.Core018.PositionTests.Connect(server.Address);
                var orders = (PositionOrderCache)cache.OpenOrdersCache;
                panel = OpenPanel(form, cache);
                AdvancedChartControl chart = panel.Chart;
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.CreateInstance(ChartActionType.ToggleMouseTradeMenu, null, true), false);
                ChartTests.Paint(chart);
                var bar = (OrderEntry2.ChartQuantityBarControl)typeof(AdvancedChartPanel2).GetField("_quantityBar", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                var entry = (OrderEntry.NewStyleOrderEntryPanel)typeof(AdvancedChartPanel2).GetField("_orderEntry", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                int tif = bar.SelectedTif;
                Assert.NotEqual(entry.Duration, tif);

                int count = orders.Orders.Count;
                ChartTests.Click(chart, 300, chart.MainWindow2.ClientRectangle.Top + 80);
                ChartTests.Mouse(chart, "OnMouseClick", MouseButtons.Left, 300, chart.MainWindow2.ClientRectangle.Top + 80);
                Assert.True(Pumped(() => orders.Orders.Count > count), "the click placed no order");
                Assert.Equal(tif, orders.Orders.Last().TimeInForce);
            }
            finally
            {
                if (cache != null && ((PositionOrderCache)cache.OpenOrdersCache).Orders.Count > 0)
                    cache.ConnectionManager.CancelOrderList(((PositionOrderCache)cache.OpenOrdersCache).Orders.Select(o => o.PositionId).ToList(), null, null, ActiveTradeManager.PlacedFrom.OTHER);
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                Tests.OrderEntry015.WorkingOrderTests.DisposeReplacedMarginBlocks();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The chart panel's title (built at its populate and at a symbol change) names the instrument and then the
        /// kind of chart drawn, "EUR/USD Candle", not a type of the program.
        /// </summary>
        [Fact]
        public void PanelTitleNamesTheInstrumentAndTheChartsKind()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            try
            {
                panel = OpenPanel(form, Tests.Core018.PositionTests.Connect(server.Address));
                Assert.EndsWith(" EUR/USD Candle", panel.VisName);
            }
            finally
            {
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                Tests.OrderEntry015.WorkingOrderTests.DisposeReplacedMarginBlocks();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>The chart panel of EUR/USD, with its bars loaded and its order entry shown.</summary>
        private static AdvancedChartPanel2 OpenPanel(Form form, DataCache2 cache)
        {
            var panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
            form.Controls.Add(panel);
            panel.Show();
            panel.Instrument = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
            panel.populate();
            panel.ShowOrderEntry = true;
            Assert.True(Pumped(() => panel.Chart.CurrentSeries != null && panel.Chart.CurrentSeries.Count > 50 && !panel.Chart.IsLoading), "no bars");
            return panel;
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
