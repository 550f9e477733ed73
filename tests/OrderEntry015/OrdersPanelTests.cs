using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using OrderTypes;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Xunit;
using com.TalnoNor.Trading.cache;

namespace Tests.OrderEntry015
{
    public class OrdersPanelTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public OrdersPanelTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// A working order is listed in the working orders panel at its price; modified at the server,
        /// its row shows the new price and the table repaints; the panel's context menu item "Cancel order" on the selected
        /// row cancels it and the row leaves the panel.
        /// </summary>
        [Fact]
        public void WorkingOrderRowFollowsModifyAndCancelsFromTheMenu()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            // The control the panels post their work to (the main window, made on the UI thread).
            if (Bindings2.ComboBoxHelper.UiThreadControl == null)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            Positions.OrdersPanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel = new Positions.OrdersPanel(Charting.AppContext.Instance);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Normal);
                panel.populate();
                QuickTableControls.QuickTable grid = panel.PositionStore;

                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Buy, 1, 0.5, double.NaN, 10008, 10030, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Texts(grid).Contains("0.50000"); }), "the working order is not listed at its price");
                ProtectiveOrder order = orders.Orders[0];

                // (past the table's first seconds, in which its hover fade repaints it on every tick)
                DateTime faded = DateTime.UtcNow.AddSeconds(4);
                while (DateTime.UtcNow < faded)
                    Application.DoEvents();
                bool repainted = false;
                grid.Invalidated += (sender, e) => repainted = true;
                cache.ConnectionManager.ReplaceOrder(Indicators.OrderExecutor.CreateModifyOrderMessage(order.PositionId, order.Instrument, 1, order.OrderType, order.TimeInForce, 0.6, 0, "-1", order.Account, order.Operation, null, DateTime.MinValue, false, Charting.ActiveTradeManager.PlacedFrom.OTHER));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Texts(grid).Contains("0.60000") && repainted; }), "the modified order's row does not show its new price: " + string.Join("|", Texts(grid)));

                grid.SelectRow(PositionTests.RowsOf(grid).First(r => Enumerable.Range(0, r.Cells.ColumnCount).Any(i => r.Cells[i, true].Text == "0.60000")));
                panel.GetMenuCommandById("panel.orders.menu.CancelOrder").PerformClick();
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return !orders.Orders.Contains(order) && !Texts(grid).Contains("0.60000"); }), "the order cancelled from the menu stayed");
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A working order's row opens its modify screen on a double click of the left button only: a double click of
        /// the right button (Mono's X11 driver makes one of two right presses on one point within half a second, while
        /// the first press's row menu is open) opens none.
        /// </summary>
        [Fact]
        public void RightDoubleClickOnAnOrderRowOpensNoModifyScreen()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            Positions.OrdersPanel panel = null;
            DataCache2 cache = null;
            try
            {
                cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel = new Positions.OrdersPanel(Charting.AppContext.Instance);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Normal);
                panel.populate();
                QuickTableControls.QuickTable grid = panel.PositionStore;
                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Buy, 1, 0.5, double.NaN, 10008, 10030, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Texts(grid).Contains("0.50000"); }), "the working order is not listed");
                QuickTableControls.TableRow row = PositionTests.RowsOf(grid)[0];
                grid.SelectRow(row);
                // the instrument's cell (no button cell), as the window gets a double click there
                System.Drawing.Rectangle cell = row.Cells[0, true].Bounds;
                IntPtr point = (IntPtr)((cell.Y + cell.Height / 2) << 16 | (cell.X + cell.Width / 2));
                System.Reflection.MethodInfo wndProc = typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                foreach (int msg in new[] { 0x206, 0x205 }) // WM_RBUTTONDBLCLK, WM_RBUTTONUP
                    wndProc.Invoke(grid, new object[] { Message.Create(grid.Handle, msg, (IntPtr)(msg == 0x206 ? 2 : 0), point) });
                Application.DoEvents();
                Assert.False(Application.OpenForms.OfType<Screens.ModifyOrderScreen>().Any(), "a right double click opened the modify screen");

                foreach (int msg in new[] { 0x203, 0x202 }) // WM_LBUTTONDBLCLK, WM_LBUTTONUP
                    wndProc.Invoke(grid, new object[] { Message.Create(grid.Handle, msg, (IntPtr)(msg == 0x203 ? 1 : 0), point) });
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Application.OpenForms.OfType<Screens.ModifyOrderScreen>().Any(); }), "a left double click opened no modify screen");
            }
            finally
            {
                foreach (Form open in Application.OpenForms.OfType<Screens.ModifyOrderScreen>().ToList())
                    open.Close();
                panel?.Dispose();
                if (cache != null)
                {
                    PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                    cache.ConnectionManager.CancelOrderList(orders.Orders.Select(o => o.PositionId).ToList(), null, null, Charting.ActiveTradeManager.PlacedFrom.OTHER);
                    PositionTests.WaitFor(() => { Application.DoEvents(); return orders.Orders.Count == 0; });
                }
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A left click on the price cell of a position's take profit (the limit order the server binds to the position)
        /// opens the position's modify screen, as a click on a plain working order's price cell opens the order's.
        /// </summary>
        [Fact]
        public void ClickOnAPositionsTakeProfitPriceOpensItsModifyScreen()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            Positions.OrdersPanel panel = null;
            DataCache2 cache = null;
            try
            {
                cache = PositionTests.Connect(server.Address);
                PositionOrderCache book = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel = new Positions.OrdersPanel(Charting.AppContext.Instance);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Normal);
                panel.populate();
                QuickTableControls.QuickTable grid = panel.PositionStore;
                var slTp = new HistoryRequests2.OrderTriggerState { StopPrice = 0.5, TrailingPrice = 1.5 };
                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Buy, 1, double.NaN, double.NaN, 10008, 10031, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false, sltpHolder: slTp));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return PositionTests.RowsOf(grid).Any(r => ((Accounts.OrderTableModel)r.Item).CurrentOrder.IsTPOrder); }), "the take profit is not listed");
                int row = grid.Rows.IndexOf(PositionTests.RowsOf(grid).First(r => ((Accounts.OrderTableModel)r.Item).CurrentOrder.IsTPOrder));
                Application.DoEvents();
                System.Drawing.Point cell = Enumerable.Range(0, grid.Height).SelectMany(y => Enumerable.Range(0, grid.Width / 2).Select(x => new System.Drawing.Point(x * 2, y)))
                    .First(p => { var hit = grid.HitTest(p); return hit.Area == QuickTableControls.HitArea.Body && hit.RowIndex == row && hit.ColumnIndex == 6; });
                foreach (int msg in new[] { 0x201, 0x202 })
                    Panels015.AccountLookupTests.Send(grid, msg, (IntPtr)(cell.Y << 16 | cell.X));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Screens.ModifyOrderScreen.ActivateExisting(book.Positions2[0].PositionId); }), "the click opened no modify screen of the position");
            }
            finally
            {
                foreach (Form open in Application.OpenForms.OfType<Screens.ModifyOrderScreen>().ToList())
                    open.Close();
                panel?.Dispose();
                if (cache != null)
                {
                    PositionOrderCache book = (PositionOrderCache)cache.OpenOrdersCache;
                    foreach (Position2 open in book.Positions2.ToList())
                        cache.SendClosePosition(Indicators.OrderExecutor.CreateClosePositionMessage(open, Charting.ActiveTradeManager.PlacedFrom.OTHER));
                    PositionTests.WaitFor(() => { Application.DoEvents(); return book.Positions2.Count == 0 && book.Orders.Count == 0; });
                }
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A position's take profit (the limit order the server binds to the position) modified at the server, as its own
        /// modify screen sends it, shows its new price in its row at once: the book tells the panel through the position's
        /// take-profit change, whose handler updates the order's existing row.
        /// </summary>
        [Fact]
        public void PositionsTakeProfitRowFollowsItsModify()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            Positions.OrdersPanel panel = null;
            DataCache2 cache = null;
            try
            {
                cache = PositionTests.Connect(server.Address);
                PositionOrderCache book = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel = new Positions.OrdersPanel(Charting.AppContext.Instance);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Normal);
                panel.populate();
                QuickTableControls.QuickTable grid = panel.PositionStore;
                var slTp = new HistoryRequests2.OrderTriggerState { StopPrice = 0.5, TrailingPrice = 1.5 };
                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Buy, 1, double.NaN, double.NaN, 10008, 10031, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false, sltpHolder: slTp));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Texts(grid).Contains("1.50000"); }), "the take profit is not listed");
                ProtectiveOrder tp = book.Orders.First(o => o.IsTPOrder);

                cache.ConnectionManager.ReplaceOrder(Indicators.OrderExecutor.CreateModifyOrderMessage(tp.PositionId, tp.Instrument, tp.Amount, tp.OrderType, tp.TimeInForce, 1.6, 0, tp.BoundOrderId, tp.Account, tp.Operation, null, DateTime.MinValue, true, Charting.ActiveTradeManager.PlacedFrom.OTHER));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Math.Abs(tp.Price - 1.6) < 1e-9; }), "the take profit was not modified");
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Texts(grid).Contains("1.60000") && !Texts(grid).Contains("1.50000"); }), "the take profit's row kept its old price: " + string.Join("|", Texts(grid)));
            }
            finally
            {
                panel?.Dispose();
                if (cache != null)
                {
                    PositionOrderCache book = (PositionOrderCache)cache.OpenOrdersCache;
                    foreach (Position2 open in book.Positions2.ToList())
                        cache.SendClosePosition(Indicators.OrderExecutor.CreateClosePositionMessage(open, Charting.ActiveTradeManager.PlacedFrom.OTHER));
                    PositionTests.WaitFor(() => { Application.DoEvents(); return book.Positions2.Count == 0 && book.Orders.Count == 0; });
                }
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A closed working orders panel takes no more order changes: an order placed and then modified at the
        /// server after the close comes into no row of the closed panel's table.
        /// </summary>
        [Fact]
        public void ClosedPanelTakesNoOrderChanges()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            if (Bindings2.ComboBoxHelper.UiThreadControl == null)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                var panel = new Positions.OrdersPanel(Charting.AppContext.Instance);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Normal);
                // The populate, which runs on the thread pool, ends before the close: run late, it would list the order.
                ((System.Threading.Tasks.Task)typeof(Positions.OrdersPanel).GetMethod("StartPopulateTask", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(panel, null)).Wait();
                QuickTableControls.QuickTable grid = panel.PositionStore;
                panel.Close();

                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Buy, 1, 0.5, double.NaN, 10008, 10030, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return orders.Orders.Count == 1; }), "the working order is not in the book");
                ProtectiveOrder order = orders.Orders[0];
                cache.ConnectionManager.ReplaceOrder(Indicators.OrderExecutor.CreateModifyOrderMessage(order.PositionId, order.Instrument, 1, order.OrderType, order.TimeInForce, 0.6, 0, "-1", order.Account, order.Operation, null, DateTime.MinValue, false, Charting.ActiveTradeManager.PlacedFrom.OTHER));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return orders.Orders.Count == 1 && Math.Abs(orders.Orders[0].Price - 0.6) < 1e-9; }), "the order was not modified");
                Application.DoEvents();
                Assert.Equal(0, grid.Rows.Count);
                cache.ConnectionManager.CancelOrderList(new List<string> { order.PositionId }, null, null, Charting.ActiveTradeManager.PlacedFrom.OTHER);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return orders.Orders.Count == 0; }), "the order was not cancelled");
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// An open position listed in the positions panel and selected, closed by the handler of the item
        /// "Close", asks its confirmation in the close dialog; confirmed, it is closed at market: the position
        /// leaves the cache and its row the panel.
        /// </summary>
        [Fact]
        public void SelectedPositionClosesFromTheMenu()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            ThemeManager.Menus = new ResourceExistsCheck(Localization.Localizer.IsHidden);
            AdvancedForm.myDesignMode = false;
            if (Bindings2.ComboBoxHelper.UiThreadControl == null)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            Positions.PositionsPanel panel = null;
            Form dialog = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel = new Positions.PositionsPanel(Charting.AppContext.Instance, false);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Normal);
                panel.populate();
                QuickTableControls.QuickTable grid = panel.PositionStore;

                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account)).Success);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return grid.Rows.Count == 1; }), "the position is not listed");

                grid.SelectRow(PositionTests.RowsOf(grid)[0]);
                // (the handler's own check, which else reports its refusal in a modal message box)
                Assert.True(TradeAllowance.CheckPositionsClose(panel.GetSelectedPositions().ToArray()).IsBlocked, "the selected position may not be closed");
                panel.OnClosePositionsMarket(panel, EventArgs.Empty);
                dialog = Application.OpenForms.OfType<Screens.ClosePositionsForm>().SingleOrDefault();
                Assert.True(dialog != null, "the close asked no confirmation");
                AdvancedButton close = Descendants(dialog).OfType<AdvancedButton>().First(b => b.Text == Charting.Localization2.Translate("screen.CloseAllPosition.closePosition"));
                close.PerformClick();
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return positions.Positions2.Count == 0 && grid.Rows.Count == 0; }), "the position closed from the menu stayed");
            }
            finally
            {
                dialog?.Dispose();
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The basket panel's Add and Edit open the saved-order dialog (the order entry): the order made in it
        /// becomes a row with the entry's account and symbol, an edit changes that row, and the panel keeps the
        /// order in the session's basket lists when it updates its totals (it saves an unsaved list then).
        /// </summary>
        [Fact]
        public void BasketPanelAddsAndEditsOrdersInTheOrderDialog()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            if (Bindings2.ComboBoxHelper.UiThreadControl == null)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            App.Panels.BasketPanel panel = null;
            Timer dialogDriver = new Timer { Interval = 200 };
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Trading.Orders.IInstrument gbpUsd = cache.Instruments.GetInstrumentByTradableRoute("1002", 1);
                string account = cache.AccountCache.FindUserByLogin("demo").Accounts[0].ToString();
                panel = (App.Panels.BasketPanel)new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("BASKETPANEL");
                panel.Show();
                panel.SetPanelMode(null);
                panel.populate();
                Application.DoEvents();
                QuickTableControls.QuickTable grid = Descendants(panel).OfType<QuickTableControls.QuickTable>().Single();
                // (the user picks the symbol in the open dialog and presses its button)
                Trading.Orders.IInstrument symbol = eurUsd;
                int shown = 0;
                dialogDriver.Tick += (sender, e) =>
                {
                    OrderEntry.AdvancedOrderEntry entry = Application.OpenForms.OfType<AccountPerformance.ResizableDialog>()
                        .SelectMany(Descendants).OfType<OrderEntry.AdvancedOrderEntry>().FirstOrDefault();
                    if (entry == null)
                        return;
                    dialogDriver.Stop();
                    shown++;
                    entry.SetSymbol(symbol);
                    entry.SubmitOrder();
                };
                dialogDriver.Start();
                panel.GetMenuCommandById("panel.BasketOrder.menu.AddBasket").PerformClick();
                Assert.Equal(1, shown);
                Accounts.BasketOrderItem row = grid.Rows.Cast<QuickTableControls.TableRow>().Select(r => r.Item).OfType<Accounts.BasketOrderItem>().Single();
                Assert.Equal(eurUsd, row.Order.GetInstrument());
                Assert.Equal(account, row.Order.GetAccountName());

                symbol = gbpUsd;
                grid.SelectRow(grid.Rows.Cast<QuickTableControls.TableRow>().Single());
                dialogDriver.Start();
                panel.GetMenuCommandById("panel.BasketOrder.menu.EditOrder").PerformClick();
                Assert.Equal(2, shown);
                Assert.Same(row, grid.Rows.Cast<QuickTableControls.TableRow>().Single().Item);
                Assert.Equal(gbpUsd, row.Order.GetInstrument());
                Assert.Equal(account, row.Order.GetAccountName());
                Assert.True(PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    panel.RecalculateTotal();
                    return UserSession.Current.Manager.BasketLists.Values.Any(list => list.Count == 1 && list[0].Instrument == gbpUsd && list[0].Account == account);
                }), "the basket's order is not kept in its list");
            }
            finally
            {
                dialogDriver.Dispose();
                foreach (Form open in Application.OpenForms.OfType<AccountPerformance.ResizableDialog>().ToList())
                    open.Dispose();
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A basket row's order keeps its quantity in lots, and its check against the quantity limit takes it so: one lot
        /// of EUR/USD (lot size 100000) is over a limit of half a lot.
        /// </summary>
        [Fact]
        public void BasketRowChecksItsQuantityInLots()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            if (Bindings2.ComboBoxHelper.UiThreadControl == null)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            App.Panels.BasketPanel panel = null;
            Timer dialogDriver = new Timer { Interval = 200 };
            bool limited = com.TalnoNor.Trading.util.Utils.IsWidthOverridden;
            double limit = com.TalnoNor.Trading.util.Utils.DefaultHeight;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel = (App.Panels.BasketPanel)new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("BASKETPANEL");
                panel.Show();
                panel.SetPanelMode(null);
                panel.populate();
                Application.DoEvents();
                QuickTableControls.QuickTable grid = Descendants(panel).OfType<QuickTableControls.QuickTable>().Single();
                dialogDriver.Tick += (sender, e) =>
                {
                    OrderEntry.AdvancedOrderEntry entry = Application.OpenForms.OfType<AccountPerformance.ResizableDialog>()
                        .SelectMany(Descendants).OfType<OrderEntry.AdvancedOrderEntry>().FirstOrDefault();
                    if (entry == null)
                        return;
                    dialogDriver.Stop();
                    entry.SetSymbol(eurUsd);
                    entry.SubmitOrder();
                };
                dialogDriver.Start();
                panel.GetMenuCommandById("panel.BasketOrder.menu.AddBasket").PerformClick();
                Accounts.BasketOrderItem row = (Accounts.BasketOrderItem)grid.Rows.Cast<QuickTableControls.TableRow>().Single().Item;
                row.Order.SetQuantity(1);
                com.TalnoNor.Trading.util.Utils.IsWidthOverridden = true;
                com.TalnoNor.Trading.util.Utils.DefaultHeight = 0.5;
                Assert.Contains(Localization2.TranslateWithParams("general.trading.quantityExceed", new[] { "1", "0.5" }, null), row.ValidationError);
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.IsWidthOverridden = limited;
                com.TalnoNor.Trading.util.Utils.DefaultHeight = limit;
                dialogDriver.Dispose();
                foreach (Form open in Application.OpenForms.OfType<AccountPerformance.ResizableDialog>().ToList())
                    open.Dispose();
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A basket row's symbol cell is edited in the symbol lookup: a symbol typed in it and confirmed (Enter) becomes
        /// the row's order's instrument, and the row stays.
        /// </summary>
        [Fact]
        public void BasketRowTakesTheSymbolTypedInItsCell()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            if (Bindings2.ComboBoxHelper.UiThreadControl == null)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            App.Panels.BasketPanel panel = null;
            Timer dialogDriver = new Timer { Interval = 200 };
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Trading.Orders.IInstrument gbpUsd = cache.Instruments.GetInstrumentByTradableRoute("1002", 1);
                panel = (App.Panels.BasketPanel)new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("BASKETPANEL");
                panel.Show();
                panel.SetPanelMode(null);
                panel.populate();
                Application.DoEvents();
                QuickTableControls.QuickTable grid = Descendants(panel).OfType<QuickTableControls.QuickTable>().Single();
                dialogDriver.Tick += (sender, e) =>
                {
                    OrderEntry.AdvancedOrderEntry entry = Application.OpenForms.OfType<AccountPerformance.ResizableDialog>()
                        .SelectMany(Descendants).OfType<OrderEntry.AdvancedOrderEntry>().FirstOrDefault();
                    if (entry == null)
                        return;
                    dialogDriver.Stop();
                    entry.SetSymbol(eurUsd);
                    entry.SubmitOrder();
                };
                dialogDriver.Start();
                panel.GetMenuCommandById("panel.BasketOrder.menu.AddBasket").PerformClick();
                QuickTableControls.TableRow tableRow = grid.Rows.Cast<QuickTableControls.TableRow>().Single();
                Accounts.BasketOrderItem row = (Accounts.BasketOrderItem)tableRow.Item;
                QuickTableControls.QuickTableCell symbolCell = tableRow.Cells[2, true];
                // (a double click on the symbol cell, "gbp/usd" typed, Enter)
                AccountLookup.AdvancedSymbolLookup lookup = Assert.IsType<AccountLookup.AdvancedSymbolLookup>(grid.BeginCellEdit(symbolCell.Style, symbolCell, tableRow));
                lookup.Text = "gbp/usd";
                System.Threading.Tasks.Task confirmed = lookup.ConfirmSearchAsync();
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return confirmed.IsCompleted && !grid.IsEditing; }), "the edit did not end");
                Application.DoEvents();
                Assert.Same(row, grid.Rows.Cast<QuickTableControls.TableRow>().Single().Item);
                Assert.Equal(gbpUsd, row.Order.GetInstrument());
            }
            finally
            {
                dialogDriver.Dispose();
                foreach (Form open in Application.OpenForms.OfType<AccountPerformance.ResizableDialog>().ToList())
                    open.Dispose();
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        /// <summary>
        /// A market order filled while the positions panel is open adds the position's row to that panel,
        /// also after a chart's history was loaded (over a history stream of its own), and the row's
        /// current price follows the quotes.
        /// </summary>
        [Fact]
        public void OpenPositionsPanelListsTheFillAfterAHistoryLoad()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            if (Bindings2.ComboBoxHelper.UiThreadControl == null)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            Positions.PositionsPanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel = new Positions.PositionsPanel(Charting.AppContext.Instance, false);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Normal);
                panel.populate();
                QuickTableControls.QuickTable grid = panel.PositionStore;
                Charting3.HistoryRequest request = new Charting3.HistoryRequest();
                request.SetInstrument(eurUsd);
                request.StartTicks = DateTime.UtcNow.AddMinutes(-10).Ticks;
                request.EndTicks = DateTime.UtcNow.Ticks;
                request.Options = new Charting3.TimeFrameInfo(1, 1001);
                Assert.NotEmpty(TradeApplication.Instance.FirstConnection.GetHistory2(request));

                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Texts(grid).Contains("EUR/USD"); }), "the open panel did not add the new position");
                // The row's current price (9) follows the quotes, as the main window's timer updates the panel.
                string opened = PositionTests.RowsOf(grid)[0].Cells[9, true].Text;
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); panel.UpdateItems(); return PositionTests.RowsOf(grid)[0].Cells[9, true].Text != opened; }), "the position's current price stayed");
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return grid.Rows.Count == 0; }), "the closed position stayed");
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The working orders panel translated again (a change of language) goes on repainting: an order placed
        /// afterwards is listed in a repainted table.
        /// </summary>
        [Fact]
        public void OrderRowRepaintsAfterALanguageChange()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            if (Bindings2.ComboBoxHelper.UiThreadControl == null)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            Positions.OrdersPanel panel = null;
            DataCache2 cache = null;
            try
            {
                cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel = new Positions.OrdersPanel(Charting.AppContext.Instance);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Normal);
                panel.populate();
                QuickTableControls.QuickTable grid = panel.PositionStore;
                panel.Localize();

                DateTime faded = DateTime.UtcNow.AddSeconds(4);
                while (DateTime.UtcNow < faded)
                    Application.DoEvents();
                bool repainted = false;
                grid.Invalidated += (sender, e) => repainted = true;
                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Buy, 1, 0.5, double.NaN, 10008, 10030, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Texts(grid).Contains("0.50000") && repainted; }), "after the language change the new order's row was not repainted");
            }
            finally
            {
                panel?.Dispose();
                if (cache != null)
                {
                    PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                    cache.ConnectionManager.CancelOrderList(orders.Orders.Select(o => o.PositionId).ToList(), null, null, Charting.ActiveTradeManager.PlacedFrom.OTHER);
                    PositionTests.WaitFor(() => { Application.DoEvents(); return orders.Orders.Count == 0; });
                }
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A working order selected in the panel and executed at market from its menu while the
        /// execute-at-market question is turned off is executed: it leaves the working orders and fills.
        /// </summary>
        [Fact]
        public void SelectedOrderExecutesAtMarketWhenTheQuestionIsOff()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            if (Bindings2.ComboBoxHelper.UiThreadControl == null)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            bool ask = com.TalnoNor.Trading.util.Utils.ConfirmOnExecuteAtMarket;
            com.TalnoNor.Trading.util.Utils.ConfirmOnExecuteAtMarket = false;
            Positions.OrdersPanel panel = null;
            DataCache2 cache = null;
            Account account = null;
            Trading.Orders.IInstrument eurUsd = null;
            try
            {
                cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel = new Positions.OrdersPanel(Charting.AppContext.Instance);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Normal);
                panel.populate();
                QuickTableControls.QuickTable grid = panel.PositionStore;
                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Buy, 2, 0.5, double.NaN, 10008, 10030, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Texts(grid).Contains("0.50000"); }), "the working order is not listed");

                grid.SelectRow(PositionTests.RowsOf(grid)[0]);
                ToolStripMenuItem execute = panel.GetMenuCommandById("panel.orders.menu.ExecuteAsMarket_selected");
                Assert.NotNull(execute);
                panel.ExecuteAllOrders(execute, EventArgs.Empty);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return orders.Orders.Count == 0 && orders.Positions2.Count == 1; }), "the order executed at market stayed working");
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.ConfirmOnExecuteAtMarket = ask;
                panel?.Dispose();
                if (cache != null)
                {
                    PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                    cache.ConnectionManager.CancelOrderList(orders.Orders.Select(o => o.PositionId).ToList(), null, null, Charting.ActiveTradeManager.PlacedFrom.OTHER);
                    if (orders.Positions2.Count > 0)
                        cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account));
                    PositionTests.WaitFor(() => { Application.DoEvents(); return orders.Orders.Count == 0 && orders.Positions2.Count == 0; });
                }
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static string[] Texts(QuickTableControls.QuickTable grid)
        {
            return PositionTests.RowsOf(grid).SelectMany(r => Enumerable.Range(0, r.Cells.ColumnCount).Select(i => r.Cells[i, true].Text)).ToArray();
        }
    }
}
