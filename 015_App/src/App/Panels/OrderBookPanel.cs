/*
 * Shows order history records as rows in a table panel. The rows come either from a date-ranged
 * report request (smart loading) or from a full copy of the data cache's order-history store. A
 * reload from the search bar aborts any running load, clears the table and starts
 * LoadOrderHistoryFromCache on a ThreadPool2 thread. The load hands its list to PopulateOrderBook,
 * which adds rows through BaseDataCache_AddOrderHistoryEvent. A later bool call, marshalled to the
 * UI thread, stops the loading indicator, rebuilds groups when true, and clears loadThread, which
 * marks a load in progress. While the panel is connected to the core, cache events add and remove
 * rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using FormActivation;
using Indicators;
using Instruments2;
using OrderEntry2;
using QuickTableControls;
using Resources;
using ApplicationHost = Charting.UserSession;
using LoadingIndicator = Positions.WaitingController;
using Condition2 = OrderTypes.Condition;

namespace App.Panels
{
    [ScreenName("OrderBookPanel")]
    public partial class OrderBookPanel : ApplicationPanelBase
    {
        public override bool ShowToolBar
        {
            get { return base.ShowToolBar; }
            set
            {
                // The base flag and the bar's visibility change only when ReInitialize found smart
                // loading. Otherwise ShowToolBar keeps its old value, and SetUpSearchControl is
                // re-run with that value.
                if (searchBarAvailable)
                {
                    searchBar.Visible = base.ShowToolBar = value;
                }

                // The search control gets the bar only while the toolbar is shown; null removes
                // it.
                SetUpSearchControl(null, ShowToolBar ? searchBar : null, false);
            }
        }


        protected override bool AllowPrintMenuPoint
        {
            get { return true; }
        }


        public override void ThemeChanged()
        {
            base.ThemeChanged();
            searchBar?.ThemeChanged();
            loadingIndicator?.ThemeChanged();
        }


        private OrderHistory GetOrderHistory(ITableItem it)
        {
            return it != null && it is OrderBookRow ? ((OrderBookRow)it).Order : null;
        }


        private DateTime GetOrderTime(OrderHistory oh)
        {
            // A missing order yields DateTime.MinValue, which compares earlier than any real order
            // time.
            return oh != null ? oh.Time : DateTime.MinValue;
        }


        private void OnReloadRequested(DateRangeChangedArgs prms)
        {
            // A running load is aborted first. PopulateOrderBook(false) then clears loadThread and
            // stops the indicator without rebuilding groups. For a cancel-only request nothing
            // more happens, and the rows already added stay in the table.
            if (loadThread != null)
            {
                loadingIndicator.Stop();
                loadThread.Abort();
                loadThread = null;

                PopulateOrderBook(false);

                if (prms.CancelOnly)
                {
                    return;
                }
            }

            loadingIndicator.Start();
            // Group expansion is saved before clickClearall empties the table, and the background
            // load then starts with the same date-range arguments.
            PositionStore.SaveGroupExpansion();
            clickClearall(null, null);

            loadThread = ThreadPool2.StartThread(new WaitCallback(LoadOrderHistoryFromCache), prms);
        }


        public override void destroy()
        {
            // Abort can throw. Exceptions are swallowed so the rest of the teardown still runs.
            try
            {
                if (loadThread != null)
                {
                    loadThread.Abort();
                    loadThread = null;
                }
            }
            catch
            {
            }


            if (searchBar != null)
            {
                // The reload handler is detached before the bar is disposed, so a late reload
                // request cannot reach this panel.
                searchBar.ReloadRequested -= OnReloadRequested;
                searchBar.DetachFromHost();
                searchBar.Dispose();
                searchBar = null;
            }

            if (PositionStore != null)
            {
                // The selection handler and amount callback are removed from the table before it
                // is disposed.
                PositionStore.SelectionChanged -= OnTableSelectionChanged;
                PositionStore.AmountText = null;
                PositionStore.Dispose();
            }

            loadingIndicator?.Dispose();
            loadingIndicator = null;

            base.destroy();
        }


        public void LoadOrderHistoryFromCache(object obj)
        {
            // Runs on the thread started in OnReloadRequested; without the order book function it
            // returns without adding rows.
            if (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_ORDER_BOOK"))
            {
                return;
            }

            var prms = obj as DateRangeChangedArgs;
            if (smartLoadingEnabled)
            {
                // With smart loading, only the chosen date range is requested, and the callback
                // passes its result straight to PopulateOrderBook.
                global::Charting.UserSession.Current.GetReportManager().GetOrderBook(prms.StartTime, prms.EndTime, (x) =>
                {
                    PopulateOrderBook(x);
                });

                return;
            }

            // Without smart loading every cached order is copied regardless of the chosen dates;
            // the cast assumes the store holds only OrderHistory items. The store is the data cache's
            // order-history cache (ClosePositionCache; OrderHistories is a fresh copy).
            ArrayList list = global::Charting.UserSession.Current.DCache.ClosePositionCache.OrderHistories;
            var historyList = new List<OrderHistory>();
            for (int i = 0; i < list.Count; i++)
            {
                historyList.Add((OrderHistory)list[i]);
            }

            // The list call adds rows on this worker thread. The true call then marshals to the UI
            // thread, rebuilds groups, stops the indicator and clears loadThread.
            PopulateOrderBook(historyList);
            PopulateOrderBook(true);
        }


        public void PopulateOrderBook(object obj)
        {
            // A bool argument signals the end of a load, whether it completed (true) or was
            // cancelled (false), so the in-progress marker is cleared.
            if (obj is bool)
            {
                loadThread = null;
            }

            if (PositionStore == null)
            {
                return;
            }


            var objList = obj as List<OrderHistory>;
            if (objList == null)
            {
                // The non-list path touches UI state, so it re-enters itself on the search bar's
                // thread with the same argument.
                if (searchBar.InvokeRequired)
                {
                    searchBar.BeginInvoke(new WaitCallback(PopulateOrderBook), new[] { obj });
                    return;
                }

                // Only a completed load (true) rebuilds groups; a cancelled one (false) just stops
                // the indicator.
                if (obj is bool && (bool)obj)
                {
                    PositionStore.RebuildGroups(null);
                }

                loadingIndicator.Stop();
                return;
            }


            // IsLiveUpdating is set for the whole batch and IsUpdating around each single add. The
            // table is then repainted once after the loop instead of per row.
            PositionStore.IsLiveUpdating = true;


            for (int i = 0; i < objList.Count; i++)
            {
                PositionStore.IsUpdating = true;
                BaseDataCache_AddOrderHistoryEvent(objList[i].DataCache, objList[i]);
                PositionStore.IsUpdating = false;
            }


            PositionStore.IsLiveUpdating = false;


            PositionStore.RequestRepaint();


            loadingIndicator.Stop();
        }

        public OrderBookPanel(global::Charting.AppContext application)
            : base(application)
        {
            searchHost = new Panel();
            IsSymbolInfoEnabled = true;
            viewMode = PanelViewMode.Table;
            allowSymbolLinking = true;
            allowAccountLinking = true;
            jbInit();

            // Columns are picked by their position in tableColumns, so changing the column set in
            // OrderBookRow changes which columns these moves reach. SortColumns applies the new
            // order.
            PositionStore.MoveColumn(PositionStore.tableColumns[12], PositionStore.tableColumns[0], true);
            PositionStore.MoveColumn(PositionStore.tableColumns[15], PositionStore.tableColumns[8], true);
            PositionStore.MoveColumn(PositionStore.tableColumns[3], PositionStore.tableColumns[8], false);
            PositionStore.SortColumns();
            UpdatePanelName();
        }

        public override string PanelHeader
        {
            get { return global::Charting.Localization2.Translate("panel.orderHistory"); }
        }

        public override List<Account> GetLinkingAccount()
        {
            return GetAccount()?.ToList();
        }

        protected override void ProcessSymbolLinkingOutError()
        {
            AdvancedMessageBox.ShowErrorOnUiThread(global::Charting.Localization2.Translate("general.InstrumentIsNotAvailableNow"), null);
        }

        public override global::Trading.Orders.IInstrument GetLinkingSymbol()
        {
            return getInstrument();
        }

        public override global::Trading.Orders.IInstrument getInstrument()
        {
            // The first selected row gives the instrument; the cast expects every selected row to
            // be an OrderBookRow.
            ArrayList at = PositionStore.SelectedRows;
            if (at != null && at.Count > 0)
            {
                return ((OrderBookRow)at[0]).Order.Instrument;
            }
            return null;
        }

        public override Account GetAccount()
        {
            ArrayList at = PositionStore.SelectedRows;
            if (at != null && at.Count > 0)
            {
                // Same first-row rule as getInstrument, here for the account.
                return ((OrderBookRow)at[0]).Order.Account;
            }
            return null;
        }

        public override string ToString()
        {
            // Returns a fixed key, not the translated PanelHeader.
            return "NAME_ORDERHISTORY_PANEL";
        }
        public override void jbInit()
        {
            InitializeLayout();
            BuildPopupMenu(AddMenuNew);

            PositionStore = new QuickTable();
            // The table is bound with a prototype row that has no order history, built by the same
            // factory used for real rows.
            PositionStore.BindTable(CreateOrderBookItem(global::Charting.UserSession.Current, null, global::Charting.AppContext.Instance.GetSettings()), this);
            PositionStore.IsUpdating = false;
            PositionStore.KeepSelection = true;
            // The table takes the panel's toolbar as its menu.
            PositionStore.PopupMenu = PopupMenu;
            PositionStore.AmountText = SetAmountText;
            PositionStore.SelectionChanged += OnTableSelectionChanged;
            // Default sort is column 12, descending.
            PositionStore.SortColumnIndex = 12;
            PositionStore.SortAscending = false;

            if (Localizer.GetBoolean("property.orders.rowlimit"))
            {
                // When the property is set, the table is capped at 10000 rows.
                PositionStore.Mode = QuickTableMode.RowLimit;
                PositionStore.MaxRowCount = 10000;
            }


            // The indicator is attached to the table, so the table must exist before this point.
            loadingIndicator = new LoadingIndicator(PositionStore);

            SetSizeLimited(794, 350);

            PositionOnOwner();
            PositionStore.Dock = DockStyle.Fill;
            Controls.Add(PositionStore);

            // The selector is shown without a caption (this rendering of it has no caption label).
            searchBar = new NewTradeSelector(false, true);
            searchBar.Dock = DockStyle.Fill;
            searchBar.ReloadRequested += OnReloadRequested;
            searchBar.AttachToHost(null);

            // Changing the selector's selection starts the indicator; PopulateOrderBook stops it
            // when results arrive.
            searchBar.ajss.SelectedIndexChanged += OnSearchSelectionChanged;

            // The host is added after the fill-docked table, so WinForms docks it to the top first
            // and the table fills the space below it.
            searchHost.Dock = DockStyle.Top;
            searchHost.Height = 26;
            searchHost.Controls.Add(searchBar);
            Controls.Add(searchHost);

            InitializeSearchControl(null, searchBar);

            ContentPanel.Padding = new Padding(0, 0, 0, 0);
            // ReInitialize decides whether the search bar is visible, so it must run after the bar
            // has been created.
            ReInitialize();

            ProcessHotkeysMenu();

            HelpTopic = "orderBookPanel.helpIndex";

        }


        protected virtual bool AddMenuNew
        {
            get { return true; }
        }

        /// <summary>
        /// Virtual factory used for the prototype row and for every added order, so a subclass can
        /// supply its own row type.
        /// </summary>
        public virtual OrderBookRow CreateOrderBookItem(ApplicationHost dataCache, OrderHistory ordHist, SessionSettings sessionSettings)
        {
            return new OrderBookRow(dataCache, ordHist, sessionSettings);
        }

        private void OnSearchSelectionChanged(object sender, EventArgs e)
        {
            loadingIndicator.Start();
        }


        private void OnTableSelectionChanged(object sender, EventArgs e)
        {
            // Links out the first selected row's instrument description, or null when that order
            // has no instrument.
            if (PositionStore.SelectedTableRows.Count > 0)
            {
                global::Trading.Orders.IInstrument instrument = ((OrderBookRow)PositionStore.SelectedTableRows[0].Item).Order.Instrument;
                SymbolLinking_Out(instrument != null ? instrument.InstrumentDescription : null);
            }
        }

        public override void ReInitialize()
        {
            base.ReInitialize();
            try
            {
                // The flag is reset before the lookup, so it ends up true only if the report was
                // found. Any exception is swallowed and leaves the earlier settings in place.
                smartLoadingEnabled = false;
                if (global::Charting.UserSession.Current.DCache != null)
                {
                    AllowedReport reportByKey = global::Charting.UserSession.Current.DCache.GetReportManager().FindReportByKey("_TECHNICALREPORTKEY_Order Book Report");
                    if (reportByKey != null)
                    {
                        smartLoadingEnabled = true;
                        // The report's maximum smart-loading period is kept next to the flag.
                        smartLoadingMaxPeriod = reportByKey.SmartLoadingMaxPeriodLenth;
                    }
                }

                // The search bar is shown only with smart loading, and its selection is reset on
                // each re-initialisation.
                searchBarAvailable = searchBar.Visible = smartLoadingEnabled;
                searchBar.ResetSelection();
                if (smartLoadingEnabled)
                {
                    SetUpSearchControl(null, searchBar, false);
                }
                else
                {
                    SetUpSearchControl(null, null, false);
                }
            }
            catch
            {
            }


            if (PositionStore != null)
            {
                // Column 25 (product type) is shown only when product types are in use; the column menu is rebuilt so it
                // matches.
                PositionStore.tableColumns[25].Hidden = !Utils.ShowProductType;
                PositionStore.RebuildColumnMenu();
                PositionStore.RequestRepaint();
            }
        }

        public override void Localize()
        {
            base.Localize();

            // Captions are refreshed and each row's symbol tooltip is recomputed; an exception
            // stops the loop silently.
            searchBar?.RefreshCaptions();

            if (PositionStore != null)
            {
                try
                {
                    foreach (TableRow current in PositionStore.Rows)
                    {
                        var orderBookItem = current.Item as OrderBookRow;
                        if (orderBookItem != null)
                        {
                            LocalizeColumnHader(orderBookItem);
                        }
                    }
                }
                catch
                {
                }
            }
        }


        private static void LocalizeColumnHader(OrderBookRow orderBookItem)
        {
            if (orderBookItem != null)
            {
                // Cell 1's tooltip (the symbol cell) follows the row's current instrument, so it is
                // refreshed on each add and each language change.
                orderBookItem.Row.Cells[1, true].TooltipText = Utils.GetInstrumentToolTip(orderBookItem.GetCurrentInstrument());
            }
        }

        /// <summary>
        /// Removes every row. OnReloadRequested also calls this before each new load.
        /// </summary>
        public virtual void clickClearall(object sender, EventArgs e)
        {
            if (PositionStore != null)
            {
                PositionStore.ResetRows();
            }

        }

        protected override void OnConnectToCore()
        {
            // Cache updates go through the same add handler as the bulk load. OnDisconnectFromCore
            // must remove both handlers in the same way.
            global::Charting.UserSession.Current.DCache.ClosePositionCache.OnUpdateOrderHistory += BaseDataCache_AddOrderHistoryEvent;
            global::Charting.UserSession.Current.DCache.ClosePositionCache.OnHistoryRemoved += OnOrderNumberRemoved;

            base.OnConnectToCore();
        }

        protected override void OnDisconnectFromCore()
        {
            global::Charting.UserSession.Current.DCache.ClosePositionCache.OnUpdateOrderHistory -= BaseDataCache_AddOrderHistoryEvent;
            global::Charting.UserSession.Current.DCache.ClosePositionCache.OnHistoryRemoved -= OnOrderNumberRemoved;

            base.OnDisconnectFromCore();
        }


        public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
        {
            // With server filtering and the gate enabled, an account change refreshes the search
            // bar selection, so rows are reloaded instead of filtered locally.
            if (FeatureToggles.IsServerFilteringEnabled() && ActionGate.IsEnabled())
            {

                searchBar.RefreshSelection();
                return;
            }
            base.AccountLinking_In(accounts, app);
            List<Condition2> lmodel = BuildAccountFilters(accounts, 0);

            // A null condition list is passed on to ApplyFilter; an empty list leaves the current
            // filter as it is.
            if (lmodel == null || lmodel.Count > 0)
            {
                PositionStore.ApplyFilter(lmodel, false, true);
            }

        }


        public override void preparePopup()
        {
            base.preparePopup();
            ArrayList al = PositionStore.SelectedRows;
            // Cancel and change are enabled only when exactly one row is selected.
            bool enabled = al != null && al.Count == 1;
            ToolStripMenuItem mi = GetMenuCommandById("Cancel order");
            if (mi != null) mi.Enabled = enabled;
            mi = GetMenuCommandById("Change order");
            if (mi != null) mi.Enabled = enabled;
        }

        public override void UpdateSettings(bool showLots)
        {
            if (PositionStore != null)
            {
                PositionStore.UpdateAllItems(false);
            }

            base.UpdateSettings(showLots);
        }


        /// <summary>
        /// Linear scan that matches the row by reference to the same OrderHistory object.
        /// </summary>
        private OrderBookRow FindOrderBookItem(OrderHistory ordHist)
        {
            for (int i = 0; i < PositionStore.Rows.Count; i++)
            {
                var orderBookItem = PositionStore.Rows[i].Item as OrderBookRow;

                if (orderBookItem != null && orderBookItem.Order == ordHist)
                {
                    return orderBookItem;
                }
            }

            return null;
        }


        private void OnOrderHistoryUpdated(TradeHistory.DataCache2 sender, OrderHistory orderHistory)
        {
            if (PositionStore == null)
            {
                return;
            }

            var orderBookItem = FindOrderBookItem(orderHistory);
            if (orderBookItem != null)
            {
                // The row is looked up by the item's id and refreshed in place with the item's
                // current values.
                TableRow row = PositionStore.FindRow(orderBookItem.ItemId);
                if (row != null)
                {
                    row.updateItem(orderBookItem);
                }
            }
        }

        protected void OnOrderNumberRemoved(TradeHistory.DataCache2 sender, string orderNumber)
        {
            if (PositionStore == null)
            {
                return;
            }

            // Matches are collected first and removed afterwards, so Rows is not changed during
            // the scan. Every row with that order number is removed, duplicates included.
            var list = new List<OrderBookRow>();
            for (int i = 0; i < PositionStore.Rows.Count; i++)
            {
                var orderBookItem = PositionStore.Rows[i].Item as OrderBookRow;
                if (orderBookItem != null && orderBookItem.Order.OrderNumber == orderNumber)
                {
                    list.Add(orderBookItem);
                }
            }

            foreach (var orderBookItem in list)
            {
                PositionStore.RemoveRow(orderBookItem.ItemId);
            }
        }


        protected virtual void BaseDataCache_AddOrderHistoryEvent(TradeHistory.DataCache2 sender, OrderHistory orderHistory)
        {

            if (PositionStore == null)
            {
                return;
            }
            ActionGate gate = global::Charting.UserSession.Current.GetAccountSelection();
            // Orders whose account is hidden by the current account selection mode get no row.
            if (gate != null && gate.IsHiddenByMode(orderHistory.Account, false))
            {
                return;
            }
            // A new row object is built for each event; GetOrCreateRow receives it whether or not
            // a row for that order already exists.
            OrderBookRow orderBookItem = CreateOrderBookItem(null, orderHistory, global::Charting.AppContext.Instance.GetSettings());

            PositionStore.GetOrCreateRow(orderBookItem);


            LocalizeColumnHader(orderBookItem);
        }

        protected override void list1_DropOperation(object[] droppedItems)
        {
        }


        public override void populate()
        {
            // Populates only when the panel is active and the session is connected, then refreshes
            // the search bar so its selection drives the load.
            if (m_panelMode != PanelState.Active)
            {
                return;
            }

            if (!global::Charting.UserSession.Current.IsConnected)
            {
                return;
            }

            base.populate();
            searchBar?.RefreshSelection();
        }


        public override ArrayList Properties
        {
            get
            {
                ArrayList arrayList = base.Properties;
                if (searchBar != null)
                {
                    // The search bar's settings are appended to the base list. The setter passes
                    // everything to the base, and callBack hands the list to the bar.
                    arrayList.AddRange(searchBar.GetProperties());
                }

                return arrayList;
            }
            set
            {
                base.Properties = value;
            }
        }


        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            searchBar?.ApplyProperties(properties);
        }

        private void InitializeLayout()
        {
            // Fixed form layout values; jbInit later sets the panel's size limits.
            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(292, 273);
            Name = "Positions";
            StartPosition = FormStartPosition.Manual;
        }
    }
}
