/*
 * Shows order histories as rows in a grid, filled either by a background load or by live
 * order-data events. A reload request from the search control goes to OnDateRangeChanged, which
 * aborts any running work item, clears the grid and queues LoadOrdersAsync on the thread pool.
 * LoadOrdersAsync either requests a date-ranged fetch that calls back into DisplayOrders, or
 * copies the cached histories and passes them to DisplayOrders itself. DisplayOrders takes either
 * a list of histories, which it adds as rows, or a bool or Hashtable that marks the end of a load.
 * The fields loadWorkItem, smartLoading and loadingIndicator tie these steps together, and
 * ReInitialize decides whether smart loading is on.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Threading;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Panels.Loading;

namespace Panels
{
    [ControlName("OrderBookPanel")]
    public partial class OrderHistoryPanel : ApplicationPanel
    {

        /// <summary>
        /// Created in the constructor before jbInit runs, because jbInit docks it at the top, gives
        /// it a height of 26 and puts the search control inside it.
        /// </summary>
        private System.Windows.Forms.Panel searchPanelHost;

        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            // The new value reaches base.ShowToolBar and the search control's visibility only when
            // searchBarAllowed is true. Otherwise the base keeps its old value. SetUpSearchControl
            // is called in both cases, with the search control or null depending on the resulting
            // ShowToolBar.
            set
            {
                if (searchBarAllowed)
                    searchControl.Visible = base.ShowToolBar = value;

                SetUpSearchControl(null, ShowToolBar ? this.searchControl : null, false);
            }
        }
        protected override bool AllowPrintMenuPoint { get { return true; } }
        #region overrides
        public override void ThemeChanged()
        {
            // The null checks matter because destroy sets searchControl and loadingIndicator to
            // null.
            base.ThemeChanged();
            if (searchControl != null)
                searchControl.ThemeChanged();
            if (loadingIndicator != null)
                loadingIndicator.WFHostBrushChanged();
        }
        #endregion

        #region order book history
        /// <summary>
        /// Any grid item that is not an OrderBookRow yields null here, and GetOrderTime turns a
        /// null history into DateTime.MinValue, so callers always get a time.
        /// </summary>
        OrderHistory GetOrderHistory(GridItem it)
        {
            if ((object)it is AccountsPanel.OrderBookRow row)
                return row.OrderHistory;
            return null;
        }
        DateTime GetOrderTime(OrderHistory oh)
        {
            if (oh != null)
                return oh.Time;
            return DateTime.MinValue;
        }
        /// <summary>
        /// If a load is already running, it is aborted, the indicator is hidden and
        /// DisplayOrders(false) releases the work item. When par holds allowCancel set to true, the
        /// method stops there, so that request only cancels the load. Otherwise a new load starts,
        /// and par must not be null on that path because the range is written into it.
        /// </summary>
        void OnDateRangeChanged(DateTime startTime, DateTime endTime, Hashtable par)
        {
            if (this.loadWorkItem != null)
            {
                this.loadingIndicator.HideWarning();
                this.loadWorkItem.Abort();
                this.loadWorkItem = null;
                this.DisplayOrders(false);
                if (par != null && par.ContainsKey("allowCancel") && (bool)par["allowCancel"])
                    return;
            }
            this.loadingIndicator.ShowWarning();

            // LoadOrdersAsync reads the range back from this key. The same Hashtable later returns
            // to DisplayOrders as the completion marker.
            par["dateRange"] = new DateTime[] { startTime, endTime };
            this.quickTable.BeginControlUpdate();

            clickClearall(null, null);

            // The work item is kept so that a later reload or destroy can abort it.
            this.loadWorkItem = AppContext2.ThreadPoolHelper.QueueWorkItem(new WaitCallback(LoadOrdersAsync), par);
        }
        #endregion

        public override void destroy()
        {
            // Aborting is wrapped in a catch that swallows every exception, so teardown always
            // goes on to release the search control, grid and indicator.
            try
            {
                if (loadWorkItem != null)
                {
                    loadWorkItem.Abort();
                    loadWorkItem = null;
                }
            }
            catch
            {
            }

            if (searchControl != null)
            {
                // Handlers are detached before each control is disposed, so no reload or selection
                // event can reach the panel afterwards. searchControl and loadingIndicator are
                // then set to null, which the null checks elsewhere rely on.
                searchControl.ReloadRequested -= new OrderEntry.CriteriaChangedHandler(OnDateRangeChanged);
                searchControl.DetachFromHost();
                searchControl.Dispose();
                searchControl = null;
            }

            if (this.quickTable != null)
            {
                this.quickTable.SelectionChanged -= new EventHandler(this.OnGridSelectionChanged);
                this.quickTable.AmountFormatter = null;
                this.quickTable.Dispose();
            }

            ((System.ComponentModel.Component)loadingIndicator)?.Dispose();
            loadingIndicator = null;
            base.destroy();
        }

        // Background fetch operation
        public void LoadOrdersAsync(object obj)
        {
            // Runs on a thread-pool thread. The smart path needs a Hashtable that contains
            // "dateRange", which OnDateRangeChanged supplies.
            Hashtable ht = obj as Hashtable;
            DateTime[] dates;

            if (this.smartLoading && ht != null && ht.ContainsKey("dateRange"))
            {
                dates = (DateTime[])ht["dateRange"];

                // The maximum period taken from the report in ReInitialize is passed along under
                // this exact key. DisplayOrders is handed over as the callback together with the
                // same Hashtable.
                ht["SmartLoadingMaxPeriodLenth"] = smartLoadingMaxPeriod;
                FeatureFlags.FunctionAccess.getOrderHistoryData().requestOrderHistories(dates[0], dates[1], new WaitCallback(this.DisplayOrders), ht);
            }
            else
            {
                // The non-smart path ignores the date range and loads every cached history. Each
                // entry is cast to OrderHistory, so a cached object of another type throws here.
                ArrayList list = FeatureFlags.FunctionAccess.getOrderData().getCopyOfOrderHistories();
                List<OrderHistory> newItems = new List<OrderHistory>();
                for (int i = 0; i < list.Count; i++)
                    newItems.Add((OrderHistory)list[i]);

                // The list call adds the rows, and the following true call closes the load: it
                // releases the work item, refreshes the grid and hides the indicator.
                DisplayOrders(newItems);
                DisplayOrders(true);
            }
        }

        // Update the grid
        public void DisplayOrders(object obj)
        {
            // A bool or Hashtable argument marks the end of a load, so the pending work item is
            // released before anything else, even when the grid is already gone.
            if (obj is bool || obj is Hashtable)
                this.loadWorkItem = null;

            if (this.quickTable == null)
                return;
            // A list takes the row-adding path. Any other argument, such as false, true or the
            // Hashtable, takes the completion path.
            List<OrderHistory> newItems = obj as List<OrderHistory>;
            if (newItems == null)
            {
                // Off the UI thread, the call is posted back through BeginInvoke with the same
                // argument and this call returns at once. The posted call then runs the else
                // branch.
                if (searchControl.InvokeRequired)
                {
                    searchControl.BeginInvoke(new WaitCallback(DisplayOrders), new object[] { obj });
                    return;
                }
                else
                {
                    // Only a true result or the returned Hashtable triggers the partial grid
                    // refresh; false (cancel) just hides the indicator.
                    if (obj is bool || obj is Hashtable)
                        if (obj is Hashtable || (bool)obj)
                            this.quickTable.partialUpdateGrid(null);
                    this.loadingIndicator.HideWarning();
                }
                return;
            }

            // partialUpdate stays true while rows are added, and updateGrid then refreshes once at
            // the end.
            quickTable.partialUpdate = true;

            for (int i = 0; i < newItems.Count; i++)
            {
                // isFromBase is true only for the duration of each bulk add, while live events
                // from OnConnectToCore reach the same handler with it false.
                quickTable.isFromBase = true;
                // The history's DataCache is passed as the sender, but the handler in this class
                // does not use it.
                BaseDataCache_AddOrderHistoryEvent(((DataCacheBusinessObject)newItems[i]).DataCache, newItems[i]);
                quickTable.isFromBase = false;
            }

            quickTable.partialUpdate = false;
            quickTable.updateGrid();

            this.loadingIndicator.HideWarning();
        }

        public OrderHistoryPanel(AppContext2.AppContext application) : base(application)
        {
            // searchPanelHost has to exist before jbInit, which adds the search control to it.
            searchPanelHost = new System.Windows.Forms.Panel();
            SymbolInfoEnabled = true;
            DefaultSearchSection = ApplicationPanel.SelectionState.Row;
            needRequestInstrumentAndPrice = true;
            needRequestOnTheRun = true;

            jbInit();
            // These links use column indexes that jbInit has just set up, so they must follow it.
            // ApplySort runs after all three links are in place.
            quickTable.SetFromParentColumns(quickTable.tableColumns[12], quickTable.tableColumns[0], true);
            quickTable.SetFromParentColumns(quickTable.tableColumns[15], quickTable.tableColumns[8], true);
            quickTable.SetFromParentColumns(quickTable.tableColumns[3], quickTable.tableColumns[8], false);
            quickTable.ApplySort();
            IsCustomTitle = true;
            UpdatePanelName();
        }

        public override string PanelHeader
        {
            get
            {
                // Translated on every read, so the header follows a change of language.
                return Localization.Localizer.Translate("panel.orderHistory");
            }
        }

        //This is for Account linking
        public override string GetLinkingAccount()
        {
            // Returns null when nothing is selected, since getAccount then returns null.
            return getAccount()?.ToString();
        }
        //This is for Symbol linking
        public override Calendar.Instrument2 GetLinkingSymbol()
        {
            return this.getInstrument();
        }
        public override Calendar.Instrument2 getInstrument()
        {
            // Only the first selected item counts. The cast assumes that every selected item is an
            // OrderBookRow.
            ArrayList list = quickTable.SelectedItems;
            if (list != null && list.Count > 0)
                return ((AccountsPanel.OrderBookRow)list[0]).OrderHistory.Instrument;
            else
                return null;
        }

        public override Account getAccount()
        {
            ArrayList list = quickTable.SelectedItems;
            if (list != null && list.Count > 0)
                return ((AccountsPanel.OrderBookRow)list[0]).OrderHistory.Account;
            else
                return null;
        }
        public override string ToString()
        {
            return "NAME_ORDERHISTORY_PANEL";
        }
        public override void jbInit()
        {
            this.InitializeComponent();

            // The order below matters: the grid is created before the loading indicator that wraps
            // it. Both, and the search control, must exist before ReInitialize runs at the end.
            BuildPopupMenu(AddMenuNew);

            quickTable = new QuickTables.QuickTable2();
            // Columns are set up from a template row built with a null history through the
            // overridable factory, so subclasses define columns and rows the same way.
            quickTable.InitializeColumns(CreateOrderBookItem(FeatureFlags.FunctionAccess, null, FeatureFlags.GetSession()), this);
            quickTable.isFromBase = false;
            quickTable.AutoRefresh = true;
            quickTable.evtPool = this.toolStrip;
            quickTable.AmountFormatter = new QuickTables.QuickTable2.AmountFormatterHandler(SetAmountText);
            quickTable.SelectionChanged += new System.EventHandler(this.OnGridSelectionChanged);
            quickTable.instrumentLinkIndex = 12;
            quickTable.isProgramatic = false;

            this.loadingIndicator = new LoadingIndicator(quickTable);

            ResizePanel(794, 350);
            CenterOnOwner();
            this.quickTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(this.quickTable);

            searchControl = new OrderEntry.NewTradeSelector(false, true);
            searchControl.Dock = System.Windows.Forms.DockStyle.Fill;
            // Reload requests from the search control start loads through OnDateRangeChanged.
            searchControl.ReloadRequested += new OrderEntry.CriteriaChangedHandler(OnDateRangeChanged);
            searchControl.AttachHost(null);
            // Changing the range type only shows the indicator and does not start a load.
            searchControl.rangeTypes.SelectedIndexChanged += new EventHandler(OnRangeTypeChanged);

            searchPanelHost.Dock = System.Windows.Forms.DockStyle.Top;
            searchPanelHost.Height = 26;
            searchPanelHost.Controls.Add(searchControl);
            this.Controls.Add(searchPanelHost);

            InitializeSearchControl(null, searchControl);

            contentPanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
            ReInitialize();
            ProcessHotkeysMenu();
            this.HelpTopic = "orderBookPanel.helpIndex";
        }
        protected virtual bool AddMenuNew { get { return true; } }
        /// <summary>
        /// Used both for the column template in jbInit and for each row added by
        /// BaseDataCache_AddOrderHistoryEvent.
        /// </summary>
        public virtual AccountsPanel.OrderBookRow CreateOrderBookItem(DataCache dataCache, OrderHistory ordHist, AppContext2.SessionSettings sessionSettings)
        {
            return new AccountsPanel.OrderBookRow(dataCache, ordHist, sessionSettings);
        }

        void OnRangeTypeChanged(object sender, EventArgs e)
        {
            // The indicator stays shown until a DisplayOrders completion or a cancel in
            // OnDateRangeChanged hides it.
            loadingIndicator.ShowWarning();
        }
        void OnGridSelectionChanged(object sender, EventArgs e)
        {
            if (quickTable.SelectedRows.Count > 0)
            {
                // The row's instrument is looked up again by its description, and only a match
                // found by the lookup is sent on. A row without an instrument passes null to the
                // lookup.
                var ins_1 = ((AccountsPanel.OrderBookRow)quickTable.SelectedRows[0].Result).OrderHistory.Instrument;
                var ins_2 = ((Localization.IInstrumentLookup)AppContext2.AppContext.CurrentUser().FunctionAccess.getInstrumentData()).FindInstrument(ins_1?.InstrumentDescription);
                if (ins_2 != null)
                    SymbolLinking_Out(ins_2.InstrumentDescription);
            }
        }

        #region abstract panel
        public override void ReInitialize()
        {
            base.ReInitialize();
            try
            {
                // Reset first, so smart loading stays off when the report is missing or an
                // exception is swallowed before it is found.
                smartLoading = false;

                if (FeatureFlags.FunctionAccess.DCache != null)
                {
                    AllowedReport rep = FeatureFlags.FunctionAccess.DCache.getReportManager().found("_TECHNICALREPORTKEY_Order Book Report");
                    if (rep != null)
                    {
                        smartLoading = true;
                        smartLoadingMaxPeriod = rep.SmartLoadingMaxPeriodLenth;
                    }
                }

                // searchBarAllowed, which gates the ShowToolBar setter, always matches
                // smartLoading after this line.
                searchBarAllowed = searchControl.Visible = smartLoading;

                if (smartLoading)
                {
                    SetUpSearchControl(null, searchControl, false);
                }
                else
                {
                    SetUpSearchControl(null, null, false);
                }

            }
            catch
            {
            }
            if (quickTable != null)
            {
                // Column 25 is shown only when Utils.ShowMilliseconds is true. The grid is then
                // cleared of price levels and refreshed.
                quickTable.tableColumns[25].Hidden = !Utils.ShowMilliseconds;
                quickTable.RemoveAllPriceLevels();
                quickTable.updateGrid();
            }
        }
        public override void Localize()
        {
            base.Localize();

            if (searchControl != null)
                searchControl.RefreshLocalization();

            if (quickTable != null)
            {
                try
                {
                    // An exception ends this loop silently and leaves the rows after it as they
                    // were.
                    foreach (QuickTables.TreeRow item in quickTable.Rows)
                    {
                        if (item.Result is AccountsPanel.OrderBookRow row)
                        {
                            LocalizeRow(row);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes the localized cancel time and reason into cell 1. A null row is ignored. The add
        /// handler calls this for every new row, and Localize calls it again for every existing
        /// row.
        /// </summary>
        private static void LocalizeRow(AccountsPanel.OrderBookRow orderBookItem)
        {
            if (orderBookItem != null)
                orderBookItem.RowData.Cells[1].Value = Utils.GetLocalizedCancelTimeAndReason(orderBookItem.GetCurrentInstrument());
        }

        /// <summary>
        /// OnDateRangeChanged calls this before each reload, so a subclass override also runs
        /// there.
        /// </summary>
        public virtual void clickClearall(System.Object sender, System.EventArgs e)
        {
            if (quickTable != null)
                quickTable.clearAll();
        }
        #endregion
        #region MessageEvent
        protected override void OnConnectToCore()
        {
            // Live additions and accepted cancellations reach the grid only between connect and
            // disconnect. Disconnect removes exactly these two handlers.
            AppContext2.AppContext.CurrentUser().FunctionAccess.getOrderData().AddOrderHistoryEvent += BaseDataCache_AddOrderHistoryEvent;
            AppContext2.AppContext.CurrentUser().FunctionAccess.getOrderData().AcceptedOrderHistoryCancelEvent += OnOrderNumberRemoved;
            base.OnConnectToCore();
        }

        protected override void OnDisconnectFromCore()
        {
            AppContext2.AppContext.CurrentUser().FunctionAccess.getOrderData().AddOrderHistoryEvent -= BaseDataCache_AddOrderHistoryEvent;
            AppContext2.AppContext.CurrentUser().FunctionAccess.getOrderData().AcceptedOrderHistoryCancelEvent -= OnOrderNumberRemoved;
            base.OnDisconnectFromCore();
        }
        #endregion
        //This is for Account linking
        public override void AccountLinking_In(string newName, ApplicationPanel app = null)
        {
            base.AccountLinking_In(newName, app);

            // The selection is applied when the parsed list is null or has items. An empty list
            // leaves the current selection alone.
            List<Calendar.Instrument> list = ParseAccountFilter(newName, 0);
            if (list == null || list.Count > 0)
                quickTable.SelectItems(list, false, true);
        }
        void OnOrderMenuClick(object sender, System.EventArgs e)
        {
            // The menu item's Tag picks the action, which applies only to the first selected row.
            // Nothing happens without a tag, a selection or a window manager.
            ToolStripMenuItem stripMenu = sender as ToolStripMenuItem;
            ArrayList list = quickTable.SelectedItems;
            AccountsPanel.OrderBookRow currentOrderBookItem = null;
            if (list != null && list.Count > 0)
            {
                currentOrderBookItem = (AccountsPanel.OrderBookRow)list[0];
            }
            if (stripMenu != null && stripMenu.Tag != null && currentOrderBookItem != null)
            {
                string menuId = stripMenu.Tag.ToString();

                switch (menuId)
                {
                    case "Cancel order":
                        if (PanelFactory.WindowManager != null)
                            PanelFactory.WindowManager.ShowCancelOrderBookOrderHistory(currentOrderBookItem.OrderHistory);
                        break;
                    case "Change order":
                        if (PanelFactory.WindowManager != null)
                            PanelFactory.WindowManager.ShowChangeOrderBookOrderHistoryForm(currentOrderBookItem.OrderHistory);
                        break;
                }
            }
        }

        public override void preparePopup()
        {
            base.preparePopup();
            ArrayList items = quickTable.SelectedItems;
            // Cancel and Change are enabled only when exactly one row is selected. The ids match
            // the Tag values handled in OnOrderMenuClick.
            bool enabled = items != null && items.Count == 1;

            ToolStripMenuItem menu;
            menu = GetMenuCommandById("Cancel order");
            if (menu != null)
                menu.Enabled = enabled;

            menu = GetMenuCommandById("Change order");
            if (menu != null)
                menu.Enabled = enabled;
        }

        public override void UpdateSettings(bool showLots)
        {
            // Column headings are refreshed before the base settings are applied.
            if (quickTable != null)
                quickTable.UpdateColumnsHeadings(false);
            base.UpdateSettings(showLots);
        }
        AccountsPanel.OrderBookRow FindOrderBookItem(OrderHistory ordHist)
        {
            // A linear scan that compares histories by reference and returns the first match, or
            // null.
            for (int i = 0; i < quickTable.Rows.Count; i++)
            {
                AccountsPanel.OrderBookRow row = quickTable.Rows[i].Result as AccountsPanel.OrderBookRow;
                if (row != null && row.OrderHistory == ordHist)
                    return row;
            }
            return null;
        }

        #region Events
        void OnOrderHistoryUpdated(DataCache sender, OrderHistory orderHistory)
        {
            if (quickTable == null)
                return;

            // The matching row is found in two steps: first the OrderBookRow that holds this
            // history, then its tree row by ItemId, which is then refreshed.
            AccountsPanel.OrderBookRow item = FindOrderBookItem(orderHistory);

            if (item != null)
            {
                QuickTables.TreeRow row = quickTable.FindRowItem(item.ItemId);
                if (row != null)
                    row.updateItem(item);
            }
        }

        protected void OnOrderNumberRemoved(DataCache sender, string orderNumber)
        {
            if (quickTable == null)
                return;

            // Matches are collected first and removed afterwards, so the loop over Rows does not
            // run while rows are being taken out. Every row with that order number goes: three
            // rows sharing a number are all removed.
            List<AccountsPanel.OrderBookRow> list = new List<AccountsPanel.OrderBookRow>();
            for (int i = 0; i < quickTable.Rows.Count; i++)
            {
                AccountsPanel.OrderBookRow item = quickTable.Rows[i].Result as AccountsPanel.OrderBookRow;
                if (item != null && item.OrderHistory.OrderNumber == orderNumber)
                {
                    list.Add(item);
                }
            }

            foreach (var item in list)
            {
                quickTable.RemoveRowItem(item.ItemId);
            }
        }

        protected virtual void BaseDataCache_AddOrderHistoryEvent(DataCache sender, OrderHistory orderHistory)
        {
            if (quickTable == null)
                return;

            // There is no check against existing rows, so the same history delivered twice
            // produces two rows. The sender is not used.
            AccountsPanel.OrderBookRow rowItem = CreateOrderBookItem(null, orderHistory, FeatureFlags.GetSession());
            quickTable.AddRowItem(rowItem);
            LocalizeRow(rowItem);
        }
        #endregion
        protected override void list1_DropOperation(object[] droppedItems)
        {

        }
        public override void populate()
        {
            // Nothing is loaded until the panel is Ready and instrument data is initialized. A
            // later populate call has to come after both.
            if (panelState != PanelState.Ready)
                return;
            if (!AppContext2.AppContext.CurrentUser().FunctionAccess.IsInstrumentDataInitialized())
                return;

            base.populate();

            if (searchControl != null)
            {
                // Refreshing the selection lets the search control bring its criteria up to date
                // after the base populate.
                searchControl.RefreshSelection();
            }
        }
        public override ArrayList Properties
        {
            get
            {
                // The search control's properties are added to the base list when saving. The
                // setter passes only to the base, and callBack applies the saved list to the
                // search control.
                ArrayList properties = base.Properties;
                if (searchControl != null)
                {
                    properties.AddRange(searchControl.BuildPropertyList());
                }
                return properties;
            }
            set
            {
                base.Properties = value;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            if (searchControl != null)
            {
                searchControl.ApplyProperties(properties);
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Name = "Positions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        }
        #endregion
    }
}
