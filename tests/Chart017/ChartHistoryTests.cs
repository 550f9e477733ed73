using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Charting;
using Charting3;
using com.TalnoNor.Trading.cash;
using Tests.Connect006;
using TradeHistory;
using Xunit;
using VendorServices = com.TalnoNor.Trading.VendorServices;

namespace Tests.Chart017
{
    /// <summary>
    /// A chart of an instrument of a session with the stand-in trading server, joined as the program
    /// joins it: the application's connection list from a settings node, the active connection
    /// connected until the session's data is ready, then the chart given the session's instrument (as
    /// the chart panel's symbol box gives it), which loads its history from the connection.
    /// </summary>
    public class ChartHistoryTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public ChartHistoryTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The chart of EUR/USD, given the session's account and the instrument as the chart panel
        /// gives them, gets the stand-in's one-minute bars through its own history request and draws
        /// them as candles in the up and down colours.
        /// </summary>
        [Fact]
        public void ChartOfAnInstrumentDrawsTheServersBars()
        {
            Connect();
            Form form = null;
            try
            {
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                // The load ends its loading state before it sets the window's range to the new bars; its end is this notice.
                var loaded = new ManualResetEventSlim();
                chart.LoadHistoryNewFinished += _ => loaded.Set();
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(WaitFor(() => loaded.IsSet && chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");

                Dictionary<int, int> colours = ChartTests.Paint(chart);
                Assert.True(ChartTests.Count(colours, chart.MainPriceRenderer.UpBrush.Color) > 100);
                Assert.True(ChartTests.Count(colours, chart.MainPriceRenderer.DownBrush.Color) > 100);
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A live quote of a later minute than the last of the EUR/USD chart's one-minute bars (as the
        /// quote cache hands the server's quotes to the chart's bars) opens a new bar, which the chart
        /// shows at the quote's price.
        /// </summary>
        [Fact]
        public void LiveQuoteOfTheNextMinuteAddsABarToTheChart()
        {
            Connect();
            Form form = null;
            try
            {
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(WaitFor(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
                ChartHost bars = chart.CurrentSeries.CashItem;
                int shown = chart.CurrentSeries.Count;

                var quote = new com.TalnoNor.Trading.message.Quote1Message { Bid = 1.5, Ask = 1.5, cTime = DateTime.UtcNow.AddMinutes(2) };
                bars.newQuote(quote);

                Assert.True(chart.CurrentSeries.Count > shown, "the chart shows no new bar");
                Assert.Equal(1.5, bars[bars.Count - 1, PriceType.Close]);
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The VWAP action (chart menu command through the action processor) on the EUR/USD chart shows
        /// the volume-weighted average price of the line's cycle (set to two days, so the cycle holds the
        /// chart's bars at any time of day), calculated from the connection's history; it is calculated
        /// and drawn again after a switch to 15-minute bars (the panel's reset-time-frame request, whose
        /// history load reloads the VWAP lines); the action again hides it.
        /// </summary>
        [Fact]
        public void VwapIsDrawnAgainAfterATimeFrameSwitch()
        {
            Connect();
            Form form = null;
            try
            {
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(WaitFor(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.Vwap, null, true));
                chart.CrosshairRenderer.callBack(new System.Collections.ArrayList { new ChartStyles.PropertyItem("VWAPLineRenderer_1.CustomCycle", 2, 0, "property.VWAP") });
                Assert.True(WaitFor(() => !chart.CrosshairRenderer.HasPendingUpdate));
                Color line = App.Runtime.ThemeManager.Instance.ActiveTheme.Colors.Chart_VWAPRenderer_Line1Color;
                Assert.True(ChartTests.Count(ChartTests.Paint(chart), line) > 100);
                ChartHost minuteBars = chart.CurrentSeries.CashItem;

                chart.CommandProcessor.ExecuteCommand(new ChartCommand(ChartCommandType.RequestResetTimeFrame), new Parties.TimeFrame(15, -1));
                Assert.True(WaitFor(() => !chart.IsLoading && chart.CurrentSeries.CashItem != minuteBars && chart.CurrentSeries.Count > 10), "no 15-minute bars reached the chart");
                Assert.True(WaitFor(() => !chart.CrosshairRenderer.HasPendingUpdate), "the VWAP stays calculating");
                Assert.True(ChartTests.Count(ChartTests.Paint(chart), line) > 100);

                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.Vwap, null, true));
                Assert.Equal(0, ChartTests.Count(ChartTests.Paint(chart), line));
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// After a switch to 15-minute bars (the panel's reset-time-frame request) the EUR/USD chart shows
        /// its newest bars, though the one-minute view had been dragged back to older ones.
        /// </summary>
        [Fact]
        public void TimeFrameSwitchShowsTheNewestBars()
        {
            Connect();
            Form form = null;
            try
            {
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(WaitFor(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
                ChartTests.Paint(chart);
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, 200, 200);
                ChartTests.Mouse(chart, "OnMouseDown", MouseButtons.Left, 200, 200);
                for (int x = 220; x <= 600; x += 20)
                    ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.Left, x, 200);
                ChartTests.Mouse(chart, "OnMouseUp", MouseButtons.Left, 600, 200);
                ChartTests.Paint(chart);
                Assert.True(chart.MainWindow2.LastBar < chart.CurrentSeries.Count - 10, "the drag did not move the view back");
                ChartHost minuteBars = chart.CurrentSeries.CashItem;

                chart.CommandProcessor.ExecuteCommand(new ChartCommand(ChartCommandType.RequestResetTimeFrame), new Parties.TimeFrame(15, -1));
                Assert.True(WaitFor(() => !chart.IsLoading && chart.CurrentSeries.CashItem != minuteBars && chart.CurrentSeries.Count > 10), "no 15-minute bars reached the chart");
                ChartTests.Paint(chart);
                Assert.True(chart.MainWindow2.LastBar >= chart.CurrentSeries.Count - 1, "the view ends at bar " + chart.MainWindow2.LastBar + " of " + chart.CurrentSeries.Count);
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A chart type chosen in the chart panel's time-frame selector (the panel's reset-time-frame
        /// request, each type with its default settings) makes the chart load its history again and
        /// build that type's bars from it, which it draws: Renko bricks of 10 points, Kagi lines
        /// reversing on 10 points, three-line-break lines, point-and-figure columns of 5-point boxes
        /// reversing on 3 boxes. Each kind's rule is checked on the bars the chart shows (the last one
        /// may still be forming).
        /// </summary>
        [Theory]
        [InlineData("renko")]
        [InlineData("kagi")]
        [InlineData("lineBreak")]
        [InlineData("pnf")]
        public void ChartTypeBuildsItsBarsFromTheServersHistory(string type)
        {
            Connect();
            Form form = null;
            try
            {
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(WaitFor(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
                ChartHost timeBars = chart.CurrentSeries.CashItem;

                Charting3.ChartMode mode = type == "renko" ? new Charting3.RenkoSettings("") : type == "kagi" ? new Charting3.KagiSettings("") : type == "lineBreak" ? (Charting3.ChartMode)new Charting3.ThreeLineBreakSettings("") : new Charting3.PointAndFigureSettings("");
                chart.CommandProcessor.ExecuteCommand(new ChartCommand(ChartCommandType.RequestResetTimeFrame), new Parties.TimeFrame(1, -1, mode, null, false));
                Assert.True(WaitFor(() => !chart.IsLoading && chart.CurrentSeries.CashItem != timeBars && chart.CurrentSeries.Count > 10), "no " + type + " bars reached the chart");
                ChartHost bars = chart.CurrentSeries.CashItem;
                // Live quotes may add bars meanwhile: the bars there now are checked, the last one left out.
                int count = bars.Count;
                double point = chart.ChartModel.Instrument.PointSize;
                Func<int, PriceType, double> v = (i, price) => Math.Round(bars[i, price] / point);
                for (int i = 1; i < count - 1; i++)
                {
                    double open = v(i, PriceType.Open), close = v(i, PriceType.Close), move = close - open, previousMove = v(i - 1, PriceType.Close) - v(i - 1, PriceType.Open);
                    switch (type)
                    {
                        case "renko":
                            Assert.Equal(10, Math.Abs(move));
                            break;
                        case "kagi":
                            Assert.Equal(v(i - 1, PriceType.Close), open);
                            Assert.True(Math.Sign(move) == -Math.Sign(previousMove) && Math.Abs(move) >= 10, "kagi line " + i);
                            break;
                        case "lineBreak":
                            bool reversal = Math.Sign(move) != Math.Sign(previousMove);
                            double previousClose = v(i - 1, PriceType.Close);
                            if (!reversal)
                                Assert.True(move > 0 ? close > previousClose : close < previousClose, "line " + i);
                            else
                            {
                                // A reversal closes beyond the far end of the last three lines of the run it ends (all of a shorter run).
                                int first = i - 1;
                                while (first > 0 && first > i - 3 && Math.Sign(v(first - 1, PriceType.Close) - v(first - 1, PriceType.Open)) == Math.Sign(previousMove))
                                    first--;
                                Assert.True(Enumerable.Range(first, i - first).All(j => move > 0 ? close > Math.Max(v(j, PriceType.Open), v(j, PriceType.Close)) : close < Math.Min(v(j, PriceType.Open), v(j, PriceType.Close))), "reversal line " + i);
                            }
                            break;
                        case "pnf":
                            Assert.True(Math.Sign(move) == -Math.Sign(previousMove) && Math.Abs(move) % 5 == 0 && Math.Abs(move) >= 15, "column " + i);
                            break;
                    }
                }

                Dictionary<int, int> colours = ChartTests.Paint(chart);
                Assert.True(ChartTests.Count(colours, chart.MainPriceRenderer.UpBrush.Color) + ChartTests.Count(colours, chart.MainPriceRenderer.DownBrush.Color) > 500);
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A price range chosen in the chart panel's time-frame selector (the panel's reset-time-frame request with
        /// period 2011 and a range of 11 points, as the time-frame editor makes it) builds range bars from the
        /// server's ticks: each bar the chart shows, but the forming last, spans 11 points from its low to its high,
        /// and the countdown the chart draws tells the points still to go up and down.
        /// </summary>
        [Fact]
        public void PriceRangeBuildsBarsOfTheRange()
        {
            Connect();
            Form form = null;
            try
            {
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(WaitFor(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
                ChartHost timeBars = chart.CurrentSeries.CashItem;

                chart.CommandProcessor.ExecuteCommand(new ChartCommand(ChartCommandType.RequestResetTimeFrame), new Parties.TimeFrame(2011, -1, new Charting3.RangeSettings("") { RangeSize = 11 }, null, false));
                Assert.True(WaitFor(() => !chart.IsLoading && chart.CurrentSeries.CashItem != timeBars && chart.CurrentSeries.Count > 10), "no range bars reached the chart");
                ChartHost bars = chart.CurrentSeries.CashItem;
                int count = bars.Count;
                double point = chart.ChartModel.Instrument.PointSize;
                for (int i = 0; i < count - 1; i++)
                    Assert.Equal(11, Math.Round((bars[i, PriceType.High] - bars[i, PriceType.Low]) / point));
                Assert.Matches(@"^-?\d+t / -?\d+t$", bars.GetTimeToNext());
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// Five-second bars made from one-second bars, as the history provider merges a loaded history
        /// into the asked period (HistoryProcessor.ProcessHistory with a step of 5): each starts on its
        /// five-second border of the bars' own day and holds the seconds up to the next border.
        /// </summary>
        [Fact]
        public void FiveSecondBarsStartOnTheirFiveSecondBorders()
        {
            DateTime start = new DateTime(2024, 3, 5, 10, 0, 3);
            var seconds = new List<BaseInterval>();
            for (int i = 0; i < 12; i++)
                seconds.Add(new BaseInterval(new double[] { start.AddSeconds(i).Ticks, 1.1 + i, 1.1 + i, 1.1 + i, 1.1 + i, 1 }, 10093, 0));

            List<BaseInterval> bars = ChartHistory.HistoryProcessor.ProcessHistory(seconds, 5, 5 * 10093, new HistoryRequest { Options = new TimeFrameInfo(5 * 10093, 1) });

            Assert.Equal(new[] { start.AddSeconds(-3), start.AddSeconds(2), start.AddSeconds(7) }, bars.Select(b => b.LeftTime));
            Assert.Equal(new double[] { 2, 5, 5 }, bars.Select(b => b.Volume));
        }

        /// <summary>
        /// The grid panel (Terminal > grid) shows four charts in cells of a quarter of its size: the controls of a cell's
        /// tool strip, narrower than in a chart panel, do not stand over each other (the order entry button, placed from
        /// the right edge, stood over the range combo), and EUR/USD picked in a cell's symbol box brings the server's
        /// bars to that cell's chart.
        /// </summary>
        [Fact]
        public void GridCellTakesTheSymbolOfItsToolStrip()
        {
            Connect();
            Form form = new Form { Size = new Size(1000, 600) };
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            App.Panels.GridPanel grid = null;
            try
            {
                form.Show();
                grid = new App.Panels.GridPanel(Charting.AppContext.Instance) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(grid);
                grid.Show();
                Application.DoEvents();
                var cell = (App.Panels.AdvancedChartPanel2)grid.ChildPanels[0];
                var strip = (Positions.ButtonPanel)typeof(App.Panels.AdvancedChartPanel2).GetField("toolStrip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cell);
                Control[] shown = strip.Buttons.Where(c => c.Visible && strip.ClientRectangle.IntersectsWith(c.Bounds)).ToArray();
                Assert.DoesNotContain(shown, a => shown.Any(b => a != b && a.Bounds.IntersectsWith(b.Bounds)));

                var lookup = shown.OfType<AccountLookup.AdvancedSymbolLookup>().Single();
                var eurUsd = TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD");
                _ = lookup.SelectInstrumentInternalAsync(eurUsd);
                Assert.True(WaitFor(() => cell.Chart.CurrentSeries != null && cell.Chart.CurrentSeries.Count > 50 && !cell.Chart.IsLoading), "no bars reached the cell's chart");
                Assert.Equal(eurUsd.InstrumentDescription, cell.Instrument.InstrumentDescription);
            }
            finally
            {
                grid?.ChildPanels.OfType<App.Panels.AdvancedChartPanel2>().ToList().ForEach(ChartMenuTests.ClosePanel);
                grid?.Dispose();
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// An instrument chosen in the chart panel's overlay dialog (XYZ on the EUR/USD chart, OK) is laid over
        /// the chart: its bars load from the stand-in's history for the overlay's own instrument and are drawn
        /// beside the chart's own, which stay drawn.
        /// </summary>
        [Fact]
        public void OverlayChosenInTheOverlayDialogDrawsItsBars()
        {
            Connect();
            Form form = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            try
            {
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(WaitFor(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
                Dictionary<int, int> before = ChartTests.Paint(chart);
                int Bars(Dictionary<int, int> colours) => ChartTests.Count(colours, chart.MainPriceRenderer.UpBrush.Color) + ChartTests.Count(colours, chart.MainPriceRenderer.DownBrush.Color);
                timer.Tick += (sender, e) =>
                {
                    ChartOverlays.OverlayScreen dialog = Application.OpenForms.OfType<ChartOverlays.OverlayScreen>().FirstOrDefault();
                    if (dialog == null)
                        return;
                    timer.Stop();
                    var lookup = (AccountLookup.AdvancedSymbolLookup)typeof(ChartOverlays.OverlayScreen).GetField("symbolLookup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                    lookup.SelectInstrument((object)TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("XYZ"));
                    dialog.DialogResult = DialogResult.OK;
                };
                timer.Start();
                ChartOverlays.OverlayScreen.ShowNewOverlayDialog(chart);

                InstrumentChartController overlay = Assert.Single(chart.Overlays);
                Assert.Equal("XYZ", overlay.instrumentCache?.InstrumentDescription?.InstrumentName);
                Assert.True(WaitFor(() => overlay.Renderer.Series is ChartSeries2 bars && bars.Count > 50), "no bars reached the overlay");
                Dictionary<int, int> after = ChartTests.Paint(chart);
                Assert.True(Bars(after) > Bars(before) + 100, "overlay bars not drawn: " + Bars(before) + " then " + Bars(after));
            }
            finally
            {
                timer.Dispose();
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The bars of an overlay (XYZ on the EUR/USD chart, its request made as the chart makes it for its
        /// overlays) whose series the session's quote cache holds without bars yet: the series' history is
        /// loaded once, for the chart's range, and no second load of the cache's own overwrites its bars.
        /// </summary>
        [Fact]
        public void OverlayBarsLoadOnceForTheChartsRange()
        {
            Connect();
            Form form = null;
            try
            {
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(WaitFor(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
                var xyz = TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("XYZ");
                HistoryRequest request = new HistoryRequest();
                request.Options = new TimeFrameInfo(5, 1, chart.CurrentTimeFrame.Mode, null, false);
                request.StartTicks = chart.ChartModel.RangeStart.Ticks;
                request.EndTicks = chart.ChartModel.HistoryStartDate.Ticks;
                request.SetInstrument(xyz);
                ChartHost series = ChartHost.GetOrCreate(xyz.InstrumentDescription, request.Options, chart.DataCache.GetSubscriptionService(), false, false, false);
                int loads = 0;
                series.HistoryLoaded += (sender, e) => loads++;

                Assert.Same(series, ChartHost.Load(xyz.InstrumentDescription, request, chart.DataCache, true));
                Assert.Equal(1, loads);
                Assert.Equal(chart.ChartModel.RangeStart, new DateTime(series.GetOpenTime(0)));
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The program's start steps that a login needs: the vendor plug-in found beside the program,
        /// the application set up, its connection list from the settings' connection node, the active
        /// one connected; waits until the session's data is loaded.
        /// </summary>
        internal void Connect()
        {
            LoadVendors();
            if (TradeApplication.Instance == null)
                new TradeApplication();
            // The replaced trade manager's folder watchers are turned off, as in PositionTests.Connect.
            TradeApplication.Instance.TradeManager?.ModuleStore.SetWatchersEnabled(false);
            TradeApplication.Instance.Initialize();
            XmlDocument settings = new XmlDocument();
            settings.LoadXml(
                "<connectionList activeConnection=\"Local\"><connection name=\"Local\"><properties>" +
                "<property name=\"name\" group=\"hidden\" type=\"3\" value=\"Local\" />" +
                "<property name=\"hostName\" group=\"hidden\" type=\"3\" value=\"" + server.Address + "\" />" +
                "<property name=\"useSSL\" group=\"hidden\" type=\"4\" value=\"False\" />" +
                "<property name=\"user\" group=\"hidden\" type=\"3\" value=\"demo\" />" +
                "<property name=\"password\" group=\"hidden\" type=\"3\" value=\"demo\" />" +
                "</properties></connection></connectionList>");
            TradeApplication.Instance.LoadConnections(settings.DocumentElement);
            TradeApplication.Instance.Connections.ReconnectActive();
            Assert.True(WaitFor(() => UserSession.Current.IsReady), "the session's data was not loaded");
        }

        /// <summary>
        /// VendorServices.LoadVendors over the tests' folder (where the build puts VeldeVo.dll, as
        /// beside the program), with the start-up hook's rule (an exported type deriving from the
        /// vendor base) applied in this domain.
        /// </summary>
        private static void LoadVendors()
        {
            if (VendorServices.VendorsNames.Contains("PFSX I"))
                return;
            var previous = VendorServices.CheckAssemblies;
            VendorServices.CheckAssemblies = (storage, baseType, files) =>
            {
                foreach (FileInfo file in files)
                {
                    try
                    {
                        Assembly assembly = Assembly.LoadFrom(file.FullName);
                        if (!assembly.GetExportedTypes().Any(t => t.BaseType == baseType))
                            continue;
                        foreach (string name in VendorServices.GetVendorNames(assembly) ?? new string[0])
                            if (!storage.ContainsKey(name))
                                storage.Add(name, assembly);
                    }
                    catch (Exception)
                    {
                    }
                }
            };
            try
            {
                VendorServices.LoadVendors(Path.GetDirectoryName(typeof(ChartHistoryTests).Assembly.Location));
            }
            finally
            {
                VendorServices.CheckAssemblies = previous;
            }
        }

        /// <summary>Waits for the condition, pumping the UI thread's messages (the chart's thread) meanwhile.</summary>
        private static bool WaitFor(Func<bool> condition)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                    return false;
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return true;
        }
    }
}
