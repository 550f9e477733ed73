/*
 * Shows a watchlist as a table of instrument rows, with a list-picker control for switching
 * between named lists kept in the user's watchlist repository. The lookup dialog, the type-ahead
 * add form, clipboard paste, drag-drop and a change of the picked list all go through
 * LoadInstruments. LoadInstruments adds rows on a background task under a row limit, then asks the
 * list control to save the table back. Symbols restored from settings are instead merged into the
 * selected list in populate. A shared CancellationTokenSource lets each new load, and destroy,
 * cancel the load still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using AccountLookup;
using AccountsPanel;
using Calendar;
using CommonLib.ExternalLinks;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.util;
using HotKeys;
using Localization;
using NetTrader;
using OrderEntry;
using OrderEntry2;
using PanelEnums;
using Panels;
using QuickTables;
using RssManagement;
using LorbeVik.Cache.Instruments;
using Ui2;

namespace AccountsUi
{
    [ControlNameAttribute("WatchListPanel")]
    public class WatchlistPanel : ApplicationPanel
    {
        /// <summary>
        /// Computed once for all panels in the static constructor. It is true when at least one of
        /// the two order-button localization keys is not hidden, and RecalculateTotal uses it to
        /// decide whether to refresh per-row order flags.
        /// </summary>
        private static bool orderButtonsVisible;

        /// <summary>
        /// Tick stamp of the last selection change, or -1 when no change is waiting. UpdateItems
        /// reads it to forward the selection once it has settled, then resets it to -1.
        /// </summary>
        private long lastClick = -1;

        /// <summary>
        /// Counts RecalculateTotal calls so that column totals are recomputed only every second
        /// call.
        /// </summary>
        private int modifyCounter = 0;

        private Overlays.LoadingOverlay loadingOverlay;
        /// <summary>
        /// Cached in Localize and read lazily by the loading overlay through a lambda. A later
        /// re-localization therefore changes the text the overlay shows.
        /// </summary>
        private string loadingSymbolsMessage;
        /// <summary>
        /// Symbols restored by callBack and waiting to be merged into the selected list on the next
        /// cache-mode populate. It is set to null once merged, so the merge happens once per
        /// restore.
        /// </summary>
        private List<InstrumentItem> instrumentsList;
        private List<PanelAction> actions;
        /// <summary>
        /// Source for the token of the LoadInstruments task now running. Each new load cancels the
        /// old source before replacing it, and destroy cancels it so the background loop stops
        /// adding rows.
        /// </summary>
        private CancellationTokenSource restoreListOfSelectedInstruments;

        private SymbolBasketListControl watchlistListCtrl;

        private ToolStripMenuItem removeInstrumentMI;
        private ToolStripMenuItem seeMenuItem;
        private ToolStripMenuItem clearAllPositions;
        private ToolStripMenuItem instrumentListSubMenu;
        private ToolStripMenuItem chartPanelMI, mdPanelMI, tsPanelMI, oePanelMI;

        static WatchlistPanel()
        {
            // Either order button (limit-style or market) counts, so hiding both keys is needed to
            // skip per-row order flag updates.
            orderButtonsVisible = !Localizer.IsHidden("panel.watchlist.Order") || !Localizer.IsHidden("panel.watchlist.MarketOrder");
        }

        public WatchlistPanel(AppContext2.AppContext app, bool isSatelite)
            : base(app, isSatelite)
        {
            loadingOverlay = new Overlays.LoadingOverlay(this);
            SymbolInfoEnabled = true;
            selectionMode = ApplicationPanel.SelectionState.None;
            // BuildTable runs first. It creates SelectionState, which the list control's
            // GetInstruments callback and the later menu setup read, and it wires the table to the
            // base class's toolStrip.
            BuildTable();
            ResizePanel(410, 450);
            CenterOnOwner();
            HelpTopic = "watchlistPanel.helpIndex";

            // Registered on the GUI thread so that OnSymbolUpdated can delete rows directly.
            // destroy unregisters the same method.
            AppContext2.AppContext.CurrentUser().FunctionAccess.InstrumentCache().RegisterResponseHandlerGUIThread(new Action<InstrumentDescription>(OnSymbolUpdated));

            InitializeWatchlistListCtrl();

            // Hooks the search area to the list control. The ShowToolBar setter later re-targets
            // it or detaches it when the toolbar is hidden.
            InitializeSearchControl(null, watchlistListCtrl);

            InitializeContextMenu();
            this.isSatelite = true;
            checkSatelite = true;
            UpdatePanelName();
        }

        public static ITChartAdvancedExternalLink ChartAdvancedLink { get; internal set; }

        /// <summary>
        /// Returns the actions field as is. Nothing in this class assigns it, so the value depends
        /// on outside code.
        /// </summary>
        public override List<PanelAction> GetActions
        {
            get { return actions; }
        }

        /// <summary>
        /// Fills the toolbar/context strip in a fixed order: add, symbol info, remove, clear all,
        /// instrument-list submenu, optional panel launchers and report viewer. Each item's Tag is
        /// its localization key or, for the panel launchers, the panel type name that
        /// showPanelMenuItem_Click passes to PanelFactory.
        /// </summary>
        private void InitializeContextMenu()
        {
            // This local shadows the field of the same name until it is copied into the field at
            // the end of the method.
            ToolStripMenuItem seeMenuItem = null;
            ToolStripMenuItem menuItem = new ToolStripMenuItem(Localizer.GetString("panel.watchlist.menu.AddSymbol"));
            menuItem.Tag = "panel.watchlist.menu.AddSymbol";
            menuItem.Click += (obj, e) => { AddSymbolsToWatchlist(); };
            toolStrip.Items.Add(menuItem);

            AddSymbolInfoMenu(toolStrip.Items);

            menuItem = new ToolStripMenuItem(Localizer.GetString("panel.watchlist.menu.RemoveInstrument"));
            menuItem.Tag = "panel.watchlist.menu.RemoveInstrument";
            menuItem.Click += RemoveSelectedInstruments;
            toolStrip.Items.Add(menuItem);
            menuItem.MergeIndex = 34;
            this.removeInstrumentMI = menuItem;

            this.clearAllPositions = new ToolStripMenuItem(Localizer.GetString("panel.watchlist.menu.clearAll"));
            this.clearAllPositions.Tag = "panel.watchlist.menu.clearAll";
            this.clearAllPositions.Click += clearAllpositions;
            toolStrip.Items.Add(this.clearAllPositions);

            toolStrip.Items.Add(new ToolStripSeparator());

            // Created empty here. preparePopup refills its drop-down from the list control's menu
            // each time the popup opens.
            this.instrumentListSubMenu = new ToolStripMenuItem(Localizer.GetString("panel.watchlist.menu.InstrumentLists"));
            this.instrumentListSubMenu.Tag = "panel.watchlist.menu.InstrumentLists";

            toolStrip.Items.Add(this.instrumentListSubMenu);

            toolStrip.Items.Add(new ToolStripSeparator());

            // Each panel-launcher item is created only when its key is not hidden, so its field
            // can stay null. preparePopup checks each one before use.
            if (!Localizer.IsHidden("panel.watchlist.showChartMI"))
            {
                this.chartPanelMI = new ToolStripMenuItem(Localizer.GetString("panel.watchlist.showChartMI"));
                this.chartPanelMI.Tag = "CHARTPANEL";
                this.chartPanelMI.Click += showPanelMenuItem_Click;
                toolStrip.Items.Add(this.chartPanelMI);
            }
            if (!Localizer.IsHidden("panel.watchlist.showMDMI"))
            {
                this.mdPanelMI = new ToolStripMenuItem(Localizer.GetString("panel.watchlist.showMDMI"));
                this.mdPanelMI.Tag = "LEVEL2PANEL";
                this.mdPanelMI.Click += showPanelMenuItem_Click;
                toolStrip.Items.Add(this.mdPanelMI);
            }
            if (!Localizer.IsHidden("panel.watchlist.showTSMI"))
            {
                this.tsPanelMI = new ToolStripMenuItem(Localizer.GetString("panel.watchlist.showTSMI"));
                this.tsPanelMI.Tag = "TRADESPANEL";
                this.tsPanelMI.Click += showPanelMenuItem_Click;
                toolStrip.Items.Add(this.tsPanelMI);
            }
            if (!Localizer.IsHidden("panel.watchlist.showOEMI"))
            {
                this.oePanelMI = new ToolStripMenuItem(Localizer.GetString("panel.watchlist.showOEMI"));
                this.oePanelMI.Tag = "NAME_ADVANCED_ORDER_ENTRY_PANEL";
                this.oePanelMI.Click += showPanelMenuItem_Click;
                toolStrip.Items.Add(this.oePanelMI);
            }

            toolStrip.Items.Add(new ToolStripSeparator());

            seeMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.watchlist.menu.ViewInstrument"));
            seeMenuItem.Click += ViewInstrumentReport;
            seeMenuItem.Tag = "subscr.popup.viewInstrumentReport";
            toolStrip.Items.Add(seeMenuItem);

            // The report viewer is shown only when the cache exposes a report entry under the
            // contract-specification key. Without a cache it stays hidden.
            seeMenuItem.Visible = FeatureFlags.FunctionAccess.DCache != null && FeatureFlags.FunctionAccess.DCache.getReports().getEntryByKey("_REPORTKEY_Contract Specification Report") != null;
            seeMenuItem.MergeIndex = 36;
            this.seeMenuItem = seeMenuItem;
            // Called only after all items exist, so BuildPopupMenu sees the full strip. Hotkeys
            // are processed afterwards against the finished menu.
            BuildPopupMenu(IsAddMenuNew());

            ProcessHotkeysMenu();
        }

        /// <summary>
        /// Creates the named-list picker and connects it both ways. The picker pulls the current
        /// rows through GetInstruments when it saves, and it pushes back through ItemDoubleClicked
        /// (open the lookup) and SelectedListChanged (reload the table).
        /// </summary>
        protected virtual void InitializeWatchlistListCtrl()
        {
            watchlistListCtrl = new SymbolBasketListControl();
            // Returns a snapshot of the table as (description, comment) pairs in row order. If
            // there is no table, it returns an empty list rather than null.
            watchlistListCtrl.GetInstruments = () =>
            {
                List<InstrumentItem> instruments = new List<InstrumentItem>();
                if (SelectionState == null)
                {
                    return instruments;
                }

                // Commits any cell edit in progress, such as a comment being typed, so the
                // snapshot holds the edited value.
                SelectionState.EndEdit();
                WatchlistRow tmpRow = null;
                for (int i = 0; i < SelectionState.rows.Count; i++)
                {
                    tmpRow = SelectionState.rows[i].DataRow as WatchlistRow;
                    // Rows whose data is not a WatchlistRow are left out of the snapshot.
                    if (tmpRow != null)
                    {
                        instruments.Add(new InstrumentItem(tmpRow.Description, tmpRow.Comment));
                    }
                }

                return instruments;
            };
            watchlistListCtrl.ItemDoubleClicked += AddSymbolsToWatchlist;
            watchlistListCtrl.SelectedListChanged += LoadSelectedList;
            this.Controls.Add(watchlistListCtrl);
        }

        /// <summary>
        /// Detaches both handlers and disposes the picker. Setting the field to null makes the
        /// later null checks in SaveList, EnableSearchControl, ThemeChanged and ShowToolBar skip
        /// the picker.
        /// </summary>
        private void ReleaseWatchListListCtrlResources()
        {
            if (watchlistListCtrl == null)
            {
                return;
            }

            watchlistListCtrl.ItemDoubleClicked -= AddSymbolsToWatchlist;
            watchlistListCtrl.SelectedListChanged -= LoadSelectedList;
            watchlistListCtrl.Dispose();
            this.watchlistListCtrl = null;
        }

        /// <summary>
        /// Builds the table with a WatchlistRow template and wires every table event this panel
        /// handles. The table is multi-select, sorted and accepts WatchlistRow drops.
        /// </summary>
        private void BuildTable()
        {
            SelectionState = new QuickTable2();
            SelectionState.BuildTable(new WatchlistRow((SessionSettings)null), this);
            SelectionState.FullRowSelect = true;
            SelectionState.ShowCellButtons = true;
            SelectionState.Dock = DockStyle.Fill;
            SelectionState.KeyPress += tblWatchlist_KeyPress;
            SelectionState.KeyDown += tblWatchlist_KeyDown;
            SelectionState.PreviewKeyDown += tblWatchlist_PreviewKeyDown;
            SelectionState.SelectionChanged += tblWatchlist_SelectionChanged;
            SelectionState.MouseDoubleClick += tblWatchlist_DoubleClick;
            SelectionState.RowValueUpdated += ListOrderRow_ValueWIUpdated;

            SelectionState.AllowMultipleRowSelection = true;
            SelectionState.SortedColumnIndex = 13;
            SelectionState.ShowToolBar = false;
            SelectionState.SortItems = true;
            SelectionState.AllowTotal = false;
            SelectionState.DropTypes.Add(typeof(WatchlistRow));
            SelectionState.ItemDropped += tblWatchlist_ItemDropped;

            // The sort setup uses column 13 and column 3 of the template. Column 13 is also the
            // default restored in SetXmlSettingsTemplate.
            SelectionState.SetupSorts(SelectionState.tableColumns[13], SelectionState.tableColumns[3], true);

            SelectionState.tableColumns[47].IsModifiable = true;//make comment modifiable
            // Columns 83 to 85 hold the order, market-order and chart buttons (see
            // tblWatchlist_AfterButton). Default editor properties and static-property refreshes
            // are turned off so the per-cell formats set in SetupCustomCellButtons are not
            // overwritten.
            SelectionState.tableColumns[83].EnableDefaultCellEditorProperties = false;
            SelectionState.tableColumns[83].ShouldSkipCellStaticPropsUpd = true;
            SelectionState.tableColumns[84].EnableDefaultCellEditorProperties = false;
            SelectionState.tableColumns[84].ShouldSkipCellStaticPropsUpd = true;
            SelectionState.tableColumns[85].ShouldSkipCellStaticPropsUpd = true;
            SelectionState.tableColumns[85].EnableDefaultCellEditorProperties = false;

            ColumnStyle columnStyle = new ColumnStyle(true);

            SelectionState.tableColumns[0].CellEditorProperties = columnStyle;

            SelectionState.AfterButton += new QuickTable2.CellButtonHandler(tblWatchlist_AfterButton);

            SelectionState.InitializeLayout();
            this.Controls.Add(SelectionState);

            // The table shares the panel's toolStrip as its toolbar menu, so table-driven menu
            // handling sees the same items built in InitializeContextMenu.
            SelectionState.toolbarMenu = this.toolStrip;
            SelectionState.SetAmountText = new QuickTable2.AmountFormatterHandler(SetAmountText);
        }

        /// <summary>
        /// Detaches the table handlers that call into this panel during destroy. The table itself
        /// stays in Controls and is not disposed here.
        /// </summary>
        private void ReleaseTableResources()
        {
            if (SelectionState == null)
            {
                return;
            }

            SelectionState.KeyPress -= tblWatchlist_KeyPress;
            SelectionState.KeyDown -= tblWatchlist_KeyDown;
            SelectionState.PreviewKeyDown -= tblWatchlist_PreviewKeyDown;
            SelectionState.MouseDoubleClick -= tblWatchlist_DoubleClick;
            SelectionState.ItemDropped -= tblWatchlist_ItemDropped;
            SelectionState.RowValueUpdated -= ListOrderRow_ValueWIUpdated;
        }

        /// <summary>
        /// Typing a letter or digit in the table opens the add form seeded with that character.
        /// Other keys, such as navigation or punctuation, are left to the table.
        /// </summary>
        private void tblWatchlist_KeyPress(object sender, KeyPressEventArgs e)
        {
            char keyChar = e.KeyChar;
            if (!char.IsLetterOrDigit(keyChar))
            {
                return;
            }

            // Bounds are converted to screen coordinates when the panel has a parent, so the add
            // form can be placed against the panel on screen.
            Rectangle bounds = this.Parent != null ? this.Parent.RectangleToScreen(this.Bounds) : this.Bounds;
            InstrumentAddForm.TryShowAddForm(keyChar, new KeyPressSearchArgs(keyChar, bounds, new ActionCallback(AddFromSearchResults), new ActionCallback(AddSymbolsToWatchlist)));
        }

        /// <summary>
        /// Callback from the add form. Every instrument picked there is wrapped with no comment and
        /// loaded by description, appended rather than replacing the rows.
        /// </summary>
        public void AddFromSearchResults()
        {
            List<InstrumentItem> items = InstrumentAddForm.Instance.SelectedInstruments
                .Select(x => new InstrumentItem(x, null))
                .ToList();
            LoadInstruments(items, false, SearchInstrumentType.Description);
            this.Focus();
        }

        private void tblWatchlist_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+C copies the DisplayName of each selected row that has a resolved instrument,
            // each followed by ';'. For example, two rows give "AAA;BBB;". Nothing is copied when
            // none qualify.
            if (e.KeyCode == Keys.C && e.Modifiers == Keys.Control)
            {
                StringBuilder symbols = new StringBuilder();
                foreach (TreeRow row in SelectionState.SelectedRows)
                {
                    WatchlistRow item = row.DataRow as WatchlistRow;
                    if (item != null && item.Instrument != null)
                    {
                        symbols.Append(item.Instrument.DisplayName + ";");
                    }
                }

                if (symbols.Length > 0)
                {
                    Clipboard.SetText(symbols.ToString(), TextDataFormat.UnicodeText);
                }
            }

            // Delete removes the selected rows the same way the Remove menu item does.
            if (e.KeyCode == Keys.Delete)
            {
                RemoveSelectedInstruments(null, null);
            }
        }

        private void tblWatchlist_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Handled in PreviewKeyDown, so Ctrl+V reaches the paste code before the table's own
            // key handling.
            if (e.Control && e.KeyCode == Keys.V)
            {
                PasteFromClipboard();
            }
        }

        /// <summary>
        /// Reverses the Ctrl+C format. The text is split on ';' with empty entries dropped, so the
        /// trailing ';' of a copied list adds nothing. For example, "AAA;;BBB;" gives two items.
        /// Any failure, such as clipboard access, is swallowed.
        /// </summary>
        private void PasteFromClipboard()
        {
            try
            {
                string text = Clipboard.GetText();
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }

                string[] symbols = text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                List<InstrumentItem> items = new List<InstrumentItem>();
                foreach (string symbol in symbols)
                {
                    // Each token becomes an Undefined-type description carrying only the pasted
                    // text.
                    InstrumentDescription description = InstrumentDescription.CreateInstrumentDescription(InstrumentTypeEnum.Undefined, "", symbol, "", 0);
                    items.Add(new InstrumentItem(description, null));
                }

                if (items.Count > 0)
                {
                    // Loaded as a Ticker search. LoadInstruments does not add a row for a Ticker
                    // item whose instrument fails to resolve, so unknown tokens vanish silently.
                    LoadInstruments(items, false, SearchInstrumentType.Ticker);
                }
            }
            catch { }
        }

        /// <summary>
        /// Puts the theme's bitmaps on the order (83), market (84) and chart (85) button cells of
        /// one row. The order and market buttons get normal, hover and two disabled images; the
        /// chart button gets only normal and hover. TopLevelRow rows are skipped. It is called when
        /// rows are set up and again on theme change.
        /// </summary>
        private void ApplyCellButtonImages(TreeRow row)
        {
            if (row == null || row is TopLevelRow)
            {
                return;
            }

            var palette = ThemeManager.Current2().ThemePalette;

            CellFormat orderButton = row.Cells[83].CellStaticProperties;
            orderButton.ButtonImage = palette.GetBitmap("common_icons.oe_button_default.png", false);
            orderButton.ButtonHoverImage = palette.GetBitmap("common_icons.oe_button_hover.png", false);
            orderButton.ButtonDisabledImage = palette.GetBitmap("common_icons.oe_button_disabled_default.png", false);
            orderButton.ButtonDisabledHoverImage = palette.GetBitmap("common_icons.oe_button_disabled_hover.png", false);

            CellFormat marketButton = row.Cells[84].CellStaticProperties;
            marketButton.ButtonImage = palette.GetBitmap("common_icons.market_button_default.png", false);
            marketButton.ButtonHoverImage = palette.GetBitmap("common_icons.market_button_hover.png", false);
            marketButton.ButtonDisabledImage = palette.GetBitmap("common_icons.market_button_disabled_default.png", false);
            marketButton.ButtonDisabledHoverImage = palette.GetBitmap("common_icons.market_button_disabled_hover.png", false);

            CellFormat chartButton = row.Cells[85].CellStaticProperties;
            chartButton.ButtonImage = palette.GetBitmap("common_icons.it_chart_advanced_button_default.png", false);
            chartButton.ButtonHoverImage = palette.GetBitmap("common_icons.it_chart_advanced_button_hover.png", false);
        }

        protected virtual bool IsAddMenuNew()
        {
            return true;
        }

        /// <summary>
        /// Runs after a cell button is pressed. The column index picks the action: 47 edits the
        /// comment, 83 and 84 open order entry, and 85 opens the advanced chart link.
        /// </summary>
        private void tblWatchlist_AfterButton(GridItem item, int index)
        {
            WatchlistRow row = item as WatchlistRow;
            if (row == null)
            {
                return;
            }

            switch (index)
            {
                case 47:
                    string comment = CommentEditDialog.Edit(row.Comment);
                    // Only a changed comment refreshes the row, saves the list and raises the
                    // list-changed notice. A dialog that returns the same text does nothing.
                    if (comment != row.Comment)
                    {
                        row.Comment = comment;
                        row.OwnerRow.RefreshAllCells(item);
                        SaveList();
                        SelectionState.ListChangedHandler();
                    }
                    break;
                case 83:
                    OpenOrderEntry(row, OrderKind.WatchlistOrder);
                    break;
                case 84:
                    OpenOrderEntry(row, OrderKind.WatchlistMarketOrder);
                    break;
                case 85:
                    // The shared static link object is pointed at this row's tradable id before it
                    // is dispatched. The last button pressed therefore decides what the link
                    // holds.
                    ChartAdvancedLink.TradableId = row.Description.GetCorrectTradableId();
                    ActionDispatcher.Instance.Dispatch("EXTERNAL_LINK", ChartAdvancedLink);
                    break;
            }
        }

        /// <summary>
        /// Opens an advanced order entry panel on the same screen as this panel, preset to the
        /// row's instrument.
        /// </summary>
        private void OpenOrderEntry(WatchlistRow item, OrderKind orderType)
        {
            if (item == null)
            {
                return;
            }

            AdvancedOrderEntryPanel orderEntryPanel = PanelFactory.WindowManager.AddAndShowAdvancedOrderEntryPanel(true, true, false, Screen.FromControl(this), item.Instrument?.InstrumentDescription) as AdvancedOrderEntryPanel;
            NewStyleOrderEntryPanel2 panel = orderEntryPanel?.OrderEntryControl as NewStyleOrderEntryPanel2;
            // Only the new-style order control takes preset parameters. The order kind is passed
            // as an int under "lOrdType", and the default time in force for that kind and
            // instrument is passed under "lTif".
            if (panel != null)
            {
                panel.OrderParams = new Hashtable
                {
                    { "lOrdType", (int)orderType },
                    { "lTif", Utils.GetDefaultTimeInForce((int)orderType, item.Instrument) }
                };
            }
        }

        public override String PanelHeader
        {
            get { return Localizer.GetString("panel.watchlist"); }
        }

        /// <summary>
        /// This string doubles as the panel key used for WorkspaceRegistry lookups and the row
        /// limit in LoadInstruments.
        /// </summary>
        public override string ToString()
        {
            return "INFORMERPANEL";
        }

        /// <summary>
        /// The order matters. The running load is cancelled first so its background loop stops
        /// touching the table. Handlers are detached before base.destroy. The overlay is disposed
        /// last, after base teardown.
        /// </summary>
        public override void destroy()
        {
            restoreListOfSelectedInstruments?.Cancel();

            ReleaseTableResources();
            ReleaseWatchListListCtrlResources();

            AppContext2.AppContext.CurrentUser().FunctionAccess.InstrumentCache().UnregisterResponseHandlerGUIThread(new Action<InstrumentDescription>(OnSymbolUpdated));

            this.instrumentListSubMenu?.DropDownItems?.Clear();

            base.destroy();

            loadingOverlay?.Dispose();
            loadingOverlay = null;
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            // Re-applies the button images on every row, since they are bitmaps taken from the
            // theme at setup time.
            SelectionState?.rows?.ForEach(row =>
            {
                ApplyCellButtonImages(row);
            });

            watchlistListCtrl?.ThemeChanged();
        }

        /// <summary>
        /// Acts only when the panel is populated from cache. It first merges any symbols restored
        /// by callBack into the selected named list, then refreshes the picker, whose list-changed
        /// event reloads the table.
        /// </summary>
        public override void populate()
        {
            if (this.populateMode != PanelState.Cache)
            {
                return;
            }

            if (watchlistListCtrl != null && instrumentsList != null && instrumentsList.Count > 0)
            {
                // If the restored list name no longer exists in the repository, the picker is
                // repopulated before the indexer below is read by that name.
                if (!AppContext2.AppContext.CurrentUser().GetCache().RepositoryWatchList().ContainsName(watchlistListCtrl.selectedListName))
                {
                    this.watchlistListCtrl.Repopulate();
                }
                List<InstrumentItem> oldList = AppContext2.AppContext.CurrentUser().GetCache().RepositoryWatchList()[watchlistListCtrl.selectedListName].Instruments;

                List<InstrumentItem> newList = new List<InstrumentItem>();

                // Keeps each restored item that is neither already queued nor already in the
                // stored list. For example, restored [A, B, A, C] against stored [B] gives [A, C].
                foreach (InstrumentItem ii in instrumentsList)
                {
                    if (!newList.Contains(ii) && !oldList.Contains(ii))
                    {
                        newList.Add(ii);
                    }
                }

                instrumentsList = null;

                SaveSymbolsToSelectedList(newList);
            }

            // Runs in cache mode whether or not there was anything to merge.
            watchlistListCtrl?.Repopulate();
        }

        private void SaveSymbolsToSelectedList(List<InstrumentItem> savedItems)
        {
            watchlistListCtrl.SaveSymbolsToList(savedItems);
        }

        /// <summary>
        /// The picker is visible only while the toolbar is, and the search control is attached to
        /// the picker only in that state.
        /// </summary>
        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set
            {
                base.ShowToolBar = value;
                if (watchlistListCtrl != null)
                {
                    watchlistListCtrl.Visible = value;
                }
                SetUpSearchControl(null, ShowToolBar ? watchlistListCtrl : null, false);
            }
        }

        /// <summary>
        /// Replaces the table with the picked list. The stored items are copied into a new list so
        /// the background load iterates a snapshot. isPopulate=true clears the table first and
        /// skips saving it back over the list just read.
        /// </summary>
        private void LoadSelectedList()
        {
            LoadInstruments(new List<InstrumentItem>(AppContext2.AppContext.CurrentUser().GetCache().RepositoryWatchList()[watchlistListCtrl.selectedListName].Instruments), true, SearchInstrumentType.Default);
        }

        private void tblWatchlist_ItemDropped(object sender, EventArgs e)
        {
            // Drops are ignored when the workspace registry disallows a popup for this panel and
            // table.
            if (!WorkspaceRegistry.MayPopupBeCalled(ToString(), SelectionState))
            {
                return;
            }

            // The dropped row arrives as the sender. Only its description is used; its comment is
            // not carried over.
            WatchlistRow row = sender as WatchlistRow;
            if (row == null)
            {
                return;
            }

            LoadInstruments(new List<InstrumentItem> { new InstrumentItem(row.Description, null) }, false, SearchInstrumentType.Description);
        }

        private void clearAllpositions(object sender, EventArgs e)
        {
            List<GridItem> rowsToDel = new List<GridItem>();
            for (int i = 0; i < this.SelectionState.rows.Count; i++)
            {
                // Only WatchlistRow rows are considered.
                WatchlistRow row = SelectionState.rows[i].DataRow as WatchlistRow;
                // Rows marked isFreeRow are kept. Rows are collected first so deleting
                // does not shift the indexes being scanned.
                if (row != null && !row.isFreeRow)
                {
                    rowsToDel.Add(row);
                }
            }
            // IsUpdating brackets the batch of deletes, and the list is saved once at the end
            // rather than per row.
            this.SelectionState.IsUpdating = true;
            for (int i = 0; i < rowsToDel.Count; i++)
            {
                SelectionState.OnDeleteRow(rowsToDel[i].ItemId);
            }

            this.SelectionState.IsUpdating = false;
            SaveList();
        }

        /// <summary>
        /// Instrument-cache callback on the GUI thread. When the import-processing check returns
        /// true, it deletes every Strategy row whose instrument name matches the updated
        /// description. Exceptions are swallowed.
        /// </summary>
        private void OnSymbolUpdated(InstrumentDescription s)
        {
            if (SelectionState == null)
            {
                return;
            }

            if (!AppContext2.AppContext.CurrentUser().FunctionAccess.IsImportProcessingInProgress())
            {
                return;
            }
            try
            {
                // Matches are collected first and deleted afterwards, so deleting does not shift
                // the indexes being scanned.
                List<GridItem> toDelete = new List<GridItem>();
                for (int i = 0; i < this.SelectionState.rows.Count; i++)
                {
                    WatchlistRow row = (WatchlistRow)SelectionState.rows[i].DataRow;
                    if (row.Description.InstrumentType == InstrumentTypeEnum.Strategy && row.Description.InstrumentName == s.InstrumentName)
                    {
                        toDelete.Add(SelectionState.rows[i].DataRow);
                    }
                }

                for (int i = 0; i < toDelete.Count; i++)
                {
                    SelectionState.OnDeleteRow(toDelete[i].ItemId);
                }

            }
            catch { }
        }

        /// <summary>
        /// Shows Contract Specification report for the selected instruments
        /// </summary>
        /// <param name="event_sender">source is always menuitem</param>
        /// <param name="e"></param>
        public void ViewInstrumentReport(object event_sender, EventArgs e)
        {
            try
            {
                // Selected rows without a resolved instrument are left out. The report runs
                // asynchronously, and any exception here is swallowed.
                List<Instrument2> instruments = new List<Instrument2>();
                foreach (WatchlistRow row in SelectionState.SelectedItems)
                {
                    if (row.Instrument != null)
                    {
                        instruments.Add(row.Instrument);
                    }
                }

                ReportPanel.RunContractSpecificationsAsync(instruments);
            }
            catch { }
        }

        /// <summary>
        /// Refreshes enable state before the popup opens. Remove, the report viewer and the four
        /// panel launchers need at least one selected row; Clear All needs at least one row. The
        /// reason text passed to MenuState is what a disabled item reports.
        /// </summary>
        public override void preparePopup()
        {
            try
            {
                base.preparePopup();

                // The first toolbar item is always re-enabled, whatever the selection.
                toolStrip.Items[0].Enabled = true;
                MenuState actionSecurityHelper = SelectionState.SelectedItems.Count > 0 ? MenuState.CreateDefault() : MenuState.Create("Watchlist has no selected symbol");
                if (removeInstrumentMI != null)
                {
                    ActionsSecurityHelper.ApplySecurityContextInfoToAction(removeInstrumentMI, actionSecurityHelper);
                }

                if (seeMenuItem != null)
                {
                    ActionsSecurityHelper.ApplySecurityContextInfoToAction(seeMenuItem, actionSecurityHelper);
                }

                if (this.clearAllPositions != null)
                {
                    ActionsSecurityHelper.ApplySecurityContextInfoToAction(clearAllPositions, SelectionState.rows.Count > 0 ? MenuState.CreateDefault() : MenuState.Create("Watchlist is empty"));
                }

                if (this.instrumentListSubMenu != null)
                {
                    // Rebuilt from the picker's current list menu on each open, so lists added or
                    // removed since the last open appear.
                    instrumentListSubMenu.DropDownItems.Clear();
                    instrumentListSubMenu.DropDownItems.AddRange(watchlistListCtrl.addWatchListMenu.ToArray());
                }

                if (chartPanelMI != null)
                {
                    ActionsSecurityHelper.ApplySecurityContextInfoToAction(chartPanelMI, actionSecurityHelper);
                }

                if (mdPanelMI != null)
                {
                    ActionsSecurityHelper.ApplySecurityContextInfoToAction(mdPanelMI, actionSecurityHelper);
                }

                if (tsPanelMI != null)
                {
                    ActionsSecurityHelper.ApplySecurityContextInfoToAction(tsPanelMI, actionSecurityHelper);
                }

                if (oePanelMI != null)
                {
                    ActionsSecurityHelper.ApplySecurityContextInfoToAction(oePanelMI, actionSecurityHelper);
                }
            }
            catch (Exception e)
            {
                Utils.HandleExceptionAndReport(e);
            }
        }

        private void showPanelMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;

            if (item != null)
            {
                // The Tag set in InitializeContextMenu names the panel type to create, and this
                // panel is passed as its source.
                PanelFactory.CreatePanelTypeFromEnum(item.Tag.ToString(), this, e);
            }
        }

        /// <summary>
        /// Forwards the first selected row's instrument to linked panels once the selection has
        /// settled. A selection change stamps lastClick; the first UpdateItems call made more than
        /// 1,000,000 ticks later sends it. Resetting lastClick to -1 makes it fire once per change.
        /// Exceptions are swallowed.
        /// </summary>
        public override void UpdateItems()
        {
            try
            {
                if (lastClick != -1)
                {
                    if (Utils.GetCurrentTime().Ticks - lastClick > 1000000)
                    {
                        if (SelectionState.SelectedItems.Count > 0)
                        {
                            WatchlistRow selectedRow = (WatchlistRow)SelectionState.SelectedItems[0];
                            if (selectedRow != null && selectedRow.Instrument != null)
                            {
                                this.SymbolLinking_Out(selectedRow.Instrument?.InstrumentDescription);
                            }
                        }
                        lastClick = -1;
                    }
                }
            }
            catch
            {
            }
        }

        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            if (SelectionState != null)
            {
                SelectionState.UpdateLabels(false);
            }
        }

        /// <summary>
        /// Totals are recomputed only on every second call, and only while column 25 is visible.
        /// For example, call 1 leaves the counter at 1; call 2 raises it to 2, computes and resets
        /// it to 0. While the column is hidden the counter keeps rising, so the first call after it
        /// becomes visible computes at once.
        /// </summary>
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            modifyCounter++;
            if (modifyCounter > 1 && SelectionState != null && SelectionState.tableColumns[25].IsVisible)
            {
                SelectionState.CalcTotals();
                modifyCounter = 0;
            }

            // Order flags are refreshed on every call, not every second one, whenever either order
            // button can be shown.
            if (orderButtonsVisible)
            {
                try
                {
                    SelectionState.rows.ForEach(row =>
                      {
                          WatchlistRow item = row.DataRow as WatchlistRow;
                          if (item != null)
                          {
                              item.UpdateOrderFlags();
                          }
                      });
                }
                catch { }
            }
        }

        private void tblWatchlist_SelectionChanged(object sender, EventArgs e)
        {
            // Only stamps the time. UpdateItems does the forwarding, so quick changes made while
            // moving through rows send only the last selection.
            lastClick = Utils.GetCurrentTime().Ticks;
        }

        public void RemoveSelectedInstruments(object sender, EventArgs e)
        {
            SelectionState.DeleteSelectedRows();
        }

        /// <summary>
        /// Opens the lookup dialog filtered by GetLookupInstrumentType and SkipInstrument. The
        /// chosen descriptions are loaded by description, with no comments. Cancelling the dialog
        /// (no instruments chosen) does nothing.
        /// </summary>
        private void AddSymbolsToWatchlist()
        {
            List<InstrumentDescription> containers = AdvancedSymbolLookupDropDownForm.SelectInstruments(InstrumentProvider.GetLookupInstrumentTypes(GetLookupInstrumentType(), new Predicate<Instrument2>(SkipInstrument)), (Form)this, true, null, false, true, SelectInstrumentMode.Default);

            if (containers.Count > 0)
            {
                LoadInstruments(containers.Select(x => new InstrumentItem(x, null)).ToList(), false, SearchInstrumentType.Description);
            }
        }

        /// <summary>
        /// Filter hook for the lookup dialog. Returning true excludes an instrument, and this panel
        /// excludes none.
        /// </summary>
        public virtual bool SkipInstrument(Instrument2 instrument)
        {
            return false;
        }

        /// <summary>
        /// Returns the first selected row's instrument, or null when nothing is selected or it did
        /// not resolve.
        /// </summary>
        public override Instrument2 getInstrument()
        {
            if (SelectionState.SelectedItems.Count > 0 && ((WatchlistRow)SelectionState.SelectedItems[0]).Instrument != null)
            {
                return ((WatchlistRow)SelectionState.SelectedItems[0]).Instrument;
            }
            return null;
        }

        /// <summary>
        /// Delegates saving to the picker, which reads the rows through GetInstruments. When called
        /// off the picker's thread, the save is queued with BeginInvoke and this method returns
        /// before it runs.
        /// </summary>
        protected virtual void SaveList()
        {
            if (watchlistListCtrl == null)
            {
                return;
            }

            if (watchlistListCtrl.InvokeRequired)
            {
                watchlistListCtrl.BeginInvoke(new ActionCallback(watchlistListCtrl.SaveList_Out));
                return;
            }

            watchlistListCtrl.SaveList_Out();
        }

        public override ArrayList Properties
        {
            get
            {
                // Adds the picked list name as a hidden property, so callBack can restore the same
                // named list.
                ArrayList array = base.Properties;

                try
                {
                    if (watchlistListCtrl != null)
                    {
                        array.Add(new DynProperty("SelectedNameList", watchlistListCtrl.selectedListName, 3, "property.hidden"));
                    }
                }
                catch (Exception e)
                {
                    Utils.HandleExceptionAndReport(e.Message);
                }

                return array;
            }
        }

        public override void SetXmlSettingsTemplate(XmlElement element)
        {
            base.SetXmlSettingsTemplate(element);
            // A template that leaves no sort column (-1) falls back to column 13, the default set
            // in BuildTable.
            SelectionState.SortedColumnIndex = SelectionState.SortedColumnIndex == -1 ? 13 : SelectionState.SortedColumnIndex;
        }

        /// <summary>
        /// Restores settings in two parts: the picked list name, and any saved "symbols" property,
        /// which is parked in instrumentsList for the next populate to merge.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            DynProperty dp = DynProperty.FindProperty(properties, "SelectedNameList");
            // An empty saved name leaves the picker's current selection unchanged.
            if (dp != null && !string.IsNullOrEmpty(dp.Value.ToString()))
            {
                watchlistListCtrl.selectedListName = dp.Value.ToString();
            }

            dp = DynProperty.FindProperty(properties, "symbols");
            if (dp != null)
            {
                List<InstrumentItem> instrumentItems = InstrumentItem.DeserializeInstrumentItemsList(dp.Value.ToString());

                // A null result from the item format falls back to parsing the value as a plain
                // instrument list, with no comments.
                if (instrumentItems == null)
                {
                    instrumentItems = NumberFormat.GetInstrumentsFromList(dp.Value.ToString()).Select(x => new InstrumentItem(x, null)).ToList();
                }

                // Expired contracts are dropped. An item is kept when it has no expiry, or when
                // its expiry ticks are strictly greater than today's date minus one day. An expiry
                // exactly equal to that value is dropped.
                instrumentsList = instrumentItems.Where(i => !i.InstrumentDescription.Expire.HasValue || i.InstrumentDescription.Expire.Value > Utils.GetTodaysDate().AddDays(-1).Ticks).ToList();
            }
        }

        /// <summary>
        /// Double-clicking a row opens order entry for its instrument, when the trades function
        /// rule allows it. Double-clicking the empty bottom area opens the add-symbol lookup
        /// instead.
        /// </summary>
        private void tblWatchlist_DoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                GridHitInfo selectedItem = SelectionState.GetItemPos(new Point(e.X, e.Y));

                if (selectedItem.row > -1)
                {
                    WatchlistRow item = SelectionState.rows[selectedItem.row].DataRow as WatchlistRow;
                    if (item != null && item.Instrument != null && Rules.isAllowedRule("FUNCTION_TRADES", null))
                    {
                        var panel = PanelFactory.WindowManager.AddAndShowAdvancedOrderEntryPanel(true, true, false, Screen.FromControl(this), item.Instrument?.InstrumentDescription);
                        // With order linking branded on, the new panel takes its account from an
                        // AccountDetailsPanel in the active workspace, if one exists. It also
                        // takes this panel's link colour. The account link falls back to the
                        // master user id when no linking account is found.
                        if (panel != null && BrandingSettings.IsLinkingOrder())
                        {
                            Workspace workspace = WorkspaceRegistry.Current2?.ActiveWorkspace;
                            if (workspace != null)
                            {
                                ApplicationPanel p = workspace.FindPanelByType(typeof(AccountDetailsPanel));
                                string linkingAccount = null;
                                if (p != null)
                                {
                                    panel.ApplyAccountLinking(p.getAccount()?.AccountLogin);
                                    linkingAccount = p?.GetLinkingAccount();
                                }
                                panel.SetLinkColor(linkColor);
                                panel.AccountLinking_In(linkingAccount ?? Utils.MasterUserId, null);
                            }
                        }
                    }
                }
                else if (selectedItem.area == HitTestArea.BottomArea)
                {
                    AddSymbolsToWatchlist();
                }
            }
            catch (Exception ex)
            {
                Utils.HandleExceptionAndReport(ex);
            }
        }

        /// <summary>
        /// Any row value edit, such as a comment, saves the whole list.
        /// </summary>
        private void ListOrderRow_ValueWIUpdated(object sender, EventArgs args)
        {
            SaveList();
        }

        public override void Localize()
        {
            base.Localize();

            if (watchlistListCtrl != null)
            {
                watchlistListCtrl.Localize();
            }

            loadingSymbolsMessage = Localizer.GetString("NonFixedList.Loading symbols");
        }

        /// <summary>
        /// Gives each cell of a new row its static format. Only the comment (47) and the three
        /// button columns (83 to 85) get a button with a minimum width of 174. Every other cell
        /// gets null and is marked to skip static-property updates. The theme images are applied
        /// afterwards.
        /// </summary>
        private void SetupCustomCellButtons(TreeRow row)
        {
            if (SelectionState != null && row != null)
            {
                for (int cellIndex = 0; cellIndex < SelectionState.tableColumns.Count; cellIndex++)
                {
                    CellFormat csp = null;
                    switch (cellIndex)
                    {
                        case 83:
                            csp = new CellFormat();
                            csp.MinimumWidth = 174;
                            csp.ShowButton = true;
                            break;
                        case 84:
                            csp = new CellFormat();
                            csp.MinimumWidth = 174;
                            csp.ShowButton = true;
                            break;
                        case 85:
                            csp = new CellFormat();
                            csp.MinimumWidth = 174;
                            csp.ShowButton = true;
                            break;
                        case 47:
                            csp = new CellFormat()
                            {
                                MinimumWidth = 174,
                                ShowButton = true
                            };
                            break;
                    }
                    row.Cells[cellIndex].CellStaticProperties = csp;
                    row.Cells[cellIndex].ShouldSkipCellStaticPropsUpd = csp == null;
                }

                ApplyCellButtonImages(row);
            }
        }

        #region GUI Enable/Disable

        /// <summary>
        /// Called from the background load. It disables the toolbar and the picker, marshalled to
        /// the UI thread, and shows the loading overlay with the cached message. unblockUI reverses
        /// all three.
        /// </summary>
        private void blockUI()
        {
            block(false);

            loadingOverlay?.ShowLoading(() => loadingSymbolsMessage);

            EnableSearchControl(false);
        }

        private void unblockUI()
        {
            block(true);

            loadingOverlay?.HideLoading();

            EnableSearchControl(true);
        }

        /// <summary>
        /// Enablement is set synchronously through Invoke on ComboHelper.InvokeTarget when called
        /// off its thread.
        /// </summary>
        private void EnableSearchControl(bool enable)
        {
            if (watchlistListCtrl == null)
            {
                return;
            }

            Control parent = ComboHelper.InvokeTarget;
            if (parent.InvokeRequired)
            {
                parent.Invoke(new MethodInvoker(() => watchlistListCtrl.Enabled = enable));
            }
            else
            {
                watchlistListCtrl.Enabled = enable;
            }
        }

        /// <summary>
        /// The toolbar's isActive and Enabled flags are set together. Invoke blocks the calling
        /// task until the UI thread has applied them.
        /// </summary>
        protected void block(bool visible)
        {
            if (toolStrip == null)
            {
                return;
            }

            Control parent = ComboHelper.InvokeTarget;
            if (parent.InvokeRequired)
            {
                parent.Invoke(new MethodInvoker(() =>
                {
                    toolStrip.isActive = toolStrip.Enabled = visible;
                }));
            }
            else
            {
                toolStrip.isActive = toolStrip.Enabled = visible;
            }
        }

        /// <summary>
        /// Lookup type used by AddSymbolsToWatchlist. This panel asks for futures.
        /// </summary>
        protected virtual StSpreadSheet.LookupInstrumentIncludeTypes GetLookupInstrumentType()
        {
            return StSpreadSheet.LookupInstrumentIncludeTypes.TypeFutures;
        }

        /// <summary>
        /// Clears the selection after a load, but only when the table reports a current row (idRow
        /// other than -1).
        /// </summary>
        private void unsetRowForWatchlist()
        {
            if (SelectionState != null && SelectionState.idRow != -1)
            {
                this.SelectionState.DeselectRows();
                this.SelectionState.SetSelectedRows(null);
            }
        }

        #endregion

        /// <summary>
        /// Core loader shared by every add path. It runs on a background task that cancels any load
        /// still running. isPopulate clears the table first and skips saving; searchInstrumentType
        /// controls how each row resolves its instrument. It returns at once when the
        /// import-processing check returns false.
        /// </summary>
        protected void LoadInstruments(List<InstrumentItem> instrumentItems, bool isPopulate, SearchInstrumentType searchInstrumentType)
        {
            if (!FeatureFlags.FunctionAccess.IsImportProcessingInProgress())
            {
                return;
            }

            restoreListOfSelectedInstruments?.Cancel();
            restoreListOfSelectedInstruments = new CancellationTokenSource();

            CancellationToken token = restoreListOfSelectedInstruments.Token;

            Task.Run(() =>
            {
                this.SelectionState.EndEdit();
                if (isPopulate)
                {
                    SelectionState.ClearRows();
                }

                // A cancellation seen here returns before the UI is blocked, so there is nothing
                // to undo.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // -1 means no row limit. prevItemsCount starts from the table's fixed row count,
                // and only rows whose instrument resolved count toward the limit.
                int maxRowsCount = WorkspaceRegistry.GetMaxRowCount("INFORMERPANEL", Utils.RestrictionInterval.Minute);

                int prevItemsCount = SelectionState.FixedRows;
                int processedCount = 0;

                bool inhibited = false;

                blockUI();

                // Showing sheet -1 while rows are added in bulk. The old sheet is restored on
                // every exit: cancellation, success and the catch.
                int oldSheet = SelectionState.showSheet;
                try
                {
                    this.SelectionState.IsUpdating = true;
                    SelectionState.showSheet = -1;

                    int rowToSelect = -1;
                    TreeRow rowToSelel = null;
                    bool firstTime = true;
                    bool limitReached = false;

                    for (int i = 0; i < instrumentItems.Count; i++)
                    {
                        // A newer load or destroy cancelled this one. The table state is restored
                        // and the UI unblocked before leaving mid-list.
                        if (token.IsCancellationRequested)
                        {
                            SelectionState.IsUpdating = false;
                            SelectionState.showSheet = oldSheet;
                            unblockUI();
                            return;
                        }
                        // Checked before each item. For example, with a limit of 100 and 98 fixed
                        // rows, two resolved items are added; at the third, 2 + 98 = 100 sets
                        // inhibited, and later resolved items are refused.
                        if (maxRowsCount != -1 && !inhibited && processedCount + prevItemsCount >= maxRowsCount)
                        {
                            inhibited = true;
                        }

                        InstrumentDescription insDescr = instrumentItems[i].InstrumentDescription;
                        string comment = instrumentItems[i].Comment;

                        TreeRow existsRow = SelectionState.rows.FirstOrDefault(row =>
                            row.DataRow != null && ((WatchlistRow)row.DataRow).Description != null &&
                            ((WatchlistRow)row.DataRow).Description == insDescr);

                        // A duplicate adds no row. The first duplicate clears the selection once.
                        // When appending, each duplicate is selected. The one with the lowest row
                        // index is remembered so the view can scroll to it.
                        if (existsRow != null)
                        {
                            if (firstTime)
                            {
                                SelectionState.SelectNone();

                                firstTime = false;
                            }

                            if (!isPopulate)
                            {
                                SelectionState.SelectSingleRow(existsRow);
                            }

                            int indexOfSelectedRow = SelectionState.rows.IndexOf(existsRow);

                            if (rowToSelect > indexOfSelectedRow || rowToSelect == -1)
                            {
                                rowToSelect = indexOfSelectedRow;
                                rowToSelel = existsRow;
                            }
                        }
                        else
                        {
                            // New rows are added as regular rows (not free rows), carrying the
                            // item's comment, and resolve their instrument with the given search
                            // type.
                            WatchlistRow row = new WatchlistRow(insDescr, AppContext2.AppContext.CurrentUser().GetCache())
                            {
                                isFreeRow = false,
                                Comment = comment
                            };
                            row.LoadInstrument(searchInstrumentType);

                            // Once the limit is hit, resolved rows are refused and the info
                            // message is flagged. Unresolved rows fall through to the else branch
                            // and do not count toward the limit.
                            if (inhibited && row.Instrument != null)
                            {
                                limitReached = true;
                            }
                            else
                            {
                                // An unresolved row is still added unless the search was by
                                // ticker, as for pasted text.
                                if (row.Instrument != null || searchInstrumentType != SearchInstrumentType.Ticker)
                                {
                                    TreeRow insRow = this.SelectionState.OnAddRow(row);
                                    SetupCustomCellButtons(insRow);
                                }
                                if (row.Instrument != null)
                                {
                                    processedCount++;
                                }
                            }
                        }
                    }
                    if (rowToSelel != null)
                    {
                        this.SelectionState.ScrollIntoView(rowToSelel);
                    }
                    SelectionState.IsUpdating = false;
                    SelectionState.showSheet = oldSheet;
                    // Raised once after the whole batch, since IsUpdating held back per-row
                    // updates.
                    this.SelectionState.ListChangedHandler();

                    if (limitReached)
                    {
                        // The message is marshalled to the UI thread and shows the panel's
                        // configured maximum row count.
                        AdvancedMessageBox.ShowErrorMarshaled(Localizer.GetString("error.Throtling.Rows", new[] { Utils.GetMaxRowCount("INFORMERPANEL") }, null), "Info");
                    }
                }
                catch
                {
                    SelectionState.showSheet = oldSheet;
                }

                // A cancellation seen after the loop skips saving, so a superseded load does not
                // overwrite the list.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // When populating, the rows came from the stored list, so saving them back is
                // skipped.
                if (!isPopulate)
                {
                    SaveList();
                }

                unsetRowForWatchlist();
                unblockUI();
            }, token);
        }
    }
}
