// The instrument series the panel names ChartDataCollection is the program's bar store.
using ChartDataCollection = Charting3.ChartHost;
// The bars the prices are collected from.
using HistoryData = Charting3.IBarCollection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Charting;
using Controls2;
using Core2;
using Instruments2;
using Parties;
using QuickTableControls;
using Resources;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using PriceLevelInfo = Charting3.VolumeStatistics;
// The panel's instrument, as the instrument cache gives it (its price format, pip size, lot size).
using SymbolInfo = Trading.Orders.IInstrument;

namespace App.Panels
{
    using InstrumentCache = App.DataSource.InstrumentCache;
    /// <summary>
    /// Panel "All Prices" for displaying all trade prices over a specified time range.
    /// </summary>
    [ScreenName("AllPricePanel")]
    public partial class AllPricePanel : ApplicationPanelBase, IQuoteListener
    {
        /// <summary>
        /// Gets the price step used to group prices: the step from the settings in lot size mode,
        /// otherwise the instrument's minimum pip size, or 1 when the instrument is unknown.
        /// </summary>
        public double PipSize
        {
            get
            {
                // In lot size mode the step comes straight from the settings and the instrument is
                // not consulted. LoadPrices and ProcessQuote both group prices by this value, so
                // rows built by a load and rows fed by live trades line up only while it stays the
                // same.
                if (settings.MatrixAPTableShowTickSize == MatrixAPTableShowTickSize.LotSize)
                {
                    return settings.PriceStep;
                }
                SymbolInfo info = GetSymbolInfo();
                return info == null ? 1.0 : (double)info.MinimumPipsSize(true);
            }
        }

        /// <summary>
        /// List of selected prices in the interface.
        /// </summary>
        public List<double> SelectedPrices
        {
            get => selectedPrices;
            // Every assignment raises PricesSelectionChanged, even when the list is unchanged.
            set
            {
                selectedPrices = value;
                OnPricesSelectionChanged();
            }
        }

        /// <summary>
        /// Event triggered when the selection of prices changes.
        /// </summary>
        public event Action<List<double>> PricesSelectionChanged;

        /// <summary>
        /// Triggers the PricesSelectionChanged event.
        /// </summary>
        private void OnPricesSelectionChanged()
        {
            if (PricesSelectionChanged != null)
            {
                PricesSelectionChanged(selectedPrices);
            }
        }

        /// <summary>
        /// Event triggered when selected prices are accepted.
        /// </summary>
        public event Action<List<double>> PricesAccepted;

        /// <summary>
        /// Triggers the PricesAccepted event.
        /// </summary>
        private void OnPricesAccepted()
        {
            if (PricesAccepted != null)
            {
                PricesAccepted(selectedPrices);
            }
        }

        /// <summary>
        /// Event triggered when the loading state changes.
        /// </summary>
        public event RefreshHandler LoadingStateChanged;

        /// <summary>
        /// Event triggered when data loading is finished.
        /// </summary>
        /// <summary>The panel's table of price levels (the chart panel asks whether it holds any).</summary>
        public QuickTable DataStore => PositionStore;

        /// <summary>
        /// Raised in LoadPrices' finally block on the loading thread, after loadingTask is cleared;
        /// this also happens when building the profile threw.
        /// </summary>
        public event EventHandler DataLoadFinished;

        /// <summary>
        /// True from StartLoading until LoadPrices' finally block or StopLoading clears the task.
        /// </summary>
        public bool IsLoading => loadingTask != null;

        /// <summary>
        /// Sets the instrument whose prices are shown.
        /// </summary>
        public void SetCashItem(ChartDataCollection cashItem, bool visible)
        {
            // A null instrument clears the table at once, then still passes through the
            // subscription and loading steps below.
            if (cashItem == null)
            {
                PositionStore.ResetRows();
                PositionStore.RequestRepaint();
            }
            // Unsubscribe before the field changes, because UnsubscribeQuotes names the instrument
            // held in cashItem.
            if (this.cashItem != cashItem)
            {
                UnsubscribeQuotes();
                this.cashItem = cashItem;
                SubscribeQuotes();
            }
            // A visible panel reloads for the instrument; a hidden one stops any running load.
            if (visible)
            {
                StartLoading();
                return;
            }
            StopLoading();
        }

        /// <summary>
        /// Updates the data for all prices according to the current settings.
        /// </summary>
        private void LoadPrices(object obj)
        {
            // Runs on the thread StartLoading starts; obj is not used.
            if (cashItem == null)
            {
                return;
            }
            try
            {
                // Rows are cleared and the loading text is shown first, so the table stays empty
                // while the profile is built. noDataText replaces it only after FillTable, so the
                // loading text remains if a step throws.
                PositionStore.ResetRows();
                PositionStore.EmptyText = loadingText;
                if (FeatureToggles != null && UserSession.Current != null)
                {
                    // Asks the quote feed to load the chosen range for the account before the
                    // profile is built from the bars.
                    UserSession.Current.GetQuoteFeed().Load(cashItem, GetAccount(), settings.GetFromTime().Ticks, settings.GetToTime().Ticks, null, false);
                }
                // BuildProfile groups the instrument's trades in the from-to range into levels of
                // PipSize, keyed by level price.
                Dictionary<double, PriceLevelInfo> allPrices = PriceLevelInfo.BuildProfile(cashItem, settings.GetFromTime(), settings.GetToTime(), PipSize);
                FillTable(allPrices);
                PositionStore.EmptyText = noDataText;
            }
            finally
            {
                loadingTask = null;
                DataLoadFinished?.Invoke(this, EventArgs.Empty);
                LoadingStateChanged?.Invoke();
            }
        }

        private void FillTable(Dictionary<double, PriceLevelInfo> allPrices)
        {
            // Live updating is switched on for the bulk insert and switched off in finally even if
            // a row fails. Repaint and sort then run once, using the sort set in CreateTable
            // (column 2, descending).
            PositionStore.IsLiveUpdating = true;
            try
            {
                PositionStore.ResetRows();
                foreach (KeyValuePair<double, PriceLevelInfo> keyValuePair in allPrices)
                {
                    AddPriceRow(keyValuePair.Key, keyValuePair.Value);
                }
            }
            finally
            {
                PositionStore.IsLiveUpdating = false;
            }
            PositionStore.RequestRepaint();
            PositionStore.SortRowsAsync(null);
        }

        private void AddPriceRow(double price, PriceLevelInfo info)
        {
            // Settings are applied before the row is created, so its first values use the current
            // instrument and thresholds.
            AllPriceItem item = new AllPriceItem(price, info);
            ApplySettings(item);
            PositionStore.GetOrCreateRow(item);
        }

        private void ApplySettings(AllPriceItem item)
        {
            if (item == null)
            {
                return;
            }
            // Mapping to the item's columns: deltaLow feeds column 10, deltaAverageHigh column 11
            // and deltaSmallHigh column 12. GetSymbolInfo runs once per item.
            item.symbolInfo = GetSymbolInfo();
            item.rangeFrom = settings.deltaLow;
            item.sessionFilter = settings.deltaSmallHigh;
            item.rangeTo = settings.deltaAverageHigh;
        }

        public void RefreshItems()
        {
            // Re-applies the instrument and thresholds to the rows already in the table and
            // redraws them. Rows keep the price levels they were built with, and any exception is
            // swallowed, so the live-updating flag is still reset.
            PositionStore.IsLiveUpdating = true;
            try
            {
                List<TableRow> rows = PositionStore.Rows;
                for (int i = 0; i < rows.Count; i++)
                {
                    ApplySettings(rows[i].Item as AllPriceItem);
                }
                PositionStore.UpdateAllItems(true);
            }
            catch (Exception)
            {
            }
            finally
            {
                PositionStore.IsLiveUpdating = false;
            }
            PositionStore.RequestRepaint();
            PositionStore.SortRowsAsync(null);
        }

        private SymbolInfo GetSymbolInfo()
        {
            SymbolInfo result = null;
            // The instrument is looked up only when the series has an order book with security
            // info. Otherwise the result is null, which makes PipSize 1 and makes items fall back
            // to plain formatting.
            if (cashItem != null)
            {
                Level2Book sp = cashItem.OrderBook;
                if (((sp != null) ? sp.GetISecurityInfo() : null) != null)
                {
                    result = UserSession.Current.GetInstrumentCache().FindInstrument(cashItem.InstrumentDescription);
                }
            }
            return result;
        }

        private void SubscribeQuotes()
        {
            // Subscribe and Unsubscribe check the same conditions, so both are either skipped or
            // done as a pair.
            if (FeatureToggles != null && UserSession.Current != null)
            {
                UserSession.Current.GetQuoteFeed().Subscribe(this, cashItem);
            }
        }

        private void UnsubscribeQuotes()
        {
            if (FeatureToggles != null && UserSession.Current != null)
            {
                UserSession.Current.GetQuoteFeed().Unsubscribe(this, cashItem);
            }
        }

        void IQuoteListener.newQuote(QuoteMessage message)
        {
            try
            {
                // Exceptions are logged here so they do not leave the listener callback.
                ProcessQuote(message);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        private void ProcessQuote(QuoteMessage message)
        {
            // Only Quote3Message carries a trade price; other quote messages are ignored.
            Quote3Message quote3Message = message as Quote3Message;
            if (quote3Message == null)
            {
                return;
            }
            if (PositionStore == null)
            {
                return;
            }
            // Trades outside the panel's from-to range, bounds included, are ignored.
            if (!(settings.GetFromTime() <= message.cTime) || !(message.cTime <= settings.GetToTime()))
            {
                return;
            }
            // The trade price is rounded down to the grouping step, e.g. 101.27 with a step of
            // 0.25 goes to the 101.25 level. It is then keyed the same way as ItemId, so the
            // existing row is found.
            double num = PriceLevelInfo.RoundPrice(quote3Message.Price, PipSize, PriceLevelInfo.RoundingMode.Down, null);
            string itemId = AllPriceItem.FormatPriceKey(num);
            TableRow row = PositionStore.FindRow(itemId);
            // A level not yet in the table gets a new row holding just this trade.
            if (row == null)
            {
                AddQuotePrice(num, quote3Message);
                return;
            }
            AllPriceItem item = row.Item as AllPriceItem;
            if (item == null)
            {
                return;
            }
            // A disposed item has null statistics; a fresh object is started so the trade is still
            // counted.
            if (item.info == null)
            {
                item.info = new PriceLevelInfo();
            }
            item.info.AddTrade(quote3Message);
            row.updateItem(item);
        }

        private void AddQuotePrice(double price, Quote3Message q3Msg)
        {
            PriceLevelInfo info = new PriceLevelInfo();
            info.AddTrade(q3Msg);
            AddPriceRow(price, info);
        }

        public AllPricePanel(global::Charting.AppContext app, AllPrice_Model settings) : base(app)
        {
            this.linkEnabled = false;
            this.toolBarVisible = true;
            this.settings = settings;
            Dock = settings.Dock;
            SetPanelPadding(new Padding(0));
            this.statusBarVisible = false;

            // The table is built before the menu because CreateTable hands it the popup menu that
            // CreateMenu then fills. Localize runs after CreateTable so the table gets its empty
            // text.
            CreateTable();
            CreateMenu();
            ThemeChanged();
            Localize();
        }

        private void CreateTable()
        {
            PositionStore = new QuickTable();
            this.PositionStore.Dock = DockStyle.Fill;
            this.PositionStore.PopupMenu = this.PopupMenu;
            // The parameterless item serves as the template the table takes its columns from.
            this.PositionStore.BindTable(new AllPriceItem(), this);
            this.PositionStore.SelectionChanged += new EventHandler(this.Table_SelectionChanged);
            this.PositionStore.RowDoubleClicked += new GridRowEventHandler(this.Table_RowDoubleClicked);
            // The default sort is column 2, total volume, descending, so the busiest levels come
            // first; multi-select lets several prices be accepted at once.
            this.PositionStore.SortColumnIndex = 2;
            this.PositionStore.SortAscending = false;
            this.PositionStore.AllowMultiSelect = true;
            this.PositionStore.ShowRowHeaders = false;
            Controls.Add(PositionStore);
        }

        private void CreateMenu()
        {
            addLineMenuItem = new ToolStripMenuItem(Localization2.Translate("panel.AllPrice.AddLine"));
            addLineMenuItem.Image = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.tools.16x16_icon_horizontal_default.png", false);
            addLineMenuItem.Click += new EventHandler(this.AddLineMenuItem_Click);
            PopupMenu.Items.Add(addLineMenuItem);
            BuildPopupMenu(true);
            ProcessHotkeysMenu();
        }

        public override void preparePopup()
        {
            // The add-line entry is shown only when at least one row is selected.
            addLineMenuItem.Visible = PositionStore.SelectedTableRows != null && PositionStore.SelectedTableRows.Count > 0;
            base.preparePopup();
        }

        public void SetTimeRange(double fromUTC, double toUTC)
        {
            // fromUTC and toUTC carry DateTime binary values in doubles and are cast back to long.
            // The interval mode is set to specific dates so the stored bounds are used, then the
            // prices reload.
            settings.IntervalMode = IntervalType.SpecifyDate;
            settings.SetFromTime(DateTime.FromBinary((long)fromUTC));
            settings.SetToTime(DateTime.FromBinary((long)toUTC));
            StartLoading();
        }

        public void StartLoading()
        {
            // Marshals to the UI thread, so loadingTask is only replaced there.
            if (InvokeRequired)
            {
                Invoke(new Action(this.StartLoading));
                return;
            }
            try
            {
                // Any earlier load is aborted before a new one starts; an exception from the abort
                // is ignored.
                loadingTask?.Abort();
            }
            catch
            {
            }
            loadingTask = ThreadPool2.StartThread(new WaitCallback(this.LoadPrices));
            // Raised after loadingTask is set, so listeners see IsLoading as true.
            LoadingStateChanged?.Invoke();
        }

        public void StopLoading()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(this.StopLoading));
                return;
            }
            try
            {
                // Same abort as StartLoading, then loadingTask is cleared so IsLoading turns false
                // before listeners are told.
                loadingTask?.Abort();
            }
            catch
            {
            }
            loadingTask = null;
            if (LoadingStateChanged != null)
            {
                LoadingStateChanged();
            }
        }

        private void Table_SelectionChanged(object sender, EventArgs e)
        {
            // Column 0 of each selected row holds the boxed level price; assigning through
            // SelectedPrices raises PricesSelectionChanged.
            this.SelectedPrices = PositionStore.SelectedTableRows.Select(delegate(TableRow row)
            {
                AllPriceItem item = row.Item as AllPriceItem;
                return (double)item.getValue(0);
            }).ToList<double>();
        }

        private void Table_RowDoubleClicked(QuickTable table, TableRow row)
        {
            // Double-click and the add-line menu item both accept the selection last stored by
            // Table_SelectionChanged.
            OnPricesAccepted();
        }

        private void AddLineMenuItem_Click(object sender, EventArgs e)
        {
            OnPricesAccepted();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // The null check covers calls made before CreateMenu has built the item.
            if (addLineMenuItem != null)
            {
                addLineMenuItem.Image = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.tools.16x16_icon_horizontal_default.png", false);
            }
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList arrayList = base.Properties;
                ArrayList arrayList2 = arrayList;
                // The settings' properties are appended to the list the base returns.
                arrayList2.AddRange(settings.Properties);
                return arrayList2;
            }
            set
            {
                base.Properties = value;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            // The settings take the new values before RefreshItems pushes them to the rows; no
            // reload is started here.
            settings.callBack(properties);
            RefreshItems();
        }

        public override void Localize()
        {
            base.Localize();
            // LoadPrices reads these texts while it runs.
            loadingText = Localization2.Translate("panel.selector.loading_data");
            noDataText = Localization2.Translate("panel.AllPrice.NoData");
            if (PositionStore != null)
            {
                this.PositionStore.EmptyText = this.noDataText;
            }
        }

        public override void destroy()
        {
            // Unsubscribe while cashItem still names the instrument, then drop the reference.
            UnsubscribeQuotes();
            this.cashItem = null;
            base.destroy();
        }

        public override string PanelHeader => Localization2.Translate("panel.AllPrice.Name");

        public override void ClosePanel(CloseReason reason = CloseReason.app)
        {
            // A fullscreen close reason leaves the panel open.
            if (reason != CloseReason.fullscreen)
            {
                base.ClosePanel(reason);
            }
        }
    }
}
