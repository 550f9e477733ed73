using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Indicators;
using OrderTypes;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Xunit;
using com.TalnoNor.Trading.cache;

namespace Tests.OrderEntry015
{
    public class WorkingOrderTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public WorkingOrderTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// A buy limit order below the market, entered in the order entry panel (instrument, order
        /// type, limit price in the order type's price box) and placed with its submit, rests at the
        /// stand-in and comes back as a working order of the session's cache at the entered price;
        /// modified as the working orders panel sends a modification, it takes the new price and
        /// amount; cancelled as the panel cancels the selected orders, it leaves the cache.
        /// </summary>
        [Fact]
        public void LimitOrderFromTheOrderEntryWorksUntilCancelled()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            // The control the program's account lists post to (the main window, made on the UI thread).
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            App.Panels.AdvancedOrderEntryPanel panel = null;
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            try
            {
                // The user's setting turns the confirmation of new orders off.
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel = new App.Panels.AdvancedOrderEntryPanel(Charting.AppContext.Instance, null, false);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Enabled);
                panel.populate();
                OrderEntry.AdvancedOrderEntry entry = (OrderEntry.AdvancedOrderEntry)panel.EntryControl;
                Application.DoEvents();
                // The user picks the instrument in the symbol box.
                Assert.True(entry.Controls.Find("symbolsLookup", true).Single().Enabled, "the symbol box is disabled");
                entry.SetSymbol(eurUsd);
                entry.SelectOrderType(10030);
                // The limit price typed into the order type's price box, which a click where its number stands reaches
                // (its caption is not over it).
                NumericUpDown priceBox = (NumericUpDown)entry.Controls.Find("Price", true).Single();
                Assert.Same(priceBox, priceBox.Parent.GetChildAtPoint(new System.Drawing.Point(priceBox.Left + 5, priceBox.Top + priceBox.Height / 2)));
                priceBox.Value = 0.5m;
                Application.DoEvents();
                entry.SubmitOrder();

                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 1), "the limit order did not come back as a working order");
                ProtectiveOrder order = orders.Orders[0];
                Assert.Equal(10030, order.OrderType);
                Assert.Equal(PositionTests.Buy, order.Operation);
                Assert.Equal(0.5, order.Price);

                // Modified as the working orders panel sends a modification (OrdersPanel.ModifyOrder).
                cache.ConnectionManager.ReplaceOrder(OrderExecutor.CreateModifyOrderMessage(order.PositionId, order.Instrument, 2, order.OrderType, order.TimeInForce, 0.6, 0, "-1", order.Account, order.Operation, null, DateTime.MinValue, false, ActiveTradeManager.PlacedFrom.OTHER));
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 1 && orders.Orders[0].Price == 0.6 && orders.Orders[0].Amount == 2), "the modification did not reach the working order");

                cache.ConnectionManager.CancelOrderList(new List<string> { order.PositionId }, null, null, ActiveTradeManager.PlacedFrom.OTHER);
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 0), "the cancelled order stayed");
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                panel?.Dispose();
                DisposeReplacedMarginBlocks();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The order entry as a new user fills it: the quantity box shows the instrument's lot decimals (0.01 lots is
        /// "0.01", not "0"), and a stop loss and take profit set in its SL/TP rows go out with the limit order and come
        /// back on the working order (the server grants the SL/TP right). Placed with confirmation off, as the user's
        /// setting turns it off.
        /// </summary>
        [Fact]
        public void OrderEntrySendsTheStopLossAndTakeProfitSetInIt()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            App.Panels.AdvancedOrderEntryPanel panel = null;
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            try
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                panel = new App.Panels.AdvancedOrderEntryPanel(Charting.AppContext.Instance, null, false);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Enabled);
                panel.populate();
                OrderEntry.AdvancedOrderEntry entry = (OrderEntry.AdvancedOrderEntry)panel.EntryControl;
                Application.DoEvents();
                entry.SetSymbol(cache.Instruments.GetInstrumentByTradableRoute("1001", 1));
                entry.SelectOrderType(10030);
                Application.DoEvents();
                System.Reflection.BindingFlags field = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                Assert.Equal(2, ((OrderEntry2.QuantityControl)typeof(OrderEntry.AdvancedOrderEntry).GetField("lotsInput", field).GetValue(entry)).DecimalPlaces);
                ((NumericUpDown)entry.Controls.Find("Price", true).Single()).Value = 0.5m;
                OrderEntry2.SlTpControl slTp = (OrderEntry2.SlTpControl)typeof(OrderEntry.AdvancedOrderEntry).GetField("_slTpPanel", field).GetValue(entry);
                slTp.ApplyHolder(new HistoryRequests2.OrderTriggerState { StopPrice = 0.46, TrailingPrice = 0.54 });
                Application.DoEvents();
                entry.SubmitOrder();

                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 1), "the limit order did not come back as a working order");
                Assert.Equal(0.46, orders.Orders[0].SlTpHolder.SlPrice, 5);
                Assert.Equal(0.54, orders.Orders[0].SlTpHolder.TpPrice, 5);
                cache.ConnectionManager.CancelOrderList(new List<string> { orders.Orders[0].PositionId }, null, null, ActiveTradeManager.PlacedFrom.OTHER);
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 0), "the order stayed");
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                panel?.Dispose();
                DisposeReplacedMarginBlocks();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A quantity of 0 typed into the order entry's quantity box and left becomes the instrument's minimum
        /// lot (0.01 on EUR/USD), the step the entry gives the box for typed amounts, not the box's own start step 1.
        /// </summary>
        [Fact]
        public void ZeroQuantityBecomesTheMinimumLot()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            App.Panels.AdvancedOrderEntryPanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                panel = new App.Panels.AdvancedOrderEntryPanel(Charting.AppContext.Instance, null, false);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Enabled);
                panel.populate();
                OrderEntry.AdvancedOrderEntry entry = (OrderEntry.AdvancedOrderEntry)panel.EntryControl;
                Application.DoEvents();
                entry.SetSymbol(cache.Instruments.GetInstrumentByTradableRoute("1001", 1));
                Application.DoEvents();
                System.Reflection.BindingFlags member = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                OrderEntry2.QuantityControl quantity = (OrderEntry2.QuantityControl)typeof(OrderEntry.AdvancedOrderEntry).GetField("lotsInput", member).GetValue(entry);
                AdvancedNumeric box = quantity.GetNumeric();
                box.Text = "0";
                typeof(AdvancedNumeric).GetMethod("OnLostFocus", member).Invoke(box, new object[] { EventArgs.Empty });
                Application.DoEvents();
                Assert.Equal(0.01m, quantity.Quantity);
            }
            finally
            {
                panel?.Dispose();
                DisposeReplacedMarginBlocks();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The order entry panel's symbol comes back at the next start: its saved settings (GetXmlSettings, as the
        /// workspace saves a panel) given to a new panel as the workspace loads it (SetXmlSettings), then populated as
        /// the workspace populates its panels, show the symbol chosen before.
        /// </summary>
        [Fact]
        public void OrderEntryTakesItsSymbolBackFromTheWorkspace()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            App.Panels.ApplicationPanelBase panel = null;
            App.Panels.ApplicationPanelBase restored = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                // The panel factory as the main window makes it, with the session.
                App.Panels.AccessControl panels = new App.Panels.AccessControl(Charting.AppContext.Instance);
                panel = panels.CreatePanel("NAME_ADVANCED_ORDER_ENTRY_PANEL");
                panel.SetPanelMode();
                panel.populate();
                ((OrderEntry.AdvancedOrderEntry)panel.EntryControl).SetSymbol(eurUsd);

                restored = panels.CreatePanel("NAME_ADVANCED_ORDER_ENTRY_PANEL");
                restored.SetXmlSettings(panel.GetXmlSettings(true, true, false));
                restored.SetPanelMode();
                restored.populate();
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return restored.getInstrument() == eurUsd; }), "the order entry's symbol did not come back");
            }
            finally
            {
                panel?.Dispose();
                restored?.Dispose();
                DisposeReplacedMarginBlocks();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The entry's constructor makes a margin info block and then the one it shows in its place, so the first is
        /// held only by the main window's tick: disposed here, on the thread that made it, rather than by the
        /// finalizer after the test run's window system has closed.
        /// </summary>
        internal static void DisposeReplacedMarginBlocks()
        {
            var tick = (Delegate)typeof(Screens.MainFormBase).GetField("GuiTick1", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Screens.MainForm.Instance);
            foreach (var block in tick?.GetInvocationList().Select(handler => handler.Target).OfType<OrderEntry2.MarginInfoControl>().Where(block => block.Parent == null).ToList() ?? new List<OrderEntry2.MarginInfoControl>())
                block.Dispose();
        }

        /// <summary>
        /// A working order of the chart's instrument and account draws its line on the chart as soon
        /// as the server reports it (the chart's trading lines follow the account's order book: an
        /// order line tool of the chart's trading renderer, painted at its price), and the line
        /// leaves the chart when the order is cancelled.
        /// </summary>
        [Fact]
        public void WorkingOrderDrawsItsLineOnTheChartUntilCancelled()
        {
            Form form = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                var chart = Tests.Chart017.ChartTests.OpenChart(out form);
                chart.ApplyCashItem(Bars(eurUsd));
                // The chart's instrument and account, as the chart hands them to its trading lines.
                chart.OrdersRenderer.Instrument = eurUsd;
                chart.ViewSettings.Account = account;
                var empty = Tests.Chart017.ChartTests.Paint(chart);

                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Buy, 1, 0.5, double.NaN, 10008, 10030, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return chart.OrdersRenderer.Tools.OfType<OrderChartTool>().Any(); }), "the working order has no line");
                var withLine = Tests.Chart017.ChartTests.Paint(chart);
                Assert.True(Changed(empty, withLine) > 500, "the order line was not painted");

                cache.ConnectionManager.CancelOrderList(new List<string> { orders.Orders[0].PositionId }, null, null, ActiveTradeManager.PlacedFrom.OTHER);
                // Only the markers of the day's trades (the fills of earlier tests, sent again at logon) stay.
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return chart.OrdersRenderer.Tools.All(t => t is TradeMarker); }), "the cancelled order's line stayed");
                Assert.True(Changed(withLine, Tests.Chart017.ChartTests.Paint(chart)) > 500, "the cancelled order's line is still painted");
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A position of the chart's instrument and account that opens while the chart shows draws
        /// its line (the chart follows the account's positions); closed, the line leaves the chart.
        /// </summary>
        [Fact]
        public void OpenedPositionDrawsItsLineUntilClosed()
        {
            Form form = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                var chart = Tests.Chart017.ChartTests.OpenChart(out form);
                chart.ApplyCashItem(Bars(eurUsd));
                chart.OrdersRenderer.Instrument = eurUsd;
                chart.ViewSettings.Account = account;

                var empty = Tests.Chart017.ChartTests.Paint(chart);
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account)).Success);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return chart.OrdersRenderer.Tools.OfType<PositionOverlay>().Any(); }), "the opened position has no line");
                Assert.True(Changed(empty, Tests.Chart017.ChartTests.Paint(chart)) > 500, "the position line was not painted");

                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account)).Success);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return positions.Positions2.Count == 0 && !chart.OrdersRenderer.Tools.OfType<PositionOverlay>().Any(); }), "the closed position's line stayed");
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A working order placed with a stop loss and a take profit (the order's SL/TP settings) comes
        /// back from the server with them and draws its stop-loss and take-profit lines beside its own
        /// line; cancelled, all of them leave the chart.
        /// </summary>
        [Fact]
        public void OrderWithStopLossAndTakeProfitDrawsTheirLinesUntilCancelled()
        {
            Form form = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                var chart = Tests.Chart017.ChartTests.OpenChart(out form);
                chart.ApplyCashItem(Bars(eurUsd));
                chart.OrdersRenderer.Instrument = eurUsd;
                chart.ViewSettings.Account = account;
                var empty = Tests.Chart017.ChartTests.Paint(chart);

                var slTp = new HistoryRequests2.OrderTriggerState { StopPrice = 0.46, TrailingPrice = 0.54 };
                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Buy, 1, 0.5, double.NaN, 10008, 10030, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false, sltpHolder: slTp));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return chart.OrdersRenderer.Tools.OfType<SlTpOrderTool>().Count() == 2; }), "the order's stop loss and take profit have no lines");
                // Both labels are painted in the exit side's (sell's) label colour.
                var withLines = Tests.Chart017.ChartTests.Paint(chart);
                var labelColour = App.Runtime.ThemeManager.Instance.ActiveTheme.Colors.ChartVisualTrading_sellBackgroundActiveColor;
                Assert.True(Tests.Chart017.ChartTests.Count(withLines, labelColour) - Tests.Chart017.ChartTests.Count(empty, labelColour) > 500, "the stop loss and take profit labels were not painted");

                // Modified with a new stop loss (as a dragged SL line sends it), the SL line moves there.
                ProtectiveOrder order = orders.Orders[0];
                var modify = new ModifyOrderData(order, ActiveTradeManager.PlacedFrom.OTHER) { ExecutionStyle = new HistoryRequests2.OrderTriggerState { StopPrice = 0.47, TrailingPrice = 0.54 } };
                cache.ConnectionManager.ReplaceOrder(OrderExecutor.CreateModifyOrderMessage(order.PositionId, order.Instrument, order.Amount, order.OrderType, order.TimeInForce, 0.5, 0, "-1", order.Account, order.Operation, null, DateTime.MinValue, false, ActiveTradeManager.PlacedFrom.OTHER, -1d, modify));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return chart.OrdersRenderer.Tools.OfType<SlTpOrderTool>().Any(t => t.Price == 0.47); }), "the modified stop loss's line did not move");

                cache.ConnectionManager.CancelOrderList(new List<string> { orders.Orders[0].PositionId }, null, null, ActiveTradeManager.PlacedFrom.OTHER);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return chart.OrdersRenderer.Tools.All(t => t is TradeMarker); }), "the cancelled order's lines stayed");
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A price alert the user creates with the chart's add-alert button (at the right edge of
        /// the chart, at the price under the mouse) reaches the server, comes back as the user's alert
        /// and draws its line on the chart; removed as the line's remove button asks, its line leaves
        /// the chart.
        /// </summary>
        [Fact]
        public void PriceAlertFromTheChartDrawsItsLineUntilRemoved()
        {
            Form form = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                var chart = Tests.Chart017.ChartTests.OpenChart(out form);
                chart.ApplyCashItem(Bars(eurUsd));
                chart.ViewSettings.Instrument = eurUsd;
                chart.ViewSettings.Account = account;
                PositionTests.WaitFor(() => { Application.DoEvents(); return !double.IsNaN(eurUsd.Level1.getBid(account)); });
                var empty = Tests.Chart017.ChartTests.Paint(chart);

                var area = chart.MainWindow.ClientRectangle;
                Tests.Chart017.ChartTests.Click(chart, area.Right - 8, area.Top + area.Height / 3);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return chart.OrdersRenderer.Tools.OfType<AlertLinePanel>().Any(); }), "the alert has no line");
                var withLine = Tests.Chart017.ChartTests.Paint(chart);
                Assert.True(Changed(empty, withLine) > 200, "the alert line was not painted");

                var alert = AlertManagement.AlertManager.Instance.Alerts.Single();
                AlertManagement.AlertManager.Instance.SendCommand(alert.AlertID, alert.AccountId, com.TalnoNor.Trading.Alerts.AlertCommand.Delete);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return chart.OrdersRenderer.Tools.All(t => t is TradeMarker); }), "the removed alert's line stayed");
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A price alert the user creates in the alerts panel (its add button opens the alert form:
        /// the instrument and the price chosen, the form's own expiration kept) reaches the server,
        /// is listed in the panel and draws its line on an open chart of the instrument; removed as the
        /// panel's remove column sends it, it leaves the list and the chart.
        /// </summary>
        [Fact]
        public void PriceAlertFromTheAlertsPanelIsListedAndDrawnUntilRemoved()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            ThemeManager.Grids = new CultureProvider(Localization2.GetCulture);
            AdvancedForm.myDesignMode = false;
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            Form form = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                var chart = Tests.Chart017.ChartTests.OpenChart(out form);
                chart.ApplyCashItem(Bars(eurUsd));
                chart.ViewSettings.Instrument = eurUsd;
                chart.ViewSettings.Account = account;
                var empty = Tests.Chart017.ChartTests.Paint(chart);

                App.Alerts.AlertsManagerScreen.Show(form.Location, form);
                var panel = Application.OpenForms.OfType<App.Alerts.AlertsManagerScreen>().Single();
                ((AdvancedButton)panel.Controls.Find("addAlertButton", true).Single()).PerformClick();
                var editor = Application.OpenForms.OfType<App.Alerts.AlertScreen>().Single();
                ((AccountLookup.AdvancedSymbolLookup)editor.Controls.Find("advancedSymbolLookup", true).Single()).SelectInstrument((object)eurUsd);
                ((AdvancedControls.NumericControl)editor.Controls.Find("ValueNumeric", true).Single()).SetValue(0.5m);
                var create = (AdvancedButton)editor.Controls.Find("applyButton", true).Single();
                Assert.True(create.Enabled, "the new alert cannot be created");
                create.PerformClick();

                var list = (QuickTableControls.QuickTable)panel.Controls.Find("quickTable", true).Single();
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return list.Rows.Count == 1 && chart.OrdersRenderer.Tools.OfType<AlertLinePanel>().Any(); }), "the alert is not listed or has no line");
                Assert.True(Changed(empty, Tests.Chart017.ChartTests.Paint(chart)) > 200, "the alert line was not painted");

                var alert = AlertManagement.AlertManager.Instance.Alerts.Single();
                AlertManagement.AlertManager.Instance.SendCommand(alert.AlertID, com.TalnoNor.Trading.Alerts.AlertCommand.Delete);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return list.Rows.Count == 0 && chart.OrdersRenderer.Tools.All(t => t is TradeMarker); }), "the removed alert stayed");
            }
            finally
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f is App.Alerts.AlertScreen || f is App.Alerts.AlertsManagerScreen).ToList())
                    open.Close();
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>Minute bars of the instrument between 0.45 and 0.55 (the range of the order's price).</summary>
        private static Charting3.ExportedHistorySeries Bars(Trading.Orders.IInstrument instrument)
        {
            List<Charting3.BaseInterval> bars = new List<Charting3.BaseInterval>();
            DateTime start = DateTime.UtcNow.AddMinutes(-50);
            start = start.AddTicks(-(start.Ticks % TimeSpan.TicksPerMinute));
            for (int i = 0; i < 60; i++)
            {
                double open = 0.45 + (i % 10) * 0.01;
                bars.Add(new Charting3.BaseInterval { Values = new[] { open, open + 0.005, open + 0.006, open - 0.001 }, LeftTicks = start.AddMinutes(i).Ticks, RightTicks = start.AddMinutes(i + 1).Ticks, Volume = 100 });
            }
            return new Charting3.ExportedHistorySeries(instrument.InstrumentDescription, null, new Charting3.TimeFrameInfo(1, 1), bars, 0);
        }


        /// <summary>How many pixels at least differ between two paintings (by their colour counts).</summary>
        private static int Changed(Dictionary<int, int> before, Dictionary<int, int> after)
        {
            return before.Keys.Union(after.Keys).Sum(c => Math.Abs((before.TryGetValue(c, out int a) ? a : 0) - (after.TryGetValue(c, out int b) ? b : 0))) / 2;
        }
    }
}
