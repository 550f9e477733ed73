using System;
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
        /// its row shows the new price; the panel's context menu item "Cancel order" on the selected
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
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableIdRouteId("1001", 1);
                panel = new Positions.OrdersPanel(Core2.AppContext.AppSession());
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Normal);
                panel.populate();
                QuickTableControls.QuickTable grid = panel.PositionStore;

                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Buy, 1, 0.5, double.NaN, 10008, 10030, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Texts(grid).Contains("0.50000"); }), "the working order is not listed at its price");
                ProtectiveOrder order = orders.Orders[0];

                cache.ConnectionManager.ReplaceOrder(Indicators.OrderExecutor.CreateModifyOrderMessage(order.PositionId, order.Instrument, 1, order.OrderType, order.TimeInForce, 0.6, 0, "-1", order.Account, order.Operation, null, DateTime.MinValue, false, Charting.ActiveTradeManager.PlacedFrom.OTHER));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Texts(grid).Contains("0.60000"); }), "the modified order's row does not show its new price: " + string.Join("|", Texts(grid)));

                grid.SelectRow(grid.Rows.Cast<QuickTableControls.TableRow>().First(r => Enumerable.Range(0, r.Cells.ColumnCount).Any(i => r.Cells[i, true].Text == "0.60000")));
                panel.GetMenuCommandById("panel.orders.menu.CancelOrder").PerformClick();
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return !orders.Orders.Contains(order) && !Texts(grid).Contains("0.60000"); }), "the order cancelled from the menu stayed");
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static string[] Texts(QuickTableControls.QuickTable grid)
        {
            return grid.Rows.Cast<QuickTableControls.TableRow>().SelectMany(r => Enumerable.Range(0, r.Cells.ColumnCount).Select(i => r.Cells[i, true].Text)).ToArray();
        }
    }
}
