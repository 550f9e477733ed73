/*
 * Shows filled trades in a grid with a totals row and an optional date-range search bar. The
 * constructor builds the grid and its total row, then jbInit orders the columns, wires the search
 * control and calls ReInitialize, which turns date-based smart loading on or off. A reload request
 * from the search control cancels any running load, clears the grid and queues LoadTrades on a
 * worker. LoadTrades either asks the multi-data cache for trades in the chosen range or copies the
 * session cache's trade history, and both paths feed ApplyLoadedTrades, which takes a batch list
 * or a bool that ends the load. While connected, session cache events add or refresh rows live and
 * delete rows by order id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System.Threading;
using AccountsPanel;
using AppSettings;
using Calendar;
using Localization;
using OrderEntry;
using PanelEnums;
using QuickTables;
using AppContext = AppContext2.AppContext;

namespace Panels
{
    [ControlName("FilledOrdersPanel")]
    public partial class FilledOrdersPanel : ApplicationPanel
    {

        public override bool ShowToolBar
        {
            get => base.ShowToolBar;
            // The base value only changes while search is enabled; otherwise the setter leaves the
            // toolbar state as it was and just re-applies the search control according to the
            // current ShowToolBar.
            set
            {
                if (searchEnabled)
                {
                    searchControl.Visible = base.ShowToolBar = value;
                }

                SetUpSearchControl(null, ShowToolBar ? searchControl : null, false);
            }
        }

        protected override bool AllowPrintMenuPoint => true;
        /// <summary>
        /// The null checks matter because destroy sets searchControl and loadingIndicator to null
        /// while the panel may still receive theme changes.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (searchControl != null) searchControl.ThemeChanged();
            loadingIndicator?.ThemeChanged();
        }

        public FilledOrdersPanel(AppContext app) : base(app)
        {
            // searchPanel must exist before jbInit runs, since jbInit docks it and adds the search
            // control to it.
            searchPanel = new Panel();
            SymbolInfoEnabled = true;
            AccountLinkingMode = SelectionState.ActiveTradeTab;

            tradesGrid = new QuickTable2();
            // A null trade makes CreateFilledOrderItem return the totals row, which gets AssetFunc
            // to resolve its asset from the data rows.
            tradesGrid.AddTotalRow(CreateFilledOrderItem(FeatureFlags.GetSessionSettings(), null), this);

            _allowTemplateChanges = true;
            _allowLayoutInteraction = true;
            jbInit();
            IsCustomTitle = true;
            UpdatePanelName();
            HelpTopic = "NewTrades.helpIndex";
        }
        /// <summary>创建 FilledOrderItem</summary>
        /// <param name="sessionSettings"></param>
        /// <param name="trade">从该 Trade 对象中填充 FilledOrderItem 项。若此参数为 null，则 FilledOrderItem 表示填充的合计行。</param>
        public virtual TradeGridRow CreateFilledOrderItem(SessionSettings sessionSettings, TradeRecord trade)
        {
            var item = new TradeGridRow(sessionSettings, trade);
            // Only the totals row gets AssetFunc; data rows take their asset from their own trade.
            if (trade == null)
                item.AssetFunc = AssetFunc;
            return item;
        }
        /// <summary>
        /// Returns the DisplayAsset of the first counted TradeGridRow in TableEntries order, so the
        /// totals row follows the first row that passes the filters; with no counted rows it
        /// returns null.
        /// </summary>
        private Asset AssetFunc()
        {
            foreach (var tableEntry in tradesGrid.TableEntries)
            {
                if (tradesGrid.IsRowCounted(tableEntry))
                {
                    if (tableEntry.CustomItem is TradeGridRow item)
                        return item.DisplayAsset;
                }
            }
            return null;
        }
        public override string PanelHeader
        {
            get
            {
                string mess = Localizer.GetString("panel.trades");
                return mess;
            }
        }

        /// <summary>
        /// Instrument-type text in each row is rebuilt in the new language; any exception ends the
        /// loop and is swallowed, so rows after a failing one keep their old text.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (searchControl != null)
                searchControl.RefreshLocalization();

            if (tradesGrid != null)
            {
                try
                {
                    foreach (var tableEntry in tradesGrid.TableEntries)
                    {
                        if (tableEntry.CustomItem is TradeGridRow filledOrderItem)
                            LocalizeFilledOrderItem(filledOrderItem);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Cell 2 of the row data holds the instrument type text, recomputed from the row's current
        /// instrument.
        /// </summary>
        private static void LocalizeFilledOrderItem(TradeGridRow filledOrderItem)
        {
            if (filledOrderItem != null)
                filledOrderItem.MyTableItem.Data[2].Value = Utils.getInstrType(filledOrderItem.GetCurrentInstrument());
        }

        public override void jbInit()
        {
            ResizePanel(794, 350);
            CenterOnOwner();

            tradesGrid.SuspendUpdates = false;
            tradesGrid.Dock = DockStyle.Fill;
            tradesGrid.UseLastSelfChange = true;
            tradesGrid.Click += tradesGrid_Click;
            Controls.Add(tradesGrid);
            tradesGrid.ColumnsMenu = TableMenu;
            tradesGrid.ColumnsReordering = SetAmountText;
            tradesGrid.ShowTotals = true;
            // Each line maps a column index to its on-screen position, e.g. column 10 is shown
            // first, column 9 second and column 2 third; the mapping takes effect with
            // RefreshTableColumns below.
            tradesGrid.tableColumns[0].DisplayIndex = 9;
            tradesGrid.tableColumns[1].DisplayIndex = 10;
            tradesGrid.tableColumns[2].DisplayIndex = 2;
            tradesGrid.tableColumns[3].DisplayIndex = 11;
            tradesGrid.tableColumns[4].DisplayIndex = 3;
            tradesGrid.tableColumns[5].DisplayIndex = 4;
            tradesGrid.tableColumns[6].DisplayIndex = 5;
            tradesGrid.tableColumns[7].DisplayIndex = 7;
            tradesGrid.tableColumns[8].DisplayIndex = 6;
            tradesGrid.tableColumns[9].DisplayIndex = 1;
            tradesGrid.tableColumns[10].DisplayIndex = 0;
            tradesGrid.tableColumns[11].DisplayIndex = 15;
            tradesGrid.tableColumns[12].DisplayIndex = 16;
            tradesGrid.tableColumns[13].DisplayIndex = 17;
            tradesGrid.tableColumns[14].DisplayIndex = 18;
            tradesGrid.tableColumns[15].DisplayIndex = 12;
            tradesGrid.tableColumns[16].DisplayIndex = 13;
            tradesGrid.tableColumns[17].DisplayIndex = 14;
            tradesGrid.tableColumns[18].DisplayIndex = 19;
            tradesGrid.tableColumns[19].DisplayIndex = 8;

            tradesGrid.RefreshTableColumns();
            tradesGrid.MillisecondsForPartialRecalculation = 10;
            tradesGrid.AllowInfinityScroll = false;
            tradesGrid.ApplyDefaultSorting();

            // The indicator is bound to the grid and later started by a reload and stopped by
            // ApplyLoadedTrades.
            loadingIndicator = new LoadingIndicator(tradesGrid);

            searchControl = new NewTradeSelector(false, true);
            searchControl.Dock = DockStyle.Fill;
            // A reload request from the search bar starts or cancels a load through
            // mt4Toolbar_ChangeTimePeriod.
            searchControl.ReloadRequested += new CriteriaChangedHandler(mt4Toolbar_ChangeTimePeriod);

            searchPanel.Dock = DockStyle.Top;
            searchPanel.Height = 26;
            searchPanel.Controls.Add(searchControl);
            Controls.Add(searchPanel);

            searchControl.AttachHost(null);
            InitializeSearchControl(null, searchControl);

            UserControl1.Padding = new Padding(0, 0, 0, 0);
            // ReInitialize reads searchControl.Visible without a null check, so the search control
            // must be built before this call.
            ReInitialize();

            if (TableMenu != null)
            {
                // The Clear all item is only added when a columns menu exists; its handler is also
                // reused by reloads to empty the panel.
                ToolStripMenuItem clear_all = new ToolStripMenuItem(Localizer.GetString("popup.clearall")) { Tag = "popup.clearall" };
                clear_all.Click += new EventHandler(clickClearall);
                TableMenu.Items.Add(clear_all);
            }
            BuildPopupMenu(AddMenuNew);
            HelpTopic = "tradesPanel.helpIndex";

            ProcessHotkeysMenu();
        }
        protected virtual bool AddMenuNew => true;
        /// <summary>
        /// Ignored while not connected. If a load is running it is stopped and aborted, and
        /// ApplyLoadedTrades(false) stops the indicator without resetting the start row; when the
        /// parameters carry allowCancel set to true, that cancel is the whole effect.
        /// </summary>
        void mt4Toolbar_ChangeTimePeriod(DateTime startTime, DateTime endTime, Hashtable par)
        {
            if (!AppContext.CurrentUser().FunctionAccess.ConnectedToCore()) return;
            if (loadThread != null)
            {
                loadingIndicator.Stop();

                loadThread.Abort();
                loadThread = null;
                ApplyLoadedTrades(false);
                if (par != null && par.ContainsKey("allowCancel") && (bool)par["allowCancel"])
                    return;
            }
            loadingIndicator.BeginRefresh();
            tradesGrid.Clear();
            clickClearall(null, null);

            // The date range travels to LoadTrades in the same table as a two-element array, start
            // then end.
            if (par == null)
                par = new Hashtable();
            par["dateRange"] = new DateTime[] { startTime, endTime };
            loadThread = ThreadPoolHelper.QueueUserWorkItem(new WaitCallback(LoadTrades), par);
        }

        /// <summary>
        /// Runs on a pool thread. With smart loading and a date range, the cache loads by date and
        /// calls ApplyLoadedTrades back with the table as state; in every other case the whole
        /// session trade history is copied into a list, applied, and then closed with true, which
        /// clears loadThread and resets the start row.
        /// </summary>
        public void LoadTrades(object obj)
        {
            Hashtable tmp = obj as Hashtable;
            if (smartLoadingEnabled && tmp != null && tmp.ContainsKey("dateRange"))
            {
                DateTime[] dates = (DateTime[])tmp["dateRange"];

                // The allowed report's maximum period is passed along with the request.
                tmp["SmartLoadingMaxPeriodLenth"] = smartLoadingMaxPeriod;
                FeatureFlags.FunctionAccess.GetMultiDataCache().GetTradesByDate(dates[0], dates[1], new WaitCallback(ApplyLoadedTrades), tmp);
            }
            else
            {
                var pendingTrades = FeatureFlags.FunctionAccess.GetSessionCache().GetTradeHistory();
                List<TradeRecord> trades = new List<TradeRecord>();
                for (int i = 0; i < pendingTrades.Count; i++)
                {
                    trades.Add((TradeRecord)pendingTrades[i]);
                }
                ApplyLoadedTrades(trades);
                ApplyLoadedTrades(true);
            }

        }


        /// <summary>
        /// Smart loading is on only when an allowed report is found, first by id and then by key;
        /// searchEnabled and the search bar's visibility follow that result.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();
            smartLoadingEnabled = false;
            var allowedReport = FeatureFlags.FunctionAccess.DCache?.GetMultiDataCache().GetAllowedReportById(17);

            if(allowedReport == null)
                allowedReport = FeatureFlags.FunctionAccess.DCache?.GetMultiDataCache().GetAllowedReport("_TECHNICALREPORTKEY_Trades Report");

            if (allowedReport != null)
            {
                smartLoadingEnabled = true;
                smartLoadingMaxPeriod = allowedReport.SmartLoadingMaxPeriodLenth;
            }
            searchEnabled = searchControl.Visible = smartLoadingEnabled;

            // The server parameter is split on commas as is, so spaces around items stay part of
            // the period names; without the parameter the control fills its own default periods.
            string customAvailable_tradeHistoryPeriods = FeatureFlags.FunctionAccess.GetServerParameter("AVAILABLE_TRADE_HISTORY_PERIODS", null);
            if (!String.IsNullOrEmpty(customAvailable_tradeHistoryPeriods))
            {
                string[] periods = customAvailable_tradeHistoryPeriods.Split(',');
                if (periods.Length != 0)
                    searchControl.FillPeriodItems(periods, false);
            }
            else
                searchControl.FillPeriodItems(null, true);

            if (smartLoadingEnabled)
                SetUpSearchControl(null, searchControl, false);
            else
                SetUpSearchControl(null, null, false);


            if (tradesGrid != null)
            {
                // Column 30 is hidden unless the positions tree is shown, and visibility and
                // filters are re-applied so the change takes effect.
                tradesGrid.tableColumns[30].Hidden = !Utils.ShowPositionsTree;
                tradesGrid.UpdateColumnVisibility();
                tradesGrid.ApplyColumnFilters();
            }
        }

        /// <summary>
        /// 从后台线程回调该函数，向表格添加数据。
        /// </summary>
        public void ApplyLoadedTrades(object obj)
        {
            if (obj is bool)
                loadThread = null;

            if (tradesGrid == null)
                return;

            if (obj is not List<TradeRecord> trades)
            {
                if (searchControl.InvokeRequired)
                {
                    searchControl.BeginInvoke(new WaitCallback(ApplyLoadedTrades), new object[] { obj });
                    return;
                }

                if (obj is bool b && obj is bool && (b))
                    tradesGrid.SetStartRow(null);

                loadingIndicator.Stop();
                return;
            }

            // An empty batch only stops the indicator; loadThread stays as it is until a bool
            // arrives.
            if (trades.Count == 0)
            {
                loadingIndicator.Stop();
                return;
            }

            // Row display is frozen for the whole batch, and updates are suspended per row around
            // each add; filters are re-applied once afterwards so new rows are filtered.
            tradesGrid.FreezeRowDisplaying = true;

            for (int i = 0; i < trades.Count; i++)
            {
                tradesGrid.SuspendUpdates = true;
                // Each trade goes through the live-event handler, so a trade whose PosID is
                // already in the grid refreshes that row instead of adding a duplicate.
                MultiDataCache_AddNewTradeEvent(trades[i].DataCache, trades[i]);
                tradesGrid.SuspendUpdates = false;
            }

            tradesGrid.FreezeRowDisplaying = false;
            tradesGrid.ApplyColumnFilters();
            loadingIndicator.Stop();
        }

        /// <summary>
        /// Clicking links out the instrument description of the first selected row, or null when
        /// that trade has no instrument info.
        /// </summary>
        private void tradesGrid_Click(object sender, EventArgs e)
        {
            if (tradesGrid != null && tradesGrid.MySelectedRows != null && tradesGrid.MySelectedRows.Count > 0)
            {
                TradeGridRow item = (TradeGridRow)tradesGrid.MySelectedRows[0];
                SymbolLinking_Out(item.Trade.InstrumentInfo?.InstrumentDescription);
            }
        }

        public override void AccountLinking_In(string newName, ApplicationPanel app = null)
        {
            base.AccountLinking_In(newName, app);
            var list = ParseAccountFilter(newName, 3);
            // A null filter or a non-empty one rebuilds the table; an empty list leaves the grid
            // as it is.
            if (list == null || list.Count > 0)
                tradesGrid.ReInitializeTable(list, false, true);
        }


        /// <summary>
        /// Items dropped on this panel are ignored.
        /// </summary>
        protected override void list1_DropOperation(object[] droppedItems)
        {
        }

        protected override void OnDisconnectFromCore()
        {
            // Removing a newly created delegate works because delegates compare equal by target
            // and method, so this undoes the subscription made in OnConnectToCore.
            AppContext.CurrentUser().FunctionAccess.GetSessionCache().TradeHistoryEvent -= new BreakingDataEventHandler(MultiDataCache_AddNewTradeEvent);
            AppContext.CurrentUser().FunctionAccess.GetSessionCache().UpdateTradeEvent -= SelectRowsByOrderId;
            base.OnDisconnectFromCore();
        }

        protected override void OnConnectToCore()
        {
            // New trade history entries become or refresh rows, and trade updates delete the rows
            // that carry the updated order id.
            AppContext.CurrentUser().FunctionAccess.GetSessionCache().TradeHistoryEvent += new BreakingDataEventHandler(MultiDataCache_AddNewTradeEvent);
            AppContext.CurrentUser().FunctionAccess.GetSessionCache().UpdateTradeEvent += SelectRowsByOrderId;
            base.OnConnectToCore();
        }

        public override void destroy()
        {
            try
            {
                // Aborting the load and swallowing any error lets destroy continue with the rest
                // of the cleanup.
                if (loadThread != null)
                {
                    loadThread.Abort();
                    loadThread = null;
                }
            }
            catch { }

            // Handlers are detached and fields set to null so the released controls no longer call
            // back into this panel.
            if (searchControl != null)
            {
                searchControl.ReloadRequested -= new CriteriaChangedHandler(mt4Toolbar_ChangeTimePeriod);
                searchControl = null;
            }
            if (tradesGrid != null)
            {
                tradesGrid.Click -= new EventHandler(tradesGrid_Click);
                tradesGrid.ColumnsReordering = null;
            }
            loadingIndicator?.Dispose();
            loadingIndicator = null;
            base.destroy();
        }

        protected void SelectRowsByOrderId(DataCache sender, string orderId)
        {
            if (tradesGrid == null)
                return;
            // Matching trades are collected with ToList before deleting, so TableEntries is not
            // changed while it is being enumerated; rows without a TradeGridRow give null and are
            // skipped by the filter.
            foreach (var t in tradesGrid.TableEntries.Select(r => (r.CustomItem as TradeGridRow)?.Trade)
                                                                        .Where(t => t?.OrderId == orderId)
                                                                        .ToList())
            {
                tradesGrid.DeleteDataRow(t.PosID);
            }
        }

        protected virtual void MultiDataCache_AddNewTradeEvent(DataCache sender, TradeRecord trade)
        {
            if (tradesGrid == null)
                return;
            try
            {
                // Rows are keyed by PosID; an existing row is refreshed from the item it already
                // holds, otherwise a new row is created and its instrument-type cell localized.
                TreeRow row = tradesGrid.GetRowByPK(trade.PosID);
                if (row != null && row.CustomItem != null)
                    row.updateItem(row.CustomItem);
                else
                {
                    var info = CreateFilledOrderItem(FeatureFlags.GetSessionSettings(), trade);
                    tradesGrid.AddNewRow(info);
                    LocalizeFilledOrderItem(info);
                }
            }
            catch (Exception)
            { }
        }

        public override void populate()
        {
            // Data is only populated once the panel's goal is on and the user is connected.
            if (GoalStartGettingData != PanelState.GoalOn)
                return;
            if (!AppContext.CurrentUser().FunctionAccess.ConnectedToCore())
                return;

            base.populate();
        }

        /// <summary>
        /// Counted rows switch to server currency for totals when their non-null asset names number
        /// more than one or any row's account is a metal account. For example, USD and EUR rows
        /// give two names and switch all rows on; only USD rows on non-metal accounts switch them
        /// off.
        /// </summary>
        public override void RecalculateTotal()
        {
            var groupCurItems = new List<TradeGridRow>();
            var CurSymbols = new List<string>();
            bool anyAssetIsMetal = false;
            for (int i = 0; i < tradesGrid.TableEntries.Count; i++)
            {
                if (tradesGrid.IsRowCounted(tradesGrid.TableEntries[i]))
                {
                    TradeGridRow item = (TradeGridRow)tradesGrid.TableEntries[i].CustomItem;
                    string currentCur = item.AssetName;
                    groupCurItems.Add(item);
                    if (currentCur != null && !CurSymbols.Contains(currentCur))
                        CurSymbols.Add(currentCur);
                    // Once a metal account is seen the flag stays true and later rows are not
                    // checked.
                    if (!anyAssetIsMetal)
                        anyAssetIsMetal = item.GetCurrentAccount()?.AccountType == AccountType.Metal;
                }
            }
            var useServerCurrencyForTotal = CurSymbols.Count > 1 | anyAssetIsMetal;
            groupCurItems.ForEach(item =>
            {
                // Only rows whose flag actually changes redraw their cells, and all flags are set
                // before base.RecalculateTotal runs.
                if (item.UseServerCurrencyForTotal != useServerCurrencyForTotal)
                {
                    item.UseServerCurrencyForTotal = useServerCurrencyForTotal;
                    item.MyTableItem.RefreshAllCells(item);
                }
            });
            base.RecalculateTotal();
        }

        public override string ToString()
        {
            return "NEWTRADESPANEL";
        }

        public override void UpdateSettings(bool showLots)
        {
            // The grid's amount text is refreshed before the base settings are applied.
            if (tradesGrid != null)
                tradesGrid.UpdateAmountText(false);

            base.UpdateSettings(showLots);
        }

        public override string GetLinkingAccount()
        {
            // The selected trade's account as text, or null when nothing usable is selected.
            return getAccount()?.ToString();
        }

        public override Instrument2 GetLinkingSymbol()
        {
            return getInstrument();
        }

        /// <summary>
        /// Returns the instrument of the first selected trade, or null when the grid is gone,
        /// nothing is selected or the trade has no instrument info.
        /// </summary>
        public override Instrument2 getInstrument()
        {
            if (tradesGrid == null)
                return null;
            var list = tradesGrid.MySelectedRows;
            if (list.Count > 0 && list[0] is TradeGridRow { Trade: { InstrumentInfo: { } info } })
            {
                return info;
            }
            return null;
        }

        public override Account getAccount()
        {
            if (tradesGrid == null)
                return null;
            var list = tradesGrid.MySelectedRows;
            // A trade without instrument info yields no account, even if the trade has one.
            if (list.Count > 0 && list[0] is TradeGridRow { Trade: { InstrumentInfo: { } } } item)
            {
                return item.Trade.Account;
            }
            return null;
        }

        public override ArrayList Properties
        {
            get
            {
                // The search bar's settings are appended to the base properties so they are saved
                // with the panel.
                var arraylist = base.Properties;
                if (searchControl != null)
                    arraylist.AddRange(searchControl.BuildPropertyList());
                return arraylist;
            }
            set => base.Properties = value;
        }

        public override void callBack(ArrayList properties)
        {
            // The full restored list goes to the base first and then to the search control, which
            // picks out its own entries.
            base.callBack(properties);
            if (searchControl != null)
                searchControl.ApplyProperties(properties);
        }
    }
}
