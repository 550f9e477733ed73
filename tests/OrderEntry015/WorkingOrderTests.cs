using System;
using System.Collections.Generic;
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
        /// A buy limit order below the market, entered in the order entry panel (instrument, order type,
        /// limit price) and placed with its submit, rests at the stand-in and comes back as a working
        /// order of the session's cache at the entered price; modified as the working orders panel
        /// modifies it, it takes the new price and amount; cancelled as the panel cancels it, it leaves
        /// the cache.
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
            if (Bindings2.ComboBoxHelper.UiThreadControl == null)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            App.Panels.AdvancedOrderEntryPanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableIdRouteId("1001", 1);
                panel = new App.Panels.AdvancedOrderEntryPanel(Core2.AppContext.AppSession(), null, false);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Enabled);
                panel.populate();
                OrderEntry.AdvancedOrderEntry entry = (OrderEntry.AdvancedOrderEntry)panel.EntryControl;
                entry.SetSymbol(eurUsd);
                entry.SelectOrderType(10030);
                entry.SetPrice(0.5m);
                Application.DoEvents();
                entry.SubmitOrder();

                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 1), "the limit order did not come back as a working order");
                ProtectiveOrder order = orders.Orders[0];
                Assert.Equal(10030, order.OrderType);
                Assert.Equal(PositionTests.Buy, order.Operation);
                Assert.Equal(0.5, order.Price);

                cache.ConnectionManager.ReplaceOrder(OrderExecutor.CreateModifyOrderMessage(order.PositionId, order.Instrument, 2, order.OrderType, order.TimeInForce, 0.6, 0, "-1", order.Account, order.Operation, null, DateTime.MinValue, false, ActiveTradeManager.PlacedFrom.OTHER));
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 1 && orders.Orders[0].Price == 0.6 && orders.Orders[0].Amount == 2), "the modification did not reach the working order");

                cache.ConnectionManager.CancelOrderList(new List<string> { order.PositionId }, null, null, ActiveTradeManager.PlacedFrom.OTHER);
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 0), "the cancelled order stayed");
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
