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
    /// Chart jobs in the chart panel of a session with the stand-in trading server.
    /// </summary>
    public class ChartPanelJobsTests : IClassFixture<Tests.Connect006.StandInServer>
    {
        private readonly Tests.Connect006.StandInServer server;

        public ChartPanelJobsTests(Tests.Connect006.StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// With a position of the chart's symbol drawn as its line, the chart dragged to the right away
        /// from the line still shows older bars: the position's line takes no press off its label.
        /// </summary>
        [Fact]
        public void ChartWithAPositionLineScrollsByADrag()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            try
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
                TradeHistory.DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                panel.Instrument = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel.populate();
                panel.ShowOrderEntry = true;
                AdvancedChartControl chart = panel.Chart;
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { Application.DoEvents(); return chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading; }), "no bars");
                var entry = (Control)typeof(AdvancedChartPanel2).GetField("_orderEntry", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                Control buy = entry.Controls.Find("AdvancedCharOE.buyMarketButton", false).Single();
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(buy, new object[] { EventArgs.Empty });
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { Application.DoEvents(); return chart.MainWindow2.AllRenderers.OfType<VisualTradingChartTool>().Single().Tools.Any(t => t.GetType().Name == "PositionOverlay"); }), "no position line");
                chart.ScrollToEnd();
                ChartTests.Paint(chart);
                int last = chart.MainWindow2.LastBar;
                int y = chart.MainWindow2.ClientRectangle.Bottom - 10;
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, 100, y);
                ChartTests.Mouse(chart, "OnMouseDown", MouseButtons.Left, 100, y);
                for (int x = 120; x <= 300; x += 20)
                    ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.Left, x, y);
                ChartTests.Mouse(chart, "OnMouseUp", MouseButtons.Left, 300, y);
                ChartTests.Paint(chart);
                Assert.True(chart.MainWindow2.LastBar < last - 5, "the drag scrolled nothing");
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                Tests.OrderEntry015.WorkingOrderTests.DisposeReplacedMarginBlocks();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// With the chart's mouse trading on (its toolbar button), a click in the chart places a working (stop
        /// or limit) order at the clicked price: the chart hands its quick order to the panel's order entry,
        /// which sends it.
        /// </summary>
        [Fact]
        public void MouseTradingClickPlacesAWorkingOrder()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            TradeHistory.DataCache2 cache = null;
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            try
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
                cache = Tests.Core018.PositionTests.Connect(server.Address);
                var orders = (TradeHistory.PositionOrderCache)cache.OpenOrdersCache;
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                panel.Instrument = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel.populate();
                panel.ShowOrderEntry = true;
                AdvancedChartControl chart = panel.Chart;
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { Application.DoEvents(); return chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading; }), "no bars");
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.CreateInstance(ChartActionType.ToggleMouseTradeMenu, null, true), false);
                ChartTests.Paint(chart);
                int count = orders.Orders.Count;
                ChartTests.Click(chart, 300, chart.MainWindow2.ClientRectangle.Top + 80);
                ChartTests.Mouse(chart, "OnMouseClick", MouseButtons.Left, 300, chart.MainWindow2.ClientRectangle.Top + 80);
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { Application.DoEvents(); return orders.Orders.Count > count; }), "the click placed no order");
            }
            finally
            {
                if (cache != null && ((TradeHistory.PositionOrderCache)cache.OpenOrdersCache).Orders.Count > 0)
                    cache.ConnectionManager.CancelOrderList(((TradeHistory.PositionOrderCache)cache.OpenOrdersCache).Orders.Select(o => o.PositionId).ToList(), null, null, ActiveTradeManager.PlacedFrom.OTHER);
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                Tests.OrderEntry015.WorkingOrderTests.DisposeReplacedMarginBlocks();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A working order's line dragged on the chart by its label is modified to the price it is dropped at,
        /// also when an update of the order reaches the chart while the label is dragged.
        /// </summary>
        [Fact]
        public void WorkingOrderDraggedByItsLabelIsModified()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            TradeHistory.DataCache2 cache = null;
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            try
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
                cache = Tests.Core018.PositionTests.Connect(server.Address);
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                panel.Instrument = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel.populate();
                panel.ShowOrderEntry = true;
                AdvancedChartControl chart = panel.Chart;
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { Application.DoEvents(); return chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading; }), "no bars");
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.CreateInstance(ChartActionType.ToggleMouseTradeMenu, null, true), false);
                ChartTests.Paint(chart);
                ChartTests.Click(chart, 300, chart.MainWindow2.ClientRectangle.Top + 80);
                ChartTests.Mouse(chart, "OnMouseClick", MouseButtons.Left, 300, chart.MainWindow2.ClientRectangle.Top + 80);
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.CreateInstance(ChartActionType.ToggleMouseTradeMenu, null, true), false);
                VisualTradingChartTool trading = chart.MainWindow2.AllRenderers.OfType<VisualTradingChartTool>().Single();
                ChartDrawing line = null;
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { Application.DoEvents(); return (line = trading.Tools.FirstOrDefault(t => t.GetType().Name == "OrderChartTool")) != null; }), "no order line");
                ChartTests.Paint(chart);
                var order = (OrderTypes.PositionBase)line.GetType().GetProperty("Order").GetValue(line);
                Func<double> linePrice = () => (double)line.GetType().GetProperty("Price").GetValue(line);
                double price = linePrice();
                var label = (System.Drawing.Rectangle)line.GetType().GetField("arrowRect", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(line);
                int x = label.X + label.Width / 2, y = label.Y + label.Height / 2;
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, x, y);
                ChartTests.Mouse(chart, "OnMouseDown", MouseButtons.Left, x, y);
                for (int step = 10; step <= 60; step += 10)
                    ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.Left, x, y + step);
                // The order's update, as the chart's order entry hands it on.
                trading.AddOrderPosition(order);
                ChartTests.Mouse(chart, "OnMouseUp", MouseButtons.Left, x, y + 60);
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { Application.DoEvents(); return linePrice() < price; }), "the order was not modified");
            }
            finally
            {
                if (cache != null && ((TradeHistory.PositionOrderCache)cache.OpenOrdersCache).Orders.Count > 0)
                    cache.ConnectionManager.CancelOrderList(((TradeHistory.PositionOrderCache)cache.OpenOrdersCache).Orders.Select(o => o.PositionId).ToList(), null, null, ActiveTradeManager.PlacedFrom.OTHER);
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                Tests.OrderEntry015.WorkingOrderTests.DisposeReplacedMarginBlocks();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The stop-loss label of a sold position, dragged up on the chart while quotes come in, moves the position's
        /// stop loss to the dropped price, and the label stands at the new stop-loss order.
        /// </summary>
        [Fact]
        public void PositionsStopLossLabelDraggedMovesTheStopLoss()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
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
                var stopLoss = new HistoryRequests2.OrderTriggerState { StopPrice = Math.Round(eurUsd.LastQuote.Ask + 0.003, 5) };
                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, Tests.Core018.PositionTests.Sell, 1, double.NaN, double.NaN, 10008, 10031, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false, sltpHolder: stopLoss));
                VisualTradingChartTool trading = chart.MainWindow2.AllRenderers.OfType<VisualTradingChartTool>().Single();
                var positions = (TradeHistory.PositionOrderCache)cache.OpenOrdersCache;
                SlTpOrderTool line = null;
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { Application.DoEvents(); return positions.Positions2.Count == 1 && (line = trading.Tools.OfType<SlTpOrderTool>().FirstOrDefault()) != null; }), "the position's stop loss has no line");
                var position = positions.Positions2[0];
                double price = position.GetStopLossOrder().Price;
                ChartTests.Paint(chart);
                var label = (System.Drawing.Rectangle)typeof(SlTpOrderTool).GetField("fwq", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(line);
                int x = label.X + label.Width / 2, y = label.Y + label.Height / 2;
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, x, y);
                ChartTests.Mouse(chart, "OnMouseDown", MouseButtons.Left, x, y);
                // A quote reaching the stop-loss order while the label is held (each quote raises its change).
                position.GetStopLossOrder().RaiseChanged();
                for (int step = 10; step <= 60; step += 10)
                    ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.Left, x, y - step);
                ChartTests.Mouse(chart, "OnMouseUp", MouseButtons.Left, x, y - 60);
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { Application.DoEvents(); var order = position.GetStopLossOrder(); return order != null && order.Price > price && trading.Tools.OfType<SlTpOrderTool>().Any(t => t.Price == order.Price); }), "the stop loss was not moved with its label");
            }
            finally
            {
                if (cache != null && ((TradeHistory.PositionOrderCache)cache.OpenOrdersCache).Positions2.Count > 0)
                {
                    cache.ConnectionManager.PlaceOrder(Tests.Core018.PositionTests.MarketOrder(cache, cache.Instruments.GetInstrumentByTradableRoute("1001", 1), Tests.Core018.PositionTests.Buy, cache.AccountCache.FindUserByLogin("demo").Accounts[0]));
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

        /// <summary>
        /// The chart's all-prices side panel (the default tick-size mode groups the history's rows by the
        /// instrument's pip size) puts a live trade of EUR/USD in the row of its price, not in a row of the
        /// price step that only the lot-size mode uses.
        /// </summary>
        [Fact]
        public void AllPricesPanelPutsALiveTradeInTheRowOfItsPrice()
        {
            Form form = null;
            AllPricePanel prices = null;
            try
            {
                TradeHistory.DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), cache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { Application.DoEvents(); return chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading; }), "no bars");
                prices = new AllPricePanel(Charting.AppContext.Instance, new AllPrice_Model()) { TopLevel = false };
                form.Controls.Add(prices);
                prices.Show();
                prices.SetCashItem(chart.CurrentSeries.CashItem, false);
                Assert.True(prices.PipSize < 0.001, "the pip size of EUR/USD is " + prices.PipSize);
                ((App.Alerts.IQuoteListener)prices).newQuote(new com.TalnoNor.Trading.message.Quote3Message { Price = 1.23456, Size = 1, cTime = com.TalnoNor.Trading.util.Utils.ServerTime });
                Assert.Contains(prices.DataStore.Rows, row => { double below = 1.23456 - double.Parse(((AllPriceItem)row.Item).ItemId); return below >= 0 && below < prices.PipSize; });
            }
            finally
            {
                prices?.Close();
                form?.Close();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
