/*
 * Shows a grouped table of the most traded instruments reported by one chosen algorithm, filtered
 * by the exchanges the user checks. Choosing an algorithm moves the cache subscription to it.
 * Incoming messages are only stored under _orderLock by ProcessMessage, and RecalculateTotal
 * applies the newest one. Applying a message filters its items by algorithm permission and account
 * rules, updates the exchange selector on the UI thread and rebuilds the rows. The rebuild keeps
 * the selected symbol, group expansion and scroll position. Each algorithm's exchange selection is
 * kept in _exchangeStates and saved, with the chosen algorithm, as hidden properties.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using __n526beabe682690151d6b06d2;
using __n7992e2b1a1bd041d6d7a80ca;
using __nc3ca25a93c7434f8a9ab41bd;
using __nf7f242a5787cd059ac128b4f;
using AccountLookup;
using App.MostTraded;
using Bindings2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Core2;
using QuickTableControls;
using Resources;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;
using ExchangeState = com.TalnoNor.Trading.controls.panels.ExchangeState;
using MostTraded;
using AlgorithmCache = Algorithms.AlgorithmCache;
using IAlgorithmPanel = Algorithms.IMessageHandler;
using MostTradedItem = MostTraded.MostTradedTableItem;

namespace App.Panels
{
    using InstrumentCache = App.DataSource.InstrumentCache;
    [ScreenName("MostTradedPanel")]
    public class MostTradedListPanel : ApplicationPanelBase, IAlgorithmPanel
    {
        private ToolbarPanel toolbarPanel;
        private AdvancedComboBox algorithmComboBox;
        private MultiCheckBoxSelector exchangesCombobox;
        private ToolStripMenuItem OrderEntryMenu;
        private ToolStripMenuItem ChartMenu;
        /// <summary>
        /// Set by ProcessMessage and cleared by RecalculateTotal; guarded by _orderLock.
        /// </summary>
        private bool _msgPending;
        /// <summary>
        /// Set when a new algorithm is chosen and consumed by PopulateExchangeList, which then
        /// restores that algorithm's saved exchange selection.
        /// </summary>
        private bool _algorithmChanged;
        /// <summary>
        /// Id of the chosen algorithm. It is the subscription key in the algorithm cache and the
        /// key into _exchangeStates, and -1 means none.
        /// </summary>
        private long _lastAlgorithm;
        /// <summary>
        /// Guards _updates, _msgPending, _orderList and every table rebuild.
        /// </summary>
        private object _orderLock;
        /// <summary>
        /// Only the newest message is kept: each ProcessMessage call overwrites the previous one if
        /// it has not been applied yet.
        /// </summary>
        private MostTradedMessage _updates;
        /// <summary>
        /// Row limit taken from the last applied message; when it is null, GetTop returns the whole
        /// list.
        /// </summary>
        private int? _lastTopOrders;
        private List<MostTradedData> _orderList;
        /// <summary>
        /// Exchange selection per algorithm id, replaced wholesale by callBack when saved settings
        /// are loaded.
        /// </summary>
        private ConcurrentDictionary<long, ExchangeState> _exchangeStates;

        public override string PanelHeader => global::Charting.Localization2.Translate("panel.Algorithm.MostTraded");
        /// <summary>
        /// The setter changes the base flag and the toolbar's visibility together.
        /// </summary>
        public override bool ShowToolBar { get => base.ShowToolBar; set => toolbarPanel.Visible = base.ShowToolBar = value; }

        public MostTradedListPanel(global::Charting.AppContext app) : base(app)
        {
            // -1 keeps RegisterChangeListenerAlgorithm and UnregisterChangeListenerAlgorithm from
            // touching the cache until an algorithm is chosen.
            _lastAlgorithm = -1;
            _orderLock = new object();
            _orderList = new List<MostTradedData>();
            _exchangeStates = new ConcurrentDictionary<long, ExchangeState>();
            HeaderButtons = HeaderButtonFlags.Default;
            _celval = true;
            _HasForm = true;
            IsSymbolInfoEnabled = true;
            // jbInit creates PositionStore and both combo boxes before the popup items are added
            // and before Localize overwrites the default texts set there.
            jbInit();
            InitializeToolbarElements();
            BuildPopupMenu(true);
            this.ThemeChanged();
            this.Localize();
        }

        public override void jbInit()
        {
            this.SuspendLayout();
            PositionStore = new QuickTable();
            PositionStore.BindTable(new MostTradedItem(null, null), this);
            PositionStore.Dock = DockStyle.Fill;
            PositionStore.DisplayMode = TableSelectionMode.Grouped;
            PositionStore.PopupMenu = PopupMenu;
            PositionStore.SortColumnIndex = 1;
            // Rows are added explicitly by ApplyMostTradedData through GetOrCreateRow.
            PositionStore.AutoItemAdding = false;
            this.Controls.Add(PositionStore);
            this.toolbarPanel = new ToolbarPanel();
            this.algorithmComboBox = new AdvancedComboBox();
            this.exchangesCombobox = new MultiCheckBoxSelector(null, null, null);
            toolbarPanel.Controls.Add(this.algorithmComboBox);
            toolbarPanel.Controls.Add(this.exchangesCombobox);
            toolbarPanel.Name = "toolbarPanel";
            toolbarPanel.Dock = DockStyle.Top;
            toolbarPanel.Height = 30;
            this.algorithmComboBox.Name = "toolbarPanel";
            this.algorithmComboBox.Location = new Point(0, 1);
            this.algorithmComboBox.Size = new Size(200, 25);
            // Registration with the algorithm cache happens only in this handler.
            this.algorithmComboBox.SelectedIndexChanged += new EventHandler(AlgorithmComboBox_SelectedIndexChanged);
            this.exchangesCombobox.Name = "exchangesCombobox";
            // Placed at x = 205, just right of the 200-pixel-wide algorithm combo box starting at
            // x = 0, leaving a 5-pixel gap.
            this.exchangesCombobox.Location = new Point(205, 1);
            this.exchangesCombobox.Size = new Size(200, 25);
            this.exchangesCombobox.AllItemsText = "All";
            // Null Values means no exchanges yet; PopulateExchangeList and GetSelectedExchanges
            // both handle that case.
            this.exchangesCombobox.Values = null;
            this.exchangesCombobox.ItemsCheckedText = "Items Checked";
            this.exchangesCombobox.NoItemsText = "None";
            this.exchangesCombobox.ValueSelectionChanged += new EventHandler(ExchangesCombobox_SelectionChanged);
            this.Controls.Add(this.toolbarPanel);
            this.ResumeLayout(true);
        }

        public override void populate()
        {
            base.populate();
            // Refilling the combo box reselects _lastAlgorithm, which callBack may have restored
            // from saved settings.
            PopulateAlgorithmComboBox();
        }

        public override void RecalculateTotal()
        {
            lock (_orderLock)
            {
                // At most one message is applied per call, and any messages that arrived since the
                // last call were already overwritten by the newest.
                if (_msgPending)
                {
                    // Cleared first: the lock is let go while the exchange list is updated, and a
                    // message stored meanwhile stays pending.
                    _msgPending = false;
                    ApplyMostTradedOrder(_updates);
                }
            }
            base.RecalculateTotal();
        }

        public override global::Trading.Orders.IInstrument getInstrument()
        {
            if (this.PositionStore.SelectedRows.Count == 0) return null;

            // Only the first selected row is used; a selection that is not a MostTradedItem yields
            // null.
            var book = this.PositionStore.SelectedRows[0] as MostTradedItem;
            if (book != null)
            {
                return global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByIds(book.Data.GetTradableId(), book.Data.GetRouteId());
            }
            return null;
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            algorithmComboBox?.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            if (this.PositionStore != null)
                this.PositionStore.EmptyText = global::Charting.Localization2.Translate("general.WaitingForData");
            if (exchangesCombobox != null)
            {
                exchangesCombobox.AllItemsText = global::Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.All exchanges");
                exchangesCombobox.NoItemsText = global::Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.No exchanges");
                exchangesCombobox.ItemsCheckedText = global::Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.exchanges");
                exchangesCombobox.RefreshButtonText();
            }
            if (OrderEntryMenu != null)
                OrderEntryMenu.Text = global::Charting.Localization2.Translate("panel.neworder");
            if (ChartMenu != null)
                ChartMenu.Text = global::Charting.Localization2.Translate("panel.advancedChart");
        }

        public override void destroy()
        {
            UnregisterChangeListenerAlgorithm();
            base.destroy();
        }

        public override string ToString()
        {
            return "NAME_ALGORITHM_MOST_TRADED_LIST_PANEL";
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList p = base.Properties;
                PropertyItem pr = new PropertyItem(
                    "SelectedExchangesState",
                    SettingsSerializer.Serialize(_exchangeStates),
                    3,
                    "property.hidden");
                p.Add(pr);
                // callBack reads this value back only as a string: "42" sets _lastAlgorithm to 42,
                // while a non-string or unparsable value leaves it unchanged.
                pr = new PropertyItem("SelectedAlgorithm", _lastAlgorithm, 3, "property.hidden");
                p.Add(pr);
                return p;
            }
            set => base.Properties = value;
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            PropertyItem pr = PropertyItem.Find(properties, "SelectedExchangesState");
            if (pr != null)
            {
                var serializedExchangesState = pr.Value as string;
                if (serializedExchangesState != null)
                {
                    _exchangeStates = SettingsSerializer.Deserialize<ConcurrentDictionary<long, ExchangeState>>(serializedExchangesState);
                }
            }

            pr = PropertyItem.Find(properties, "SelectedAlgorithm");
            if (pr != null)
            {
                var serializedAlgorithm = pr.Value as string;
                long selectedAlgorithm;
                if (serializedAlgorithm != null && long.TryParse(serializedAlgorithm, out selectedAlgorithm))
                {
                    _lastAlgorithm = selectedAlgorithm;
                }
            }
            PositionStore.RequestRepaint();
        }

        private void InitializeToolbarElements()
        {
            this.OrderEntryMenu = new ToolStripMenuItem();
            // The Tag holds the panel type name that PanelChangerMouseUp passes to
            // AccessControl.OpenPanel.
            this.OrderEntryMenu.Tag = "NAME_ADVANCED_ORDER_ENTRY_PANEL";
            this.OrderEntryMenu.Click += new EventHandler(PanelChangerMouseUp);
            PopupMenu.Items.Add(this.OrderEntryMenu);
            this.ChartMenu = new ToolStripMenuItem();
            this.ChartMenu.Tag = "CHARTPANEL";
            this.ChartMenu.Click += new EventHandler(PanelChangerMouseUp);
            PopupMenu.Items.Add(this.ChartMenu);
            AddSymbolInfoMenu(PopupMenu.Items);
        }

        private void RegisterChangeListenerAlgorithm()
        {
            // With no Core the cache lookup short-circuits to null, so no subscription is made.
            AlgorithmCache algCache = (Core == null ? null : global::Charting.UserSession.Current)?.DCache?.marketDepthCache;
            if (algCache != null && _lastAlgorithm != -1)
            {
                algCache.Subscribe(this, _lastAlgorithm);
            }
        }

        private void UnregisterChangeListenerAlgorithm()
        {
            AlgorithmCache algCache = (Core == null ? null : global::Charting.UserSession.Current)?.DCache?.marketDepthCache;
            if (algCache != null && _lastAlgorithm != -1)
            {
                algCache.Unsubscribe(this, _lastAlgorithm);
            }
        }

        private void PopulateAlgorithmComboBox()
        {
            // The selection is cleared before the items, and then set again at the end.
            algorithmComboBox.SelectedIndex = -1;
            algorithmComboBox.Items.Clear();
            var newIndex = 0;

            AlgorithmCache algCache = (Core == null ? null : global::Charting.UserSession.Current)?.DCache?.marketDepthCache;
            if (algCache != null)
            {
                var algorithms = algCache.GetAlgorithmsByType(com.TalnoNor.Trading.commons.cache.Algorithm.AlgorithmType.SystemMostTradingInstruments);
                // Sorted by name, so the index restored below refers to the sorted order.
                algorithms.Sort((x, y) => x.GetAlgorithmName().CompareTo(y.GetAlgorithmName()));
                foreach (var alg in algorithms)
                {
                    var newAlgoritem = new ComboItem(alg.GetAlgorithmName(), alg.Id);
                    algorithmComboBox.Items.Add(newAlgoritem);
                    if (_lastAlgorithm == alg.Id)
                    {
                        // For example, if the saved id belongs to the third algorithm by name,
                        // newIndex becomes 2.
                        newIndex = algorithmComboBox.Items.IndexOf(newAlgoritem);
                    }
                }
            }
            // Falls back to index 0 when the saved rule is missing. With an empty list, no
            // selection is made.
            if (algorithmComboBox.Items.Count > 0)
                algorithmComboBox.SelectedIndex = newIndex;
        }

        /// <summary>
        /// Runs with _orderLock held, from RecalculateTotal. PopulateExchangeList depends on that,
        /// because it may release and retake the lock.
        /// </summary>
        private void ApplyMostTradedOrder(MostTradedMessage message)
        {
            var newExchanges = new List<string>();
            var newOrderList = new List<MostTradedData>();
            var account = global::Charting.UserSession.Current.GetAccountCache().GetCurrentAccount();
            foreach (var updatedItem in message.GetItems())
            {
                // An item is kept only if the algorithm permits it and the current account may see
                // its route and trade its tradable.
                if (IsAllowedInAlgorithm(updatedItem) &&
                    TradeHistory.TradeAllowance.IsRouteVisibleToAccount(updatedItem.GetRouteId(), account) &&
                    TradeHistory.TradeAllowance.IsTradableAllowed(updatedItem.GetTradableId(), account))
                {
                    // Exchanges are collected once each, in arrival order; PopulateExchangeList
                    // sorts them before comparing.
                    if (!newExchanges.Contains(updatedItem.GetExchange()))
                    {
                        newExchanges.Add(updatedItem.GetExchange());
                    }
                    newOrderList.Add(updatedItem);
                }
            }

            // The filtered list replaces the previous one entirely.
            _orderList = newOrderList;
            _lastTopOrders = message.Top;

            PopulateExchangeList(newExchanges);
            ApplyMostTradedData();
        }

        private void PopulateExchangeList(List<string> newExchanges)
        {
            // The caller must hold _orderLock, since Monitor.Exit on a lock the thread does not
            // own throws SynchronizationLockException. The invoked call runs this method again on
            // the UI thread, where the else branch runs without the lock.
            if (exchangesCombobox.InvokeRequired)
            {
                // Messages are applied off the UI thread, so the combo box is updated through a
                // synchronous Invoke. The caller's _orderLock is released for the duration of the
                // Invoke so the UI thread can take it meanwhile.
                Monitor.Exit(_orderLock);
                try
                {
                    exchangesCombobox.Invoke(new Action<List<string>>(PopulateExchangeList), new object[] { newExchanges });
                }
                finally
                {
                    Monitor.Enter(_orderLock);
                }
            }
            else
            {
                ExchangeState state;
                if (!_exchangeStates.TryGetValue(_lastAlgorithm, out state))
                {
                    // The first message for an algorithm creates an empty state for it.
                    _exchangeStates[_lastAlgorithm] = state = new ExchangeState();
                }
                bool algorithmChanged = false;
                var allOldExchanges = new List<string>();
                bool isAll = true;
                if (_algorithmChanged)
                {
                    _algorithmChanged = false;
                    isAll = state.All;
                    // After an algorithm switch, the combo box is loaded with that algorithm's
                    // saved selection, and the rebuild is forced even if the exchange set looks
                    // unchanged.
                    exchangesCombobox.Values = state.SelectedExchanges;

                    algorithmChanged = true;
                }

                if (exchangesCombobox.Values != null)
                {
                    for (int i = 0; i < exchangesCombobox.Values.Count; i++)
                    {
                        allOldExchanges.Add(exchangesCombobox.Values[i].Tag.ToString());
                    }

                    // If all current items are checked, check new item
                    isAll = exchangesCombobox.Count == exchangesCombobox.SelectedCount;
                }

                newExchanges.Sort();
                allOldExchanges.Sort();

                // The user's current checks are saved before the early return below, so manual
                // changes persist even when no exchange was added.
                state.All = exchangesCombobox.Count == exchangesCombobox.SelectedCount;
                state.SelectedExchanges = exchangesCombobox.Values;

                // Both lists are sorted, so order does not matter: new [B, A] and old [A, B]
                // compare equal and nothing is rebuilt.
                if (!algorithmChanged && newExchanges.SequenceEqual(allOldExchanges))
                {
                    return;
                }

                List<BoolValue> allNewExchanges = new List<BoolValue>();

                // Keep the existing items, including those missing from this update
                if (exchangesCombobox.Values != null)
                    allNewExchanges.AddRange(exchangesCombobox.Values);

                // Add new items
                for (int i = 0; i < newExchanges.Count; i++)
                {
                    // Exchanges that drop out of later messages are never removed; they stay in
                    // the list with their check state.
                    if (!allOldExchanges.Contains(newExchanges[i]))
                        allNewExchanges.Add(new BoolValue(newExchanges[i], isAll, newExchanges[i], null));
                }

                exchangesCombobox.Values = allNewExchanges;
                exchangesCombobox.RefreshButtonText();

                // Recomputed after new items are added, since they can change whether everything
                // is checked.
                state.All = exchangesCombobox.Count == exchangesCombobox.SelectedCount;
                state.SelectedExchanges = exchangesCombobox.Values;
            }
        }

        private void ApplyMostTradedData()
        {
            // The selection, scroll value, group expansion and exchange filter are captured before
            // ResetRows wipes the table, and are restored afterwards.
            var symbol = GetSelectedSymbol();
            var scroll = PositionStore.GetBorderWidth();
            var expandCollapseState = GetExpandCollapseState();
            var selectedExchanges = GetSelectedExchanges();

            PositionStore.ResetRows();
            foreach (var item in GetTop(_lastTopOrders, selectedExchanges))
            {
                PositionStore.GetOrCreateRow(new MostTradedItem(Core.GetSettings(), item));
            }

            ApplyExpandCollapseState(expandCollapseState, symbol, scroll);
        }

        private bool IsAllowedInAlgorithm(MostTradedData mostTradedData)
        {
            var instrumentCache = global::Charting.UserSession.Current.DCache.TradeRiskCache;
            var instrumentType = mostTradedData.GetInstrumentType().ToString();
            var tradableId = mostTradedData.GetTradableId().ToString();
            var exchange = mostTradedData.GetExchange();

            // A reverse item is kept only when the normal permission check fails and the reverse
            // check passes; a normal item needs only the normal check.
            if (mostTradedData.IsReverse()) // reverse
            {
                return !instrumentCache.IsAllowed(false, instrumentType, tradableId, exchange) &&
                        instrumentCache.IsAllowed(true, instrumentType, tradableId, exchange);
            }
            else
            {
                return instrumentCache.IsAllowed(false, instrumentType, tradableId, exchange);
            }
        }

        private List<MostTradedData> GetTop(int? top, List<string> exchanges)
        {
            // top==null -> all
            return top == null ? _orderList : _orderList.Where(item => exchanges.Contains(item.GetExchange())).OrderByDescending(item => item.GetVolume()).ThenBy(item => item.GetExchange()).Take(top.Value).ToList();
        }

        private String GetSelectedSymbol()
        {
            if (this.PositionStore.SelectedTableRows.Count > 0)
            {
                var book = this.PositionStore.SelectedTableRows[0].Item as MostTradedItem;
                return book?.Data.GetSymbol();
            }
            return null;
        }

        private Dictionary<string, bool> GetExpandCollapseState()
        {
            var state = new Dictionary<string, bool>();
            for (int i = 0; i < this.PositionStore.Rows.Count; i++)
            {
                var item = this.PositionStore.Rows[i] as GroupRow;
                if (item != null)
                {
                    // Dictionary.Add throws on a repeated key, so group names must be unique among
                    // the rows.
                    state.Add(item.GroupName, item.IsExpanded);
                }
            }
            return state;
        }

        private List<string> GetSelectedExchanges()
        {
            if (exchangesCombobox?.Values == null)
                return new List<string>();
            return exchangesCombobox.Values.Where(value => value.Checked).Select(value => value.Value.ToString()).ToList();
        }

        private void ApplyExpandCollapseState(Dictionary<string, bool> expandCollapseState, string instrumentName, int lastScrollPosition)
        {
            // Groups are rebuilt and updates processed first, so the saved expansion is matched
            // against the new group rows by name.
            this.PositionStore.RebuildGroups(null);
            this.PositionStore.SortRowsAsync(null);
            this.PositionStore.ProcessUpdates();
            ApplyExpandCollapseState(expandCollapseState);
            // Selection comes after expansion because SetSelectedItemBySymbol picks only visible
            // rows, and a collapsed group hides its rows.
            SetSelectedItemBySymbol(instrumentName);
            this.PositionStore.ScrollToPosition(lastScrollPosition);
            this.PositionStore.RequestRepaint();
        }

        private void ApplyExpandCollapseState(Dictionary<string, bool> expandCollapseState)
        {
            // Groups missing from the saved state, such as newly appeared ones, keep their default
            // expansion.
            if (expandCollapseState == null || expandCollapseState.Count == 0) return;
            for (int i = 0; i < this.PositionStore.Rows.Count; i++)
            {
                var row = this.PositionStore.Rows[i] as GroupRow;
                bool expand;
                if (row != null && expandCollapseState.TryGetValue(row.GroupName, out expand))
                {
                    if (expand)
                        this.PositionStore.Rows[i].Expand();
                    else
                        this.PositionStore.Rows[i].Collapse();
                }
            }
        }

        private void SetSelectedItemBySymbol(string instrumentName)
        {
            if (instrumentName == null) return;
            foreach (TableRow item in this.PositionStore.Rows)
            {
                var con = item.Item as MostTradedItem;
                // Only the first visible row with a matching symbol is selected.
                if (con != null && instrumentName.Equals(con.Data.GetSymbol()) && item.Visible)
                {
                    this.PositionStore.SelectItem(item);
                    return;
                }
            }
        }

        /// <summary>
        /// Only stores the message; RecalculateTotal applies it later. Messages of any other type
        /// are ignored.
        /// </summary>
        public void ProcessMessage(App.Alerts.AlgorithmBaseMessage message)
        {
            var mostTradedMessage = message as MostTradedMessage;
            if (mostTradedMessage != null)
            {
                lock (_orderLock)
                {
                    _updates = mostTradedMessage;
                    _msgPending = true;
                }
            }
        }

        private void AlgorithmComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The old id is unsubscribed before _lastAlgorithm changes, and the new one is
            // subscribed afterwards; the table is emptied at once until the next message arrives.
            UnregisterChangeListenerAlgorithm();

            this.PositionStore.ResetRows();
            if (algorithmComboBox.SelectedIndex != -1)
            {
                _lastAlgorithm = ComboBoxHelper.GetSelectedValue<long>(algorithmComboBox);
                _algorithmChanged = true;
            }
            else
            {
                _lastAlgorithm = -1;
            }

            RegisterChangeListenerAlgorithm();
        }

        private void ExchangesCombobox_SelectionChanged(object sender, EventArgs e)
        {
            // The lock keeps the rebuild from reading _orderList and _lastTopOrders while
            // RecalculateTotal replaces them. It cannot deadlock with PopulateExchangeList, which
            // releases the lock before invoking onto the UI thread.
            lock (_orderLock)
            {
                ApplyMostTradedData();
            }
        }

        private void PanelChangerMouseUp(object sender, EventArgs e)
        {
            var ts = sender as ToolStripMenuItem;
            if (ts != null)
            {
                // The Tag set in InitializeToolbarElements names the panel type to open.
                PanelManager.RouteOpenPanel(ts.Tag.ToString(), this, EventArgs.Empty);
            }
        }
    }
}
