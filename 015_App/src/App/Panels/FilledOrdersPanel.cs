/*
 * Shows filled trades in a grouped table and keeps it current, loading rows either through a
 * date-range report or by copying the session's trade cache. The selector's ReloadRequested event
 * reaches OnReloadRequested, which clears the table and starts LoadTradesInBackground on a pool
 * thread. Results come back through ApplyLoadedTrades: a list of trades adds rows through
 * MultiDataCache_AddNewTradeEvent, and a bool ends the load on the selector's UI thread.
 * ReInitialize decides whether report loading is available, and that choice sets the selector's
 * visibility. Filters, linking, loads and cache events set the shared totalsDirty flag, so
 * RecalculateTotal redoes the account-currency pass once before the base total runs.
 */
namespace App.Panels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Threading;
    using System.Windows.Forms;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.history;
    using com.TalnoNor.Trading.util;
    using Instruments2;
    using Condition2 = OrderTypes.Condition;
    using ITrade = global::Trading.Orders.TradeExecution;

    [Controls2.ScreenName("FilledOrdersPanel")]
    public partial class FilledOrdersPanel : ApplicationPanelBase
    {
        public override bool ShowToolBar
        {
            get => base.ShowToolBar;
            // The base value and the selector's visibility change only when ReInitialize has
            // allowed the toolbar. The search control is reset on every set: it gets the selector
            // while the toolbar shows and nothing otherwise.
            set
            {
                if (toolBarAllowed)
                {
                    tradeSelector.Visible = base.ShowToolBar = value;
                }

                this.SetUpSearchControl(null, this.ShowToolBar ? tradeSelector : null, false);
            }
        }

        private bool UsesAccountCurrency
        {
            // True only when the table's Data object is a TradeRow with UseRawPrice set.
            // RecalculateAccountCurrency sets that flag when every visible row shares one default
            // asset, and the cache handlers read it to decide whether totals need redoing.
            get
            {
                Accounts.TradeRow totalItem = this.PositionStore?.Data as Accounts.TradeRow;

                return totalItem != null && (totalItem).UseRawPrice;
            }
        }

        protected override bool AllowPrintMenuPoint => true;

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (tradeSelector != null)
            {
                tradeSelector.ThemeChanged();
            }

            if (loadingIndicator != null)
            {
                loadingIndicator.ThemeChanged();
            }
        }

        public FilledOrdersPanel(global::Charting.AppContext app) : base(app)
        {
            // selectorHost must exist before jbInit adds it. The table is bound to a template row
            // built with a null trade before jbInit configures its columns, events and menus.
            this.selectorHost = new Panel();
            this.totalsDirty = true;
            this.IsSymbolInfoEnabled = true;
            this.viewMode = ApplicationPanelBase.PanelViewMode.Table;

            this.PositionStore = new QuickTableControls.QuickTable();
            this.PositionStore.BindTable(this.CreateFilledOrderItem(global::Charting.AppContext.Instance.GetSettings(), null), this);
            this.allowAccountLinking = true;
            this.allowSymbolLinking = true;
            this.jbInit();

            this.UpdatePanelName();
            this.HelpTopic = "NewTrades.helpIndex";
        }

        /// <summary>
        /// Virtual so a subclass can supply its own row type. It builds both the constructor's
        /// template row (null trade) and a row for each new trade.
        /// </summary>
        public virtual Accounts.TradeRow CreateFilledOrderItem(SessionSettings sessionSettings, ITrade trade)
        {
            return new Accounts.TradeRow(sessionSettings, trade);
        }

        public override string PanelHeader => global::Charting.Localization2.Translate("panel.trades");

        public override void Localize()
        {
            base.Localize();
            if (tradeSelector != null)
            {
                tradeSelector.RefreshCaptions();
            }

            // Rebuilds the instrument tooltip of every existing row along with the selector
            // captions. Any exception in the loop is swallowed, so the rest of the panel is still
            // localized.
            if (this.PositionStore != null)
                try
                {
                    foreach (QuickTableControls.TableRow r in this.PositionStore.Rows)
                    {
                        if ((r.Item as Accounts.TradeRow) is Accounts.TradeRow ci)
                        {
                            UpdateSymbolToolTip(ci);
                        }
                    }
                }
                catch
                {
                }
        }

        private static void UpdateSymbolToolTip(Accounts.TradeRow filledOrderItem)
        {
            // Rows passed as null are ignored. Otherwise the tooltip of cell 2 is set from the
            // row's current instrument.
            if (filledOrderItem != null)
            {
                filledOrderItem.Row.Cells[2, true].TooltipText =
                    com.TalnoNor.Trading.util.Utils.GetInstrumentToolTip(
                        filledOrderItem.GetCurrentInstrument());
            }
        }

        public override void jbInit()
        {
            // The table and its events are set up first. The selector is built afterwards, and
            // ReInitialize runs last because it sets the selector's periods and visibility.
            this.SetSizeLimited(794, 350);
            this.PositionOnOwner();

            this.PositionStore.IsUpdating = false;
            this.PositionStore.Dock = DockStyle.Fill;
            this.PositionStore.AllowGrouping = true;

            this.PositionStore.Click += this.OnTableClick;
            // The table is added before selectorHost, so WinForms docks the Top host first and the
            // Fill table takes the space left below it.
            this.Controls.Add(this.PositionStore);

            this.PositionStore.PopupMenu = this.PopupMenu;
            this.PositionStore.AmountText = this.SetAmountText;
            this.PositionStore.AllowReorder = true;
            this.PositionStore.FilterUpdated += this.OnFilterUpdated;
            this.PositionStore.VisibleColumnIndexes.Add(2);
            // When this localized flag is on, the table runs in row-limit mode and holds at most
            // 10000 rows.
            if (global::Localization.Localizer.GetBoolean("property.orders.rowlimit"))
            {
                this.PositionStore.Mode = QuickTableControls.QuickTableMode.RowLimit;
                this.PositionStore.MaxRowCount = 10000;
            }

            // Sets the on-screen order by model index, and SortColumns then applies it. For
            // example, model column 10 shows first, 9 second, 2 third and 4 fourth.
            this.PositionStore.tableColumns[0].DisplayIndex = 9;
            this.PositionStore.tableColumns[1].DisplayIndex = 10;
            this.PositionStore.tableColumns[2].DisplayIndex = 2;
            this.PositionStore.tableColumns[3].DisplayIndex = 11;
            this.PositionStore.tableColumns[4].DisplayIndex = 3;
            this.PositionStore.tableColumns[5].DisplayIndex = 4;
            this.PositionStore.tableColumns[6].DisplayIndex = 5;
            this.PositionStore.tableColumns[7].DisplayIndex = 7;
            this.PositionStore.tableColumns[8].DisplayIndex = 6;
            this.PositionStore.tableColumns[9].DisplayIndex = 1;
            this.PositionStore.tableColumns[10].DisplayIndex = 0;
            this.PositionStore.tableColumns[11].DisplayIndex = 15;
            this.PositionStore.tableColumns[12].DisplayIndex = 16;
            this.PositionStore.tableColumns[13].DisplayIndex = 17;
            this.PositionStore.tableColumns[14].DisplayIndex = 18;
            this.PositionStore.tableColumns[15].DisplayIndex = 12;
            this.PositionStore.tableColumns[16].DisplayIndex = 13;
            this.PositionStore.tableColumns[17].DisplayIndex = 14;
            this.PositionStore.tableColumns[18].DisplayIndex = 19;
            this.PositionStore.tableColumns[19].DisplayIndex = 8;
            this.PositionStore.SortColumns();
            this.PositionStore.DefaultRowCount = 10;
            this.PositionStore.ShowHeaderFilter = false;
            // Group rows ask CalculateGroupTotal for each column's aggregate.
            this.PositionStore.GroupTotalCallback = CalculateGroupTotal;
            this.PositionStore.CollectUpdateColumns();

            // The indicator is started by OnReloadRequested and stopped by each path of
            // ApplyLoadedTrades.
            this.loadingIndicator = new Positions.WaitingController(this.PositionStore);

            tradeSelector = new OrderEntry2.NewTradeSelector(false, true);
            // Data loads only through ReloadRequested: the selector never loads by itself (its
            // every load goes out through ReloadRequested on a period / criteria change), so there is
            // no auto-load switch to turn off.
            tradeSelector.Dock = DockStyle.Fill;
            // Each period or criteria change from the selector comes in here and restarts the
            // load.
            tradeSelector.ReloadRequested += OnReloadRequested;

            this.selectorHost.Dock = DockStyle.Top;
            this.selectorHost.Height = 26;
            this.selectorHost.Controls.Add(tradeSelector);
            this.Controls.Add(this.selectorHost);
            tradeSelector.AttachToHost(null);

            this.InitializeSearchControl(null, tradeSelector);

            this.ContentPanel.Padding = new Padding(0, 0, 0, 0);

            // Needs tradeSelector to exist, since it sets the selector's visibility, periods and
            // selection.
            this.ReInitialize();

            if (this.PopupMenu != null)
            {
                var clearAllMenuPoint = new ToolStripMenuItem(global::Charting.Localization2.Translate("popup.clearall"))
                    {Tag = "popup.clearall"};
                // clickClearall also runs from OnReloadRequested, where it empties the table
                // before each new load.
                clearAllMenuPoint.Click += clickClearall;
                this.PopupMenu.Items.Add(clearAllMenuPoint);
            }

            BuildPopupMenu(this.AddMenuNew);

            this.HelpTopic = "tradesPanel.helpIndex";

            this.ProcessHotkeysMenu();
        }

        /// <summary>
        /// Returns true when this callback handles the column and false when the table should use
        /// its own aggregate. Column 2 gets the first child's label as text, and only when
        /// SortColumnIndex2 is 1. Other aggregated columns return true with empty text unless they
        /// are price columns and SortColumnIndex2 is 1.
        /// </summary>
        private bool CalculateGroupTotal(QuickTableControls.GroupRow groupRow, QuickTableControls.QuickTableColumn col, out double totalValue, out string formatedTotalValue)
        {
            totalValue = default;

            formatedTotalValue = string.Empty;
            if (col.Index == 2)
            {
                if (this.PositionStore.SortColumnIndex2 == 1)
                {
                    formatedTotalValue =
                        (groupRow.ChildRows[0].Item as Accounts.TradeRow)?.getColumnLabel(col.Index, out var bookPriceDisplay)
                        ?? string.Empty;
                }

                return true;
            }
            else if (col.ShowAggregated)
            {
                if (!col.AggregatedPrice || this.PositionStore.SortColumnIndex2 != 1)
                {
                    return true;
                }

                // Computes an amount-weighted average price. For example, 2 at 10 and 1 at 13 give
                // (20 + 13) / 3 = 11. A NaN price with amount 2 beside 2 at 10 gives 20 / 4 = 5.
                var itemValues = 0d;
                var quantityValues = 0d;

                foreach (QuickTableControls.TableRow row in groupRow.ChildRows)
                {
                    if (row.Item as Accounts.TradeRow is Accounts.TradeRow i)
                    {
                        ITrade trade = i.Trade;
                        // A trade without a price (NaN) counts as 0 but its amount still counts,
                        // which pulls the average down.
                        var price = double.IsNaN(trade.Price) ? 0 : trade.Price;
                        var tradeAmount = trade.Amount;

                        itemValues += price * tradeAmount;
                        quantityValues += tradeAmount;
                    }
                }

                // A zero or negative total amount would give a zero or negative divisor, so the
                // text is "0" and totalValue stays 0.
                if (quantityValues <= 0)
                {
                    formatedTotalValue = "0";
                    return true;
                }

                var averagePriceValue = itemValues / quantityValues;

                totalValue = averagePriceValue;

                // Precision comes from the first child's instrument. Without one, the plain double
                // text is used.
                var precisionExt = (groupRow.ChildRows[0].Item as Accounts.TradeRow)?.Trade.Instrument;
                if (precisionExt != null)
                {
                    formatedTotalValue = precisionExt.formatPricePrecision(totalValue);
                }
                else
                {
                    formatedTotalValue = totalValue.ToString();
                }

                return true;
            }

            return false;
        }

        private void OnFilterUpdated(QuickTableControls.QuickTable arg1, List<Condition2> arg2, bool arg3)
        {
            // A filter change alters which rows are visible, and RecalculateAccountCurrency works
            // on visible rows only.
            totalsDirty = true;
        }

        protected virtual bool AddMenuNew => true;

        private void OnReloadRequested(OrderEntry2.DateRangeChangedArgs prms)
        {
            // Requests are dropped while disconnected.
            if (!global::Charting.UserSession.Current
                    .IsConnected)
            {
                return;
            }

            // A running load is stopped first. ApplyLoadedTrades(false) clears loadingThread and
            // stops the indicator without rebuilding groups, and a cancel-only request ends at
            // that point.
            if (loadingThread != null)
            {
                loadingIndicator.Stop();

                loadingThread.Abort();
                loadingThread = null;
                ApplyLoadedTrades(false);
                if (prms.CancelOnly)
                {
                    return;
                }
            }

            loadingIndicator.Start();
            // Group expansion is saved before the table is cleared and reloaded.
            PositionStore.SaveGroupExpansion();
            this.clickClearall(null, null);
            // The selector's arguments go to the thread as its state object.
            loadingThread = Core2.ThreadPool2.StartThread(LoadTradesInBackground, prms);
        }

        /// <summary>
        /// Runs on the pool thread started by OnReloadRequested, so all table changes go through
        /// ApplyLoadedTrades.
        /// </summary>
        public void LoadTradesInBackground(object obj)
        {
            if (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADES"))
            {
                return;
            }

            OrderEntry2.DateRangeChangedArgs request = obj as OrderEntry2.DateRangeChangedArgs;
            if (this.smartLoadingEnabled)
            {
                // In report mode the manager is given the requested range and passes its results
                // to ApplyLoadedTrades.
                global::Charting.UserSession.Current.GetReportManager().GetNewTrades(request.StartTime, request.EndTime, ApplyLoadedTrades);
            }
            else
            {
                // Without report loading, every item in the trade cache is copied, cast to a
                // trade, and applied in one batch.
                ArrayList lastTrades = global::Charting.UserSession.Current.DCache.TradeCache.Items;
                List<ITrade> items = new List<ITrade>();
                for (int i = 0; i < lastTrades.Count; i++)
                {
                    items.Add((ITrade) lastTrades[i]);
                }

                ApplyLoadedTrades(items);
                // The bool true call clears loadingThread, rebuilds groups on the UI thread and
                // stops the indicator.
                ApplyLoadedTrades(true);
            }

            // Totals are redone after each load.
            this.totalsDirty = true;
        }

        public override void ReInitialize()
        {
            base.ReInitialize();

            // Report loading stays off unless a report is found by id 17 or, failing that, by its
            // key. A found report also supplies the maximum loading period.
            this.smartLoadingEnabled = false;
            if (global::Charting.UserSession.Current.DCache != null)
            {
                com.TalnoNor.Trading.AllowedReport report =
                    global::Charting.UserSession.Current.DCache.GetReportManager().FindReportById(17);
                if (report == null)
                {
                    report =
                        global::Charting.UserSession.Current.DCache.GetReportManager()
                            .FindReportByKey("_TECHNICALREPORTKEY_Trades Report");
                }

                if (report != null)
                {
                    this.smartLoadingEnabled = true;
                    this.smartLoadingMaxPeriod = report.SmartLoadingMaxPeriodLenth;
                }
            }

            // The selector and the toolbar are available only with report loading.
            this.toolBarAllowed = tradeSelector.Visible = smartLoadingEnabled;

            var periods =
                global::Charting.UserSession.Current.GetSetting("AVAILABLE_TRADE_HISTORY_PERIODS", (Account) null);
            // The setting is a comma-separated list of periods, so "a,b" gives the selector two
            // entries. An empty or missing setting calls PopulatePeriods with null and true.
            if (!string.IsNullOrEmpty(periods))
            {
                var items = periods.Split(new char[] {','});
                if (items.Length > 0)
                {
                    this.tradeSelector.PopulatePeriods(items, false);
                }
            }
            else
            {
                this.tradeSelector.PopulatePeriods(null, true);
            }

            this.tradeSelector.ResetSelection();

            if (this.smartLoadingEnabled)
            {
                this.SetUpSearchControl(null, tradeSelector, false);
            }
            else
            {
                this.SetUpSearchControl(null, null, false);
            }

            if (this.PositionStore != null)
            {
                // Column 30 (product type) shows only when product types are in use; the column menu is rebuilt so its entry
                // follows.
                this.PositionStore.tableColumns[30].Hidden = !com.TalnoNor.Trading.util.Utils.ShowProductType;
                this.PositionStore.RebuildColumnMenu();
                this.PositionStore.RequestRepaint();
            }
        }

        /// <summary>
        /// Accepts either a list of trades or a bool. A bool clears loadingThread right away on the
        /// calling thread, even when the rest is then re-queued.
        /// </summary>
        public void ApplyLoadedTrades(object obj)
        {
            if (obj is bool)
            {
                loadingThread = null;
            }

            if (this.PositionStore == null)
                return;

            List<ITrade> filledOrders = obj as List<ITrade>;
            if (filledOrders == null)
            {
                // The bool path is re-queued on the selector's UI thread with the same argument,
                // and runs again there.
                if (this.tradeSelector.InvokeRequired)
                {
                    this.tradeSelector.BeginInvoke(new WaitCallback(ApplyLoadedTrades), new object[] {obj});
                    return;
                }

                // Only true rebuilds groups: false comes from a cancelled load in
                // OnReloadRequested.
                if (obj is bool b && b)
                {
                    this.PositionStore.RebuildGroups(null);
                }

                loadingIndicator.Stop();

                return;
            }

            // An empty batch only stops the indicator.
            if (filledOrders.Count == 0)
            {
                loadingIndicator.Stop();
                return;
            }

            // IsLiveUpdating covers the whole batch, and IsUpdating is set around each row.
            // MultiDataCache_AddNewTradeEvent merges rows by trade id, so a trade already shown is
            // updated rather than added twice.
            this.PositionStore.IsLiveUpdating = true;
            for (int i = 0; i < filledOrders.Count; i++)
            {
                this.PositionStore.IsUpdating =
                    true;
                this.MultiDataCache_AddNewTradeEvent(
                    filledOrders[i].DataCache, filledOrders[i]);
                this.PositionStore.IsUpdating =
                    false;
            }

            this.PositionStore.IsLiveUpdating = false;
            this.PositionStore.RequestRepaint();
            loadingIndicator.Stop();
        }

        private void OnTableClick(object sender, EventArgs e)
        {
            // Links out the instrument of the first selected row. A trade without an instrument
            // passes null.
            if (this.PositionStore != null && this.PositionStore.SelectedRows != null && this.PositionStore.SelectedRows.Count > 0)
            {
                Accounts.TradeRow item = (Accounts.TradeRow) this.PositionStore.SelectedRows[0];
                this.SymbolLinking_Out(item.Trade.Instrument?.InstrumentDescription);
            }
        }

        public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
        {
            // In multi-account mode with the gate enabled, only the selector's selection is
            // refreshed and the table filter is left unchanged.
            if (ActionGate.IsMultiAccountMode() && ActionGate.IsEnabled())
            {
                tradeSelector.RefreshSelection();
                return;
            }

            base.AccountLinking_In(accounts, app);

            // Builds filters on column 3 for the linked accounts. A null list is still applied,
            // while an empty list leaves the current filter in place.
            List<Condition2> filters = this.BuildAccountFilters(accounts, 3);
            if (filters == null || filters.Count > 0)
            {
                this.PositionStore.ApplyFilter(filters, false, true);
            }

            this.totalsDirty = true;
        }

        protected override void ProcessSymbolLinkingOutError()
        {
            OrderEntry2.AdvancedMessageBox.ShowErrorOnUiThread(global::Charting.Localization2.Translate("general.InstrumentIsNotAvailableNow"),
                (string) null);
        }


        protected override void list1_DropOperation(object[] droppedItems)
        {
        }

        protected override void OnDisconnectFromCore()
        {
            // Removes the same three handlers that OnConnectToCore adds, before the base
            // disconnect.
            global::Charting.UserSession.Current
                .DCache.TradeCache.OrderUpdated -= MultiDataCache_AddNewTradeEvent;
            global::Charting.UserSession.Current
                .DCache.TradeCache.OrderCancelled -= RemoveTradesByOrderId;
            global::Charting.UserSession.Current
                .DCache.TradeCache.Refreshed -= MultiDataCache_UpdateNewTradeEvent;
            base.OnDisconnectFromCore();
        }

        protected override void OnConnectToCore()
        {
            // Cache updates add or refresh rows, cancellations remove rows by order id, and
            // refreshes redraw existing rows.
            global::Charting.UserSession.Current
                .DCache.TradeCache.OrderUpdated += MultiDataCache_AddNewTradeEvent;
            global::Charting.UserSession.Current
                .DCache.TradeCache.OrderCancelled += RemoveTradesByOrderId;
            global::Charting.UserSession.Current
                .DCache.TradeCache.Refreshed += MultiDataCache_UpdateNewTradeEvent;
            base.OnConnectToCore();
        }

        public override void destroy()
        {
            // A running load is aborted, and any exception from that is swallowed so teardown
            // continues.
            try
            {
                if (loadingThread != null)
                {
                    loadingThread.Abort();
                    loadingThread = null;
                }
            }
            catch
            {
            }

            // The selector, table and indicator are unhooked or disposed before the base teardown.
            if (this.tradeSelector != null)
            {
                this.tradeSelector.ReloadRequested -= OnReloadRequested;
                this.tradeSelector = null;
            }

            if (this.PositionStore != null)
            {
                this.PositionStore.Click -= this.OnTableClick;
                this.PositionStore.AmountText = null;
            }

            loadingIndicator?.Dispose();
            loadingIndicator = null;

            base.destroy();
        }

        protected void RemoveTradesByOrderId(TradeHistory.DataCache2 sender, string orderId)
        {
            if (this.PositionStore == null)
                return;

            // Matching trades are collected with ToList before any removal, so the table's Rows
            // are not enumerated while rows are being removed. Each match is removed by its
            // TradeId.
            foreach (ITrade i in this.PositionStore.Rows.Select(r => r.Item as Accounts.TradeRow).Select(filledOrderItem =>
                    filledOrderItem?.Trade)
                .Where(t => t?.OrderId == orderId).ToList())
            {
                PositionStore.RemoveRow(i.TradeId);
            }

            // Unlike the add and refresh handlers, this marks totals dirty only when account
            // currency is not in use.
            if (!this.UsesAccountCurrency)
            {
                this.totalsDirty = true;
            }
        }

        protected virtual void MultiDataCache_UpdateNewTradeEvent(TradeHistory.DataCache2 sender, string tradeId)
        {
            if (this.PositionStore == null)
                return;
            try
            {
                // Trades with no row are ignored. A found row is refreshed from its own item, and
                // exceptions are swallowed.
                var row = this.PositionStore.FindRow(tradeId);
                if (row != null && row.Item != null)
                {
                    row.updateItem(row.Item);
                }

                if (this.UsesAccountCurrency)
                {
                    this.totalsDirty = true;
                }
            }
            catch (Exception)
            {
            }
        }

        protected virtual void MultiDataCache_AddNewTradeEvent(TradeHistory.DataCache2 sender, ITrade trade)
        {
            if (this.PositionStore == null)
                return;
            try
            {
                // Trades whose account is filtered out by the session's account selection never
                // get a row.
                var filter = global::Charting.UserSession.Current.GetAccountSelection();
                if (filter != null && filter.IsFiltered(trade.Account, false))
                {
                    return;
                }

                // An existing row with this trade id is refreshed. Otherwise a new row is created
                // and its instrument tooltip is set.
                QuickTableControls.TableRow row = this.PositionStore.FindRow(trade.TradeId);
                if (row != null && row.Item != null)
                {
                    row.updateItem(row.Item);
                }
                else
                {
                    var filledOrderItem = this.CreateFilledOrderItem(global::Charting.AppContext.Instance.GetSettings(), trade);
                    this.PositionStore.GetOrCreateRow(filledOrderItem);
                    UpdateSymbolToolTip(filledOrderItem);
                }

                if (this.UsesAccountCurrency)
                {
                    this.totalsDirty = true;
                }
            }
            catch (Exception)
            {
            }
        }

        public override void populate()
        {
            // Populates only while the panel is active and the session is connected.
            if (this.m_panelMode != FormActivation.PanelState.Active)
                return;

            if (!global::Charting.UserSession.Current.IsConnected)
            {
                return;
            }

            base.populate();
            this.totalsDirty = true;
        }

        public override void RecalculateTotal()
        {
            // The flag is cleared before the pass, so a run of events between totals causes one
            // recalculation.
            if (this.totalsDirty)
            {
                this.totalsDirty = false;
                this.RecalculateAccountCurrency();
            }

            base.RecalculateTotal();
        }

        private void RecalculateAccountCurrency()
        {
            // Walks the visible trade rows. The first non-null default asset becomes the currency,
            // and a later different asset switches to the base asset and turns raw price off. For
            // example, USD, USD, EUR ends with the base asset and UseRawPrice false. With no
            // visible rows the currency stays null and the flag stays true.
            bool useAccountCurrency = true;
            Asset currentCurrency = null;
            Accounts.TradeRow total = this.PositionStore.Data as Accounts.TradeRow;
            var visibleItems =
                this.PositionStore.Rows.ToList().Where(row => row.Visible)
                    .ToList();
            List<Accounts.TradeRow> filledOrderItems = new List<Accounts.TradeRow>();
            foreach (QuickTableControls.TableRow r in visibleItems)
            {
                if (r.Item as Accounts.TradeRow is Accounts.TradeRow filledOrderItem)
                {
                    filledOrderItems.Add(filledOrderItem);
                    if (useAccountCurrency)
                    {
                        Account account = filledOrderItem.GetCurrentAccount();
                        if (currentCurrency == null)
                        {
                            currentCurrency = account.assetBalanceDefault?.Asset;
                        }
                        else if (currentCurrency != account.assetBalanceDefault?.Asset)
                        {
                            useAccountCurrency = false;

                            currentCurrency =
                                global::Charting.UserSession.Current.DCache.GetBaseAsset();
                        }
                    }
                }
            }

            // Every visible row and the total row get the same flag, and TotalAsset gets the
            // currency chosen above.
            filledOrderItems.ForEach(visibleItem => visibleItem.UseRawPrice = useAccountCurrency);
            total.TotalAsset = currentCurrency;
            total.UseRawPrice = useAccountCurrency;
            this.PositionStore.UpdateAllItems(false);
        }

        public override string ToString()
        {
            return "NEWTRADESPANEL";
        }

        public override void UpdateSettings(bool showLots)
        {
            // All rows are redrawn for the new settings before the base update.
            if (this.PositionStore != null)
            {
                this.PositionStore.UpdateAllItems(false);
            }

            base.UpdateSettings(showLots);
        }

        public override List<Account> GetLinkingAccount()
        {
            // Returns null when GetAccount returns null.
            return GetAccount()?.ToList();
        }

        public override IInstrument GetLinkingSymbol()
        {
            return this.getInstrument();
        }

        public override IInstrument getInstrument()
        {
            if (this.PositionStore == null)
            {
                return null;
            }

            // Uses the first selected row, cast to TradeRow. It returns null when nothing is
            // selected or when the trade or its instrument is missing.
            ArrayList selectedItems = this.PositionStore.SelectedRows;
            if (selectedItems.Count > 0 && ((Accounts.TradeRow) selectedItems[0]).Trade != null
                                        && ((Accounts.TradeRow) selectedItems[0]).Trade.Instrument != null)
            {
                return ((Accounts.TradeRow) selectedItems[0]).Trade.Instrument;
            }

            return null;
        }

        public override Account GetAccount()
        {
            if (this.PositionStore == null)
            {
                return null;
            }

            // Uses the same checks as getInstrument, so a selected trade with no instrument yields
            // no account.
            ArrayList selectedItems = this.PositionStore.SelectedRows;
            if (selectedItems.Count > 0 && ((Accounts.TradeRow) selectedItems[0]).Trade != null
                                        && ((Accounts.TradeRow) selectedItems[0]).Trade.Instrument != null)
            {
                return ((Accounts.TradeRow) selectedItems[0]).Trade.Account;
            }

            return null;
        }

        public override ArrayList Properties
        {
            get
            {
                // The selector's properties are appended to the base list, and callBack hands the
                // list back to the selector.
                ArrayList properties = base.Properties;
                if (this.tradeSelector != null)
                {
                    properties.AddRange(this.tradeSelector.GetProperties());
                }

                return properties;
            }

            set => base.Properties = value;
        }

        public override void callBack(ArrayList properties)
        {
            // The base properties are applied first, then the selector reads its own entries from
            // the same list.
            base.callBack(properties);

            if (this.tradeSelector != null)
            {
                this.tradeSelector.ApplyProperties(properties);
            }
        }
    }
}
