using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Panels;
using Charting;
using Xunit;

namespace Tests.Chart017
{
    /// <summary>
    /// A position's SL/TP labels on the chart of a session with the stand-in trading server.
    /// </summary>
    public class ChartPositionSlTpTests : IClassFixture<Tests.Connect006.StandInServer>
    {
        private readonly Tests.Connect006.StandInServer server;

        public ChartPositionSlTpTests(Tests.Connect006.StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The take-profit label of a sold position, dragged down on the chart, moves the position's take profit to
        /// the dropped price, and the label stands at the new take-profit order.
        /// </summary>
        [Fact]
        public void PositionsTakeProfitLabelDraggedMovesTheTakeProfit()
        {
            Run((cache, chart, trading, position) =>
            {
                double price = position.GetTakeProfitOrder().Price;
                SlTpOrderTool line = trading.Tools.OfType<SlTpOrderTool>().Single(t => t.Price == price);
                ChartTests.Paint(chart);
                var label = (System.Drawing.Rectangle)typeof(SlTpOrderTool).GetField("fwq", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(line);
                int x = label.X + label.Width / 2, y = label.Y + label.Height / 2;
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, x, y);
                ChartTests.Mouse(chart, "OnMouseDown", MouseButtons.Left, x, y);
                for (int step = 10; step <= 30; step += 10)
                    ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.Left, x, y + step);
                ChartTests.Mouse(chart, "OnMouseUp", MouseButtons.Left, x, y + 30);
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { Application.DoEvents(); var order = position.GetTakeProfitOrder(); return order != null && order.Price < price && trading.Tools.OfType<SlTpOrderTool>().Count() == 2 && trading.Tools.OfType<SlTpOrderTool>().Any(t => t.Price == order.Price); }), "the take profit was not moved with its label");
            });
        }

        /// <summary>A position closed by its close request (the positions panel's) takes its SL and TP labels off the chart.</summary>
        [Fact]
        public void ClosedPositionsStopLossAndTakeProfitLabelsGo()
        {
            Run((cache, chart, trading, position) =>
            {
                Assert.True(cache.SendClosePosition(Indicators.OrderExecutor.CreateClosePositionMessage(position, ActiveTradeManager.PlacedFrom.OTHER)).Success);
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { Application.DoEvents(); return ((TradeHistory.PositionOrderCache)cache.OpenOrdersCache).Positions2.Count == 0 && !trading.Tools.OfType<SlTpOrderTool>().Any(); }), "the closed position's SL/TP labels stayed");
            });
        }

        /// <summary>
        /// Opens a chart panel of EUR/USD with its order entry, sells one lot with a stop loss above and a take profit
        /// below the market, waits for both labels and runs the check; the position is closed afterwards.
        /// </summary>
        private void Run(Action<TradeHistory.DataCache2, AdvancedChartControl, VisualTradingChartTool, OrderTypes.Position2> check)
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            // Wide enough that the right margin (a tenth of the chart) keeps the TP label clear of the alert strip.
            form.Size = new System.Drawing.Size(1000, 600);
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            TradeHistory.DataCache2 cache = null;
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            try
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
                cache = Tests.Core018.PositionTests.Connect(server.Address);
                var account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                panel.Instrument = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel.populate();
                panel.ShowOrderEntry = true;
                AdvancedChartControl chart = panel.Chart;
                var eurUsd = panel.Instrument;
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { Application.DoEvents(); return chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading && eurUsd.LastQuote != null; }), "no bars");
                var slTp = new HistoryRequests2.OrderTriggerState { StopPrice = Math.Round(eurUsd.LastQuote.Ask + 0.003, 5), TrailingPrice = Math.Round(eurUsd.LastQuote.Bid - 0.001, 5) };
                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, Tests.Core018.PositionTests.Sell, 1, double.NaN, double.NaN, 10008, 10031, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false, sltpHolder: slTp));
                VisualTradingChartTool trading = chart.MainWindow2.AllRenderers.OfType<VisualTradingChartTool>().Single();
                var positions = (TradeHistory.PositionOrderCache)cache.OpenOrdersCache;
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { Application.DoEvents(); return positions.Positions2.Count == 1 && positions.Positions2[0].GetTakeProfitOrder() != null && trading.Tools.OfType<SlTpOrderTool>().Count() == 2; }), "the position's SL/TP have no labels");
                check(cache, chart, trading, positions.Positions2[0]);
            }
            finally
            {
                if (cache != null && ((TradeHistory.PositionOrderCache)cache.OpenOrdersCache).Positions2.Count > 0)
                {
                    foreach (var open in ((TradeHistory.PositionOrderCache)cache.OpenOrdersCache).Positions2.ToList())
                        cache.SendClosePosition(Indicators.OrderExecutor.CreateClosePositionMessage(open, ActiveTradeManager.PlacedFrom.OTHER));
                    Tests.Core018.PositionTests.WaitFor(() => ((TradeHistory.PositionOrderCache)cache.OpenOrdersCache).Positions2.Count == 0);
                }
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                Tests.OrderEntry015.WorkingOrderTests.DisposeReplacedMarginBlocks();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
