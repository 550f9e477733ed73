using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using OrderTypes;
using Xunit;

namespace Tests.Panels015
{
    public class EventLogPanelTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public EventLogPanelTests(StandInServer server)
        {
            this.server = server;
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            ThemeManager.Grids = new CultureProvider(Localization2.GetCulture);
            com.TalnoNor.Trading.util.Utils.PrepareCulture();
            AdvancedForm.myDesignMode = false;
            // The control the program's account lists post to (the main window, made on the UI thread).
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
        }

        /// <summary>
        /// The event log panel (Terminal menu, EVENTSPANEL) lists a market order's reports (its placing and its
        /// fill) as they arrive from the server.
        /// </summary>
        [Fact]
        public void EventLogListsTheReportsOfAnOrder()
        {
            App.Panels.ApplicationPanelBase panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                // As the panel factory makes it (PanelManager.CreateEventsPanel).
                panel = new Positions.EventLogPanel(Charting.AppContext.Instance);
                panel.SetPanelMode(null);
                panel.populate();
                int before = panel.PositionStore.Rows.Count;
                DateTime start = DateTime.Now.AddSeconds(-1);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account)).Success);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return panel.PositionStore.Rows.Count > before; }), "the order's reports are not listed");
                // The fill of the order that opened the position is no close; the close of the position is.
                Position2 position = null;
                Assert.True(PositionTests.WaitFor(() => (position = ((PositionOrderCache)cache.OpenOrdersCache).Positions2.FirstOrDefault()) != null), "the fill made no position");
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Reports(panel, start, position.OpenOrderId).Contains("Filled property.Market order"); }), "the opening fill is not listed as such");
                Assert.DoesNotContain("Filled close property.Market order", Reports(panel, start, position.OpenOrderId));
                int closes = Reports(panel, start, null).Count(x => x == "Filled close property.Market order");
                Assert.True(cache.SendClosePosition(Indicators.OrderExecutor.CreateClosePositionMessage(position, ActiveTradeManager.PlacedFrom.OTHER)).Success);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Reports(panel, start, null).Count(x => x == "Filled close property.Market order") > closes; }), "the close is not listed as such");
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A working order's placing and its cancel are listed too, each as its own report: the server's execution
        /// types (new, cancelled) are the ones the reports are built from.
        /// </summary>
        [Fact]
        public void EventLogListsThePlacingAndTheCancelOfAWorkingOrder()
        {
            App.Panels.ApplicationPanelBase panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                panel = new Positions.EventLogPanel(Charting.AppContext.Instance);
                panel.SetPanelMode(null);
                panel.populate();
                DateTime start = DateTime.Now.AddSeconds(-1);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Buy, 1, 0.5, double.NaN, 10008, 10030, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false));
                ProtectiveOrder order = null;
                Assert.True(PositionTests.WaitFor(() => (order = orders.Orders.FirstOrDefault(o => o.Price == 0.5)) != null), "the order is not working");
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Reports(panel, start, order.PositionId).Any(x => x != null && x.EndsWith("order created")); }), "the placing is not listed");
                cache.ConnectionManager.CancelOrderList(new List<string> { order.PositionId }, null, null, ActiveTradeManager.PlacedFrom.OTHER);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Reports(panel, start, order.PositionId).Any(x => x != null && x.Contains("anceled")); }), "the cancel is not listed: " + string.Join(" | ", Reports(panel, start, order.PositionId)));
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A panel that opens runs more than one history load on pool threads (the constructor's populate and the
        /// panel factory's), and a load that is superseded may still add the row it is at: the same logged entry,
        /// read by two loads, is listed once.
        /// </summary>
        [Fact]
        public void TwoHistoryLoadsListALoggedEntryOnce()
        {
            App.Panels.ApplicationPanelBase panel = null;
            try
            {
                PositionTests.Connect(server.Address);
                string action = "Filled " + Guid.NewGuid().ToString("N");
                TradeApplication.Instance.TradeManager.ReportLog.AddEntryAndFlush(new LogEntry(DateTime.Now, action, "", QuoteField2.Trading, Trading.Orders.QuoteField.In));
                panel = new Positions.EventLogPanel(Charting.AppContext.Instance);
                panel.SetPanelMode(null);
                var range = new OrderEntry2.DateRangeChangedArgs(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), OrderEntry2.PeriodRangeMode.Custom) { Categories = new System.Collections.Hashtable { { "Trading", true } } };
                var load = typeof(Positions.EventLogPanel).GetMethod("LoadEvents", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                System.Threading.Tasks.Task.WaitAll(System.Threading.Tasks.Task.Run(() => load.Invoke(panel, new object[] { range, System.Threading.CancellationToken.None })),
                    System.Threading.Tasks.Task.Run(() => load.Invoke(panel, new object[] { range, System.Threading.CancellationToken.None })));
                Application.DoEvents();
                Assert.Equal(1, PositionTests.RowsOf(panel.PositionStore).Count(row => row.Cells.Any(cell => cell.Text != null && cell.Text.Contains(action))));
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A panel closed while its history loads (its end waits for the message loop, as in the program) throws
        /// nothing when the load returns: the closed panel's loading layer is gone.
        /// </summary>
        [Fact]
        public void ClosingThePanelWhileItsHistoryLoadsThrowsNothing()
        {
            App.Panels.ApplicationPanelBase panel = null;
            System.Threading.SynchronizationContext previous = System.Threading.SynchronizationContext.Current;
            try
            {
                PositionTests.Connect(server.Address);
                panel = new Positions.EventLogPanel(Charting.AppContext.Instance);
                panel.SetPanelMode(null);
                var range = new OrderEntry2.DateRangeChangedArgs(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), OrderEntry2.PeriodRangeMode.Custom) { Categories = new System.Collections.Hashtable { { "Trading", true } } };
                var context = new Xunit.Sdk.AsyncTestSyncContext(new WindowsFormsSynchronizationContext());
                System.Threading.SynchronizationContext.SetSynchronizationContext(context);
                typeof(Positions.EventLogPanel).GetMethod("OnReloadRequested", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(panel, new object[] { range });
                panel.destroy();
                System.Threading.Tasks.Task<Exception> done = context.WaitForCompletionAsync();
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return done.IsCompleted; }), "the load does not end");
                Assert.Null(done.Result);
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>The texts of the panel's rows since the start (of one order's, given its number).</summary>
        private static string[] Reports(App.Panels.ApplicationPanelBase panel, DateTime start, string orderNumber)
        {
            return PositionTests.RowsOf(panel.PositionStore)
                .Where(row => row.Cells.Any(cell => DateTime.TryParseExact(cell.Text, "MM/dd/yyyy HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime time) && time >= start))
                .Where(row => orderNumber == null || row.Cells.Any(cell => cell.Text != null && cell.Text.Contains("Order number:" + orderNumber + ";")))
                .SelectMany(row => row.Cells.Select(cell => cell.Text)).ToArray();
        }
    }
}
