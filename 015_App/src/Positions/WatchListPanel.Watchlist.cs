/*
 * Shows a watchlist: a QuickTable of WatchlistItem rows, fed by a list selector control, the
 * lookup dialog, typed keys, the clipboard and drag-drop. Each of these adds rows through
 * LookupInstruments. That method runs on a background task under a cancellation token, matches
 * items against rows already shown, applies the workspace's row throttle limit, and then saves
 * through the selector control. Settings restored in callBack are held in
 * _savedSymbolsBeforeSettingUp until populate merges them into the selected list. A selection
 * change only stamps lastwlclick, and the periodic UpdateItems turns it into outgoing symbol
 * linking. destroy cancels pending work and removes the handlers hooked up during construction.
 */
using Accounts;
using AccountLookup;
using AccountSelection;
using App.Panels;
using Bindings2;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.util;
using CommonLib.ExternalLinks;
using Controls2;
using Core2;
using Data2;
using FavoritesModel;
using FormActivation;
using Instruments2;
using OrderEntry2;
using Progress2;
using QuickTableControls;
using Resources;
using RssManagement;
using Screens;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using TableEnums;
using LorbeVik.Cache.Instruments;
using TableRow = QuickTableControls.TableRow;
using GroupRow = QuickTableControls.GroupRow;

using ColumnKind = WatchlistColumns.ColumnKind;
using InstrumentSortType = SymbolOptions.SymbolOptions2;
using LookupMode = AccountLookup.SymbolLookupMode;
using LookupFilter = AccountLookup.InstrumentDataProvider;
using FavoriteTypeEnum = ugsB.FavoriteListType;

namespace Positions
{
    using OrderParameters = Instruments2.OrderParameters;
    // The rule check the watchlist calls as Rules.isAllowedRule (a namespace of that name would hide it at the file's top).
    using Rules = com.TalnoNor.Trading.cache.AccountRules;
    [ScreenName("WatchListPanel")]
    public partial class WatchlistPanel : ApplicationPanelBase
    {
        /// <summary>
        /// Computed once, when the class loads: true when at least one of the two order columns is
        /// not hidden by localization. RecalculateTotal reads it to decide whether rows refresh
        /// their order limits.
        /// </summary>
        private static bool useOrderColumns = !Localizer.IsHidden("panel.watchlist.Order") || !Localizer.IsHidden("panel.watchlist.MarketOrder");

        /// <summary>
        /// Static and shared by every watchlist panel. Its setter raises the static
        /// externalLinkChanged event, which each panel hooks to OeActiveStateChanged, so one
        /// assignment refreshes the columns of all open panels.
        /// </summary>
        public static ITChartAdvancedExternalLink ExternalLink
        {
            get { return externalLink; }
            internal set
            {
                externalLink = value;
                externalLinkChanged?.Invoke();
            }
        }

        /// <summary>
        /// The order matters. The table is created before the list control and the menu, because
        /// InitMenu and the selected-symbols delegate both use PositionStore.
        /// </summary>
        public WatchlistPanel(Charting.AppContext app, bool isSatelite) : base(app, isSatelite)
        {
            // -1 means no selection change is waiting to be linked out; see UpdateItems.
            lastwlclick = -1;
            progressLitener = new ProgressOverlay(this);
            IsSymbolInfoEnabled = true;
            viewMode = PanelViewMode.Default;
            InitWatchlistControl();
            SetSizeLimited(410, 450);
            PositionOnOwner();
            HelpTopic = "watchlistPanel.helpIndex";
            // Subscribes to instrument updates from the session cache; destroy removes the same
            // handler, otherwise the cache would keep this panel alive.
            global::Charting.UserSession.Current.GetInstrumentCache().addInstrumentUpdatedEventHandler(TradableDone);
            InitializeWatchlistListCtrl();
            // Runs after InitializeWatchlistListCtrl so the search control is attached to an
            // existing list control.
            InitializeSearchControl(null, _watchlistListCtrl);
            InitMenu();
            supportsLinking = true;
            supportsSaving = true;
            supportsAccountLinking = true;
            UpdatePanelName();
        }

        #region menu impl

        public override List<ActionInfo> GetActions { get => actions; }

        /// <summary>
        /// Builds the popup menu. Tags on the first items hold their localization keys. Tags on the
        /// show-panel items hold the route key that ShowPanel_Click passes to PanelManager. An item
        /// whose key is hidden by Localizer is never created and its field stays null, which is why
        /// preparePopup checks each field.
        /// </summary>
        private void InitMenu()
        {
            var mi = new ToolStripMenuItem(Charting.Localization2.Translate("panel.watchlist.menu.AddSymbol"));
            mi.Tag = "panel.watchlist.menu.AddSymbol";
            mi.Click += (obj, e) => AddInstrumentsButtonClick();
            PopupMenu.Items.Add(mi);
            AddSymbolInfoMenu(PopupMenu.Items);

            mi = new ToolStripMenuItem(Charting.Localization2.Translate("panel.watchlist.menu.RemoveInstrument"));
            mi.Tag = "panel.watchlist.menu.RemoveInstrument";
            mi.Click += RemoveSelectedItems;
            PopupMenu.Items.Add(mi);
            mi.MergeIndex = 34;
            removeInstrumentMenuButton = mi;


            clearAllButton = new ToolStripMenuItem(Charting.Localization2.Translate("panel.watchlist.menu.clearAll"));
            clearAllButton.Tag = "panel.watchlist.menu.clearAll";
            clearAllButton.Click += clearAll_Click;
            PopupMenu.Items.Add(clearAllButton);
            PopupMenu.Items.Add(new ToolStripSeparator());
            instrumentListsMenuButton = new ToolStripMenuItem(Charting.Localization2.Translate("panel.watchlist.menu.InstrumentLists"));
            instrumentListsMenuButton.Tag = "panel.watchlist.menu.InstrumentLists";
            PopupMenu.Items.Add(instrumentListsMenuButton);
            PopupMenu.Items.Add(new ToolStripSeparator());

            //Chart
            if (!Localizer.IsHidden("panel.watchlist.showChartMI"))
            {
                showChartPanel = new ToolStripMenuItem(Charting.Localization2.Translate("panel.watchlist.showChartMI"));
                showChartPanel.Tag = "CHARTPANEL";
                showChartPanel.Click += ShowPanel_Click;
                PopupMenu.Items.Add(showChartPanel);
            }
            //MD
            if (!Localizer.IsHidden("panel.watchlist.showMDMI"))
            {
                showMarketDepthPanel = new ToolStripMenuItem(Charting.Localization2.Translate("panel.watchlist.showMDMI"));
                showMarketDepthPanel.Tag = "LEVEL2PANEL";
                showMarketDepthPanel.Click += ShowPanel_Click;
                PopupMenu.Items.Add(showMarketDepthPanel);
            }
            //TS
            if (!Localizer.IsHidden("panel.watchlist.showTSMI"))
            {
                showTradesPanel = new ToolStripMenuItem(Charting.Localization2.Translate("panel.watchlist.showTSMI"));
                showTradesPanel.Tag = "TRADESPANEL";
                showTradesPanel.Click += ShowPanel_Click;
                PopupMenu.Items.Add(showTradesPanel);
            }
            //OE
            if (!Localizer.IsHidden("panel.watchlist.showOEMI"))
            {
                showOrderEntryPanel = new ToolStripMenuItem(Charting.Localization2.Translate("panel.watchlist.showOEMI"));
                showOrderEntryPanel.Tag = "NAME_ADVANCED_ORDER_ENTRY_PANEL";
                showOrderEntryPanel.Click += ShowPanel_Click;
                PopupMenu.Items.Add(showOrderEntryPanel);
            }

            PopupMenu.Items.Add(new ToolStripSeparator());
            var b = new ToolStripMenuItem(Charting.Localization2.Translate("panel.watchlist.menu.ViewInstrument"));
            b.Click += new EventHandler(OnViewInstrumentReport);
            b.Tag = "subscr.popup.viewInstrumentReport";
            PopupMenu.Items.Add(b);
            // Visibility is decided once, here. The report item shows only when a data cache
            // exists and its report manager knows the contract specification report key.
            b.Visible = global::Charting.UserSession.Current.DCache != null && global::Charting.UserSession.Current.DCache.GetReportManager().FindReportByKey("_REPORTKEY_Contract Specification Report") != null;
            b.MergeIndex = 36;
            viewInstrumentReportMI = b;


            // IsAddMenuNew is true in this class; derived panels can override it to change how the
            // menu is built.
            BuildPopupMenu(IsAddMenuNew());

            ProcessHotkeysMenu();
        }

        /// <summary>
        /// Creates the list selector control and gives it a delegate for reading the table.
        /// </summary>
        protected virtual void InitializeWatchlistListCtrl()
        {
            _watchlistListCtrl = new SymbolBasketOrderList();
            // Despite its name, this returns an InstrumentItem for every WatchlistItem row in
            // table order, not only the selected ones. Group rows fail the as-cast and are
            // skipped. A missing table gives an empty list.
            _watchlistListCtrl.GetSelectedSymbols = () =>
            {
                var list = new List<InstrumentItem>();
                if (PositionStore == null)
                {
                    return list;
                }
                // Group expansion is saved before the rows are read.
                PositionStore.SaveGroupExpansion();
                WatchlistItem row;
                for (int i = 0; i < PositionStore.Rows.Count; i++)
                {
                    row = PositionStore.Rows[i].Item as WatchlistItem;
                    if (row != null)
                    {
                        list.Add(new InstrumentItem(row.Description, row.Comment));
                    }
                }
                return list;
            };
            _watchlistListCtrl.AddButtonClick += AddInstrumentsButtonClick;
            _watchlistListCtrl.SelectedNameListChanged += ctrl_OnSelectListItem;
            this.Controls.Add(_watchlistListCtrl);
        }

        /// <summary>
        /// Detaches both handlers, disposes the list control and sets the field to null. Later
        /// callers such as SaveList, populate and FireEnableControlsEvent check for null before
        /// using it.
        /// </summary>
        private void SubscriptionsListCtrl()
        {
            if(_watchlistListCtrl == null)
            {
                return;
            }
            _watchlistListCtrl.AddButtonClick -= AddInstrumentsButtonClick;
            _watchlistListCtrl.SelectedNameListChanged -= ctrl_OnSelectListItem;
            _watchlistListCtrl.Dispose();
            _watchlistListCtrl = null;
        }

        /// <summary>
        /// Creates the table, binds it to a WatchlistItem built with null settings, and wires its
        /// keyboard, mouse, selection, removal, reorder and drop events to the handlers below.
        /// </summary>
        private void InitWatchlistControl()
        {
            PositionStore = new QuickTable();
            PositionStore.BindTable(new WatchlistItem((SessionSettings)null), this);
            // externalLinkChanged is static, so this subscription ties the panel to class-level
            // state until DestroyWatchlistControl removes it.
            externalLinkChanged += OeActiveStateChanged;
            PositionStore.EnableDragDrop = true;
            PositionStore.AllowRowDrag = true;
            PositionStore.Dock = DockStyle.Fill;
            PositionStore.KeyPress += WatchlistControl_KeyPress;
            PositionStore.KeyDown += WatchlistControl_KeyDown;
            PositionStore.PreviewKeyDown += wl_PreviewKeyDown;
            PositionStore.SelectionChanged += WatchlistControl_CellContentChanged;
            PositionStore.MouseDoubleClick += WatchlistControl_MouseDoubleClick;
            PositionStore.RemoveSelectedItem += WatchlistControl_CellClick;
            PositionStore.RowsReordered += WatchlistControl_SuperGridRowsResorted;

            PositionStore.showSymbolsColumn = true;
            // 13 is also the default that SetXmlSettings puts back when the saved sort index is
            // -1.
            PositionStore.SortColumnIndex = 13;
            PositionStore.showDisplayAmounts = false;
            PositionStore.StopMouseMove = true;
            PositionStore.AllowTotal = false;
            PositionStore.DraggableTypes.Add(typeof(WatchlistItem));
            PositionStore.ItemDropped += WatchlistControl_SymbolsDropped;
            PositionStore.MoveColumn(PositionStore.tableColumns[13], PositionStore.tableColumns[3], true);
            // The display name column is editable; clicks on it open the comment editor in
            // ItChartAdvancedLinkSetClicked.
            PositionStore.tableColumns[(int)ColumnKind.DISPLAY_NAME].IsEditable = true;
            var oeButton = PositionStore.tableColumns[(int)ColumnKind.OE_BUTTON];
            // The three button columns start hidden and can be hidden by the user.
            oeButton.ShowOnStart = false;
            oeButton.CanBeHidden = true;
            var marketOrder = PositionStore.tableColumns[(int)ColumnKind.MARKET_ORDER];
            marketOrder.ShowOnStart = false;
            marketOrder.CanBeHidden = true;
            var chartAdvanced = PositionStore.tableColumns[(int)ColumnKind.ITCHART_ADVANCED_SET_OPTION];
            chartAdvanced.CanBeHidden = true;
            chartAdvanced.ShowOnStart = false;
            var csotl = PositionStore.tableColumns[(int)ColumnKind.COMMODITY_SPEC_OVERRIDE_TOTAL_LIMIT];
            csotl.DisplayIndex = 12;
            var csol = PositionStore.tableColumns[(int)ColumnKind.COMMODITY_SPEC_OVERRIDE_LIMIT];
            csol.DisplayIndex = 10;
            var bsobs = PositionStore.tableColumns[(int)ColumnKind.BAND_SPOT_OVERRIDE];
            bsobs.DisplayIndex = 5;

            // Runs after the display index changes above.
            PositionStore.SortColumns();

            ColumnFilter cv = new ColumnFilter(true);
            PositionStore.tableColumns[(int)ColumnKind.SYMBOL].CellHandler = cv;
            // Clicks on button and editable cells arrive with the column index, which
            // ItChartAdvancedLinkSetClicked switches on.
            PositionStore.AfterButtonItem += ItChartAdvancedLinkSetClicked;

            PositionStore.CollectUpdateColumns();
            this.Controls.Add(PositionStore);
            PositionStore.PopupMenu = PopupMenu;
            PositionStore.AmountText = SetAmountText;
        }

        /// <summary>
        /// Removes the table handlers and the static externalLinkChanged subscription; it does
        /// nothing when the table is already null.
        /// </summary>
        private void DestroyWatchlistControl()
        {
            if (PositionStore == null)
            {
                return;
            }
            PositionStore.KeyPress -= WatchlistControl_KeyPress;
            PositionStore.KeyDown -= WatchlistControl_KeyDown;
            PositionStore.PreviewKeyDown -= wl_PreviewKeyDown;
            PositionStore.MouseDoubleClick -= WatchlistControl_MouseDoubleClick;
            PositionStore.ItemDropped -= WatchlistControl_SymbolsDropped;
            PositionStore.RemoveSelectedItem -= WatchlistControl_CellClick;
            PositionStore.RowsReordered -= WatchlistControl_SuperGridRowsResorted;
            externalLinkChanged -= OeActiveStateChanged;
        }

        /// <summary>
        /// A row reorder writes the new order back through SaveList.
        /// </summary>
        private void WatchlistControl_SuperGridRowsResorted(object sender, EventArgs e)
        {
            SaveList();
        }

        /// <summary>
        /// Opens the instrument add screen for a typed letter or digit, seeded with that character.
        /// When the feature toggle is on, upper-case characters are left alone, as the comment
        /// below notes.
        /// </summary>
        void WatchlistControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            // hk upper case
            // ignore hotkeys pressing
            if (char.IsLetterOrDigit(e.KeyChar) && !(FeatureToggles.IsEnabled() && char.IsUpper(e.KeyChar)))
            {
                // Gives the screen rectangle of the panel when it has a parent, and its own bounds
                // otherwise.
                Rectangle r = (this.Parent != null ? this.Parent.RectangleToScreen(this.Bounds) : this.Bounds);
                InstrumentAddScreen.TryShowForKeyPress(e.KeyChar, new Screens.InstrumentAddScreenParameter(e.KeyChar, r, AddFromSearchResults, AddInstrumentsButtonClick));
            }
        }

        /// <summary>
        /// Adds the instruments picked on the add screen with exact description matching (Symbol),
        /// as a non-populating add, so the list is saved afterward. Focus then returns to the
        /// panel.
        /// </summary>
        public void AddFromSearchResults()
        {
            LookupInstruments(InstrumentAddScreen.Instance.SelectedInstruments.Select(x => new InstrumentItem(x)).ToList(), false, SearchInstrumentType.Symbol);
            Focus();
        }

        /// <summary>
        /// Ctrl+C copies only when Control is the sole modifier. Delete queues removal of the
        /// selection.
        /// </summary>
        void WatchlistControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.C && e.Modifiers == Keys.Control)
                CopySymbolsToClipboard();
            if (e.KeyCode == Keys.Delete)
                RemoveSelectedItems(null, null);
        }

        /// <summary>
        ///  Copys Symbol List to Clipbard
        /// </summary>
        public void CopySymbolsToClipboard()
        {
            // One DisplayName per line, each followed by a newline. Rows without an instrument are
            // skipped.
            StringBuilder list = new StringBuilder();
            foreach (TableRow tr in PositionStore.SelectedTableRows)
            {
                WatchlistItem row = tr.Item as WatchlistItem;
                if (row == null || row.Instrument == null)
                    continue;
                list.Append(row.Instrument.DisplayName);
                list.Append(Environment.NewLine);
            }
            // Clipboard.SetText throws on an empty string, so nothing is placed on the clipboard
            // when no names were collected.
            if (list.Length > 0)
                Clipboard.SetText(list.ToString(), TextDataFormat.UnicodeText);
        }


        /// <summary>
        /// e.Control is true whenever Control is held, so Ctrl+Shift+V also pastes.
        /// </summary>
        void wl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.V)
                PasteSymbolsFromClipboard();
        }

        /// <summary>
        /// Gets Symbols from Clipboard and Adds Symbols to the watchlist
        /// </summary>  
        public void PasteSymbolsFromClipboard()
        {
            try
            {
                string symbolsString = Clipboard.GetText();
                if (string.IsNullOrEmpty(symbolsString))
                    return;

                // Splits on ';' and on Environment.NewLine, dropping empty pieces; for example
                // "AAA;BBB" plus a newline plus "CCC" gives three symbols.
                string[] symbols = symbolsString.Split(new string[] { ";", Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                List<InstrumentItem> instruments = new List<InstrumentItem>();

                foreach (string symbol in symbols)
                {
                    // Each piece becomes a description of unknown type that carries only the name.
                    InstrumentDescription desc = InstrumentDescription.CreateInstrumentDescription(InstrumentTypeEnum.UNKNOWN, "", symbol, "", 0);
                    instruments.Add(new InstrumentItem(desc));
                }

                if (instruments.Count > 0)
                    LookupInstruments(instruments, false, SearchInstrumentType.Filter);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Finds an existing row for a description. Filter compares the row instrument's
        /// DisplayName with description.InstrumentName by ordinal string equality, which is
        /// null-safe. Symbol uses the == operator of InstrumentDescription. Every other search
        /// type, including None, never matches, so those items always go to GetOrCreateRow.
        /// </summary>
        private TableRow GetSelectedSymbol(InstrumentDescription description, SearchInstrumentType searchType)
        {
            if (PositionStore == null || description == null)
                return null;
            return PositionStore.Rows.FirstOrDefault(row =>
            {
                WatchlistItem handler = row.Item as WatchlistItem;
                if (handler == null || handler.Description == null)
                {
                    return false;
                }
                switch (searchType)
                {
                    case SearchInstrumentType.Filter:
                        return string.Equals(handler.Instrument?.DisplayName, description.InstrumentName);
                    case SearchInstrumentType.Symbol:
                        return handler.Description == description;
                }
                return false;
            });
        }

        /// <summary>
        /// Sets the default, hover and disabled images of the order-entry, market-order and
        /// chart-link button cells from the current theme. Group rows are skipped. ThemeChanged
        /// runs it again so the images follow the theme.
        /// </summary>
        private void SetContentDecorator(TableRow row)
        {
            var resource = AppContext2.Instance.ThemeColors;
            if (row != null && !(row is GroupRow))
            {
                var oeButtonStyle = row.Cells[(int)ColumnKind.OE_BUTTON, true].Style;
                oeButtonStyle.Image = resource.GetBitmap("common_icons.oe_button_default.png", App.Runtime.ScaleMode.Normal);
                oeButtonStyle.HoverImage = resource.GetBitmap("common_icons.oe_button_hover.png", App.Runtime.ScaleMode.Normal);
                oeButtonStyle.CellDecoratorDisabledImageDefault = resource.GetBitmap("common_icons.oe_button_disabled_default.png", App.Runtime.ScaleMode.Normal);
                oeButtonStyle.CellDecoratorDisabledImageHover = resource.GetBitmap("common_icons.oe_button_disabled_hover.png", App.Runtime.ScaleMode.Normal);
                var marketOrderIcon = row.Cells[(int)ColumnKind.MARKET_ORDER, true].Style;
                marketOrderIcon.Image = resource.GetBitmap("common_icons.market_button_default.png", App.Runtime.ScaleMode.Normal);
                marketOrderIcon.HoverImage = resource.GetBitmap("common_icons.market_button_hover.png", App.Runtime.ScaleMode.Normal);
                marketOrderIcon.CellDecoratorDisabledImageDefault = resource.GetBitmap("common_icons.market_button_disabled_default.png", App.Runtime.ScaleMode.Normal);
                marketOrderIcon.CellDecoratorDisabledImageHover = resource.GetBitmap("common_icons.market_button_disabled_hover.png", App.Runtime.ScaleMode.Normal);
                var itChartAdvancedSetButton = row.Cells[(int)ColumnKind.ITCHART_ADVANCED_SET_OPTION, true].Style;
                itChartAdvancedSetButton.Image = resource.GetBitmap("common_icons.it_chart_advanced_button_default.png", App.Runtime.ScaleMode.Normal);
                itChartAdvancedSetButton.HoverImage = resource.GetBitmap("common_icons.it_chart_advanced_button_hover.png", App.Runtime.ScaleMode.Normal);
            }
        }

        /// <summary>
        /// Hook for derived panels; the value goes to BuildPopupMenu.
        /// </summary>
        protected virtual bool IsAddMenuNew()
        {
            return true;
        }

        #endregion

        #region cellclick

        /// <summary>
        /// Handles clicks on button and editable cells by column index. Columns not listed here are
        /// ignored.
        /// </summary>
        void ItChartAdvancedLinkSetClicked(ITableItem item, int index)
        {
            WatchlistItem row = item as WatchlistItem;
            if (row == null) return;

            switch ((ColumnKind)index)
            {
                case ColumnKind.DISPLAY_NAME:
                    // The row is refreshed, saved and repainted only when the edited comment
                    // differs from the current one.
                    string newName = InstrumentCommentForm.EditComment(row.Comment);
                    if (newName != row.Comment)
                    {
                        row.Comment = newName;
                        row.Row.RefreshColumns(item);
                        SaveList();
                        PositionStore.RequestRepaint();
                    }
                    break;

                case ColumnKind.OE_BUTTON:
                    OpenOrderEntryPanel(row, OrderType.LOCAL_ORDER_TYPE_LIMIT);
                    break;

                case ColumnKind.MARKET_ORDER:
                    OpenOrderEntryPanel(row, OrderType.LOCAL_ORDER_TYPE_MARKET);
                    break;

                case ColumnKind.ITCHART_ADVANCED_SET_OPTION:
                    // ExternalLink is static, so this sets the tradable id on the link object
                    // shared by all watchlist panels before dispatching it.
                    ExternalLink.TradableId = row.Description.GetCorrectTradableId();
                    ActionRegistry.ActionDispatcher.Execute("EXTERNAL_LINK", ExternalLink);
                    break;
            }
        }

        /// <summary>
        /// Opens order entry on the screen that shows this panel. When the result is an
        /// AdvancedOrderEntryPanel, it applies the requested order type and that type's default
        /// time in force for the row's instrument; any other result is left unchanged.
        /// </summary>
        private void OpenOrderEntryPanel(WatchlistItem row, OrderType orderType)
        {
            if (row == null) return;
            var oePanel = (AccessControl.Instance.OpenOrderEntry(true, true, false, Screen.FromControl(this), row.Instrument?.InstrumentDescription, false) as AdvancedOrderEntryPanel)?.OrderEntryControl;
            if (oePanel != null)
            {
                OrderParameters applyOrderTypeParams = new OrderParameters();
                applyOrderTypeParams.SetOrderType((int)orderType);
                applyOrderTypeParams.SetTimeInForce(Utils.GetDefaultTif((int)orderType, row.Instrument));
                oePanel.ApplyParams(applyOrderTypeParams);
            }
        }

        #endregion 

        #region public

        public override string PanelHeader
        {
            get { return Charting.Localization2.Translate("panel.watchlist"); }
        }

        /// <summary>
        /// This string is the panel key: the drop handler passes it to the workspace sync check,
        /// and LookupInstruments uses the same literal for the throttle limit and the panel title.
        /// </summary>
        public override string ToString()
        {
            return "INFORMERPANEL";
        }

        /// <summary>
        /// Cancels any running lookup first, so the background task stops at its next token check.
        /// It then unhooks the table, disposes the list control, removes the cache handler and
        /// empties the borrowed submenu before the base teardown. The progress overlay is disposed
        /// last.
        /// </summary>
        public override void destroy()
        {
            requestResultInstruments?.Cancel();

            DestroyWatchlistControl();
            SubscriptionsListCtrl();
            global::Charting.UserSession.Current.GetInstrumentCache().removeInstrumentUpdatedEventHandler(TradableDone);
            instrumentListsMenuButton?.DropDownItems?.Clear();
            base.destroy();
            progressLitener?.Dispose();
            progressLitener = null;
        }

        /// <summary>
        /// Re-applies the button images to every row, then passes the theme change on to the list
        /// control.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (PositionStore?.Rows != null)
            {
                PositionStore.Rows.ForEach(row =>
                {
                    SetContentDecorator(row);
                });
            }
            _watchlistListCtrl?.ThemeChanged();
        }

        /// <summary>
        /// The flag makes the next RecalculateTotal mark all rows dirty without waiting for its
        /// call count.
        /// </summary>
        public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
        {
            base.AccountLinking_In(accounts, app);

            accountLinkIn = true;
        }

        /// <summary>
        /// Runs only in the Normal state. Without symbols restored from settings, or when the saved
        /// list name is not a known favorite, it only repopulates the list control and leaves
        /// _savedSymbolsBeforeSettingUp untouched. For a favorite that is not an
        /// equation-constituents list, the restored symbols not already in the favorite are saved
        /// into it once, and the field is cleared. Example: restored A, B, A, C against favorite B
        /// saves A and C.
        /// </summary>
        public override void populate()
        {
            if (state != PanelState.Normal)
                return;

            if (_watchlistListCtrl == null || _savedSymbolsBeforeSettingUp == null || _savedSymbolsBeforeSettingUp.Count == 0)
            {
                _watchlistListCtrl?.Repopulate();
                return;
            }
            if (!Charting.AppContext.Instance.GetSettings().GetFavorites().ContainsName(_watchlistListCtrl.SelectedListName))
            {
                _watchlistListCtrl.Repopulate();
                return;
            }
            var favoriteObject = Charting.AppContext.Instance.GetSettings().GetFavorites()[_watchlistListCtrl.SelectedListName];
            var favoriteTypeEnum = favoriteObject.ListType;
            if (favoriteTypeEnum != FavoriteTypeEnum.EQUATION_CONSTITUENTS)
            {
                var favoriteInstrumentItems = favoriteObject.Instruments;
                var filteredSymbols = GetFilteredSavedSymbols(_savedSymbolsBeforeSettingUp, favoriteInstrumentItems);
                _savedSymbolsBeforeSettingUp = null;
                SetSymbolsToWatchlistControl(filteredSymbols);
            }

            _watchlistListCtrl.Repopulate();
        }

        /// <summary>
        /// Keeps the first occurrence of each saved symbol that is not in the favorite, using
        /// List.Contains and therefore InstrumentItem equality, in the original order.
        /// </summary>
        private List<InstrumentItem> GetFilteredSavedSymbols(List<InstrumentItem> savedSymbols, List<InstrumentItem> favoriteInstrumentItems)
        {
            var filteredSavedSymbols = new List<InstrumentItem>();
            foreach (var savedSymbol in savedSymbols)
            {
                if (!filteredSavedSymbols.Contains(savedSymbol) && !favoriteInstrumentItems.Contains(savedSymbol))
                {
                    filteredSavedSymbols.Add(savedSymbol);
                }
            }
            return filteredSavedSymbols;
        }

        private void SetSymbolsToWatchlistControl(List<InstrumentItem> savedItems)
        {
            _watchlistListCtrl.SaveSymbols(savedItems);
        }

        /// <summary>
        /// The list control's visibility follows the toolbar, and the search control is attached to
        /// it only while the toolbar is shown. The getter is read after the base setter has run.
        /// </summary>
        public override bool ShowToolBar
        {
            set
            {
                base.ShowToolBar = value;
                if (_watchlistListCtrl != null)
                {
                    _watchlistListCtrl.Visible = value;
                }
                SetUpSearchControl(null, ShowToolBar ? _watchlistListCtrl : null, false);
            }
            get => base.ShowToolBar;
        }

        #endregion

        #region event handlers
        /// <summary>
        /// Reloads the table from the favorite named by SelectedListName2. The instruments are
        /// copied into a new list before they reach the background task. Populate mode with search
        /// type None resets the rows and adds every instrument.
        /// </summary>
        private void ctrl_OnSelectListItem()
        {
            LookupInstruments(new List<InstrumentItem>(Charting.AppContext.Instance.GetSettings().GetFavorites()[_watchlistListCtrl.SelectedListName2].Instruments), true, SearchInstrumentType.None);
        }

        /// <summary>
        /// Runs only when the workspace sync check passes for this panel. The dropped WatchlistItem
        /// arrives as the sender and is added with exact description matching.
        /// </summary>
        private void WatchlistControl_SymbolsDropped(object event_sender, EventArgs e)
        {
            if (!TalnoNor.Workspaces.WorkspaceManager.IsSyncViewOrCurrentApp(this.ToString(), PositionStore))
                return;

            if (!(event_sender is WatchlistItem row))
                return;

            LookupInstruments(new List<InstrumentItem>() { new InstrumentItem(row.Description) }, false, SearchInstrumentType.Symbol);
        }

        /// <summary>
        /// Rows are collected first and removed afterwards, because removing while indexing Rows
        /// would shift the indexes. Rows marked user-editable are kept, and groups are rebuilt
        /// once after the batch.
        /// </summary>
        private void clearAll_Click(object sender, EventArgs e)
        {
            List<WatchlistItem> rowHandlers = new List<WatchlistItem>();
            for (int i = 0; i < PositionStore.Rows.Count; i++)
            {
                if (PositionStore.Rows[i].Item is WatchlistItem row && !row.IsUserEditable)
                {
                    rowHandlers.Add(row);
                }
            }

            // Live updating is switched on around the batch of removals and the single group
            // rebuild, as in LookupInstruments.
            PositionStore.IsLiveUpdating = true;

            for (int i = 0; i < rowHandlers.Count; i++)
            {
                PositionStore.RemoveRow(rowHandlers[i].ItemId);
            }
            PositionStore.RebuildGroups(null);
            PositionStore.IsLiveUpdating = false;

            SaveList();
        }

        /// <summary>
        /// When the instrument cache reports an update, it removes every tradable-instrument row
        /// whose name equals the updated instrument's name. Rows are collected first and removed
        /// afterward. Nothing happens without a table or a connection, and any exception is
        /// swallowed.
        /// </summary>
        void TradableDone(InstrumentDescription s)
        {
            if (PositionStore == null)
            {
                return;
            }

            if (!global::Charting.UserSession.Current.IsConnected)
                return;

            try
            {
                var toDelete = new List<ITableItem>();
                for (int i = 0; i < PositionStore.Rows.Count; i++)
                {
                    var ivh = (WatchlistItem)PositionStore.Rows[i].Item;
                    if (ivh.Description.InstrumentType == InstrumentTypeEnum.TRADABLEINSTRUMENT && ivh.Description.InstrumentName == s.InstrumentName)
                    {
                        toDelete.Add(PositionStore.Rows[i].Item);
                    }
                }

                for (int i = 0; i < toDelete.Count; i++)
                {
                    PositionStore.RemoveRow(toDelete[i].ItemId);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Queues a contract specification report for the selected rows that have an instrument; an
        /// empty list is still queued. The foreach casts each selected item to WatchlistItem, and
        /// any exception is swallowed.
        /// </summary>
        public void OnViewInstrumentReport(object event_sender, EventArgs e)
        {
            try
            {
                List<IInstrument> list = new List<IInstrument>();
                foreach (WatchlistItem ivh in PositionStore.SelectedRows)
                {
                    if (ivh.Instrument != null)
                    {
                        list.Add(ivh.Instrument);
                    }
                }
                ReportPanel.QueueContractSpecReport(list);
            }
            catch { }
        }

        /// <summary>
        /// Runs before the popup shows. The first item is always enabled. Items that need a
        /// selection get an allowed result or a result carrying a message. Clear-all depends on the
        /// table having rows.
        /// </summary>
        public override void preparePopup()
        {
            try
            {
                base.preparePopup();
                PopupMenu.Items[0].Enabled = true;
                TradeHistory.TradeAccessResult selection = PositionStore.SelectedRows.Count > 0 ? TradeHistory.TradeAccessResult.CreateAllowed() : TradeHistory.TradeAccessResult.Create("Watchlist has no selected symbol");
                if (removeInstrumentMenuButton != null)
                {
                    MenuHelper.ApplyValidation(removeInstrumentMenuButton, selection, null);
                }
                if (viewInstrumentReportMI != null)
                {
                    MenuHelper.ApplyValidation(viewInstrumentReportMI, selection, null);
                }
                if (clearAllButton != null)
                {
                    MenuHelper.ApplyValidation(clearAllButton, PositionStore.Rows.Count > 0 ? TradeHistory.TradeAccessResult.CreateAllowed() : TradeHistory.TradeAccessResult.Create("Watchlist is empty"), null);
                }
                if (instrumentListsMenuButton != null)
                {
                    // The instrument-lists submenu is rebuilt from the list control's current
                    // items each time the menu opens. A null list control makes this throw, and
                    // the catch below logs it.
                    instrumentListsMenuButton.DropDownItems.Clear();
                    instrumentListsMenuButton.DropDownItems.AddRange(_watchlistListCtrl.DropDownItems.ToArray());
                }
                if (showChartPanel != null)
                {
                    MenuHelper.ApplyValidation(showChartPanel, selection, null);
                }
                if (showMarketDepthPanel != null)
                {
                    MenuHelper.ApplyValidation(showMarketDepthPanel, selection, null);
                }
                if (showTradesPanel != null)
                {
                    MenuHelper.ApplyValidation(showTradesPanel, selection, null);
                }
                if (showOrderEntryPanel != null)
                {
                    MenuHelper.ApplyValidation(showOrderEntryPanel, selection, null);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        private void ShowPanel_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem tsmi)
            {
                // The Tag holds the panel route key set in InitMenu.
                PanelManager.RouteOpenPanel(tsmi.Tag.ToString(), this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called periodically. A selection change only stamps lastwlclick. Once more than
        /// 1,000,000 ticks (0.1 s, at 100 ns a tick) of server time have passed, the first selected
        /// row's instrument is linked out and the stamp is cleared. Each selection change restamps,
        /// so a selection at T and an update at T+0.05 s do nothing, while an update at T+0.12 s
        /// links once.
        /// </summary>
        public override void UpdateItems()
        {
            try
            {
                if (lastwlclick != -1)
                {
                    if (Utils.ServerTime.Ticks - lastwlclick > 1000000L)
                    {
                        if (PositionStore.SelectedRows.Count > 0)
                        {
                            WatchlistItem wt = (WatchlistItem)PositionStore.SelectedRows[0];
                            if (wt != null && wt.Instrument != null)
                            {
                                SymbolLinking_Out(wt.Instrument?.InstrumentDescription);
                            }
                        }
                        lastwlclick = -1;
                    }
                }
                // The rows whose items told them of a change (a new quote) take their values
                // again; nothing else refreshes the table's changed rows.
                PositionStore.ProcessUpdates();
            }
            catch { }
        }

        /// <summary>
        /// After the base applies the setting, every item is updated again.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);

            if (PositionStore != null)
                PositionStore.UpdateAllItems(false);
        }

        /// <summary>
        /// With the open P&amp;L or OSPG column visible, rows are marked dirty on every second
        /// call: the first call raises waitTime to 1 and does nothing, the second raises it to 2,
        /// marks them and resets it to 0. Because &amp;&amp; binds tighter than ||, a pending
        /// account link marks them on any call. When useOrderColumns is set, order limits are
        /// refreshed on every call, and errors are swallowed.
        /// </summary>
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();

            QuickTable wc = PositionStore;
            if (wc == null)
            {
                return;
            }

            waitTime++;
            if (waitTime > 1 && (wc.tableColumns[(int)ColumnKind.OPEN_PNL].Visible || wc.tableColumns[(int)ColumnKind.OSPG].Visible) || accountLinkIn)
            {
                accountLinkIn = false;
                wc.MarkAllRowsDirty();
                waitTime = 0;
            }

            if (useOrderColumns)
            {
                try
                {
                    wc.Rows.ForEach(row =>
                    {
                        if (row.Item is WatchlistItem ivh)
                        {
                            ivh.RefreshOrderLimits();
                        }
                    });
                }
                catch { }
            }
        }

        /// <summary>
        /// Only records when the selection changed; UpdateItems does the linking later.
        /// </summary>
        private void WatchlistControl_CellContentChanged(object sender, EventArgs e)
        {
            lastwlclick = Utils.ServerTime.Ticks;
        }
        /// <summary>
        /// Runs on every ExternalLink assignment so the column parameters and the column menu
        /// reflect the new link.
        /// </summary>
        private void OeActiveStateChanged()
        {
            if(PositionStore != null)
            {
                PositionStore.ApplyColumnParams();
                PositionStore.RebuildColumnMenu();
            }
        }

        /// <summary>
        /// Only queues the removal. SaveList is not called here; the table's RemoveSelectedItem
        /// event is wired to WatchlistControl_CellClick, which saves.
        /// </summary>
        public void RemoveSelectedItems(object sender, EventArgs e)
        {
            PositionStore.QueueRemovals();
        }

        private void AddInstrumentsButtonClick()
        {
            // The lookup dialog is filtered by GetLookupInstrumentType and SkipInstrument, both
            // overridable. Picked instruments are added with exact description matching.
            List<InstrumentDescription> lst = AdvancedSymbolLookupDropDownForm.SelectInstruments(LookupFilter.Create(GetLookupInstrumentType(), SkipInstrument), this, true, null, false, true, LookupMode.Default);
            if (lst.Count > 0)
                LookupInstruments(lst.Select(x => new InstrumentItem(x)).ToList(), false, SearchInstrumentType.Symbol);
        }
        /// <summary>
        /// Filter hook for the lookup dialog; returning false here filters nothing.
        /// </summary>
        public virtual bool SkipInstrument(IInstrument instrument)
        {
            return false;
        }

        /// <summary>
        /// Returns the first selected row's instrument, or null when nothing is selected or that
        /// row has none.
        /// </summary>
        public override IInstrument getInstrument()
        {
            if (PositionStore.SelectedRows.Count > 0 && ((WatchlistItem)PositionStore.SelectedRows[0]).Instrument != null)
                return ((WatchlistItem)PositionStore.SelectedRows[0]).Instrument;
            return null;
        }

        /// <summary>
        /// Uses in derived classes
        /// </summary>
        protected virtual void SaveList()
        {
            // Persistence goes through the list control's FlushSelected, so nothing is saved once
            // the control is gone.
            if (_watchlistListCtrl == null)
                return;
            _watchlistListCtrl.FlushSelected();
        }

        #endregion

        #region XML settings

        /// <summary>
        /// Serialize  panel settings to Xml
        /// </summary>
        public override System.Collections.ArrayList Properties
        {
            get
            {
                // Adds the selected list name as a hidden property; callBack reads it back under
                // the same key.
                System.Collections.ArrayList list = base.Properties;

                try
                {
                    if (_watchlistListCtrl != null)
                        list.Add(new PropertyItem("SelectedNameList", (object)_watchlistListCtrl.SelectedListName, 3, "property.hidden"));
                }
                catch (Exception ex)
                {
                    Utils.LogError(ex.Message);
                }
                return list;
            }
        }

        public override void SetXmlSettings(XmlElement element)
        {
            base.SetXmlSettings(element);
            
            // Puts back the constructor's default sort index 13 when the loaded settings leave it
            // at -1.
            PositionStore.SortColumnIndex = PositionStore.SortColumnIndex == -1 ? 13 : PositionStore.SortColumnIndex;
        }

        /// <summary>
        /// Restores the selected list name when the stored value is not empty. It then reads the
        /// "symbols" property, first as a serialized item list and, when that returns null, as a
        /// plain symbol list.
        /// </summary>
        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);
            PropertyItem temp;

            if ((temp = PropertyItem.Find(properties, "SelectedNameList")) != null)
            {
                if (!string.IsNullOrEmpty(temp.Value.ToString()))
                    _watchlistListCtrl.SelectedListName = temp.Value.ToString();
            }
            if ((temp = PropertyItem.Find(properties, "symbols")) != null)
            {
                List<InstrumentItem> restoredInstrumentItems = InstrumentItem.DeserializeInstrumentItemsList(temp.Value.ToString());
                if (restoredInstrumentItems == null)
                {
                    restoredInstrumentItems = CachedInstrument.ParseSymbolList(temp.Value.ToString()).Select(x => new InstrumentItem(x)).ToList();
                }

                // Drops items whose expiry is set and is not after the start of the day before the
                // server date. With server date D, an item expiring exactly at D-1 00:00 is
                // dropped and one expiring at D-1 12:00 is kept. The rest wait for populate.
                _savedSymbolsBeforeSettingUp = restoredInstrumentItems.Where(i => !i.InstrumentDescription.Expire.HasValue || i.InstrumentDescription.Expire > Utils.ServerTime.Date.AddDays(-1).Ticks).ToList();
            }
        }

        #endregion

        #region context menu event handlers

        /// <summary>
        /// A double-click on a row opens order entry for its instrument, but only when the row has
        /// one and the FUNCTION_TRADES rule allows it. With the feature toggle on, the new panel
        /// also gets this panel's accounts and link color. A double-click in the new-row area opens
        /// the lookup dialog instead.
        /// </summary>
        private void WatchlistControl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                HitTestInfo2 hit = PositionStore.HitTest(new Point(e.X, e.Y)); // double click  

                if (hit.RowIndex > -1)
                {
                    WatchlistItem ivh = PositionStore.Rows[hit.RowIndex].Item as WatchlistItem;
                    if (ivh == null || ivh.Instrument == null || !Rules.isAllowedRule("FUNCTION_TRADES", null))
                        return;

                    ApplicationPanelBase panel = AccessControl.Instance.OpenOrderEntry(true, true, false, Screen.FromControl(this), ivh.Instrument?.InstrumentDescription, false);

                    if (panel == null || !FeatureToggles.IsEnabled())
                        return;
                    // ApplyAccountLinking receives the linked accounts as found, possibly none.
                    // The selected trading account is added afterward as a fallback, and only
                    // AccountLinking_In sees it.
                    var accounts = GetAccount()?.ToList() ?? new List<Account>();
                    panel.ApplyAccountLinking(accounts);

                    if (accounts.Count == 0)
                    {
                        var account = global::Charting.UserSession.Current.GetAccountsStorage().GetSelectedAccount(Utils.TradingAccountFilter);
                        if (account != null)
                        {
                            accounts.Add(account);
                        }
                    }
                    panel.SetLinkColor(linkColor);
                    if (accounts.Count > 0)
                    {
                        panel.AccountLinking_In(accounts, null);
                    }
                }
                else
                    if (hit.Area == HitArea.NEW_ROW)
                    AddInstrumentsButtonClick();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }

        }

        /// <summary>
        /// Wired to the table's RemoveSelectedItem event, so removals are saved.
        /// </summary>
        private void WatchlistControl_CellClick(object sender, EventArgs e)
        {
            SaveList();
        }

        #endregion

        public override void Localize()
        {
            base.Localize();
            if (_watchlistListCtrl != null)
            {
                _watchlistListCtrl.Localize();
            }
            // The progress overlay reads this text through a lambda, so a later localization
            // change is picked up the next time it is shown.
            requestingInstr = Charting.Localization2.Translate("NonFixedList.Loading symbols");
        }

        /// <summary>
        /// Used for new rows only. It gives the order-entry, market-order, chart-link and
        /// display-name cells a fresh style of kind 174 with enabled set, then marks each of those
        /// cells IsEnabled false. SetContentDecorator must run afterward, because the fresh styles
        /// replace any images set earlier.
        /// </summary>
        private void ProcessInstrumentUpdateEvent(TableRow row)
        {
            if (PositionStore == null || row == null)
            {
                return;
            }

            for (int i = 0; i < PositionStore.tableColumns.Count; i++)
            {
                CellStyle state = null;
                switch ((ColumnKind)i)
                {
                    case ColumnKind.OE_BUTTON:
                        state = new CellStyle();
                        state.Kind = 174;
                        state.enabled = true;
                        break;

                    case ColumnKind.MARKET_ORDER:
                        state = new CellStyle();
                        state.Kind = 174;
                        state.enabled = true;
                        break;

                    case ColumnKind.ITCHART_ADVANCED_SET_OPTION:
                        state = new CellStyle();
                        state.Kind = 174;
                        state.enabled = true;
                        break;
                    case ColumnKind.DISPLAY_NAME:
                        state = new CellStyle();
                        state.Kind = 174;
                        state.enabled = true;
                        break;
                }

                if (state != null)
                {
                    row.Cells[i, true].Style = state;
                    row.Cells[i, true].IsEnabled = false;
                }
            }

            SetContentDecorator(row);
        }

        /// <summary>
        /// Called from the background task; it disables the popup menu, shows the progress overlay
        /// and disables the list control.
        /// </summary>
        private void BeginLoading()
        {
            SetEnableButtonsButtonEvent(false);
            progressLitener?.Show(() => requestingInstr);
            FireEnableControlsEvent(false);
        }

        private void EndLoading()
        {
            SetEnableButtonsButtonEvent(true);
            progressLitener?.Hide();
            FireEnableControlsEvent(true);
        }

        /// <summary>
        /// Sets the list control's Enabled flag on the UI thread; Invoke blocks the calling thread
        /// until the UI thread has done it.
        /// </summary>
        private void FireEnableControlsEvent(bool fire)
        {
            if (_watchlistListCtrl == null)
                return;
            Control control = ComboBoxHelper.UiThreadControl;
            if (control.InvokeRequired)
            {
                control.Invoke(new MethodInvoker(delegate
                {
                    _watchlistListCtrl.Enabled = fire;
                }));
            }
            else
                _watchlistListCtrl.Enabled = fire;
        }

        /// <summary>
        /// Sets the popup menu's IsShown and Enabled to the same value, on the UI thread when
        /// called from another thread.
        /// </summary>
        private void SetEnableButtonsButtonEvent(bool visible)
        {
            if (PopupMenu == null)
                return;
            Control control = ComboBoxHelper.UiThreadControl;
            if (control.InvokeRequired)
            {
                control.Invoke(new MethodInvoker(delegate
                {
                    PopupMenu.IsShown = PopupMenu.Enabled = visible;
                }));
            }
            else
                PopupMenu.IsShown = PopupMenu.Enabled = visible;
        }

        /// <summary>
        /// Instrument type filter for the lookup dialog; derived panels can override it.
        /// </summary>
        protected virtual InstrumentSortType GetLookupInstrumentType()
        {
            return InstrumentSortType.STOCK;
        }

        /// <summary>
        /// Runs only when the populated-row marker, which LookupInstruments puts back to its
        /// earlier value, is not -1. It then re-applies the column state and rebuilds the groups.
        /// </summary>
        private void MoveToPopulatePosition()
        {
            if (PositionStore != null && PositionStore.currentPopulatedTableRow != -1)
            {
                PositionStore.ReapplyColumnState();
                PositionStore.RebuildGroups(null);
            }
        }

        /// <summary>
        /// Adds instruments list to watchlist
        /// </summary>
        /// <param name="instrumentItems"></param>
        /// <param name="isPopulate">Is populating from pre-existing items or lookups</param>
        /// <param name="searchInstrumentType"></param>
        protected void LookupInstruments(List<InstrumentItem> instrumentItems, bool isPopulate,
            SearchInstrumentType searchInstrumentType)
        {
            // Without a connection nothing is added and no loading state is entered.
            if (!global::Charting.UserSession.Current.IsConnected)
            {
                return;
            }

            //Prevents the repopulation in background panel when login.
            if (!IsOnActiveWorkspace() && TradeHistory.TradeAllowance.AllowLoadOnDemand())
            {
                return;
            }

            // A new call cancels the previous run, which stops at its next token check. The token
            // is also passed to Task.Run, so a run cancelled before it starts never executes.
            requestResultInstruments?.Cancel();
            requestResultInstruments = new CancellationTokenSource();
            var token = requestResultInstruments.Token;
            Task.Run(() =>
            {
                PositionStore.SaveGroupExpansion();
                if (isPopulate)
                    PositionStore.ResetRows();

                if (token.IsCancellationRequested)
                {
                    return;
                }

                // -1 means no row limit. rows_lenght is the active row count before this run adds
                // anything, after the reset in populate mode.
                int limit = TalnoNor.Workspaces.WorkspaceManager.GetThrottleLimit("INFORMERPANEL", Utils.ThrottlingControlType.ROWS);
                int rows_lenght = PositionStore.ActiveRowCount;
                int count = 0;
                bool exceededLimitNonFixedList = false;


                BeginLoading();

                // The populated-row marker is set to -1 for the run and put back on every exit
                // inside the try: cancellation, normal end and the catch.
                int pop = PositionStore.currentPopulatedTableRow;
                try
                {
                    PositionStore.IsLiveUpdating = true;
                    PositionStore.currentPopulatedTableRow = -1;
                    int minpos = -1;
                    TableRow minhand = null;

                    // The first existing row that matches clears the current selection once, so in
                    // a non-populating add the matched rows become the new selection.
                    var clearContent = true;
                    var isException = false;

                    for (int i = 0; i < instrumentItems.Count; ++i)
                    {
                        if (token.IsCancellationRequested)
                        {
                            PositionStore.IsLiveUpdating = false;
                            PositionStore.currentPopulatedTableRow = pop;
                            return;
                        }

                        // Checked before each item. Example: limit 100 with 98 rows. Items one and
                        // two are added (98+0 and 98+1 are below 100). At the third, 98+2 >= 100
                        // sets the flag, and every later resolved new instrument is skipped.
                        if (limit != -1 && !exceededLimitNonFixedList)
                        {
                            if (count + rows_lenght >= limit)
                            {
                                exceededLimitNonFixedList = true;
                            }
                        }

                        InstrumentDescription description = instrumentItems[i].InstrumentDescription;
                        string comment = instrumentItems[i].Comment;

                        TableRow row = GetSelectedSymbol(description, searchInstrumentType);
                        if (row != null)
                        {
                            if (clearContent)
                            {
                                PositionStore.ClearSelectedItems();
                                clearContent = false;
                            }

                            if (!isPopulate)
                            {
                                PositionStore.SelectItem(row);
                            }
                            int curpos = PositionStore.Rows.IndexOf(row);
                            // Tracks the topmost matched existing row, which is scrolled into view
                            // afterward; matches at indexes 7 and 3 scroll to 3.
                            if (minpos > curpos || minpos == -1)
                            {
                                minpos = curpos;
                                minhand = row;
                            }
                        }
                        else
                        {
                            // Rows added here are marked not user-editable, which makes them
                            // eligible for clear-all.
                            WatchlistItem rnew = new WatchlistItem(description, Charting.AppContext.Instance.GetSettings()) { IsUserEditable = false, Comment = comment };
                            rnew.ResolveInstrument(searchInstrumentType);
                            //catch symbols out of throttle limit 
                            if (exceededLimitNonFixedList && rnew.Instrument != null)
                            {
                                isException = true;
                                continue;
                            }
                            // An unresolved instrument still becomes a row for Symbol and None
                            // searches, but not for Filter, so unknown pasted names are dropped.
                            // Only resolved instruments count toward the row limit.
                            if (rnew.Instrument != null || searchInstrumentType != SearchInstrumentType.Filter)
                            {
                                TableRow r = PositionStore.GetOrCreateRow(rnew);
                                ProcessInstrumentUpdateEvent(r);
                            }
                            if (rnew.Instrument != null)
                                count++;
                        }
                    }
                    if (minhand != null)
                    {
                        PositionStore.ScrollToRow(minhand);
                    }
                    PositionStore.IsLiveUpdating = false;
                    PositionStore.currentPopulatedTableRow = pop;
                    PositionStore.RequestRepaint();
                    // Reports once, after the loop, that resolved instruments were skipped because
                    // of the row limit.
                    if (isException)
                        AdvancedMessageBox.ShowErrorOnUiThread(Localizer.GetString("error.Throtling.Rows", new[] { Utils.GetPanelTitle("INFORMERPANEL") }, null), "Info");
                }
                catch
                {
                    // An exception in the loop only puts back the populated-row marker; execution
                    // carries on to the save and EndLoading below.
                    PositionStore.currentPopulatedTableRow = pop;
                }

                // A cancelled run returns without EndLoading. Cancellation comes only from a newer
                // LookupInstruments call or from destroy, so the loading state is left to that
                // caller.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // Only additions made by the user are written back; populating from a list does
                // not save.
                if (!isPopulate)
                    SaveList();

                MoveToPopulatePosition();

                // this should happen in the end
                EndLoading();
            }, requestResultInstruments.Token);

        }

        /// <summary>
        /// After the base re-initializes, the column menu is rebuilt.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();
            PositionStore?.RebuildColumnMenu();
        }
    }
}
