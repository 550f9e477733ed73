/*
 * Shows the assets held by the chosen accounts in a table, with one row per account and asset, and
 * opens sell orders from that table. Account updates from the core are queued by OnAccountUpdated.
 * A thread-pool timer drains that queue, and populate also drains it on a background task right
 * after clearing the table. Both drains hold _updateLock, and every scan or change of the table
 * rows holds _lock. Each drained account goes through AddOrUpdateRows, which drops rows for assets
 * the account no longer lists and refreshes or adds the rest. A row double-click, the sell button
 * column and the per-exchange context-menu items all lead to SellAssetForSellExchange, which picks
 * an instrument, resolves an allowed route and opens order entry.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using LoadState = FormActivation.PanelState;

namespace App.Panels
{
    [Controls2.ScreenNameAttribute("AllPricePanel")]
    public class AssetsPanel : ApplicationPanelBase
    {
        /// <summary>
        /// Loading overlay laid over the table while populate runs; built in jbInit after the table
        /// exists, and disposed in destroy.
        /// </summary>
        private Overlays.LoadingOverlay waitIndicator;
        /// <summary>
        /// Localized texts filled by Localize: the caption populate shows on the overlay, and the
        /// reasons CanSellAsset returns when selling is blocked.
        /// </summary>
        private string _waitText;
        private string _lockByExchangeReason;
        private string _noAssetsSelectedReason;
        private string _moreThanOneAssetIsSelectedReason;
        /// <summary>
        /// Top bar that holds the account selector; _createContextMenu and the ShowToolBar setter
        /// decide its visibility.
        /// </summary>
        private Panel hotkeysPanel;
        private AccountSelection.UserSelector accountLinkingEditor;
        /// <summary>
        /// Read-only state seen by the last RecalculateTotal. It starts as null, so the first
        /// comparison always differs and every row is restyled once.
        /// </summary>
        private bool? _currentRealOnlyMode;
        /// <summary>
        /// Account name read from saved settings by callBack; UpdateAccountFromSetting applies it
        /// once and then clears it.
        /// </summary>
        private string _accountNames;
        /// <summary>
        /// Sell button images loaded by ThemeChanged; ColorBlockRow uses the first two for an
        /// active button and the third for both states of an inactive one.
        /// </summary>
        private Bitmap sellBtnImg;
        private Bitmap selBtnImgHover;
        private Bitmap sellBtnImgNotActive;
        /// <summary>
        /// Accounts waiting to have their rows rebuilt. The same account may be queued several
        /// times, and each copy is processed.
        /// </summary>
        private BlockingCollection<Account> _acccountsToUpdateQueue;
        /// <summary>
        /// Fires on thread-pool threads, so its callback runs off the UI thread and may overlap
        /// populate's task.
        /// </summary>
        private System.Threading.Timer _updateTimer;
        /// <summary>
        /// Held by whichever code is draining the account queue, either the timer or populate's
        /// task.
        /// </summary>
        private object _updateLock;
        /// <summary>
        /// True while a drain runs, so a timer tick can skip without trying the lock.
        /// </summary>
        private bool _isUpdating;
        /// <summary>The account selector bar is allowed (a multi-account user): only then does ShowToolBar toggle it.</summary>
        private bool showHideMenu;
        /// <summary>
        /// Guards every scan and change of PositionStore.Rows done by this panel's row methods.
        /// </summary>
        private object _lock;
        private IContainer components;

        /// <summary>
        /// Makes the rows of one account match its asset list. For example, if the account lists A,
        /// B and C, the cache finds only A and B, and the table already has rows for A and C: C's
        /// row is removed, A's row is refreshed, and a row for B is added if the account has data
        /// info for B.
        /// </summary>
        protected virtual void AddOrUpdateRows(Account account)
        {
            if (account == null)
                return;

            var assets = new List<Asset>();

            // Names that the data cache cannot resolve are skipped, so their rows are removed in
            // the pass below.
            if (account.AssetSharesNames != null)
            {
                foreach (var an in account.AssetSharesNames)
                {
                    var asset = global::Charting.UserSession.Current.DCache.FindAssetByName(an);

                    if (asset != null)
                    {
                        assets.Add(asset);
                    }
                }
            }

            lock (_lock)
            {
                // Walks from the end so that, if RemoveRow takes the row out of Rows, the indexes
                // still to be visited do not shift.
                for (int i = PositionStore.Rows.Count - 1; i >= 0; --i)
                {
                    var assetsItem = PositionStore.Rows[i].Item as MarketDepth.AssetItem;

                    // Only rows of this account are touched; rows of other accounts stay as they
                    // are.
                    if (assetsItem != null && assetsItem.Account == account)
                    {
                        if (!assets.Contains(assetsItem.Asset))
                        {
                            PositionStore.RemoveRow(assetsItem.ItemId);
                        }
                    }
                }
            }

            foreach (var asset in assets)
            {
                // An asset that is listed but has no data info on the account is neither added nor
                // refreshed, and any existing row for it stays as it is.
                if (account.GetAssetDataInfoByName(asset.Name) != null)
                {
                    // The lock is taken per asset, not around the loop, so other row work can run
                    // between assets.
                    lock (_lock)
                    {
                        bool finded = false;

                        for (int i = 0; i < PositionStore.Rows.Count; ++i)
                        {
                            var assetsItem = PositionStore.Rows[i].Item as MarketDepth.AssetItem;

                            if (assetsItem != null && assetsItem.Account == account && assetsItem.Asset == asset)
                            {
                                // Re-reads the asset data, then signals the table that the row
                                // changed.
                                assetsItem.RefreshAssetData();
                                assetsItem.fireUpdate();

                                finded = true;
                                break;
                            }
                        }

                        if (!finded)
                        {
                            // A new row is styled at once, because rows are otherwise restyled
                            // only on theme, language, mode or asset changes.
                            var newItem = PositionStore.GetOrCreateRow(new MarketDepth.AssetItem(account, asset));
                            ColorBlockRow(newItem);
                        }
                    }
                }
            }
        }

        public override string PanelHeader
        {
            get { return global::Charting.Localization2.Translate("panel.assets"); }
        }

        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }

            set
            {
                // When the selector bar is not allowed, the base value is left unchanged and the
                // bar keeps the visibility _createContextMenu gave it.
                if (showHideMenu)
                {
                    hotkeysPanel.Visible = base.ShowToolBar = value;
                }

                // Re-attaches the search control with the bar when the toolbar is shown, or with
                // no bar when it is hidden.
                SetUpSearchControl(null, ShowToolBar ? hotkeysPanel : null, false);
            }
        }

        public AssetsPanel(global::Charting.AppContext application) : base(application)
        {
            // The queue and both locks are created before anything else and the timer is created
            // last, so no tick can see them unset.
            _acccountsToUpdateQueue = new BlockingCollection<Account>();
            _updateLock = new object();
            _lock = new object();
            InitializeComponent();

            this.StartPosition = FormStartPosition.Manual;

            this.ChildCreating = true;
            this.Creating = true;
            // jbInit has to run before Localize and ThemeChanged, because both touch the selector,
            // the overlay and the table rows it creates.
            jbInit();

            UpdatePanelName();

            Localize();

            ThemeChanged();

            SetSizeLimited(794, 350);
            PositionOnOwner();
            _updateTimer = new System.Threading.Timer(OnUpdateTimer);
            // The first tick comes after 100 ms, then every 200 ms.
            _updateTimer.Change(100, 200);
            HelpTopic = "assetsPanel.helpIndex";
        }

        private void _miChangeLot_Click(object sender, EventArgs eventArgs)
        {
            // The tag holds "Exchange:" followed by the exchange name, and the prefix is stripped.
            // A tag of "Exchange:X" gives "X"; the plain sell item's tag "Exchange:" gives an
            // empty string, which makes the row's own instrument be used.
            SellAssetForSellExchange((PositionStore.SelectedTableRows[0]?.Item as MarketDepth.AssetItem), (sender as ToolStripMenuItem).Tag.ToString().Replace("Exchange:", string.Empty));
        }

        private void AvuiSelect_CollectionChanged(QuickTableControls.QuickTable table, QuickTableControls.TableRow row)
        {
            // A double-click passes no exchange, so the row's own instrument is used when it has
            // one.
            SellAssetForSellExchange((row?.Item as MarketDepth.AssetItem));
        }

        /// <summary>
        /// Opens a sell order entry for the row's asset. Without an exchange, and when the row has
        /// an instrument, that instrument is used. Otherwise the asset's instruments trading on
        /// sellExchange are ordered by display name and the first one is taken. The chosen
        /// instrument is then swapped for the cache entry with the same tradable id and route, and
        /// the route is resolved against the account. The quantity is the available amount divided
        /// by the lot size: 300 available with a lot of 100 gives 3.
        /// </summary>
        private void SellAssetForSellExchange(MarketDepth.AssetItem assetsItem, string sellExchange = null)
        {
            if (assetsItem == null)
                return;

            var instruments = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentsByAsset(assetsItem.Asset?.Name);
            var instument = string.IsNullOrEmpty(sellExchange) && assetsItem.Instrument != null
                                        ? assetsItem.Instrument
                                        : instruments.Where(i => i.TradingExchange == sellExchange).OrderBy(i => i.DisplayName).FirstOrDefault();

            if (instument != null)
            {
                // Only numeric tradable ids are looked up again; the lookup can return null, and
                // then nothing opens.
                if (long.TryParse(instument.TradableId, out long tradableId))
                    instument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByIds(tradableId, instument.RouteId);
            }

            if (instument == null)
                return;

            var assetInfo = assetsItem.Account.GetAssetDataInfoByName(assetsItem.Asset.Name);

            int lotSize = instument != null ? instument.LotSize : 1;

            AccessControl.OpenOrderEntry(this, new OrderEntryRequest
            {
                Account = assetsItem.Account,
                Side = 10001,
                Instrument = ResolveAllowedRoute(instument, assetsItem.Account),
                ProductType = ProductType.Delivery,
                QuantityToIncrement = assetInfo.GetAvailableAmount() / lotSize,
                IsAssetSale = true
            });
        }

        /// <summary>
        /// Returns the instrument unchanged when it has no tradable routes or its current route is
        /// tradable. Otherwise it walks the route ids in order and takes the first one that the
        /// account's route cache knows and the account allows. It then returns the instrument with
        /// that route's id from the account's instrument cache. If no route qualifies, or the
        /// tradable id is not numeric, the original instrument comes back.
        /// </summary>
        private global::Trading.Orders.IInstrument ResolveAllowedRoute(global::Trading.Orders.IInstrument instrument, Account acc)
        {
            if (instrument == null || instrument.TradableRoutes == null || instrument.TradableRoutes.Count == 0 || instrument.RouteIsTradable)
                return instrument;

            if (!string.IsNullOrEmpty(instrument.TradableId) && long.TryParse(instrument.TradableId, out long tradableId))
            {
                foreach (int rid in instrument.TradableRoutes)
                {
                    // With no DataCache on the account this yields null, and the loop moves on to
                    // the next route.
                    var route = acc.DataCache?.GetCore().GetRouteCache().FindRouteById(rid);
                    if (route != null && acc.IsRouteAllowed(route.Name))
                    {
                        instrument = acc.DataCache?.GetCore().GetInstrumentCache().GetInstrumentByIds(tradableId, route.RouteId);
                        return instrument;
                    }
                }
            }

            return instrument;
        }

        /// <summary>
        /// Any change of the selected accounts reloads the whole table.
        /// </summary>
        private void OnAccountEditorSelectedAccountsChanged(object sender, EventArgs eventArgs)
        {
            populate();
        }

        /// <summary>
        /// Handles selection changes. It acts only when exactly one row is selected and holds an
        /// asset item. The row's instrument is sent to linked symbol panels, and its account is
        /// sent to linked account panels when the action gate is off.
        /// </summary>
        private void _assetsDataGrid_Click(object sender, EventArgs eventArgs)
        {
            var selectedRows = PositionStore.SelectedTableRows;
            if (selectedRows.Count != 1)
                return;

            var assetsItem = selectedRows[0].Item as MarketDepth.AssetItem;
            if (assetsItem == null)
                return;

            var description = assetsItem?.Instrument?.InstrumentDescription;
            if (description != null)
                SymbolLinking_Out(description);

            if (!Instruments2.ActionGate.IsEnabled())
            {
                var account = assetsItem.Account;
                if (account != null)
                    AccountLinking_Out(account.ToList());
            }
        }

        private void OnTradeUpdated(TradeHistory.DataCache2 sender, global::Trading.Orders.TradeExecution trade)
        {
            // Any trade marks every item for refresh, since a trade can change holdings of any
            // row.
            PositionStore?.UpdateAllItems(true);
        }

        /// <summary>
        /// Re-reads and restyles every row of the changed asset, across all accounts.
        /// </summary>
        private void OnAssetUpdated(TradeHistory.DataCache2 sender, Asset asset)
        {
            if (PositionStore == null)
                return;

            lock (_lock)
            {
                foreach (var row in PositionStore.Rows)
                {
                    var assetsItem = row.Item as MarketDepth.AssetItem;
                    if (assetsItem != null && assetsItem.Asset == asset)
                    {
                        row.updateItem(assetsItem);
                        ColorBlockRow(row);
                    }
                }
            }
        }

        private void OnAccountUpdated(TradeHistory.DataCache2 sender, Account acc)
        {
            // Only accounts currently shown are queued: all accounts when the all-accounts item is
            // selected, otherwise the selected ones. The rows change later, when the queue is
            // drained.
            if (Account.IsAllLookupAccount(accountLinkingEditor.SelectedAccounts) || accountLinkingEditor.SelectedAccounts.Contains(acc))
            {
                _acccountsToUpdateQueue.TryAdd(acc);
            }
        }

        public override void UpdateTotal()
        {
            // Marking rows dirty makes the next ProcessUpdates repaint them along with the totals.
            PositionStore.MarkAllRowsDirty();
            base.UpdateTotal();
        }

        /// <summary>
        /// The main window's item timer: the rows marked changed (by an account's or a quote's update, or the
        /// totals tick) take their values again.
        /// </summary>
        public override void UpdateItems()
        {
            PositionStore?.ProcessUpdates();
        }

        private void OnUpdateTimer(object state)
        {
            // A tick that arrives while a drain is still running (its own or populate's) skips its
            // turn rather than starting a second drain.
            if (!_isUpdating && System.Threading.Monitor.TryEnter(_updateLock))
            {
                try
                {
                    ProcessAccountsQueue();
                }
                finally
                {
                    System.Threading.Monitor.Exit(_updateLock);
                }
            }
        }

        /// <summary>
        /// Drains until the queue is empty, so accounts added during the drain are handled in the
        /// same run. Callers hold _updateLock. An exception ends the drain silently, and the
        /// accounts still queued wait for the next tick.
        /// </summary>
        private void ProcessAccountsQueue()
        {
            try
            {
                _isUpdating = true;

                while (_acccountsToUpdateQueue.TryTake(out Account account))
                {
                    updateAccountAssetInfo(account);
                }
            }
            catch
            {
            }
            finally
            {
                _isUpdating = false;
            }
        }

        public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
        {
            // Accounts arriving from a linked panel replace the selector's selection.
            if (accountLinkingEditor != null)
                accountLinkingEditor.SelectedAccounts = accounts;
        }

        /// <summary>
        /// Rebuilds the sell items each time the menu is prepared. All items tagged "Exchange:" are
        /// removed first, including the plain sell item. When selling is allowed, one "sell on"
        /// item is added per sell exchange. Otherwise a single plain sell item is added, and
        /// ApplyValidation is given the blocking result.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();

            var exchangeItems = PopupMenu.Items.OfType<ToolStripMenuItem>()
                .Where(i => i.Tag != null && i.Tag.ToString().StartsWith("Exchange:"))
                .ToList();

            foreach (var item in exchangeItems)
            {
                // A new delegate built from the same method and target compares equal, so this
                // removes the handler added earlier.
                item.Click -= new EventHandler(_miChangeLot_Click);
                PopupMenu.Items.Remove(item);
            }

            var canSell = CanSellAsset();

            if (canSell.IsAllowed)
            {
                // An allowed result means exactly one row is selected and it holds an asset item,
                // so index 0 and the cast are valid.
                var assetsItem = PositionStore.SelectedTableRows[0].Item as MarketDepth.AssetItem;

                // Reversing before inserting at index 0 keeps the list order at the top. For
                // exchanges A, B, B is inserted first and then A, giving A, B.
                foreach (string exchange in Enumerable.Reverse(assetsItem.Asset.SellExchanges))
                {
                    var exchangeItem = new ToolStripMenuItem
                    {
                        Text = global::Charting.Localization2.Translate("panel.Assets.Menu.SellAssetOn") + " " + exchange,
                        Tag = "Exchange:" + exchange
                    };
                    exchangeItem.Click += new EventHandler(_miChangeLot_Click);
                    PopupMenu.Items.Insert(0, exchangeItem);
                }
            }
            else
            {
                var sellItem = new ToolStripMenuItem
                {
                    Text = global::Charting.Localization2.Translate("panel.Assets.Menu.SellAsset"),
                    Tag = "Exchange:"
                };
                Core2.MenuHelper.ApplyValidation(sellItem, canSell, null);
                PopupMenu.Items.Insert(0, sellItem);
            }
        }

        /// <summary>
        /// The table must exist before the overlay that attaches to it. The selector bar must exist
        /// before _createContextMenu sets its visibility.
        /// </summary>
        public override void jbInit()
        {
            _createTableComponents();
            waitIndicator = new Overlays.LoadingOverlay(PositionStore);
            _createSearchControls();
            _createContextMenu();
            AddHotkeys();
        }

        public override string ToString()
        {
            return "ASSETS_PANEL";
        }

        public override void destroy()
        {
            // The timer is stopped and disposed before anything else, so no later tick drains the
            // queue during teardown.
            if (_updateTimer != null)
            {
                _updateTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                _updateTimer.Dispose();
                _updateTimer = null;
            }

            if (PositionStore != null)
            {
                PositionStore.AfterEditItem -= new QuickTableControls.QuickTable.AfterEditHandler(_assetsDataGrid_AfterEditItem);
            }

            if (waitIndicator != null)
            {
                waitIndicator?.Dispose();
                waitIndicator = null;
            }

            base.destroy();
            accountLinkingEditor.UserChanged -= new EventHandler(OnAccountEditorSelectedAccountsChanged);
        }

        /// <summary>
        /// Reapplies the selector bar visibility and the saved account. All rows are then restyled
        /// and marked dirty.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();
            _createContextMenu();
            UpdateAccountFromSetting();
            ColorBlockAllRows(true);
        }

        public override List<Account> GetLinkingAccount()
        {
            return GetAccount()?.ToList();
        }

        public override Account GetAccount()
        {
            if (PositionStore == null)
                return null;

            // Only the first selected row counts; with no selection, or a row that is not an asset
            // item, the result is null.
            var assetsItem = PositionStore.SelectedTableRows.Count < 1 ? null : PositionStore.SelectedTableRows[0].Item as MarketDepth.AssetItem;
            return assetsItem?.Account;
        }

        public override global::Trading.Orders.IInstrument getInstrument()
        {
            if (PositionStore == null) return null;

            var assetsItem = PositionStore.SelectedTableRows.Count < 1 ? null : PositionStore.SelectedTableRows[0].Item as MarketDepth.AssetItem;

            return assetsItem?.Instrument;
        }

        /// <summary>
        /// Rows are only loaded when the panel is loaded and the session is connected. When this
        /// fails, drained accounts are dropped without changing the table.
        /// </summary>
        private bool populateAccountInfo()
        {
            if (m_panelMode != LoadState.Loaded)
                return false;

            if (!global::Charting.UserSession.Current.IsConnected)
                return false;

            return true;
        }

        private void updateAccountAssetInfo(Account account)
        {
            if (!populateAccountInfo()) return;

            try
            {
                AddOrUpdateRows(account);
            }
            catch (Exception x)
            {
                // The error is logged and swallowed, so one failing account does not stop the rest
                // of the drain.
                Utils.Log("AssetPanel", $"UpdateAccountAssetInfo::{x.Message}", RssManagement.EventCategory.Error);
            }
        }

        /// <summary>
        /// Fill Table with user assets data
        /// </summary>
        public override void populate()
        {
            base.populate();

            if (!populateAccountInfo()) return;

            // Switches the table into live updating before the rows are rebuilt.
            PositionStore.IsLiveUpdating = true;

            // The account list is captured on the calling thread before the task starts.
            var accountsList = SelectedAccounts();
            Task.Factory.StartNew(() =>
            {
                // The caption is passed as a delegate, so the overlay reads the text current when
                // it asks for it.
                waitIndicator.ShowLoading(() => _waitText);

                // This lock serializes concurrent populate runs. The table is reset before the
                // accounts are queued, and then the queue is drained on this task instead of
                // waiting for the timer.
                lock (_updateLock)
                {
                    PositionStore.ResetRows();

                    accountsList.ForEach(x => _acccountsToUpdateQueue.TryAdd(x));
                    ProcessAccountsQueue();
                }

                // Hidden only after the whole drain has finished.
                waitIndicator.HideLoading();
            });
        }

        public virtual List<Account> SelectedAccounts()
        {
            if (accountLinkingEditor == null)
                return new List<Account>();

            // The all-accounts item stands for the account cache's filtered accounts; otherwise
            // the selector's own selection is returned.
            return Account.IsAllLookupAccount(accountLinkingEditor.SelectedAccounts) ? global::Charting.UserSession.Current.GetAccountCache().GetFilteredAccounts(false, true, false)
                                                                    : accountLinkingEditor?.SelectedAccounts;
        }

        /// <summary>
        /// Should be called when Theme was changed.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // Bitmaps are reloaded before ColorBlockAllRows, so restyled sell cells pick up the
            // new images.
            sellBtnImg = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.13x13_order_add.png", false);
            selBtnImgHover = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.13x13_order_add_hover.png", false);
            sellBtnImgNotActive = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.13x13_order_add_not_active.png", false);

            if (waitIndicator != null)
                waitIndicator.ApplyTheme();
            ColorBlockAllRows();
        }

        /// <summary>
        /// Localize controls texts.
        /// </summary>
        public override void Localize()
        {
            base.Localize();

            _lockByExchangeReason = global::Charting.Localization2.Translate("panel.Assets.QuickTable.Column.SellAsset.lockByExchange");
            _waitText = global::Charting.Localization2.Translate("panel.Assets.LoadingAssets");
            _noAssetsSelectedReason = global::Charting.Localization2.Translate("IsAllowedResponceReason.NoAssetsSelected");
            _moreThanOneAssetIsSelectedReason = global::Charting.Localization2.Translate("IsAllowedResponceReason.MoreThanOneAssetIsSelected");

            accountLinkingEditor?.RefreshTooltip();
            // Tooltips are translated inside ColorBlockRow, so restyling after the texts change
            // applies the new language.
            ColorBlockAllRows();
        }

        public override void RecalculateTotal()
        {
            base.RecalculateTotal();

            bool isReadOnlyMode = Utils.IsReadOnlyMode;

            // Rows are restyled and repainted only when the read-only mode changes, since the sell
            // button's state depends on it.
            if (isReadOnlyMode != _currentRealOnlyMode)
            {
                ColorBlockAllRows(true);
            }

            _currentRealOnlyMode = Utils.IsReadOnlyMode;
        }

        private void _createTableComponents()
        {
            PositionStore = new QuickTableControls.QuickTable();

            // Binding an empty asset item defines the table's columns.
            PositionStore.BindTable(new MarketDepth.AssetItem(null, null), this);

            PositionStore.Dock = DockStyle.Fill;
            Controls.Add(PositionStore);

            PositionStore.AllowSorting = true;
            PositionStore.AllowColumnReorder = true;
            PositionStore.FixedColumns = 0;
            PositionStore.AllowMultiSelect = false;
            PositionStore.ShowGridLines = true;
            PositionStore.AllowEditing = false;
            PositionStore.AllowTotal = true;

            PositionStore.SelectionChanged += new EventHandler(_assetsDataGrid_Click);
            PositionStore.RowDoubleClicked += new QuickTableControls.GridRowEventHandler(AvuiSelect_CollectionChanged);

            PositionStore.AfterButtonItem += new QuickTableControls.QuickTable.AfterButtonHandler(_assetsDataGrid_AfterButtonItem);
            PositionStore.PopupMenu = PopupMenu;
            PositionStore.AmountText = new QuickTableControls.QuickTable.AmountTextHandler(SetAmountText);

            // The display indexes place column 14, the exchange choice, between column 10 and
            // column 11, the sell button. The visible order ends 10, 14, 11, 12, 13.
            PositionStore.tableColumns[0].DisplayIndex = 10;
            PositionStore.tableColumns[1].DisplayIndex = 20;
            PositionStore.tableColumns[2].DisplayIndex = 30;
            PositionStore.tableColumns[3].DisplayIndex = 40;
            PositionStore.tableColumns[4].DisplayIndex = 50;
            PositionStore.tableColumns[5].DisplayIndex = 60;
            PositionStore.tableColumns[6].DisplayIndex = 70;
            PositionStore.tableColumns[7].DisplayIndex = 80;
            PositionStore.tableColumns[8].DisplayIndex = 90;
            PositionStore.tableColumns[9].DisplayIndex = 100;
            PositionStore.tableColumns[10].DisplayIndex = 110;
            PositionStore.tableColumns[14].DisplayIndex = 120;
            PositionStore.tableColumns[11].DisplayIndex = 130;
            PositionStore.tableColumns[12].DisplayIndex = 140;
            PositionStore.tableColumns[13].DisplayIndex = 150;

            PositionStore.SortColumns();

            // Clicks in this column reach _assetsDataGrid_AfterButtonItem.
            PositionStore.tableColumns[11].IsButtonColumn = true;

            PositionStore.AfterEditItem += new QuickTableControls.QuickTable.AfterEditHandler(_assetsDataGrid_AfterEditItem);
        }

        private void _assetsDataGrid_AfterEditItem(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            // A value that is not a string stores null, which leaves selling blocked for that row.
            if (index == 14)
            {
                // Set the selected exchange to the asset item
                var assetsItem = item as MarketDepth.AssetItem;
                if (assetsItem != null)
                    assetsItem.ExchangeName = value as string;
            }
        }

        private void _assetsDataGrid_AfterButtonItem(ITableItem tableItem, int index)
        {
            // Column 11 is the sell button; in read-only mode a click does nothing. The row's
            // chosen exchange picks the instrument.
            if (index == 11 && tableItem is MarketDepth.AssetItem)
            {
                if (Utils.IsReadOnlyMode)
                    return;

                var assetsItem = tableItem as MarketDepth.AssetItem;
                SellAssetForSellExchange(assetsItem, assetsItem.ExchangeName);
            }

            // Runs after any button click, whatever the column.
            PositionStore?.ProcessUpdates();
        }

        private void AddHotkeys()
        {
            BuildPopupMenu(true);
            // The separator sits above the hotkey items, and preparePopup inserts the sell items
            // above it.
            PopupMenu.Items.Insert(0, new ToolStripSeparator());
            ProcessHotkeysMenu();
        }

        private void _createSearchControls()
        {
            hotkeysPanel = new Panel { Dock = DockStyle.Top, Size = new Size(224, 26) };

            accountLinkingEditor = new AccountSelection.UserSelector(global::Charting.UserSession.Current) { Dock = DockStyle.Fill };
            accountLinkingEditor.PopulateUsers(Utils.CurrentUserName, true);
            // Starts on the all-accounts item, so the first populate covers every filtered
            // account.
            accountLinkingEditor.SelectedAccounts = AccountLookup.AccountLookup2.AllAccountItem.ToList();
            accountLinkingEditor.UserChanged += new EventHandler(OnAccountEditorSelectedAccountsChanged);
            accountLinkingEditor.RefreshTooltip();
            hotkeysPanel.Controls.Add(accountLinkingEditor);

            Controls.Add(hotkeysPanel);
            InitializeSearchControl(null, hotkeysPanel);
        }

        private void _createContextMenu()
        {
            // The bar is shown only when FeatureToggles is set and the user has several accounts.
            hotkeysPanel.Visible = showHideMenu = FeatureToggles != null && global::Charting.UserSession.Current.GetAccountCache().HasMultipleAccounts();
        }

        /// <summary>
        /// Checks run in order and the first failure wins: password lock, read-only mode, no
        /// selection, several rows, then no chosen exchange. The first two reasons are enum names;
        /// the others are the localized texts set in Localize.
        /// </summary>
        private TradeHistory.TradeAccessResult CanSellAsset()
        {
            if (Utils.IsEnabled)
            {
                return TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.LockTradingByPassword.ToString());
            }

            if (Utils.IsReadOnlyMode)
            {
                return TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.ReadOnlyMode.ToString());
            }

            if (PositionStore.SelectedTableRows.Count == 0)
            {
                return TradeHistory.TradeAccessResult.Create(_noAssetsSelectedReason);
            }

            if (PositionStore.SelectedTableRows.Count > 1)
            {
                return TradeHistory.TradeAccessResult.Create(_moreThanOneAssetIsSelectedReason);
            }

            var ai = PositionStore.SelectedTableRows[0].Item as MarketDepth.AssetItem;

            // A selected row with no chosen exchange, or whose item is not an AssetItem, blocks
            // selling.
            if (ai == null || string.IsNullOrEmpty(ai.ExchangeName))
            {
                return TradeHistory.TradeAccessResult.Create(_lockByExchangeReason);
            }

            return TradeHistory.TradeAccessResult.CreateAllowed();
        }

        public override void UpdateSettings(bool showLots)
        {
            // showLots is not used; every item is refreshed.
            PositionStore?.UpdateAllItems(false);
        }

        private void ColorBlockAllRows(bool refreshTable = false)
        {
            if (PositionStore == null)
                return;

            foreach (var i in PositionStore.Rows)
            {
                ColorBlockRow(i);
            }

            // Marking rows dirty repaints them; without it only the cell styles change.
            if (refreshTable)
                PositionStore.MarkAllRowsDirty();
        }

        private void ColorBlockRow(QuickTableControls.TableRow row)
        {
            try
            {
                // Returns quietly for rows that are not asset items. Any exception below is
                // swallowed, which can leave the row only partly styled.
                if (PositionStore == null || !(row?.Item is MarketDepth.AssetItem))
                    return;

                for (int columnIndex = 0; columnIndex < PositionStore.tableColumns.Count; ++columnIndex)
                {
                    ColorBlockRow(row, columnIndex);
                }
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Only column 11 and column 14 get a style; for every other column this returns without
        /// changes.
        /// </summary>
        private void ColorBlockRow(QuickTableControls.TableRow row, int columnIndex)
        {
            QuickTableControls.CellStyle cellParams = null;

            switch (columnIndex)
            {
                case 11:    // Sell Cell
                    var moreMsg = "";
                    // The button is active only when trading is not password-locked, the mode is
                    // not read-only and the row has a chosen exchange. Each case picks its own
                    // tooltip key.
                    var isButtonActive = false;

                    if (Utils.IsEnabled)
                    {
                        moreMsg = "IsAllowedResponceReason.LockTradingByPassword";
                    }
                    else if (Utils.IsReadOnlyMode)
                    {
                        moreMsg = "IsAllowedResponceReason.LockTrading";
                    }
                    else
                    {
                        var _asset = row.Item as MarketDepth.AssetItem;
                        if (_asset != null && string.IsNullOrEmpty(_asset.ExchangeName))
                        {
                            moreMsg = "panel.Assets.QuickTable.Column.SellAsset.lockByExchange";
                        }
                        else
                        {
                            isButtonActive = true;
                            moreMsg = "panel.Assets.QuickTable.Column.SellAsset.cellsTooltip";
                        }
                    }

                    cellParams = new QuickTableControls.CellStyle()
                    {
                        Kind = 174,
                        Image = isButtonActive ? sellBtnImg : sellBtnImgNotActive,
                        HoverImage = isButtonActive ? selBtnImgHover : sellBtnImgNotActive
                    };

                    row.Cells[columnIndex, true].TooltipText = global::Charting.Localization2.Translate(moreMsg);
                    break;
                case 14:    // Exchange Cell
                    cellParams = new QuickTableControls.CellStyle();
                    cellParams.Kind = 27;

                    var assetItem = row.Item as MarketDepth.AssetItem;
                    // The exchange dropdown offers the asset's sell exchanges.
                    if (assetItem != null)
                        cellParams.Items = assetItem.Asset.SellExchanges;

                    break;
            }

            if (cellParams == null)
                return;

            // Both styled cells get IsEnabled set to false and the new style.
            row.Cells[columnIndex, true].IsEnabled = false;
            row.Cells[columnIndex, true].Style = cellParams;
        }

        protected override void OnConnectToCore()
        {
            // Listeners are attached only when FeatureToggles is set, matching the same check in
            // OnDisconnectFromCore.
            if (FeatureToggles != null)
            {
                global::Charting.UserSession.Current.GetTradingCache().AddTradeListener(new Core2.TradeEventHandler(OnTradeUpdated));
                global::Charting.UserSession.Current.AddAssetListener(new Core2.AssetEventHandler(OnAssetUpdated));
                global::Charting.UserSession.Current.GetAccountCache().AddAccountUpdated(new AccountManager.AccountUpdatedHandler(OnAccountUpdated));
            }

            base.OnConnectToCore();
        }

        protected override void OnDisconnectFromCore()
        {
            if (FeatureToggles != null)
            {
                // Fresh delegates of the same methods remove the ones added in OnConnectToCore.
                global::Charting.UserSession.Current.GetTradingCache().RemoveTradeListener(new Core2.TradeEventHandler(OnTradeUpdated));
                global::Charting.UserSession.Current.RemoveAssetListener(new Core2.AssetEventHandler(OnAssetUpdated));
                global::Charting.UserSession.Current.GetAccountCache().RemoveAccountUpdated(new AccountManager.AccountUpdatedHandler(OnAccountUpdated));
            }

            base.OnDisconnectFromCore();
        }

        #region Accounting link

        public override ArrayList Properties
        {
            get
            {
                var arrProps = base.Properties;

                // Saves the selected account names under a hidden "accountName" property, which
                // callBack reads back.
                if (accountLinkingEditor != null)
                    arrProps.Add(new PropertyItem("accountName", Account.GetAccountsNames(accountLinkingEditor.SelectedAccounts), 3, "property.hidden"));

                return arrProps;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            var accountNameProperty =
                PropertyItem.Find(properties, "accountName");
            // Only a string value is taken; it is applied straight away through
            // UpdateAccountFromSetting.
            if (accountNameProperty?.Value is string)
            {
                _accountNames = (string)accountNameProperty.Value;
                UpdateAccountFromSetting();
            }
        }

        private void UpdateAccountFromSetting()
        {
            if (accountLinkingEditor == null)
                return;

            // The default selection is applied first. A saved account name found in the cache then
            // overrides it, and the name is cleared either way, so it applies only once.
            accountLinkingEditor.ApplyDefaultSelection(false);

            if (_accountNames != null)
            {
                var acc = global::Charting.UserSession.Current.GetAccountCache().FindAccount(_accountNames);
                if (acc != null)
                    accountLinkingEditor.SelectedAccounts = acc.ToList();

                _accountNames = null;
            }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            this.Text = "AssetsPanel";
        }
        #endregion
    }
}
