/*
 * Shows a grid of instruments (wt) that the user fills by searching, typing, pasting,
 * double-clicking empty space, or by picking one of the named lists held by the list control
 * (wlistCtrl). Every addition goes through StartPopulate, which cancels the run before it and
 * then, on a background task, selects rows already present, builds and styles new rows within a
 * row limit, and saves the named list. Saved panel settings arrive in callBack, which parks their
 * instruments in onListPopulated until populate can merge them into the named list once the panel
 * is Ready. Price changes stamp a time that UpdateItems later uses to send the first selected
 * instrument to linked panels. The constructor builds the grid before the list control, and
 * destroy unhooks both.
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

using LorbeVik.Cache.Instruments;
using CommonLib.ExternalLinks;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.util;
using AccountDetails;
using AccountDetails2;
using App.ModifyOrders;
using App.Toolbar;
using BasketPanel;
using Globals;
using Grid;
using InstrumentLookup;
using OrderEntry;
using Orders2;
using Overlays;
using PanelNameAttribute;
using Session;
using TradeSelectors;

namespace Positions
{
    /// <summary>
    /// The grid (wt), the main menu (mainMenu), Context and populateStatus are inherited from
    /// ChartPanelBase, together with the linking and menu helpers that this class overrides or
    /// calls.
    /// </summary>
    [AppDockPanel("WatchListPanel")]
    public class WatchListPanel : ChartPanelBase
    {
        /// <summary>
        /// Index of the per-row order entry button column. It is used both in wt.tableColumns and
        /// as a row.Cells index, styled in onPriceProcess and handled by
        /// WatchListPanel_OnProcessTradablePrice.
        /// </summary>
        private const int II_ADVANCED_ORDER_ENTRY_PLUGIN = 83;
        /// <summary>
        /// Index of the per-row market order button column; it is handled the same way as the order
        /// entry column but opens a market order.
        /// </summary>
        private const int II_MD_TRADABLE_PLUGIN = 84;
        /// <summary>
        /// Index of the per-row chart button column. Clicking it passes the row's tradable id to
        /// the shared ExternalLink.
        /// </summary>
        private const int II_CHART_PLUGIN = 85;
        /// <summary>
        /// When this column or column 25 is displayed, RecalculateTotal recomputes income once the
        /// call counter is past one.
        /// </summary>
        private const int UTIL_COLUMN_MIDDLE_SPREAD_PCT = 92;

        /// <summary>
        /// Computed once for all panels: true unless both resource keys are hidden. It gates the
        /// per-row SendOrderRequests call in RecalculateTotal.
        /// </summary>
        private static readonly bool orderItemsEnabled = !CommonResources.IsHidden("panel.watchlist.Order") || !CommonResources.IsHidden("panel.watchlist.MarketOrder");

        /// <summary>
        /// Shared by every watch list panel; the chart button column writes a tradable id into it
        /// and links it under "EXTERNAL_LINK".
        /// </summary>
        private static ITChartAdvancedExternalLink _iTChartAdvancedExternalLink;
        /// <summary>
        /// Each panel adds UpdatePublicAccountFilter here in initializeWatchlist and removes it in
        /// deinitializeWatchlist, so one ExternalLink assignment refreshes every live panel.
        /// </summary>
        private static Action onTChartAdvancedExternalLinkChanged;

        /// <summary>
        /// Overlay that covers the panel while StartPopulate runs, showing titleLoad; it is
        /// disposed in destroy.
        /// </summary>
        private LoadingOverlay tableLoaded;
        /// <summary>
        /// Set in Localize and read through a lambda in BlockMenu, so the overlay shows the current
        /// language's text.
        /// </summary>
        private string titleLoad;
        /// <summary>
        /// Instruments read from saved settings in callBack and waiting for populate to merge them
        /// into the named list; populate sets it back to null so the merge happens once.
        /// </summary>
        private List<InstrumentItem> onListPopulated;
        /// <summary>
        /// Set by AccountLinking_In so the next RecalculateTotal recomputes income even when the
        /// counter and column conditions are not met.
        /// </summary>
        private bool shouldRecalculateTotal;
        private List<TradeAction> actions;
        private ToolStripMenuItem miRemoveInstrument;
        private ToolStripMenuItem miContractSpecification;
        private ToolStripMenuItem miClearAll;
        private ToolStripMenuItem miWatchlistsMenu;
        private ToolStripMenuItem miShowChart;
        private ToolStripMenuItem miShowMarketDepth;
        private ToolStripMenuItem miShowTrades;
        private ToolStripMenuItem miShowOrderEntry;
        private WatchlistListControl wlistCtrl;
        /// <summary>
        /// Tick stamp of the last grid price change; -1 means no symbol linking is pending for
        /// UpdateItems.
        /// </summary>
        private long currentPriceChange;
        /// <summary>
        /// Counts RecalculateTotal calls since income was last recomputed; it is reset to zero only
        /// when the recomputation runs.
        /// </summary>
        private int lotSizeConvertSettingsChanged;
        /// <summary>
        /// Source for the running StartPopulate task. Each call cancels the previous source and
        /// creates a new one, so only the latest run continues; destroy cancels it too.
        /// </summary>
        private CancellationTokenSource CancellationTokenSource;

        /// <summary>
        /// The setter is internal, and each assignment raises onTChartAdvancedExternalLinkChanged
        /// so every subscribed panel refreshes its access filter.
        /// </summary>
        public static ITChartAdvancedExternalLink ExternalLink
        {

            get
            {
                return _iTChartAdvancedExternalLink;
            }
            internal set
            {
                _iTChartAdvancedExternalLink = value;
                onTChartAdvancedExternalLinkChanged?.Invoke();
            }

        }
        public override List<TradeAction> GetActions
        {
            get
            {
                return actions;
            }
        }
        /// <summary>
        /// Builds the panel's context menu. Tags hold either a resource key or, for the show-panel
        /// items, the link name that ShowPanel_Click passes to WindowFactory.LinkInterfaceObject.
        /// preparePopup enables or disables these items each time the menu opens.
        /// </summary>
        private void createMenu()
        {
            ToolStripMenuItem m = new ToolStripMenuItem(CommonResources.GetString("panel.watchlist.menu.AddSymbol"));
            m.Tag = "panel.watchlist.menu.AddSymbol";
            m.Click += delegate (object obj, EventArgs e)
            {
                AddSymbol();
            };
            mainMenu.Items.Add(m);

            // Common items sit between Add Symbol and Remove Instrument, so preparePopup's
            // Items[0] stays the Add Symbol item.
            AddCommonMenuItems(mainMenu.Items);
            m = new ToolStripMenuItem(CommonResources.GetString("panel.watchlist.menu.RemoveInstrument"));
            m.Tag = "panel.watchlist.menu.RemoveInstrument";
            m.Click += RemoveSelected;
            mainMenu.Items.Add(m);
            // MergeIndex sets where the item lands when this menu is merged into another
            // ToolStrip.
            m.MergeIndex = 34;
            miRemoveInstrument = m;

            miClearAll = new ToolStripMenuItem(CommonResources.GetString("panel.watchlist.menu.clearAll"));
            miClearAll.Tag = "panel.watchlist.menu.clearAll";
            miClearAll.Click += miClearAll_Click;
            mainMenu.Items.Add(miClearAll);
            
            mainMenu.Items.Add(new ToolStripSeparator());
            
            // Left empty here; preparePopup refills its drop-down from wlistCtrl each time the
            // menu opens.
            miWatchlistsMenu = new ToolStripMenuItem(CommonResources.GetString("panel.watchlist.menu.InstrumentLists"));
            miWatchlistsMenu.Tag = "panel.watchlist.menu.InstrumentLists";
            mainMenu.Items.Add(miWatchlistsMenu);
            
            mainMenu.Items.Add(new ToolStripSeparator());
            
            // Each show-panel item exists only when its resource key is not hidden, so its field
            // can stay null; preparePopup checks each one before use.
            if (!CommonResources.IsHidden("panel.watchlist.showChartMI"))
            {
                miShowChart = new ToolStripMenuItem(CommonResources.GetString("panel.watchlist.showChartMI"));
                miShowChart.Tag = "CHARTPANEL";
                miShowChart.Click += ShowPanel_Click;
                mainMenu.Items.Add(miShowChart);
            }

            if (!CommonResources.IsHidden("panel.watchlist.showMDMI"))
            {
                miShowMarketDepth = new ToolStripMenuItem(CommonResources.GetString("panel.watchlist.showMDMI"));
                miShowMarketDepth.Tag = "LEVEL2PANEL";
                miShowMarketDepth.Click += ShowPanel_Click;
                mainMenu.Items.Add(miShowMarketDepth);
            }

            if (!CommonResources.IsHidden("panel.watchlist.showTSMI"))
            {
                miShowTrades = new ToolStripMenuItem(CommonResources.GetString("panel.watchlist.showTSMI"));
                miShowTrades.Tag = "TRADESPANEL";
                miShowTrades.Click += ShowPanel_Click;
                mainMenu.Items.Add(miShowTrades);
            }

            if (!CommonResources.IsHidden("panel.watchlist.showOEMI"))
            {
                miShowOrderEntry = new ToolStripMenuItem(CommonResources.GetString("panel.watchlist.showOEMI"));
                miShowOrderEntry.Tag = "NAME_ADVANCED_ORDER_ENTRY_PANEL";
                miShowOrderEntry.Click += ShowPanel_Click;
                mainMenu.Items.Add(miShowOrderEntry);
            }
            mainMenu.Items.Add(new ToolStripSeparator());
            m = new ToolStripMenuItem(CommonResources.GetString("panel.watchlist.menu.ViewInstrument"));
            m.Click += ShowInstrumentReport;
            m.Tag = "subscr.popup.viewInstrumentReport";

            mainMenu.Items.Add(m);
            // Visible only when the DCache feature exists and an active contract specification
            // report definition is found.
            m.Visible = (Context.FeatureFlags.DCache != null && Context.FeatureFlags.DCache.GetReportManager().API_GetActiveReportDefinition("_REPORTKEY_Contract Specification Report") != null);
            m.MergeIndex = 36;
            miContractSpecification = m;
            // IsAddMenuNew is a virtual hook that returns true in this class.
            AddSystemMenusToPluginMenuAndRelatedLogic(IsAddMenuNew());

            ProcessHotkeysMenu();
        }

        /// <summary>
        /// Creates the list control and gives it a callback that turns the grid's current rows into
        /// InstrumentItems with their comments; the control uses that callback to read the grid.
        /// The grid must already exist, which the constructor ensures.
        /// </summary>
        protected virtual void InitializeWatchlistListCtrl()
        {
            wlistCtrl = new WatchlistListControl();
            wlistCtrl.getInstrumentItemsMethod = () =>
            {
                var list = new List<InstrumentItem>();
                // Before the grid is built, the control gets an empty list instead of failing.
                if (wt == null) return list;
                wt.execBlockedRowOperation();
                WatchlistItem wlInstrument = null;
                for (int i = 0; i < wt.datasource.Count; i++)
                {
                    // Rows whose data is not a WatchlistItem, such as total rows, are skipped.
                    wlInstrument = wt.datasource[i].RowData as WatchlistItem;
                    if (wlInstrument != null)
                    {
                        list.Add(new InstrumentItem(wlInstrument.InstrumentInfo, wlInstrument.Comment));
                    }
                }
                return list;
            };
            wlistCtrl.onAddInstrumentsButtonClicked += AddSymbol;
            wlistCtrl.onListChanged += WlistCtrl_onListChanged;
            Controls.Add(wlistCtrl);
        }

        /// <summary>
        /// Detaches the events wired in InitializeWatchlistListCtrl and disposes the control.
        /// Setting it to null makes SaveList, populate and the other null checks do nothing
        /// afterward.
        /// </summary>
        private void deinitializeWatchlistListCtrl()
        {
            if (wlistCtrl == null) return;
            wlistCtrl.onAddInstrumentsButtonClicked -= AddSymbol;
            wlistCtrl.onListChanged -= WlistCtrl_onListChanged;
            wlistCtrl.Dispose();
            wlistCtrl = null;
        }


        /// <summary>
        /// Builds and configures the grid. It is first initialized with a prototype WatchlistItem,
        /// then its columns, layout and editor are set, and then it is initialized again so the
        /// final configuration takes effect. Handlers for keys, double-click, price changes, row
        /// changes, added elements and cell edits are attached here.
        /// </summary>
        private void initializeWatchlist()
        {
            wt = new GridControl();
            wt.Init(new WatchlistItem((SessionSettings)null), this);
            // Subscribes to the static link-change event; deinitializeWatchlist removes an equal
            // delegate, which matches because delegates compare by target and method.
            onTChartAdvancedExternalLinkChanged += new Action(UpdatePublicAccountFilter);
            wt.AllowQuotesLayoutOnly = true;
            wt.ForbidChangePanelMode = true;
            wt.Dock = DockStyle.Fill;


            wt.KeyPress += WatchListPanel_KeyPress;
            wt.KeyDown += wlTable_KeyDown;
            wt.PreviewKeyDown += WatchListPanel_PreviewKeyDown;
            wt.onPriceChanged += WatchListPanel_OnPriceChange;
            wt.MouseDoubleClick += OnDoubleClick;
            // Any row change saves the named list through OnRowsChanging.
            wt.onRowsChanged += OnRowsChanging;
            wt.UpdateOnlyVisibleRows = true;
            // Column 13 is the default sort order column; SetXmlSettings restores it when saved
            // settings leave -1.
            wt.orderSortColumnIndex = 13;
            wt.GroupingEnabled = false;
            wt.AllowMultiSelect = true;
            wt.AllowTotal = false;
            wt.AssemblyType.Add(typeof(WatchlistItem));

            wt.onElementAdded += Wt_onElementAdded;
            wt.setSortableColumnsByDefault(wt.tableColumns[13], wt.tableColumns[3], true);
            // Column 47 is the editable row comment; its edits reach case 47 of
            // WatchListPanel_OnProcessTradablePrice, which truncates long text.
            wt.tableColumns[47].Editable = true;
            // The three button columns are visible but disabled at column level;
            // ApplyColumnsStyling enables their cells row by row.
            wt.tableColumns[II_ADVANCED_ORDER_ENTRY_PLUGIN].Enabled = false;
            wt.tableColumns[II_ADVANCED_ORDER_ENTRY_PLUGIN].Visible = true;
            wt.tableColumns[II_MD_TRADABLE_PLUGIN].Enabled = false;
            wt.tableColumns[II_MD_TRADABLE_PLUGIN].Visible = true;
            wt.tableColumns[II_CHART_PLUGIN].Visible = true;
            wt.tableColumns[II_CHART_PLUGIN].Enabled = false;

            // Moves these columns to fixed display positions before the default layout is stored
            // in the column headers on the next line.
            wt.tableColumns[89].DisplayIndex = 12;
            wt.tableColumns[88].DisplayIndex = 10;
            wt.tableColumns[87].DisplayIndex = 5;


            wt.SetDefaultLayoutToColumnHeaders();
            WTBooleanInheritCellValue itemsSelectorControl = new WTBooleanInheritCellValue(true);
            wt.tableColumns[0].CellBeforeEditControl = itemsSelectorControl;
            // Cell value changes, including button clicks in the plugin columns, are routed by
            // column index to WatchListPanel_OnProcessTradablePrice.
            wt.onCellValueChanged += new GridControl.CellValueUpdater(WatchListPanel_OnProcessTradablePrice);
            wt.Init();
            Controls.Add(wt);
            wt.owner = mainMenu;
            wt.onCellAmountUpdated = SetAmountText;
        }


        /// <summary>
        /// Detaches the grid handlers attached in initializeWatchlist and the static link-change
        /// subscription, so the static delegate no longer refers to this panel.
        /// </summary>
        private void deinitializeWatchlist()
        {
            if (wt == null)
                return;
            wt.KeyPress -= WatchListPanel_KeyPress;
            wt.KeyDown -= wlTable_KeyDown;
            wt.PreviewKeyDown -= WatchListPanel_PreviewKeyDown;
            wt.MouseDoubleClick -= OnDoubleClick;
            wt.onElementAdded -= Wt_onElementAdded;
            wt.onRowsChanged -= OnRowsChanging;
            onTChartAdvancedExternalLinkChanged -= new Action(UpdatePublicAccountFilter);
        }

        /// <summary>
        /// Builds the panel. The order matters: the grid comes first because the list control's
        /// item callback reads wt, and the search control is set up after wlistCtrl exists because
        /// it is handed that control.
        /// </summary>
        public WatchListPanel(Session.AppContext app, bool isSatelite)
          : base(app, isSatelite)
        {
            // Starts with no pending symbol link for UpdateItems.
            currentPriceChange = -1L;
            tableLoaded = new LoadingOverlay(this);
            checkDataSentFlag = true;
            panelMode = ChartPanelBase.PanelMode.Default;
            initializeWatchlist();
            SetSize(410, 450);
            initializeTextEdit();

            HelpTopic = "watchlistPanel.helpIndex";
            // Hooks instrument removal so matching futures rows are removed from the grid; destroy
            // removes this hook.
            Session.AppContext.GetInstance().FeatureFlags.GetInstruments().
                Add_OnInstrumentDescriptionRemove(OnInstrumentDescrItemRemove);

            
            InitializeWatchlistListCtrl();

            InitializeSearchControl(null, wlistCtrl);

            createMenu();
            AddToAutoSave = true;
            AllowAccountLinking = true;
            AllowSymbolLinking = true;
            UpdatePanelName();
        }
        /// <summary>
        /// Starts an instrument search when a letter or digit is typed into the grid. When account
        /// linking is active, uppercase letters do not start a search. The search window is placed
        /// using the panel bounds in screen coordinates, or the raw bounds when the panel has no
        /// parent.
        /// </summary>
        private void WatchListPanel_KeyPress(object sender, KeyPressEventArgs e)
	{
	    if (((!char.IsLetterOrDigit(e.KeyChar)) || ((AccountLinkingSettings.IsActive()) && (char.IsUpper(e.KeyChar))))) return;
	    Rectangle bounds = (Parent  != null) ? Parent.RectangleToScreen(Bounds) : Bounds;
	    // The search engine gets AddAllInstruments to add every result and AddSymbol to open the
	    // full search dialog.
	    InstrumentSearchEngine.InstrumentSearchStart(e.KeyChar, new InstrumentSearchParentInfo(e.KeyChar, bounds, AddAllInstruments, AddSymbol));
	}

        /// <summary>
        /// Adds every instrument from the last search result as a user addition (isPopulate false),
        /// so rows already present are selected and the list is saved.
        /// </summary>
        public void AddAllInstruments()
        {
            StartPopulate(InstrumentSearchEngine.SearchResult.Instruments.Select(x => new InstrumentItem(x, null)).ToList(), isPopulate: false, searchInstrumentType: FOSearchInstrumentType.STOCKS_COMPONENTS_EXCLUDED);
            Focus();
        }

        /// <summary>
        /// Ctrl+C copies the display names of the selected instruments, one per line, and copies
        /// nothing when no selected row has an instrument. Delete removes the selected rows.
        /// </summary>
        private void wlTable_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.KeyCode == Keys.C && e.Modifiers == Keys.Control)
            {
                StringBuilder sb = new StringBuilder();
                foreach (GridRow row in wt.SelectedRows)
                {
                    WatchlistItem wl = row.RowData as WatchlistItem;
                    if (wl != null && wl.Instrument != null)
                    {
                        sb.Append(wl.Instrument.DisplayName);
                        sb.Append(System.Environment.NewLine);
                    }
                }
                if (sb.Length > 0)
                    Clipboard.SetText(sb.ToString(), TextDataFormat.UnicodeText);
            }
            if (e.KeyCode == Keys.Delete)
            {
                RemoveSelected(null, null);
            }
        }

        /// <summary>
        /// Ctrl+V is caught in PreviewKeyDown, before the grid's own key handling runs.
        /// </summary>
        private void WatchListPanel_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.V)
            {
                PasteSymbolsToList();
            }
        }

        /// <summary>
        /// Pastes symbols from the clipboard. For example, "AAA;BBB" followed by a new line and
        /// "CCC" splits into three entries, and empty pieces are dropped. Each entry becomes an
        /// instrument description built from the symbol text only.
        /// </summary>
        private void PasteSymbolsToList()
        {
            try
            {
                string symbols = Clipboard.GetText();
                if (string.IsNullOrEmpty(symbols))
                    return;
                var parsedSymbolsArr = symbols.Split(new[] { ";", Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                var parsedSymbolsList = new List<InstrumentItem>();
                foreach (var symbol in parsedSymbolsArr)
                {
                    var inDescr = InstrumentDescription.CreateInstrumentDescription((InstrumentTypeEnum)(-1), "", symbol, "", 0);
                    parsedSymbolsList.Add(new InstrumentItem(inDescr,null));
                }
                if (parsedSymbolsList.Count > 0)
                    StartPopulate(parsedSymbolsList, false, searchInstrumentType: FOSearchInstrumentType.RETURN_ONLY_INSTRUMENT);
            }
            catch { }
        }

        /// <summary>
        /// Sets the button bitmaps for the three plugin cells of one row from the current theme.
        /// Total rows are skipped. It is called for new rows by ApplyColumnsStyling and for every
        /// row by ThemeChanged. The chart button gets only normal and rollover bitmaps.
        /// </summary>
        private void onPriceProcess(GridRow row)
        {
            var themeInfo = AppStyle.GetInstance().CurrentTheme;
            if (row != null && !(row is WTTotalRow))
                {
                    row.Cells[II_ADVANCED_ORDER_ENTRY_PLUGIN, true].ThemeCellStyle.normalButtonBitmap = themeInfo.GetBitmap("common_icons.oe_button_default.png", IconSize.Normal);
                    row.Cells[II_ADVANCED_ORDER_ENTRY_PLUGIN, true].ThemeCellStyle.rolloverButtonBitmap = themeInfo.GetBitmap("common_icons.oe_button_hover.png", IconSize.Normal);
                    row.Cells[II_ADVANCED_ORDER_ENTRY_PLUGIN, true].ThemeCellStyle.normalDisabledButtonBitmap = themeInfo.GetBitmap("common_icons.oe_button_disabled_default.png", IconSize.Normal);
                    row.Cells[II_ADVANCED_ORDER_ENTRY_PLUGIN, true].ThemeCellStyle.rolloverDisabledButtonBitmap = themeInfo.GetBitmap("common_icons.oe_button_disabled_hover.png", IconSize.Normal);
                    row.Cells[II_MD_TRADABLE_PLUGIN, true].ThemeCellStyle.normalButtonBitmap = themeInfo.GetBitmap("common_icons.market_button_default.png", IconSize.Normal);
                    row.Cells[II_MD_TRADABLE_PLUGIN, true].ThemeCellStyle.rolloverButtonBitmap = themeInfo.GetBitmap("common_icons.market_button_hover.png", IconSize.Normal);
                    row.Cells[II_MD_TRADABLE_PLUGIN, true].ThemeCellStyle.normalDisabledButtonBitmap = themeInfo.GetBitmap("common_icons.market_button_disabled_default.png", IconSize.Normal);
                    row.Cells[II_MD_TRADABLE_PLUGIN, true].ThemeCellStyle.rolloverDisabledButtonBitmap = themeInfo.GetBitmap("common_icons.market_button_disabled_hover.png", IconSize.Normal);
                    row.Cells[II_CHART_PLUGIN, true].ThemeCellStyle.normalButtonBitmap = themeInfo.GetBitmap("common_icons.it_chart_advanced_button_default.png", IconSize.Normal);
                    row.Cells[II_CHART_PLUGIN, true].ThemeCellStyle.rolloverButtonBitmap = themeInfo.GetBitmap("common_icons.it_chart_advanced_button_hover.png", IconSize.Normal);
                }
        }


        /// <summary>
        /// Virtual hook; its result is passed to AddSystemMenusToPluginMenuAndRelatedLogic in
        /// createMenu.
        /// </summary>
        protected virtual bool IsAddMenuNew()
        {
            return true;
        }

        /// <summary>
        /// Handles a cell value change; index is the column. Rows that are not WatchlistItems are
        /// ignored. Column 47 truncates the comment, and only when truncation changed it does it
        /// update the row, save the list and reindex. The plugin columns open order entry or a
        /// market order, or pass the row to the external chart link.
        /// </summary>
        private void WatchListPanel_OnProcessTradablePrice(IQuoteSink item, int index)
        {
            var wsRow = item as WatchlistItem;
            if (wsRow == null) return;
            switch (index)
            {
                case 47:
                    string comment = TextHelpers.TruncateLongString(wsRow.Comment);
                    if (comment != wsRow.Comment)
                    {
                        wsRow.Comment = comment;
                        wsRow.wsTable.DoTableUpdate(item);
                        SaveList();
                        wt.UpdateIndicesInDataGridOrder();
                    }
                    break;
                case II_ADVANCED_ORDER_ENTRY_PLUGIN:
                    SetTradePriceByOrderType(wsRow, OrderWindowType.OrderEntry);
                    break;
                case II_MD_TRADABLE_PLUGIN:
                    SetTradePriceByOrderType(wsRow, OrderWindowType.MarketOrder);
                    break;
                case II_CHART_PLUGIN:
                    // Writes the row's tradable id into the shared link before linking it, so the
                    // receiver sees the selected instrument.
                    ExternalLink.TradableId = wsRow.InstrumentInfo.GetCorrectTradableId();
                    TradeClient2.Instance.LinkInterfaceObject("EXTERNAL_LINK", ExternalLink);
                    break;
                default:

                    break;
            }
        }


        /// <summary>
        /// Opens a trade window for the row's instrument and sets its order type and tradable price
        /// mode. The price mode comes from the order type and the instrument. If the opened panel
        /// is not a TradeWindowHost or has no advanced entry, nothing is applied.
        /// </summary>
        private void SetTradePriceByOrderType(WatchlistItem wsRow, OrderWindowType orderType)
        {
            if (wsRow == null)
                return;
            AdvancedOrderEntry orderEntry = (WindowFactory.Instance.OpenPanel(true, true, false,
                Screen.FromControl(this), wsRow.Instrument?.InstrumentDescription) as TradeWindowHost)?.AdvancedEntry;
            if (orderEntry == null)
                return;
            ScalperPanelData p = new ScalperPanelData();
            p.SetOrderType((int)orderType);
            p.SetMode(Utils.TradablePriceTypeByOrderType((int)orderType, wsRow.Instrument));
            orderEntry.ApplyParams(p);
        }
        public override string PanelHeader
        {
            get
            {
                return CommonResources.GetString("panel.watchlist");
            }
        }

        /// <summary>
        /// This key also names the panel type in the PanelLimits checks of Wt_onElementAdded, while
        /// StartPopulate uses the same literal for its row limit and error title.
        /// </summary>
        public override string ToString()
        {
            return "INFORMERPANEL";
        }

        /// <summary>
        /// Cancels any running populate first, so its loop stops at the next token check before the
        /// grid handlers and list control are torn down. It then removes the instrument-removal
        /// hook, clears the watchlists submenu, calls base teardown and disposes the loading
        /// overlay.
        /// </summary>
        public override void destroy()
        {
            CancellationTokenSource?.Cancel();
            deinitializeWatchlist();
            deinitializeWatchlistListCtrl();
            Session.AppContext.GetInstance().FeatureFlags.GetInstruments().
                Remove_OnInstrumentDescriptionRemove(OnInstrumentDescrItemRemove);
            miWatchlistsMenu?.DropDownItems?.Clear();
            base.destroy();
            tableLoaded?.Dispose();
            tableLoaded = null;
        }

        /// <summary>
        /// Re-applies the themed button bitmaps to every existing row, because onPriceProcess reads
        /// the bitmaps from the current theme.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            wt?.datasource?.ForEach(row => onPriceProcess(row));
            wlistCtrl?.ThemeChanged();
        }

        /// <summary>
        /// Sets the flag so the next RecalculateTotal recomputes income for the new accounts.
        /// </summary>
        public override void AccountLinking_In(List<Account> accounts, ChartPanelBase app = null)
        {
            base.AccountLinking_In(accounts, app);
            shouldRecalculateTotal = true;
        }

        /// <summary>
        /// Runs only when the panel is Ready. If saved instruments are pending, it makes sure the
        /// named list exists, then adds the items not already in it, dropping duplicates within the
        /// pending set. For example, pending A, A, B with the list holding B adds only A. It then
        /// repopulates the control.
        /// </summary>
        public override void populate()
        {
            if (populateStatus != cv.PanelState.Ready)
                return;

            if (wlistCtrl != null && onListPopulated != null && onListPopulated.Count > 0)
            {
                if (!Session.AppContext.GetInstance().GetCache().GetAvailableLists().ContainsName(wlistCtrl.listName))
                {
                    // Repopulating is expected to create the list named by listName before the
                    // indexer below looks it up.
                    wlistCtrl.Repopulate();
                }

                var currentList = Session.AppContext.GetInstance().GetCache().GetAvailableLists()[wlistCtrl.listName].Instruments;
                var itemsToAdd = new List<InstrumentItem>();
                foreach (var element in onListPopulated)
                {
                    if (!itemsToAdd.Contains(element) && !currentList.Contains(element))
                    {
                        itemsToAdd.Add(element);
                    }
                }
                // Cleared before adding, so a later populate does not merge the same items again.
                onListPopulated = null;
                AddSavedItems(itemsToAdd);
            }
            wlistCtrl?.Repopulate();
        }

        /// <summary>
        /// Requires wlistCtrl to be non-null; the only caller checks this.
        /// </summary>
        private void AddSavedItems(List<InstrumentItem> savedItems)
        {
            wlistCtrl.AddInstruments(savedItems);
        }


        /// <summary>
        /// The list control's visibility follows the toolbar, and the search control is attached to
        /// wlistCtrl only while the toolbar is shown.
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
                if (wlistCtrl != null)
                    wlistCtrl.Visible = value;
                SetUpSearchControl(null, ShowToolBar ? wlistCtrl : null, false);
            }
        }

        /// <summary>
        /// When a different named list is picked, the grid is filled from a copy of its
        /// instruments. isPopulate true means existing rows are not selected, the sort model is
        /// saved, and StartPopulate does not save the list back.
        /// </summary>
        private void WlistCtrl_onListChanged()
        {
            StartPopulate(new List<InstrumentItem>(Session.AppContext.GetInstance().GetCache().GetAvailableLists()[wlistCtrl.selectedListName].Instruments), true, FOSearchInstrumentType.ALL);
        }

        /// <summary>
        /// Skips the item when panel limits forbid updating controls. Otherwise it sends the added
        /// item's instrument through StartPopulate so the limit, resolution and styling rules apply
        /// to it.
        /// </summary>
        private void Wt_onElementAdded(object sender, EventArgs e)
        {

            if (!dm.PanelLimits.canUpdateControls(ToString(), wt)) return;
            WatchlistItem informer = sender as WatchlistItem;
            if (informer == null) return;

            StartPopulate(new List<InstrumentItem>() { new InstrumentItem(informer.InstrumentInfo, null) }, false, FOSearchInstrumentType.STOCKS_COMPONENTS_EXCLUDED);

        }

        private void miClearAll_Click(object sender, EventArgs e)
        {
            // Rows are collected first and removed afterwards, so the datasource is not changed
            // while it is being iterated. Rows with DoRemove set are kept.
            List<IQuoteSink> itemIds = new List<IQuoteSink>();
            for (int i = 0; i < wt.datasource.Count; i++)
            {
                WatchlistItem item = wt.datasource[i].RowData as WatchlistItem;
                if (item == null || item.DoRemove)
                    continue;
                itemIds.Add(item);
            }
            // Blocking the table around the removals and calling dgvUpdate once keeps the grid
            // from redrawing after each row; the list is saved after it is unblocked.
            wt.BlockTable = true;
            for (int i = 0; i < itemIds.Count; i++)
            {
                wt.RemoveByItemId(itemIds[i].ItemId);
            }
            wt.dgvUpdate(null);
            wt.BlockTable = false;
            SaveList();
        }

        /// <summary>
        /// When an instrument description is removed, deletes grid rows for futures with the same
        /// instrument name. It does nothing before the main reply status is set. Rows are collected
        /// before removal so the datasource is not changed while it is being iterated, and
        /// exceptions are ignored.
        /// </summary>
        private void OnInstrumentDescrItemRemove(InstrumentDescription s)
        {
            if (wt == null)
                return;
            if (!Session.AppContext.GetInstance().FeatureFlags.MainReplyStatus())
                return;
            try
            {
                List<IQuoteSink> rowsToDelete = new List<IQuoteSink>();
                for (int i = 0; i < wt.datasource.Count; i++)
                {
                    WatchlistItem wl = wt.datasource[i].RowData as WatchlistItem;
                    if (wl != null && wl.InstrumentInfo != null && wl.InstrumentInfo.InstrumentType == InstrumentTypeEnum.FUTURE && wl.InstrumentInfo.InstrumentName == s.InstrumentName)
                    {
                        rowsToDelete.Add(wt.datasource[i].RowData);
                    }
                }
                for (int i = 0; i < rowsToDelete.Count; i++)
                {
                    wt.RemoveByItemId(rowsToDelete[i].ItemId);
                }
            }
            catch { }
        }

        /// <summary>
        /// Shows the instrument report for the selected rows that have a resolved instrument; any
        /// exception is ignored.
        /// </summary>
        public void ShowInstrumentReport(object event_sender, EventArgs e)
        {
            try
            {
                List<Instrument2> instrumentDescriptions = new List<Instrument2>();
                foreach (WatchlistItem selectedItem in wt.SelectedItems)
                {
                    if (selectedItem.Instrument != null)
                        instrumentDescriptions.Add(selectedItem.Instrument);
                }
                InstrumentReport.ViewInstrumentReport(instrumentDescriptions);
            }
            catch { }
        }

        /// <summary>
        /// Runs before the menu opens. The first item (Add Symbol) is enabled. Remove, contract
        /// specification and show-panel items need a selection, Clear All needs at least one row,
        /// and the watchlists submenu is rebuilt from the list control. Exceptions are logged.
        /// </summary>
        public override void preparePopup()
        {
            try
            {
                base.preparePopup();
                mainMenu.Items[0].Enabled = true;
                ActionResult errorDescr = wt.SelectedItems.Count > 0 ? ActionResult.Ok() : ActionResult.Error("Watchlist has no selected symbol");
                if (miRemoveInstrument != null)
                    MenuItemHelper.EnableActionByResult(miRemoveInstrument, errorDescr);
                if (miContractSpecification != null)
                    MenuItemHelper.EnableActionByResult(miContractSpecification, errorDescr);
                if (miClearAll != null)
                    MenuItemHelper.EnableActionByResult(miClearAll, wt.datasource.Count > 0 ? ActionResult.Ok() : ActionResult.Error("Watchlist is empty"));
                if (miWatchlistsMenu != null)
                {
                    miWatchlistsMenu.DropDownItems.Clear();
                    miWatchlistsMenu.DropDownItems.AddRange(wlistCtrl.WatchlistsToolStripMenuItems.ToArray());
                }
                var menu = miShowChart;
                if (menu != null)
                    MenuItemHelper.EnableActionByResult(menu, errorDescr);
                menu = miShowMarketDepth;
                if (menu != null)
                    MenuItemHelper.EnableActionByResult(menu, errorDescr);
                menu = miShowTrades;
                if (menu != null)
                    MenuItemHelper.EnableActionByResult(menu, errorDescr);
                menu = miShowOrderEntry;
                if (menu != null)
                    MenuItemHelper.EnableActionByResult(menu, errorDescr);
            }
            catch (Exception ex)
            {
                Utils.WriteToTalnoNorDebug(ex);
            }
        }
        /// <summary>
        /// Tag holds the panel link name given in createMenu, such as "CHARTPANEL", and this panel
        /// is linked to the panel with that name.
        /// </summary>
        void ShowPanel_Click(object sender, EventArgs e)
        {
            var item = sender as ToolStripMenuItem;
            if (item != null)
            {
                WindowFactory.LinkInterfaceObject(item.Tag.ToString(), this);
            }
        }

        /// <summary>
        /// Debounces symbol linking: once more than 1,000,000 ticks have passed since the last
        /// price-change stamp, the first selected instrument is sent to linked panels and the stamp
        /// is cleared. For example, a stamp at T checked at T+500,000 stays pending, while at
        /// T+1,200,000 it links and resets to -1.
        /// </summary>
        public override void UpdateItems()
        {
            try
            {
                if (currentPriceChange != -1)
                {
                    if (Utils.Now().Ticks - currentPriceChange > 1000000)
                    {
                        if (wt.SelectedItems.Count > 0)
                        {
                            WatchlistItem firstItem = (WatchlistItem)wt.SelectedItems[0];
                            if (firstItem != null && firstItem.Instrument != null)
                            {
                                SymbolLinking_Out(firstItem.Instrument?.InstrumentDescription);
                            }
                        }
                        currentPriceChange = -1;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Re-renders the total row after base settings change, for example when the lots display
        /// changes.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            if (wt != null)
                wt.ReRenderTotal(false);
        }

        /// <summary>
        /// Income is recomputed when the counter is past one, the grid exists and column 25 or the
        /// middle spread column is displayed, or whenever shouldRecalculateTotal is set. For
        /// example, the first call makes the counter 1 and skips; a second call with column 25
        /// shown recomputes and resets the counter to 0.
        /// </summary>
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            lotSizeConvertSettingsChanged++;
            if (lotSizeConvertSettingsChanged > 1 && wt != null &&
                (
                wt.tableColumns[25].Displayed || wt.tableColumns[UTIL_COLUMN_MIDDLE_SPREAD_PCT].Displayed) ||
                shouldRecalculateTotal
                )
            {
                shouldRecalculateTotal = false;
                wt.RecalculateIncome();
                lotSizeConvertSettingsChanged = 0;
            }

            // When order items are enabled, each row sends its order requests; errors from any row
            // are ignored and stop the loop.
            if (orderItemsEnabled && wt != null)
            {
                try
                {
                    wt.datasource.ForEach(row =>
                    {
                        WatchlistItem wrow = row.RowData as WatchlistItem;
                        if (wrow != null)
                            wrow.SendOrderRequests();
                    });
                }
                catch
                {
                    // Ignore
                }
            }
        }

        /// <summary>
        /// Only records the time; UpdateItems acts on it later.
        /// </summary>
        private void WatchListPanel_OnPriceChange(object sender, EventArgs e)
        {
            currentPriceChange = Utils.Now().Ticks;
        }

        /// <summary>
        /// Called when the shared ExternalLink changes; it recomputes access and refreshes the grid
        /// data.
        /// </summary>
        private void UpdatePublicAccountFilter()
        {
            if (wt != null)
            {
                wt.ReCalculateAccess();
                wt.UpdateData();
            }
        }

        // remove items
        public void RemoveSelected(object sender, EventArgs e)
        {
            // Also called with null arguments by the Delete key handler.
            wt.RemoveSelectedRows();
        }

        /// <summary>
        /// Opens the instrument search dialog, filtered by GetLookupInstrumentType and
        /// SkipInstrument. The picked instruments are added through StartPopulate as user
        /// additions, so existing ones are selected and the list is saved.
        /// </summary>
        private void AddSymbol()
        {
            var instrumentDescriptions = TradeClient2Method.SearchInstrument(InstrumentFilter.Create(GetLookupInstrumentType(),
                SkipInstrument), this, true, null, false, true, SearchDialogMode.Default);
            if (instrumentDescriptions.Count > 0)
                StartPopulate(instrumentDescriptions.Select(x => new InstrumentItem(x, null)).ToList(), isPopulate: false, searchInstrumentType: FOSearchInstrumentType.STOCKS_COMPONENTS_EXCLUDED);
        }

        /// <summary>
        /// Filter hook for the search dialog; in this class it keeps every instrument.
        /// </summary>
        public virtual bool SkipInstrument(Instrument2 instrument)
        {
            return false;
        }

        /// <summary>
        /// Returns the first selected row's instrument, or null when nothing is selected or that
        /// row has no instrument.
        /// </summary>
        public override Instrument2 getInstrument()
        {
            if (wt.SelectedItems.Count > 0 && ((WatchlistItem)wt.SelectedItems[0]).Instrument != null)
            {
                return ((WatchlistItem)wt.SelectedItems[0]).Instrument;
            }
            return null;
        }
        /// <summary>
        /// Saves through the list control; after deinitializeWatchlistListCtrl it does nothing.
        /// </summary>
        protected virtual void SaveList()
        {
            if (wlistCtrl == null)
                return;

            wlistCtrl.SaveList();
        }

        /// <summary>
        /// Adds the selected list name as a hidden property, so callBack can restore it when
        /// settings are reapplied. Errors are logged and the base properties are still returned.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                try
                {
                    if (wlistCtrl != null)
                        properties.Add(new OrderParam("SelectedNameList", wlistCtrl.listName, 3, "property.hidden"));
                }
                catch (Exception ex)
                {
                    Utils.WriteToTalnoNorDebug(ex.Message);
                }
                return properties;
            }
        }

        /// <summary>
        /// Restores the default sort column 13 when the loaded settings leave the index at -1.
        /// </summary>
        public override void SetXmlSettings(XmlElement element)
        {
            base.SetXmlSettings(element);
            wt.orderSortColumnIndex = (wt.orderSortColumnIndex == -1) ? 13 : wt.orderSortColumnIndex;
        }

        /// <summary>
        /// Restores settings. The list name is applied before the symbols. Symbols are read first
        /// as a serialized InstrumentItem list and, if that gives null, as plain descriptions
        /// without comments.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            OrderParam prop = OrderParam.GetByName(properties, "SelectedNameList");
            if (prop != null && !string.IsNullOrEmpty(prop.GetValue().ToString()))
                wlistCtrl.listName = prop.GetValue().ToString();

            prop = OrderParam.GetByName(properties, "symbols");
            if (prop != null)
            {
                var instrumentItems = InstrumentItem.DeserializeInstrumentItemsList(prop.GetValue().ToString());
                if (instrumentItems == null)
                {
                    instrumentItems = NumberFormatter.ParseInstrumentDescriptions(prop.GetValue().ToString()).Select(x => new InstrumentItem(x, null)).ToList();
                }

                // Keeps instruments with no expiry or with an expiry later than one day before
                // now. For example, one that expired 12 hours ago is kept and one that expired 2
                // days ago is dropped. The result waits for populate.
                onListPopulated = instrumentItems.Where(i => !i.InstrumentDescription.Expire.HasValue || i.InstrumentDescription.Expire.GetValueOrDefault() > Utils.DateTimeNow().AddDays(-1).Ticks).ToList();
            }
        }


        /// <summary>
        /// A double-click on a row opens a panel for its instrument, if the FUNCTION_TRADES rule
        /// allows. When account linking is active, the accounts are passed on. A double-click on
        /// empty grid space opens the search dialog. Exceptions are logged.
        /// </summary>
        private void OnDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                GridHitInfo hitTestInfo = wt.HitTest(new Point(e.X, e.Y));
                if (hitTestInfo.RowIndex > -1)
                {
                    WatchlistItem row = wt.datasource[hitTestInfo.RowIndex].RowData as WatchlistItem;
                    if (row == null || row.Instrument == null || !Rules.isAllowedRule("FUNCTION_TRADES", null))
                        return;
                    ChartPanelBase app = WindowFactory.Instance.OpenPanel(true, true, false,
                        Screen.FromControl(this), row.Instrument?.InstrumentDescription);
                    if (app == null || !AccountLinkingSettings.IsActive())
                        return;

                    // ApplyAccountLinking receives the panel's accounts before the auto account
                    // fallback is added, so the auto account reaches the new panel only through
                    // AccountLinking_In below.
                    List<Account> accountsToLink = GetAccount()?.ToList() ?? new List<Account>();
                    app.ApplyAccountLinking(accountsToLink);
                    if (accountsToLink.Count == 0)
                    {
                        Account autoAccount = Context?.FeatureFlags.GetAccountLinking().GetAccountByName(Utils.AutoAccountName);
                        if (autoAccount != null)
                        {
                            accountsToLink.Add(autoAccount);
                        }
                    }
                    app.ApplyOrderPageState(ApplyPages);
                    if (accountsToLink.Count > 0)
                        app.AccountLinking_In(accountsToLink, null);
                }
                else
                if (hitTestInfo.Type == GridHitType.None)
                {
                    AddSymbol();
                }
            }
            catch (Exception ex)
            {
                Utils.WriteToTalnoNorDebug(ex);
            }
        }


        /// <summary>
        /// Raised by the grid when rows change; it saves the named list.
        /// </summary>
        private void OnRowsChanging(object sender, EventArgs e)
        {
            SaveList();
        }

        public override void Localize()
        {
            base.Localize();
            if (wlistCtrl != null)
                wlistCtrl.Localize();
            // Refreshes the overlay text used by BlockMenu.
            titleLoad = CommonResources.GetString("NonFixedList.Loading symbols");
        }

        /// <summary>
        /// Gives the three button columns and the comment column a new enabled cell style for this
        /// row, then sets the button bitmaps. onPriceProcess must run after the styles are
        /// replaced, because it writes the bitmaps into ThemeCellStyle and a later replacement
        /// would discard them.
        /// </summary>
        private void ApplyColumnsStyling(GridRow row)
        {
            if (wt == null || row == null)
                return;
            for (int i = 0; i < wt.tableColumns.Count; i++)
            {
                RowCellSettings t = null;
                switch (i)
                {
                    case II_ADVANCED_ORDER_ENTRY_PLUGIN:
                        t = new RowCellSettings();
                        t.color = 174;
                        t.enabled = true;
                        break;
                    case II_MD_TRADABLE_PLUGIN:
                        t = new RowCellSettings();
                        t.color = 174;
                        t.enabled = true;
                        break;
                    case II_CHART_PLUGIN:
                        t = new RowCellSettings();
                        t.color = 174;
                        t.enabled = true;

                        break;
                    case 47:
                        t = new RowCellSettings();
                        t.color = 174;
                        t.enabled = true;
                        break;
                }
                if (t != null)
                {
                    row.Cells[i, true].ThemeCellStyle = t;
                    row.Cells[i, true].updateHeaderImage = false;
                }
            }

            onPriceProcess(row);
        }

        /// <summary>
        /// Disables the menu and list control and shows the loading overlay while StartPopulate
        /// adds rows.
        /// </summary>
        private void BlockMenu()
        {
            SetMenuAccessibility(false);
            tableLoaded?.BlockText(() => titleLoad);
            SetInstrumentsVisibility(false);
        }

        /// <summary>
        /// Reverses BlockMenu once a populate run completes without cancellation.
        /// </summary>
        private void UnBlockMenu()
        {
            SetMenuAccessibility(true);
            tableLoaded?.StopBlockText();
            SetInstrumentsVisibility(true);
        }

        /// <summary>
        /// May be called from the StartPopulate background task, so the change is run through the
        /// main window's Invoke when needed, which waits until it is applied.
        /// </summary>
        private void SetInstrumentsVisibility(bool visible)
        {
            if (wlistCtrl == null)
                return;

            var parent = av.ControlUtils.MainWindow;
            if (parent.InvokeRequired)
            {
                parent.Invoke(new MethodInvoker(() =>
                {
                    wlistCtrl.Enabled = visible;
                }));
            }
            else
            {
                wlistCtrl.Enabled = visible;
            }
        }

        /// <summary>
        /// Sets both the custom isEnabled flag and Enabled, using the same thread handling as
        /// SetInstrumentsVisibility.
        /// </summary>
        private void SetMenuAccessibility(bool visible)
        {
            if (mainMenu == null)
                return;

            var parent = av.ControlUtils.MainWindow;
            if (parent.InvokeRequired)
            {
                parent.Invoke(new MethodInvoker(() =>
                {
                    mainMenu.isEnabled = mainMenu.Enabled = visible;
                }));
            }
            else
            {
                mainMenu.isEnabled = mainMenu.Enabled = visible;
            }
        }



        /// <summary>
        /// Lookup type hook for the search dialog; this class returns COMBO.
        /// </summary>
        protected virtual LookupInstrumentType GetLookupInstrumentType()
        {
            return LookupInstrumentType.COMBO;
        }

        /// <summary>
        /// Refreshes the grid, with income, after a populate run, unless BlockCount is -1.
        /// </summary>
        private void ProcessGotMessage()
        {

            if (wt != null && wt.BlockCount != -1)
            {
                wt.dgvUpdateWithCulcIncome();
                wt.dgvUpdate(null);
            }
        }

        /// <summary>
        /// Adds or selects instruments in the grid on a background task. For an instrument already
        /// shown, the run selects its row, but only when isPopulate is false, and scrolls to the
        /// lowest such row. For a new one, the run resolves it and adds a styled row, honoring the
        /// panel row limit. User additions (isPopulate false) save the named list at the end.
        /// </summary>
        protected void StartPopulate(List<InstrumentItem> instrumentItems, bool isPopulate, FOSearchInstrumentType searchInstrumentType)
        {
            // Does nothing until the main reply status is set.
            if (!Context.FeatureFlags.MainReplyStatus())
                return;

            // Only the newest run continues; an older run stops at its next token check.
            CancellationTokenSource?.Cancel();
            CancellationTokenSource = new CancellationTokenSource();
            var token = CancellationTokenSource.Token;

            Task.Run((() =>
            {
                wt.execBlockedRowOperation();

                // When filling from a named list, the current sort model is saved first.
                if (isPopulate)
                {
                    wt.saveSortModelToTableVisualOptionsCheaked();
                }
                // A token is also passed to Task.Run, so a run cancelled before it starts never
                // executes.
                if (token.IsCancellationRequested) return;

                // limit -1 means no limit; currentState is the row count before this run.
                int limit = dm.PanelLimits.getAllowedAmountOfInstruments("INFORMERPANEL", Utils.RowType.INSTRUMENT);
                int currentState = wt.RowCount;
                int actualAddedRowCounter = 0;
                bool limitIsMet = false;

                BlockMenu();

                // displayIndex is set to -1 during the loop and restored on cancellation, on
                // normal completion and in the catch.
                int prevDisplayIndex = wt.displayIndex;

                try
                {
                    wt.BlockTable = true;
                    wt.displayIndex = -1;

                    int minIndex = -1;
                    GridRow selectedRow = null;
                    bool first = true;
                    bool throttlingError = false;

                    for (int i = 0; i < instrumentItems.Count; i++)
                    {
                        if (token.IsCancellationRequested)
                        {
                            wt.BlockTable = false;
                            wt.displayIndex = prevDisplayIndex;
                            return;
                        }
                        // The limit is checked before each item. For example, with limit 10 and 8
                        // rows, adding two resolved instruments reaches 10, so from the next item
                        // new resolved instruments are skipped and a throttling message is shown;
                        // rows already present can still be selected.
                        if (limit != -1 && !limitIsMet)
                            if (actualAddedRowCounter + currentState >= limit)
                            {
                                limitIsMet = true;
                            }

                        var insDescr = instrumentItems[i].InstrumentDescription;
                        var comment = instrumentItems[i].Comment;

                        // Finds an existing row whose instrument description equals this one under
                        // ==; such an item is selected rather than added twice.
                        GridRow wtRow = wt.datasource.FirstOrDefault(row => row.RowData != null && ((WatchlistItem)row.RowData).InstrumentInfo != null && ((WatchlistItem)row.RowData).InstrumentInfo == insDescr);
                        if (wtRow != null)
                        {
                            // The previous selection is cleared once, at the first match, so only
                            // this run's matches stay selected.
                            if (first)
                            {
                                wt.RemoveAllSelections();
                                first = false;
                            }
                            if (!isPopulate)
                            {
                                wt.SetRowToSelection(wtRow);
                            }

                            int rowIndex = wt.datasource.IndexOf(wtRow);
                            if (minIndex > rowIndex || minIndex == -1)
                            {
                                minIndex = rowIndex;
                                selectedRow = wtRow;
                            }
                        }
                        else
                        {
                            // New rows keep the comment carried by the InstrumentItem.
                            WatchlistItem item = new WatchlistItem(insDescr, Session.AppContext.GetInstance().GetCache())
                            {
                                DoRemove = false,
                                Comment = comment
                            };

                            item.ResolveInstrument(searchInstrumentType);

                            // Only items that resolved to an instrument are blocked by the limit.
                            if (limitIsMet && item.Instrument != null)
                            {
                                throttlingError = true;
                                continue;
                            }
                            else
                            {
                                if (item.Instrument != null || searchInstrumentType != FOSearchInstrumentType.RETURN_ONLY_INSTRUMENT) // prevent from searching full list
                                {
                                    var newWTRow = wt.AddWTRow(item);
                                    ApplyColumnsStyling(newWTRow);
                                }

                                // Only resolved instruments count toward the limit; unresolved
                                // rows added under other search types do not.
                                if (item.Instrument != null)
                                {
                                    actualAddedRowCounter++;
                                }
                            }
                        }
                    }

                    if (selectedRow != null)
                    {
                        wt.ScrollToWTRow(selectedRow);
                    }
                    wt.BlockTable = false;
                    wt.displayIndex = prevDisplayIndex;
                    wt.UpdateIndicesInDataGridOrder();

                    // The message is shown after the table is unblocked.
                    if (throttlingError)
                        AccountDetails2.MessageBox.ShowMessage(CommonResources.GetString("error.Throtling.Rows", new string[]
                        {
                                Utils.GetPanelTitle("INFORMERPANEL")
                        }, null), "Info");
                }
                catch
                {
                    // After an exception, display order is restored and the run still goes on to
                    // save, refresh and unblock below.
                    wt.displayIndex = prevDisplayIndex;
                }

                // A cancelled run leaves the save, refresh and unblock steps undone.
                if (token.IsCancellationRequested) return;

                // Named-list switches (isPopulate true) are not saved back; user additions are.
                if (!isPopulate)
                {
                    SaveList();
                }

                ProcessGotMessage();
                UnBlockMenu();
            }), token);
        }

    }
}
