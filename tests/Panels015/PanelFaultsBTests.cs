using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Tests.Panels015
{
    public class PanelFaultsBTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public PanelFaultsBTests(StandInServer server)
        {
            this.server = server;
            MarketPanelsTests.SetUpThemes();
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
        }

        /// <summary>
        /// The positions panel's row menu fills its Quick SL/TP submenu with the shared Remove SL, Remove TP and
        /// Customize entries; opened after it, the working orders panel's row menu shows them in its own Quick SL/TP
        /// submenu (each entry of the open submenu is drawn: it is visible there), with their texts.
        /// </summary>
        [Fact]
        public void OrdersQuickSltpSubmenuShowsItsRemoveAndCustomizeEntriesAfterThePositionsMenu()
        {
            Positions.PositionsPanel positions = null;
            Positions.OrdersPanel orders = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account));
                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Buy, 1, 0.5, double.NaN, 10008, 10030, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false));

                positions = new Positions.PositionsPanel(Charting.AppContext.Instance, false);
                positions.Show();
                positions.SetPanelMode(FormActivation.PanelState.Normal);
                positions.populate();
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return positions.PositionStore.Rows.Count > 0; }), "the position is not listed");
                positions.PositionStore.SelectRow(PositionTests.RowsOf(positions.PositionStore)[0]);
                ((ToolStripDropDown)OpenQuickSltp(positions, positions.GetMenuCommandById("panel.positions.menu.Quick_SLTP")).Owner).Close();
                Application.DoEvents();

                orders = new Positions.OrdersPanel(Charting.AppContext.Instance);
                orders.Show();
                orders.SetPanelMode(FormActivation.PanelState.Normal);
                orders.populate();
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return orders.PositionStore.Rows.Count > 0; }), "the working order is not listed");
                orders.PositionStore.SelectRow(PositionTests.RowsOf(orders.PositionStore)[0]);
                ToolStripMenuItem quickSltp = OpenQuickSltp(orders, orders.GetMenuCommandById("panel.orders.menu.Quick_SLTP"));

                List<ToolStripItem> entries = quickSltp.DropDownItems.Cast<ToolStripItem>().Where(i => !(i is ToolStripSeparator)).ToList();
                string remove = Localization2.Translate("OrdersPanel.CreateQuickSLTPmenu.Remove");
                Assert.Subset(new HashSet<string>(entries.Select(i => i.Text)), new HashSet<string> { remove + " " + Localization2.Translate("panel.orders.SL"),
                    remove + " " + Localization2.Translate("panel.orders.TP"), Localization2.Translate("OrdersPanel.CreateQuickSLTPmenu.Customize") });
                Assert.Equal(new string[0], entries.Where(i => !i.Visible).Select(i => i.Text));
                ((ToolStripDropDown)quickSltp.Owner).Close();
            }
            finally
            {
                orders?.Dispose();
                positions?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The positions panel fills its table on the thread pool (PopulatePositionsAsync) and the table is repainted on
        /// its own thread only: invalidated from the pool thread, Mono disposed the table's invalid region while the UI
        /// thread painted (a native crash in GdipDeleteRegion).
        /// </summary>
        [Fact]
        public void PositionsPopulateOnThePoolInvalidatesTheTableOnlyOnItsThread()
        {
            Positions.PositionsPanel positions = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                PositionOrderCache book = (PositionOrderCache)cache.OpenOrdersCache;
                int before = book.Positions2.Count;
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, cache.Instruments.GetInstrumentByTradableRoute("1001", 1), PositionTests.Buy, account));
                Assert.True(PositionTests.WaitFor(() => book.Positions2.Count > before), "the fill made no position");

                positions = new Positions.PositionsPanel(Charting.AppContext.Instance, false);
                positions.Show();
                positions.SetPanelMode(FormActivation.PanelState.Normal);
                QuickTableControls.QuickTable grid = positions.PositionStore;
                bool offThread = false, onThread = false;
                grid.Invalidated += (sender, e) => { if (grid.InvokeRequired) offThread = true; else onThread = true; };
                ((System.Threading.Tasks.Task)typeof(Positions.PositionsPanel).GetMethod("PopulatePositionsAsync", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(positions, null)).Wait();
                Assert.False(offThread, "the populate's pool thread invalidated the table");
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return onThread && grid.Rows.Count > 0; }), "the filled table was not repainted");
            }
            finally
            {
                positions?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// Two imported basket rows, each with its advanced parameters (a commission of 1, then of 0), keep their own
        /// values: the second row leaves the first order's parameters as imported.
        /// </summary>
        [Fact]
        public void ImportedBasketRowsKeepTheirOwnAdvancedParameters()
        {
            try
            {
                PositionTests.Connect(server.Address);
                AccountImport.BasketOrderImporter importer = new AccountImport.BasketOrderImporter();
                string commission = Localization2.Translate("controls.Manual.Commission");
                Accounts.BasketOrderItem first = importer.CreateItem(new Dictionary<string, string>());
                Accounts.BasketOrderItem second = importer.CreateItem(new Dictionary<string, string>());
                Assert.True(importer.TryUpdateItemValue(first, 35, commission + " = 1").IsChanged);
                Assert.True(importer.TryUpdateItemValue(second, 35, commission + " = 0").IsChanged);
                Assert.Equal(1, Charting.DynProperty.FindProperty(first.Order.AdvancedParameters, "controls.Manual.Commission").Value);
                Assert.Equal(0, Charting.DynProperty.FindProperty(second.Order.AdvancedParameters, "controls.Manual.Commission").Value);
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A consensus message with long entries and no short ones is drawn at the panel's refresh: the long table lists
        /// its entry and the refresh ends without an error.
        /// </summary>
        [Fact]
        public void ConsensusMessageWithoutShortEntriesFillsTheLongTable()
        {
            AccountDetails.MarketConsensusPanel panel = null;
            try
            {
                PositionTests.Connect(server.Address);
                panel = new AccountDetails.MarketConsensusPanel(Charting.AppContext.Instance);
                App.Alerts.AlgorithmMarketConsensusMessage message = new App.Alerts.AlgorithmMarketConsensusMessage();
                message.Buyers.Add(new Algorithms.InstrumentRoute("1001", 1, "EUR/USD", 60, false, 0));
                panel.ProcessMessage(message);
                Assert.Null(Record.Exception(() => panel.RecalculateTotal()));
                QuickTableControls.QuickTable longTable = (QuickTableControls.QuickTable)typeof(AccountDetails.MarketConsensusPanel)
                    .GetField("LongTable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(panel);
                Assert.Single(longTable.Rows);
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>The panel's row menu shown with its Quick SL/TP submenu open, as the pointer opens it.</summary>
        private static ToolStripMenuItem OpenQuickSltp(Control panel, ToolStripMenuItem quickSltp)
        {
            ((ToolStripDropDown)quickSltp.Owner).Show(panel, new System.Drawing.Point(10, 10));
            Application.DoEvents();
            quickSltp.ShowDropDown();
            Application.DoEvents();
            return quickSltp;
        }

        /// <summary>
        /// Place all of a basket of two rows (made in the basket's order dialog) sends both orders, and each order's
        /// callback moves the basket's progress without an error: the two positions open and no callback logs a failure.
        /// </summary>
        [Fact]
        public void BasketPlaceAllOfTwoRowsEndsWithoutACallbackError()
        {
            App.Panels.BasketPanel panel = null;
            Timer dialogDriver = new Timer { Interval = 200 };
            Timer answer = new Timer { Interval = 200 };
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                int before = positions.Positions2.Count;
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Trading.Orders.IInstrument gbpUsd = cache.Instruments.GetInstrumentByTradableRoute("1002", 1);
                panel = (App.Panels.BasketPanel)new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("BASKETPANEL");
                panel.Show();
                panel.SetPanelMode(null);
                panel.populate();
                Application.DoEvents();
                // (the user picks the symbol in the order dialog and presses its button)
                Trading.Orders.IInstrument symbol = eurUsd;
                dialogDriver.Tick += (sender, e) =>
                {
                    OrderEntry.AdvancedOrderEntry entry = Application.OpenForms.OfType<AccountPerformance.ResizableDialog>()
                        .SelectMany(Descendants).OfType<OrderEntry.AdvancedOrderEntry>().FirstOrDefault();
                    if (entry == null)
                        return;
                    dialogDriver.Stop();
                    entry.SetSymbol(symbol);
                    entry.SubmitOrder();
                };
                dialogDriver.Start();
                panel.GetMenuCommandById("panel.BasketOrder.menu.AddBasket").PerformClick();
                symbol = gbpUsd;
                dialogDriver.Start();
                panel.GetMenuCommandById("panel.BasketOrder.menu.AddBasket").PerformClick();
                QuickTableControls.QuickTable grid = Descendants(panel).OfType<QuickTableControls.QuickTable>().Single();
                Assert.Equal(2, grid.Rows.Count);

                long logged = new FileInfo(Utils.TraceFilePath).Length;
                // (the confirmation of Place all is answered Yes)
                answer.Tick += (s, e) =>
                {
                    foreach (OrderEntry2.AdvancedMessageBox box in Application.OpenForms.OfType<OrderEntry2.AdvancedMessageBox>().ToList())
                        box.DialogResult = DialogResult.Yes;
                };
                answer.Start();
                Descendants(panel).OfType<AdvancedButton>().Single(b => b.Name == "placeAllActiveOrdersButton").PerformClick();
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return positions.Positions2.Count == before + 2; }), "the basket's two orders did not both open");
                // (the orders' callbacks come after their fills)
                DateTime settled = DateTime.UtcNow.AddSeconds(2);
                while (DateTime.UtcNow < settled)
                    Application.DoEvents();

                string log;
                using (FileStream stream = new FileStream(Utils.TraceFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    stream.Seek(logged, SeekOrigin.Begin);
                    log = new StreamReader(stream).ReadToEnd();
                }
                Assert.DoesNotContain("OrderEntryBase::OrderCallBack()", log);
            }
            finally
            {
                dialogDriver.Dispose();
                answer.Dispose();
                foreach (Form open in Application.OpenForms.OfType<AccountPerformance.ResizableDialog>().ToList())
                    open.Dispose();
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A click on a basket row's select cell unticks it, the next click ticks it again and a third unticks it; the row
        /// read back from the basket's list stays unticked, and Place all then sends only the ticked row's order.
        /// </summary>
        [Fact]
        public void BasketSelectCellTogglesByClickAndPlaceAllSkipsTheUntickedRow()
        {
            App.Panels.BasketPanel panel = null;
            Timer dialogDriver = new Timer { Interval = 200 };
            Timer answer = new Timer { Interval = 200 };
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Trading.Orders.IInstrument gbpUsd = cache.Instruments.GetInstrumentByTradableRoute("1002", 1);
                int eurBefore = positions.Positions2.Count(p => p.Instrument == eurUsd);
                int gbpBefore = positions.Positions2.Count(p => p.Instrument == gbpUsd);
                panel = (App.Panels.BasketPanel)new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("BASKETPANEL");
                panel.Show();
                panel.SetPanelMode(null);
                panel.populate();
                Application.DoEvents();
                Trading.Orders.IInstrument symbol = eurUsd;
                dialogDriver.Tick += (sender, e) =>
                {
                    OrderEntry.AdvancedOrderEntry entry = Application.OpenForms.OfType<AccountPerformance.ResizableDialog>()
                        .SelectMany(Descendants).OfType<OrderEntry.AdvancedOrderEntry>().FirstOrDefault();
                    if (entry == null)
                        return;
                    dialogDriver.Stop();
                    entry.SetSymbol(symbol);
                    entry.SubmitOrder();
                };
                dialogDriver.Start();
                panel.GetMenuCommandById("panel.BasketOrder.menu.AddBasket").PerformClick();
                symbol = gbpUsd;
                dialogDriver.Start();
                panel.GetMenuCommandById("panel.BasketOrder.menu.AddBasket").PerformClick();
                QuickTableControls.QuickTable grid = Descendants(panel).OfType<QuickTableControls.QuickTable>().Single();
                QuickTableControls.TableRow eurRow = grid.Rows.Cast<QuickTableControls.TableRow>().Single(r => ((Accounts.BasketOrderItem)r.Item).Order.GetInstrument() == eurUsd);
                Accounts.BasketOrder2 eurOrder = ((Accounts.BasketOrderItem)eurRow.Item).Order;

                // (the user clicks the EUR/USD row's select cell three times)
                foreach (bool ticked in new[] { false, true, false })
                {
                    Application.DoEvents();
                    IntPtr at = SelectCellPoint(grid, grid.Rows.IndexOf(eurRow));
                    Assert.NotEqual(IntPtr.Zero, at);
                    AccountLookupTests.Send(grid, 0x201, at);
                    AccountLookupTests.Send(grid, 0x202, at);
                    Application.DoEvents();
                    Assert.Equal(ticked, eurOrder.IsSelected());
                    Assert.Equal(ticked, eurRow.Cells[0, true].Value);
                }
                // (the rows are kept in the basket's list and read back from it, as at the next start)
                Descendants(panel).OfType<OrderEntry2.OrderBasketList>().Single().RefreshList();
                panel.LoadSelectedNameList();
                Assert.False(grid.Rows.Cast<QuickTableControls.TableRow>().Select(r => ((Accounts.BasketOrderItem)r.Item).Order).Single(o => o.GetInstrument() == eurUsd).IsSelected());

                answer.Tick += (s, e) =>
                {
                    foreach (OrderEntry2.AdvancedMessageBox box in Application.OpenForms.OfType<OrderEntry2.AdvancedMessageBox>().ToList())
                        box.DialogResult = DialogResult.Yes;
                };
                answer.Start();
                Descendants(panel).OfType<AdvancedButton>().Single(b => b.Name == "placeAllActiveOrdersButton").PerformClick();
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return positions.Positions2.Count(p => p.Instrument == gbpUsd) == gbpBefore + 1; }), "the ticked row's order did not open");
                DateTime settled = DateTime.UtcNow.AddSeconds(2);
                while (DateTime.UtcNow < settled)
                    Application.DoEvents();
                Assert.Equal(eurBefore, positions.Positions2.Count(p => p.Instrument == eurUsd));
            }
            finally
            {
                dialogDriver.Dispose();
                answer.Dispose();
                foreach (Form open in Application.OpenForms.OfType<AccountPerformance.ResizableDialog>().ToList())
                    open.Dispose();
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// An OCO basket order (10076) whose time in force is not the default keeps it for its second leg when the saved
        /// basket lists are read back (the session's basket XML, as at the next start), and so does the order the basket
        /// panel places from the row it shows for it.
        /// </summary>
        [Fact]
        public void SavedOcoBasketOrderKeepsItsSecondLegsTimeInForce()
        {
            bool heartbeat = Utils.IsHeartbeatOk;
            TradingDataManager manager = null;
            System.Xml.XmlNode before = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                manager = TradeApplication.Instance.TradeManager;
                before = manager.BasketOrderXml;
                Utils.IsHeartbeatOk = true;
                string account = cache.AccountCache.FindUserByLogin("demo").Accounts[0].AccountLogin;
                var order = new OrderTypes.BasketOrder(eurUsd, TradeApplication.Instance) { Account = account, Operation = PositionTests.Buy, TimeInForce = ActiveTradeManager.GtdTifCode, OrderType = 10076 };
                Assert.Equal(ActiveTradeManager.GtdTifCode, order.StopSettings.FirstIndex);
                manager.SetBasket("OCO", new List<OrderTypes.BasketOrder> { order });

                manager.BasketOrderXml = manager.BasketOrderXml;

                OrderTypes.BasketOrder read = manager.GetBasket("OCO").Single();
                Assert.Equal(ActiveTradeManager.GtdTifCode, read.StopSettings.FirstIndex);
                Accounts.BasketOrder2 row = Accounts.BasketOrderStore.FromStored(read, Charting.AppContext.Instance);
                Assert.Equal(ActiveTradeManager.GtdTifCode, Accounts.BasketOrderStore.ToStored(row).StopSettings.FirstIndex);
            }
            finally
            {
                Utils.IsHeartbeatOk = heartbeat;
                if (before != null)
                    manager.BasketOrderXml = before;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A Trading Central row shown with a trend colour of its own (green for a rising trend) keeps that colour when
        /// the theme changes.
        /// </summary>
        [Fact]
        public void TradingCentralRowKeepsItsTrendColourAfterAThemeChange()
        {
            using (App.Panels.TradingCentralInfoControl info = new App.Panels.TradingCentralInfoControl())
            {
                info.AddLabels(DateTime.Today, new List<App.Panels.LabelParams> { new App.Panels.LabelParams("panel.tradingCentral.Info.Trend", "+", System.Drawing.Color.Green) });
                info.ThemeChanged();
                Assert.Equal(System.Drawing.Color.Green, Descendants(info).OfType<App.Panels.InfoLabel2>().Single().AssetClassColor);
            }
        }

        /// <summary>The client point (as a mouse message's lParam) inside the select cell (column 0) of the table's row.</summary>
        private static IntPtr SelectCellPoint(QuickTableControls.QuickTable grid, int row)
        {
            for (int y = 0; y < grid.Height; y++)
                for (int x = 0; x < grid.Width; x += 2)
                {
                    QuickTableControls.HitTestInfo2 hit = grid.HitTest(new System.Drawing.Point(x, y));
                    if (hit.Area == QuickTableControls.HitArea.Body && hit.RowIndex == row && hit.ColumnIndex == 0)
                        return (IntPtr)((y << 16) | x);
                }
            return IntPtr.Zero;
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }
    }

    public class AccountPerformanceNoTradeTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public AccountPerformanceNoTradeTests(StandInServer server)
        {
            this.server = server;
            MarketPanelsTests.SetUpThemes();
        }

        /// <summary>
        /// With no trade yet, the account performance panel's data of today (the server's balance operations
        /// report: the opening deposit) has a net P/L of 0: the deposit moves the balance, it is no profit.
        /// </summary>
        [Fact]
        public void OpeningDepositIsNoNetProfit()
        {
            AccountPerformance.AccountPerformancePanel provider = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                provider = new AccountPerformance.AccountPerformancePanel(new App.Panels.BacktestContext());
                provider.Accounts = new List<Account> { account };
                ManualResetEventSlim loaded = new ManualResetEventSlim();
                provider.ReloadDataFinished += loaded.Set;
                Assert.True(provider.ReloadData(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), false, true));
                Assert.True(loaded.Wait(20000), "the reload did not end");

                StatisticReport report = provider.Item.Report;
                Assert.Contains(report.ReportHistory.Cast<StatisticItem>(), item => item.type == AccountPerformanceRowsType.Total && item.profit > 0);
                Assert.Equal(0, report.NetProfit[StatisticRowType.Total]);
            }
            finally
            {
                provider?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
