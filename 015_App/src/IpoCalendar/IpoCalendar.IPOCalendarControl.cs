/*
 * Shows initial public offerings in a Windows Forms control, where a tab strip switches between
 * upcoming and listed offerings and a month calendar supplies the date range. Each date change
 * starts a background load through IPOManagement, and the results fill one of two IPO tables;
 * upcoming offerings in week view are also grouped by weekday into a summary table. An exchanges
 * table, built from the entitlement cache, filters IPO rows by checked exchange, and a click on a
 * weekday column filters them by day. The filters live in shared fields that applyExchangesFilter
 * reads, and the exchange filter persists through Properties/callBack, while table layouts go
 * through ToXml/LoadFromXml.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.IPOCalendar;
using LorbeVik.Cache.Instruments;
using AccountSelection;
using App.Panels;
using Controls2;
using Core2;
using EnumHelper;
using Exchange2;
using QuickTableControls;
using Resources;
using TableRow = QuickTableControls.TableRow;
using IpoInfoItemData = IpoCalendar.IPOItem;
using DayWeekSwitcherMode = Switchers.DayWeekSwitcherMode;
using EntitlementSystemCache = EntitlementSubscriptions.ProductManager;
using Product = EntitlementSubscriptions.ProductEntitlement;
using EntitlementScope = EntitlementSubscriptions.EntitlementScope;

namespace IpoCalendar
{
    using static ITableItem2.TableItemExtensions;
    /// <summary>
    /// Hosts the calendar UI and keeps the filter state; the constructor must run its initializers
    /// in order, because the tables need the designer panels and the menu items to exist first.
    /// </summary>
    [ScreenName("IPOCalendarControl")]
    internal class IPOCalendarControl : UserControl, IThemeable, ILocalizable, IPropertyProvider, CellBase
    {
        /// <summary>
        /// Set once in the constructor from GuidFactory and read-only from outside.
        /// </summary>
        public string Guid { get; private set; }
        /// <summary>
        /// Raised from the Find menu item with the table whose popup menu holds the item, or null
        /// if neither IPO table's menu owns it.
        /// </summary>
        public event Action<QuickTable> Search;
        public event Action<QuickTable> SettingsRequested;
        /// <summary>
        /// The argument can be null when the selected row has no current instrument.
        /// </summary>
        public event Action<InstrumentDescription> SymbolInfoRequested;
        /// <summary>
        /// Raised on a double-click of a listed row; the description can be null for the same
        /// reason as SymbolInfoRequested.
        /// </summary>
        public event Action<InstrumentDescription> ChartShowRequested;

        /// <summary>
        /// Changing the type only switches table visibility and the calendar mode; it does not load
        /// data by itself.
        /// </summary>
        private IPOCalendarType SelectedType
        {
            get => _selectedType;
            set
            {
                _selectedType = value;
                // Clears the weekday filter so that a day picked under the other tab cannot hide
                // rows under this one.
                _filterDayOfWeek = null;
                switch (_selectedType)
                {
                    case IPOCalendarType.Upcoming:
                        _ipoListedQuickTable.Visible = false;
                        _ipoUpcomingQuickTable.Visible = true;
                        // Upcoming follows the calendar's day/week switcher, while Listed always
                        // uses the month view.
                        _monthCalendar.SelectedType = _monthCalendar.DayWeekSwitcherMode == DayWeekSwitcherMode.Day
                            ? CalendarViewMode.Day
                            : CalendarViewMode.Week;
                        break;
                    case IPOCalendarType.Listed:
                        _ipoUpcomingQuickTable.Visible = false;
                        _ipoListedQuickTable.Visible = true;
                        _monthCalendar.SelectedType = CalendarViewMode.Month;
                        break;
                }
            }
        }

        /// <summary>
        /// A load that a later one has replaced adds no rows.
        /// </summary>
        private async Task SetDataSourcesAsync(bool isListed)
        {
            // Each call takes a new load number; after the await, a call whose number is no longer
            // current returns early. Example: a load takes 1 and a second takes 2, so when the
            // first finishes _dataLoad is 2 and its results are dropped, and the second load
            // clears the loading text.
            int load = ++_dataLoad;
            List<IpoInfoItem> ipoInfoItems = null;
            // Shows the waiting text while the tables are empty.
            SetLoadingState(true);
            // Both IPO tables are cleared before the await, so rows from the previous range are
            // never visible during a load.
            _ipoUpcomingQuickTable.ResetRows();
            _ipoListedQuickTable.ResetRows();

            if (isListed)
            {
                // The fetch runs on a thread-pool task; the local functions read the calendar
                // range when the task runs.
                ipoInfoItems = await Task.Run(() => GetListedIpos());
            }
            else
            {
                ipoInfoItems = await Task.Run(() => GetUpcomingIpos()); // Slow procedure.
            }
            // Stale loads stop here, before they touch the tables or the loading text.
            if (load != _dataLoad)
            {
                return;
            }

            // The order matters: PopulateTables fills _weekWorkingData, the weekday highlight sets
            // _filterDayOfWeek, and applyExchangesFilter then hides rows and rebuilds the week
            // table from both.
            PopulateTables(ipoInfoItems);
            applyTableFilters(IpoWeekRow.DayOfWeekToIndex(_monthCalendar.SelectedDayOfWeek));
            applyExchangesFilter(true);
            // Clears the waiting text, or shows the no-results text when nothing came back.
            SetLoadingState(false);

            List<IpoInfoItem> GetListedIpos()
            {
                return _ipoManagement.GetListedIpoInfo(_monthCalendar.SelectedDate, _monthCalendar.EndDate);
            }

            List<IpoInfoItem> GetUpcomingIpos()
            {
                return _ipoManagement.GetUpcomingIpoInfo(_monthCalendar.SelectedDate, _monthCalendar.EndDate);
            }

            void SetLoadingState(bool isLoading)
            {
                if (isLoading)
                {
                    // All three tables share one empty-text message, so the week table also shows
                    // the waiting text.
                    _ipoUpcomingQuickTable.EmptyText = _ipoListedQuickTable.EmptyText = _weekQuickTable.EmptyText = _placeholderMessage;
                    return;
                }
                // A null or empty result gives the no-results text; otherwise the empty text is
                // cleared.
                _ipoUpcomingQuickTable.EmptyText = _ipoListedQuickTable.EmptyText = _weekQuickTable.EmptyText =
                    ipoInfoItems == null || ipoInfoItems.Count == 0 ? _noResultsMessage : null;
            }

            void PopulateTables(List<IpoInfoItem> infoItems)
            {
                // The weekday data is reset before refilling, so it holds only the items of this
                // load.
                _weekWorkingData.RemoveCollection();
                foreach (var ipoInfoItem in infoItems)
                {
                    // Rows go only to the table of the current type, so items loaded for one type
                    // are not added to the other table.
                    if (SelectedType == IPOCalendarType.Upcoming)
                    {
                        _ipoUpcomingQuickTable.GetOrCreateRow(new IpoUpcomingItemRow(ipoInfoItem, _sessionSettings));
                        // Weekday grouping is only collected in week view, keyed by the DayOfWeek
                        // of each item's date.
                        if (_monthCalendar.SelectedType == CalendarViewMode.Week)
                        {
                            _weekWorkingData.Add(
                                ipoInfoItem.GetDate().DayOfWeek,
                                new IpoInfoItemData(ipoInfoItem.GetSymbol(), ipoInfoItem.GetExchange()));
                        }
                    }
                    else if (SelectedType == IPOCalendarType.Listed)
                    {
                        _ipoListedQuickTable.GetOrCreateRow(new IpoListedItemRow(ipoInfoItem, _sessionSettings));
                    }
                }
            }
        }

        public IPOCalendarControl(ApplicationPanelBase applicationPanel, SessionSettings sessionSettings, IPOManagement ipoManagement, EntitlementSystemCache entitlementSystemCache)
        {
            // Each instance gets its own identifier at construction.
            Guid = GuidFactory.NewGuid();

            _applicationPanel = applicationPanel;
            _sessionSettings = sessionSettings;
            _ipoManagement = ipoManagement;
            _entitlementSystemCache = entitlementSystemCache;

            // Creates the panels that the later initializers add their tables and calendar to.
            InitializeComponent();
            // The menu items must exist before the IPO table initializers put them into their
            // popup menus.
            InitializeDynamicMenu();
            InitializeCalendarTypeTabStrip();
            // The calendar's date is set before its handlers are attached, so construction does
            // not start a load.
            InitializeMonthCalendar();
            InitializeWeekQuickTable();
            InitializeIpoUpcomingQuickTable();
            InitializeIpoListedQuickTable();
            InitializeExchangesQuickTable();

            // Reload the exchanges when entitlements change.
            _entitlementSystemCache.AddResetHandler(OnEntitlementsReset);
            // The same handler serves both notifications, and both are removed in Dispose.
            _entitlementSystemCache.ProductUpdated += OnEntitlementsReset;
        }

        /// <summary>
        /// Creates the three context-menu items that both IPO tables share; a ToolStripItem can
        /// belong to one ToolStrip at a time, so contextMenuOpening moves them to whichever menu
        /// opens.
        /// </summary>
        private void InitializeDynamicMenu()
        {
            _tableFindProductMenuItem = new ToolStripMenuItem();
            _tableFindProductMenuItem.Click += tableFindProductMenuItem_Click;

            _tableSymbolInfoMenuItem = new ToolStripMenuItem();
            _tableSymbolInfoMenuItem.Click += tableSymbolInfoMenuItem_Click;

            _tableColumnsManagerMenuItem = new ToolStripMenuItem();
            _tableColumnsManagerMenuItem.Click += tableColumnsManagerMenuItem_Click;
        }

        /// <summary>
        /// Adds an Upcoming tab followed by a Listed tab, tagged with their types; their text stays
        /// empty until Localize runs.
        /// </summary>
        private void InitializeCalendarTypeTabStrip()
        {
            _calendarTypeTabStrip.addButton.Visible = false;
            // Overrides the tab spacing that InitializeComponent sets.
            _calendarTypeTabStrip.OffsetBetweenTabs = 2;
            _calendarTypeTabStrip.WidthStyle = AdvancedTabWidthStyle.FillContainer;

            var upcomingTabItem = CreateCalendarTab(IPOCalendarType.Upcoming);
            var listedTabItem = CreateCalendarTab(IPOCalendarType.Listed);

            _calendarTypeTabStrip.TabItems.Add(upcomingTabItem);
            _calendarTypeTabStrip.TabItems.Add(listedTabItem);
            // Selecting a tab sets SelectedType through this handler.
            _calendarTypeTabStrip.SelectedTabChanged += calendarTypeTabStrip_SelectedTabChanged;
        }

        /// <summary>
        /// The week table selects single cells, and a click on a cell filters the IPO rows to that
        /// column's weekday; sorting is off so the columns keep their weekday order.
        /// </summary>
        private void InitializeWeekQuickTable()
        {
            _weekQuickTable = new QuickTable
            {
                Dock = DockStyle.Fill,
                Name = "weekQuickTable"
            };
            _weekQuickTable.CellClicked += weekQuickTable_CellClicked;
            _weekQuickTable.SelectionChanged += weekQuickTable_SelectionChanged;
            _weekQuickTable.DisplayMode = TableSelectionMode.CellSelect;
            _weekQuickTable.HighlightRowOnMouseHover = true;
            _weekQuickTable.AllowColumnSelection = true;
            _weekQuickTable.HandleCompareByName = false;
            _weekQuickTable.AllowSorting = false;
            // Binding with a template row that has index -1 and no data defines the columns; real
            // rows are added later by applyExchangesFilter.
            _weekQuickTable.BindTable(new IpoWeekRow(-1, null, _sessionSettings), null);

            foreach (QuickTableColumn column in _weekQuickTable.tableColumns)
            {
                // Every column header is drawn by the painter that appends that day's IPO count.
                column.PaintCell = weekQuickTableStatisticsColumnPainter;
            }

            _weekTablePanel.Controls.Add(_weekQuickTable);
        }

        /// <summary>
        /// The listed table gets all three menu items, a chart request on double-click, and a hover
        /// tooltip drawn after each paint.
        /// </summary>
        private void InitializeIpoListedQuickTable()
        {
            _ipoListedQuickTable = new QuickTable
            {
                Dock = DockStyle.Fill,
                Name = "ipoListedQuickTable"
            };
            _ipoListedQuickTable.PopupMenu = new ChartActionToolStrip
            {
                Renderer = App.Runtime.ThemedMenuRenderer.Instance
            };
            _ipoListedQuickTable.PopupMenu.Items.AddRange(new ToolStripMenuItem[]
            {
                _tableFindProductMenuItem,
                _tableSymbolInfoMenuItem,
                _tableColumnsManagerMenuItem
            });
            _ipoListedQuickTable.ContextMenuOpening = contextMenuOpening;
            _ipoListedQuickTable.RowDoubleClicked += ipoListedQuickTable_RowDoubleClicked;
            _ipoListedQuickTable.TablePainted += ipoListedQuickTable_TableCellPainting;
            // Repaints on every mouse move so the tooltip follows the cursor.
            _ipoListedQuickTable.MouseMove += ipoQuickTable_MouseMove;
            _ipoListedQuickTable.BindTable(new IpoListedItemRow(null, _sessionSettings), _applicationPanel);

            // These are the same four column indices that the hover tooltip reads.
            _ipoListedQuickTable.ShowedColumnsIndex.Add(6);
            _ipoListedQuickTable.ShowedColumnsIndex.Add(9);
            _ipoListedQuickTable.ShowedColumnsIndex.Add(10);
            _ipoListedQuickTable.ShowedColumnsIndex.Add(11);

            _ipoListedQuickTable.tableColumns[4].CellRenderer = new ListedCellRenderer();

            ipoInfoPanel.Controls.Add(_ipoListedQuickTable);
        }

        /// <summary>
        /// The upcoming table gets only Find and the columns manager; it has no symbol info,
        /// double-click or tooltip.
        /// </summary>
        private void InitializeIpoUpcomingQuickTable()
        {
            _ipoUpcomingQuickTable = new QuickTable
            {
                Dock = DockStyle.Fill,
                Name = "ipoUpcomingQuickTable",
                PopupMenu = new ChartActionToolStrip
                {
                    Renderer = App.Runtime.ThemedMenuRenderer.Instance
                },
            };
            _ipoUpcomingQuickTable.PopupMenu.Items.AddRange(new ToolStripMenuItem[]
            {
                _tableFindProductMenuItem,
                _tableColumnsManagerMenuItem
            });
            _ipoUpcomingQuickTable.ContextMenuOpening = contextMenuOpening;
            _ipoUpcomingQuickTable.BindTable(new IpoUpcomingItemRow(null, _sessionSettings), _applicationPanel);

            ipoInfoPanel.Controls.Add(_ipoUpcomingQuickTable);
        }

        /// <summary>
        /// Column 0 is the check box for each exchange, with a header check box for all of them;
        /// rows are sorted by column 1.
        /// </summary>
        private void InitializeExchangesQuickTable()
        {
            _exchangesQuickTable = new QuickTable
            {
                Dock = DockStyle.Fill,
                HandleCompareByName = false,
                AllowSorting = true,
                AllowTotal = false,
                HighlightRowOnMouseHover = true,
                ShowCheckBoxInHeader = true,
                HeaderVisible = true,
                AllowPointTo = false,
                HandleSelection = false,
                Name = "exchangesQuickTable"
            };
            _exchangesQuickTable.BindTable(new ExchangeItemRow(null, _sessionSettings), _applicationPanel);
            _exchangesQuickTable.SortColumnIndex = 1;

            // Editing a row's check box and clicking the header check box both rerun the exchange
            // filter.
            _exchangesQuickTable.AfterEditItem += exchangesQuickTable_CheckBoxColumnValueChanged;
            _exchangesQuickTable.CheckBoxInHeaderClicked += exchangesQuickTable_TableCellDownClicked;

            _exchangesQuickTable.tableColumns[0].AllowResizing = true;
            _exchangesQuickTable.tableColumns[1].CellAlignment = DataGridViewContentAlignment.MiddleLeft;
            _exchangesQuickTable.tableColumns[1].CellRenderer = new QuickTableControls.CellStyle();

            exchangesPanel.Controls.Add(_exchangesQuickTable);
        }

        /// <summary>
        /// Today's date is set before the handlers are attached; afterwards a type change toggles
        /// the week panel and a date change reloads.
        /// </summary>
        private void InitializeMonthCalendar()
        {
            _monthCalendar = new IpoMonthCalendarView
            {
                Dock = DockStyle.Fill,
                Name = "monthCalendar"
            };
            calendarPanel.Controls.Add(_monthCalendar);
            _monthCalendar.SelectedDate = DateTime.Now.Date;
            _monthCalendar.SelectedTypeChanged += monthCalendar_CalendarTypeChanged;
            _monthCalendar.SelectedDateChanged += monthCalendar_DateRangeChanged;
        }

        /// <summary>
        /// Return corresponding quick table or - 'null' in any other case.
        /// </summary>
        private QuickTable tableInQuestion(ToolStripMenuItem menuItem)
        {
            if (menuItem == null)
            {
                return null;
            }

            // Because the shared items move between menus, the menu that owns the item now
            // identifies the table whose menu was opened.
            var currentParent = menuItem.GetCurrentParent();
            if (currentParent == _ipoUpcomingQuickTable.PopupMenu)
            {
                return _ipoUpcomingQuickTable;
            }
            else if (currentParent == _ipoListedQuickTable.PopupMenu)
            {
                return _ipoListedQuickTable;
            }

            return null;
        }

        /// <summary>
        /// Sets one exchange row's check state, redraws the row and recomputes the header check box
        /// from all rows.
        /// </summary>
        private void changeExchangesQuickTableItemCheckeState(ExchangeItemRow tableItem, bool isChecked, bool applyFilter)
        {
            var table = tableItem.Row.Table;
            
            tableItem.CheckedState = isChecked ? CheckState.Checked : CheckState.Unchecked;
            tableItem.Row.RefreshColumns(tableItem);
            table.RefreshHeaderCheckState(table.tableColumns[0]);

            // Bulk callers pass false so that the filter runs once at the end instead of once per
            // row.
            if (applyFilter)
            {
                applyExchangesFilter(true);
            }
        }

        /// <summary>
        /// Highlights the weekday column at columnIndex with theme colors and clears the others; -1
        /// highlights none and removes the day filter.
        /// </summary>
        private void applyTableFilters(int columnIndex)
        {
            for (var i = 0; i < _weekQuickTable.tableColumns.Count; i++)
            {
                if (i == columnIndex)
                {
                    _weekQuickTable.tableColumns[i].BackColor = AppContext2.Instance.ThemeColors.Colors.TableTotalForeColor;
                    _weekQuickTable.tableColumns[i].SeparatorColor = AppContext2.Instance.ThemeColors.Colors.TableSelectionBackColor;
                }
                else
                {
                    _weekQuickTable.tableColumns[i].BackColor = Color.Empty;
                    _weekQuickTable.tableColumns[i].SeparatorColor = Color.Empty;
                }
            }

            // Maps the column back to a DayOfWeek through IpoWeekRow; this only stores the filter,
            // and the callers then run applyExchangesFilter to apply it to the rows.
            _filterDayOfWeek = columnIndex == -1 ? (DayOfWeek?)null : IpoWeekRow.ColumnDayOfWeek(columnIndex);
            _weekQuickTable.RequestRepaint();
        }

        /// <summary>
        /// Rebuilds the list of checked exchanges and sets each IPO row's isShown from both the
        /// exchange list and the day filter; it can also rebuild the week table.
        /// </summary>
        private void applyExchangesFilter(bool isRepopulateWeekTable)
        {
            // Rebulding the filteredExchanges list on checking the exchanges table item.
            if (_filteredExchanges == null)
            {
                // From here on the list is never null, so Properties persists it and
                // setExchangeQuickTableList stops treating every exchange as checked.
                _filteredExchanges = new List<string>();
            }
            _filteredExchanges.Clear();
            foreach (TableRow row in this._exchangesQuickTable.Rows)
            {
                ExchangeItemRow item = row.Item as ExchangeItemRow;
                if (item != null && item.CheckedState == CheckState.Checked)
                {
                    _filteredExchanges.Add(item.exchange.Exchange);
                }
            }

            // Updating the visibility of the IPO rows.
            foreach (TableRow row in this._ipoUpcomingQuickTable.Rows)
            {
                var tableItem = row.Item as IpoUpcomingItemRow;
                if (tableItem != null)
                {
                    // Upcoming and listed rows are tested the same way, with the same exchange
                    // list and day filter.
                    tableItem.isShown = tableItem.MatchesFilter(_filteredExchanges, _filterDayOfWeek);
                }
            }
            foreach (TableRow row in this._ipoListedQuickTable.Rows)
            {
                IpoListedItemRow tableItem = row.Item as IpoListedItemRow;
                if (tableItem != null)
                {
                    tableItem.isShown = tableItem.MatchesFilter(_filteredExchanges, _filterDayOfWeek);
                }
            }

            // Rebulding the week table if needed.
            if (isRepopulateWeekTable)
            {
                // The flag stops weekQuickTable_SelectionChanged from clearing the day filter when
                // the reset empties the selection.
                _isWeekTableClearingNow = true;
                this._weekQuickTable.ResetRows(); // Clear the table first.
                _isWeekTableClearingNow = false;
                // The week data is narrowed to the checked exchanges, and then one row is made for
                // each index up to GetDataCount, all sharing the same data object.
                _weekWorkingData.ApplyFilter(_filteredExchanges);
                for (int i = _weekWorkingData.GetDataCount(), j = 0; j < i; j++)
                {
                    _weekQuickTable.GetOrCreateRow(new IpoWeekRow(j, _weekWorkingData, _sessionSettings));
                }
                // Restores the highlight and the day filter for the rebuilt table from the current
                // _filterDayOfWeek.
                applyTableFilters(IpoWeekRow.DayOfWeekToIndex(_filterDayOfWeek));
            }

            // Refresh the table views.
            _ipoUpcomingQuickTable.RemoveHiddenAlertRows();
            // Hidden rows are removed and group alerts recomputed on both IPO tables before they
            // repaint.
            _ipoUpcomingQuickTable.RefreshGroupAlerts();
            _ipoUpcomingQuickTable.RequestRepaint();

            _ipoListedQuickTable.RemoveHiddenAlertRows();
            _ipoListedQuickTable.RefreshGroupAlerts();
            _ipoListedQuickTable.RequestRepaint();

            // Repaints the week headers so their counts show the new filter.
            _weekQuickTable.RequestRepaint();
        }

        /// <summary>
        /// Rebuilds the exchange rows from every entitled product, with one row for each exchange
        /// name the product reports, then sorts the rows and reapplies the filter.
        /// </summary>
        private void setExchangeQuickTableList(bool isRepopulateWeekTable)
        {
            _exchangesQuickTable.ResetRows();
            foreach (var product in _entitlementSystemCache.GetEntitledProducts(true, EntitlementScope.All))
            {
                foreach (string exchangeName in product.GetExchanges())
                {
                    var tableItem = new ExchangeItemRow(new ExchangeItem(exchangeName, product.Exchange), _sessionSettings);
                    var row = _exchangesQuickTable.GetOrCreateRow(tableItem);
                    var checkBoxStyle = new CellStyle { LeftPadding = 4 };
                    // The check-box cell gets a small left padding and no highlight.
                    row.Cells[0, true].Style = checkBoxStyle;
                    row.Cells[0, true].isHighlighted = false;
                    // With no saved filter, every exchange starts checked; otherwise only the
                    // saved names are checked. Example: a saved list of X and Y leaves a third
                    // exchange Z unchecked.
                    var isChecked = _filteredExchanges == null || _filteredExchanges.Contains(tableItem.exchange.Exchange);
                    changeExchangesQuickTableItemCheckeState(tableItem, isChecked, false);
                    row.Table.RefreshHeaderCheckState(row.Table.tableColumns[0]);
                }
            }
            _exchangesQuickTable.SortRowsAsync(null);
            // Runs the filter once for the whole rebuilt list; callers choose whether the week
            // table is rebuilt too.
            applyExchangesFilter(isRepopulateWeekTable);
        }

        /// <summary>
        /// Fills the exchange list without rebuilding the week table, then selects the first tab if
        /// none is selected, which sets SelectedType through the tab handler.
        /// </summary>
        public void ShowCalendar()
        {
            setExchangeQuickTableList(false);

            if (_calendarTypeTabStrip.SelectedTabIndex == -1)
            {
                _calendarTypeTabStrip.SelectedTabIndex = 0;
            }
        }

        /// <summary>
        /// Forwards to all four tables in the same order.
        /// </summary>
        public void BeginUpdate()
        {
            _exchangesQuickTable.ProcessUpdates();
            _ipoListedQuickTable.ProcessUpdates();
            _ipoUpcomingQuickTable.ProcessUpdates();
            _weekQuickTable.ProcessUpdates();
        }

        /// <summary>
        /// Forwards the aggregate update to all four tables.
        /// </summary>
        public void EndUpdate()
        {
            _exchangesQuickTable.UpdateAggregates();
            _ipoListedQuickTable.UpdateAggregates();
            _ipoUpcomingQuickTable.UpdateAggregates();
            _weekQuickTable.UpdateAggregates();
        }

        /// <summary>
        /// Each dirty table has its flag cleared before its count label is updated, so the next
        /// call skips it unless it becomes dirty again.
        /// </summary>
        public void RefreshIfDirty()
        {
            if (_exchangesQuickTable.IsDirty)
            {
                _exchangesQuickTable.IsDirty = false;
                _exchangesQuickTable.UpdateCountLabel();
            }
            if (_ipoListedQuickTable.IsDirty)
            {
                _ipoListedQuickTable.IsDirty = false;
                _ipoListedQuickTable.UpdateCountLabel();
            }
            if (_ipoUpcomingQuickTable.IsDirty)
            {
                _ipoUpcomingQuickTable.IsDirty = false;
                _ipoUpcomingQuickTable.UpdateCountLabel();
            }
            if (_weekQuickTable.IsDirty)
            {
                _weekQuickTable.IsDirty = false;
                _weekQuickTable.UpdateCountLabel();
            }
        }

        /// <summary>
        /// The tooltip painter draws with these brushes, so ThemeChanged must have run before the
        /// listed table paints a tooltip.
        /// </summary>
        public void ThemeChanged()
        {
            _ipoInfoTooltipBackBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.IPOCalendarPanel_InfoWindowBackgroundColor);
            _ipoInfoTooltipHeadBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.TableHeaderForeColor);
            _ipoInfoTooltipTextBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.TableForeColor);

            tabStripPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.AppWindow_BackgroundColor;

            _calendarTypeTabStrip.ThemeChanged();
            _calendarTypeTabStrip.TabItemsBackgroundColor = AppContext2.Instance.ThemeColors.Colors.AppWindow_BackgroundColor;

            _monthCalendar.ThemeChanged();

            _exchangesQuickTable.ThemeChanged();
            _ipoListedQuickTable.ThemeChanged();
            _ipoUpcomingQuickTable.ThemeChanged();
            _weekQuickTable.ThemeChanged();
        }

        public void Localize()
        {
            // Localize also sets the tooltip font, so it too must run before a tooltip is drawn.
            _ipoTextFont = AppContext2.Instance.GetFonts().GetFont();
            _placeholderMessage = Charting.Localization2.Translate("general.WaitingForData");
            _noResultsMessage = Charting.Localization2.Translate("general.NoResultsForSearchCriteria");

            foreach (AdvancedTabItem tabItem in _calendarTypeTabStrip.TabItems)
            {
                // The cast works because every tab comes from CreateCalendarTab, which stores an
                // IPOCalendarType in Tag.
                var type = (IPOCalendarType)tabItem.Tag;
                tabItem.Text = Charting.Localization2.Translate(global::Core.Enums.EnumDescriptionExtensions.GetDescription(type));
            }

            _monthCalendar.Localize();

            _tableFindProductMenuItem.Text = Charting.Localization2.Translate("panel.menu.filter.Find");
            _tableSymbolInfoMenuItem.Text = Charting.Localization2.Translate("panel.menu.SymbolInfo");
            _tableColumnsManagerMenuItem.Text = Charting.Localization2.Translate("panel.menu.ColumnsManager");
        }

        /// <summary>
        /// Returns only the exchange filter, joined by semicolons, and only once a filter exists.
        /// Example: X and Y are stored as "X;Y".
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                var properties = new ArrayList();

                if (_filteredExchanges != null)
                {
                    var filterProperty = new PropertyItem("ExchangeFilter", string.Join(";", _filteredExchanges), 3, "property.hidden");
                    properties.Add(filterProperty);
                }

                return properties;
            }
        }

        /// <summary>
        /// Restores the semicolon-separated exchange list; it takes effect the next time
        /// setExchangeQuickTableList runs, and a value that is not a string is ignored.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            var filterProperty = PropertyItem.Find(properties, "ExchangeFilter");
            if (filterProperty != null)
            {
                if (filterProperty.Value is string value)
                {
                    _filteredExchanges = value.Split(';').ToList();
                }
            }
        }

        /// <summary>
        /// Wraps each table's own XML in a named child element, so LoadFromXml can find each table
        /// by name.
        /// </summary>
        public XmlElement ToXml(bool isCommon, bool allowHidden, bool isTemplate)
        {
            var element = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("ipoCalendarControl");

            var upcomingElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("upcomingTable");
            upcomingElement.AppendChild(_ipoUpcomingQuickTable.BuildXml(isCommon));
            element.AppendChild(upcomingElement);

            var listedElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("listedTable");
            listedElement.AppendChild(_ipoListedQuickTable.BuildXml(isCommon));
            element.AppendChild(listedElement);

            var weekTableElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("weekTable");
            weekTableElement.AppendChild(_weekQuickTable.BuildXml(isCommon));
            element.AppendChild(weekTableElement);

            var exchangesTableElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("exchangesTable");
            exchangesTableElement.AppendChild(_exchangesQuickTable.BuildXml(isCommon));
            element.AppendChild(exchangesTableElement);

            return element;
        }

        public void LoadFromXml(XmlElement element)
        {
            // Expects the element that contains ipoCalendarControl, that is, the parent of what
            // ToXml returns.
            var parentNode = element.SelectSingleNode("ipoCalendarControl");
            if (parentNode != null)
            {
                // Each table section is optional; the first child of the section is handed to the
                // table, and its alerts are reset after loading.
                XmlNode upcomingsTableNode = parentNode.SelectSingleNode("upcomingTable");
                if (upcomingsTableNode != null)
                {
                    _ipoUpcomingQuickTable.LoadXml(upcomingsTableNode.ChildNodes[0] as XmlElement);
                    _ipoUpcomingQuickTable.ResetAlerts(true);
                }
                XmlNode listedTableNode = parentNode.SelectSingleNode("listedTable");
                if (listedTableNode != null)
                {
                    _ipoListedQuickTable.LoadXml(listedTableNode.ChildNodes[0] as XmlElement);
                    _ipoListedQuickTable.ResetAlerts(true);
                }
                XmlNode weekTableNode = parentNode.SelectSingleNode("weekTable");
                if (weekTableNode != null)
                {
                    _weekQuickTable.LoadXml(weekTableNode.ChildNodes[0] as XmlElement);
                    _weekQuickTable.ResetAlerts(true);
                }
                XmlNode exchangesTableNode = parentNode.SelectSingleNode("exchangesTable");
                if (exchangesTableNode != null)
                {
                    _exchangesQuickTable.LoadXml(exchangesTableNode.ChildNodes[0] as XmlElement);
                    _exchangesQuickTable.ResetAlerts(true);
                }
            }
        }

        private void calendarTypeTabStrip_SelectedTabChanged(AdvancedControls.TabItemPair e)
        {
            // The calendar type comes from the Tag that CreateCalendarTab set on e.RightTab.
            SelectedType = (IPOCalendarType)e.RightTab.Tag;
        }

        private async void monthCalendar_DateRangeChanged(object sender, EventArgs e)
        {
            // Shows the range as start-end in the calendar's short date pattern before the load
            // begins.
            _weekLabel.Text = _monthCalendar.SelectedDate.ToString(_monthCalendar.DateFormat.ShortDatePattern) +
                "-" + _monthCalendar.EndDate.ToString(_monthCalendar.DateFormat.ShortDatePattern);
            // A later date change replaces this load; awaiting it lets its exceptions reach the UI thread.
            await SetDataSourcesAsync(SelectedType == IPOCalendarType.Listed);
        }

        private void monthCalendar_CalendarTypeChanged(object sender, EventArgs e)
        {
            // The weekday table is only visible in week view.
            weekPanel.Visible = _monthCalendar.SelectedType == CalendarViewMode.Week;
        }

        /// <summary>
        /// Support for checkbox column cell state changed determination.
        /// </summary>
        private void exchangesQuickTable_CheckBoxColumnValueChanged(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            ExchangeItemRow tableItem = item as ExchangeItemRow;
            if (tableItem != null)
            {
                // The edited value of the check-box column is taken as a bool and rerun through
                // the filter.
                changeExchangesQuickTableItemCheckeState(tableItem, (bool)value, true);
            }
        }

        private void exchangesQuickTable_TableCellDownClicked(object sender, int columnIndex)
        {
            // A header check-box click refilters and also rebuilds the week table.
            applyExchangesFilter(true);
        }

        private void weekQuickTable_CellClicked(QuickTable table, int columnIndex, int rowIndex)
        {
            // Sets the day filter from the clicked column, then refilters without rebuilding the
            // week table, so the clicked cell stays selected.
            applyTableFilters(columnIndex);
            applyExchangesFilter(false);
        }

        private void weekQuickTable_SelectionChanged(object sender, EventArgs e)
        {
            // Clearing the selection removes the day filter, except while applyExchangesFilter is
            // resetting the week rows.
            if (!_isWeekTableClearingNow && _weekQuickTable.SelectedTableRows.Count == 0)
            {
                applyTableFilters(-1);
                applyExchangesFilter(false);
            }
        }

        /// <summary>
        /// Draws the header as its text followed by that day's IPO count. Because all week rows
        /// share one data object, the first row that has data gives the count. Example: a header H
        /// with 3 items reads "H (3)", and with no rows the count stays 0.
        /// </summary>
        private void weekQuickTableStatisticsColumnPainter(Graphics graphics, QuickTableColumn column, Font font, Brush brush, Rectangle cellRect, StringFormat sf)
        {
            var count = 0; // Zero by default.
            foreach (TableRow row in this._weekQuickTable.Rows)
            {
                var tableItem = row.Item as IpoWeekRow;
                if (tableItem != null && tableItem.workingData != null)
                {
                    var whichDay = IpoWeekRow.ColumnDayOfWeek(column.Index);
                    count = tableItem.workingData.getIpoItemsForDay(whichDay).Count;
                    break;
                }
            }
            graphics.DrawString($"{column.HeaderText} ({count})", font, brush, cellRect, sf);
        }

        /// <summary>
        /// Support for selected quick table object determination and the appropriate method call.
        /// </summary>
        private void contextMenuOpening(object sender, CancelEventArgs e)
        {
            var updatedMenu = sender as QuickTable;
            if (updatedMenu != null)
            {
                // Delete Old Items.
                _ipoUpcomingQuickTable.PopupMenu.Items.Clear();
                _ipoListedQuickTable.PopupMenu.Items.Clear();
                // Add New Items
                if (updatedMenu == _ipoListedQuickTable)
                {
                    // Symbol info shows only for the listed table, and is enabled only when
                    // exactly one row is selected and it has a current instrument.
                    _tableSymbolInfoMenuItem.Available = true;
                    _tableSymbolInfoMenuItem.Enabled = _ipoListedQuickTable.SelectedRows.Count == 1 &&
                        ((ITableItem)_ipoListedQuickTable.SelectedRows[0]).GetCurrentInstrument() != null;
                }
                else
                {
                    _tableSymbolInfoMenuItem.Available = false;
                }
                updatedMenu.PopupMenu.Items.AddRange(new ToolStripMenuItem[] {
                    _tableFindProductMenuItem,
                    _tableSymbolInfoMenuItem,
                    _tableColumnsManagerMenuItem
                });
            }

        }

        /// <summary>
        /// Listen for the command 'Find' in the context menu of the quick table of IPO Calendar.
        /// </summary>
        private void tableFindProductMenuItem_Click(object sender, EventArgs e)
        {
            // The table can be null if the item's menu is neither IPO table's menu.
            Search?.Invoke(tableInQuestion(sender as ToolStripMenuItem));
        }

        private void tableColumnsManagerMenuItem_Click(object sender, System.EventArgs e)
        {
            SettingsRequested?.Invoke(tableInQuestion(sender as ToolStripMenuItem));
        }

        /// <summary>
        /// Fire the event handling symbol information request function (table context menu).
        /// </summary>
        private void tableSymbolInfoMenuItem_Click(object sender, EventArgs e)
        {
            var table = tableInQuestion(sender as ToolStripMenuItem);
            // Requires exactly one selected row, matching the rule that enables the menu item.
            if (table != null && table.SelectedRows.Count == 1)
            {
                var tableItem = table.SelectedRows[0] as ITableItem;
                if (tableItem != null)
                {
                    SymbolInfoRequested?.Invoke(tableItem.GetCurrentInstrument()?.InstrumentDescription);
                }
            }
        }

        private void ipoListedQuickTable_RowDoubleClicked(QuickTable table, TableRow row)
        {
            var tableItem = row.Item as IpoListedItemRow;
            if (tableItem != null)
            {
                ChartShowRequested?.Invoke(tableItem.GetCurrentInstrument()?.InstrumentDescription);
            }
        }

        /// <summary>
        /// Draws the information tooltip for the listed IPO row under the mouse cursor.
        /// </summary>
        private void ipoListedQuickTable_TableCellPainting(object sender, PaintEventArgs e)
        {
            var cell = _ipoListedQuickTable.currentCell;
            if (cell != null && !cell.isHeader && cell.RowIndex != -1)
            {
                var tableItem = _ipoListedQuickTable.Rows[cell.RowIndex].Item as IpoListedItemRow;
                if (tableItem != null)
                {
                    // Converts the screen cursor position to table coordinates through Invoke, so
                    // the conversion runs on the thread that owns the table.
                    var point = (Point)_ipoListedQuickTable.Invoke(new Func<Point, Point>(_ipoListedQuickTable.PointToClient), Cursor.Position);

                    int padding = 20;
                    int size;
                    var firstLabel = _ipoListedQuickTable.tableColumns[6].HeaderText + ":";
                    var firstValue = tableItem.getColumnLabel(6, out _);
                    // Each value uses its cell's own fore brush if it has one, else the theme text
                    // brush.
                    var firstBrush = tableItem.Row.Cells[6, true].ForeBrush ?? _ipoInfoTooltipTextBrush;
                    var secondLabel = _ipoListedQuickTable.tableColumns[9].HeaderText + ":";
                    var secondValue = tableItem.getColumnLabel(9, out _);
                    var secondBrush = tableItem.Row.Cells[9, true].ForeBrush ?? _ipoInfoTooltipTextBrush;

                    var thirdLabel = _ipoListedQuickTable.tableColumns[10].HeaderText + ":";
                    var thirdValue = tableItem.getColumnLabel(10, out _);
                    var thirdBrush = tableItem.Row.Cells[10, true].ForeBrush ?? _ipoInfoTooltipTextBrush;
                    var fourthLabel = _ipoListedQuickTable.tableColumns[11].HeaderText + ":";
                    var fourthValue = tableItem.getColumnLabel(11, out _);
                    var fourthBrush = tableItem.Row.Cells[11, true].ForeBrush ?? _ipoInfoTooltipTextBrush;

                    // The width is the widest label-plus-value string plus 20. Example: if the
                    // widest measures 140, the box is 160 wide and its text rows are 144.
                    size = new List<int>{
                            e.Graphics.MeasureString(firstLabel + firstValue, _ipoTextFont).ToSize().Width + padding,
                            e.Graphics.MeasureString(secondLabel + secondValue, _ipoTextFont).ToSize().Width + padding,
                            e.Graphics.MeasureString(thirdLabel + thirdValue, _ipoTextFont).ToSize().Width + padding,
                            e.Graphics.MeasureString(fourthLabel + fourthValue, _ipoTextFont).ToSize().Width + padding
                        }.Max();

                    var tooltipRectangle = new Rectangle(point, new Size(size, 80));
                    // Text rows are 16 high and inset 8 on each side; four rows fill 8 to 72 of
                    // the 80-pixel height.
                    var tooltipContentRectangle = new Rectangle(tooltipRectangle.X + 8, tooltipRectangle.Y + 8, tooltipRectangle.Width - 16, 16);

                    e.Graphics.FillRectangle(_ipoInfoTooltipBackBrush, tooltipRectangle);
                    // The label and value share one rectangle: the label is drawn left-aligned and
                    // the value right-aligned.
                    e.Graphics.DrawString(firstLabel, _ipoTextFont, _ipoInfoTooltipHeadBrush, tooltipContentRectangle, tooltipLeftStringFormat);
                    e.Graphics.DrawString(firstValue, _ipoTextFont, firstBrush, tooltipContentRectangle, tooltipRightStringFormat);

                    // Each next line moves down by one row height.
                    tooltipContentRectangle.Y += tooltipContentRectangle.Height;
                    e.Graphics.DrawString(secondLabel, _ipoTextFont, _ipoInfoTooltipHeadBrush, tooltipContentRectangle, tooltipLeftStringFormat);
                    e.Graphics.DrawString(secondValue, _ipoTextFont, secondBrush, tooltipContentRectangle, tooltipRightStringFormat);

                    tooltipContentRectangle.Y += tooltipContentRectangle.Height;
                    e.Graphics.DrawString(thirdLabel, _ipoTextFont, _ipoInfoTooltipHeadBrush, tooltipContentRectangle, tooltipLeftStringFormat);
                    e.Graphics.DrawString(thirdValue, _ipoTextFont, thirdBrush, tooltipContentRectangle, tooltipRightStringFormat);

                    tooltipContentRectangle.Y += tooltipContentRectangle.Height;
                    e.Graphics.DrawString(fourthLabel, _ipoTextFont, _ipoInfoTooltipHeadBrush, tooltipContentRectangle, tooltipLeftStringFormat);
                    e.Graphics.DrawString(fourthValue, _ipoTextFont, fourthBrush, tooltipContentRectangle, tooltipRightStringFormat);
                }
            }
        }

        /// <summary>
        /// To continue updating quick table.
        /// </summary>
        private void ipoQuickTable_MouseMove(object sender, MouseEventArgs e)
        {
            // The repaint redraws the tooltip at the new cursor position.
            _ipoListedQuickTable.RequestRepaint();
        }

        private void OnEntitlementsReset(Product product)
        {
            // Entitlement changes rebuild the exchange list and the week table, keeping the
            // current check states.
            setExchangeQuickTableList(true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing both handlers stops the cache from calling into this control after
                // disposal.
                _entitlementSystemCache.RemoveResetHandler(OnEntitlementsReset);
                _entitlementSystemCache.ProductUpdated -= OnEntitlementsReset;
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a left filter column (tab strip, calendar, exchanges) beside a right area
        /// holding the week panel above the IPO info panel that hosts both IPO tables.
        /// </summary>
        private void InitializeComponent()
        {
            this.contentPanel = new System.Windows.Forms.Panel();
            this.ipoInfoPanel = new System.Windows.Forms.Panel();
            this.weekPanel = new System.Windows.Forms.Panel();
            this._weekLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.filterPanel = new System.Windows.Forms.Panel();
            this.exchangesPanel = new System.Windows.Forms.Panel();
            this.calendarPanel = new System.Windows.Forms.Panel();
            this.tabStripPanel = new System.Windows.Forms.Panel();
            this._calendarTypeTabStrip = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip();
            this._weekLabelPanel = new System.Windows.Forms.Panel();
            this._weekTablePanel = new System.Windows.Forms.Panel();
            this.contentPanel.SuspendLayout();
            this.weekPanel.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.tabStripPanel.SuspendLayout();
            this._weekLabelPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // contentPanel
            // 
            this.contentPanel.BackColor = System.Drawing.Color.Transparent;
            this.contentPanel.Controls.Add(this.ipoInfoPanel);
            this.contentPanel.Controls.Add(this.weekPanel);
            this.contentPanel.Controls.Add(this.filterPanel);
            this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentPanel.Location = new System.Drawing.Point(0, 0);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(551, 453);
            this.contentPanel.TabIndex = 1;
            // 
            // ipoInfoPanel
            // 
            this.ipoInfoPanel.BackColor = System.Drawing.Color.Transparent;
            this.ipoInfoPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ipoInfoPanel.Location = new System.Drawing.Point(222, 298);
            this.ipoInfoPanel.Name = "ipoInfoPanel";
            this.ipoInfoPanel.Size = new System.Drawing.Size(329, 155);
            this.ipoInfoPanel.TabIndex = 2;
            // 
            // weekPanel
            // 
            this.weekPanel.BackColor = System.Drawing.Color.Transparent;
            this.weekPanel.Controls.Add(this._weekTablePanel);
            this.weekPanel.Controls.Add(this._weekLabelPanel);
            this.weekPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.weekPanel.Location = new System.Drawing.Point(222, 0);
            this.weekPanel.Name = "weekPanel";
            this.weekPanel.Size = new System.Drawing.Size(329, 276);
            this.weekPanel.TabIndex = 1;
            // 
            // _weekLabel
            // 
            this._weekLabel.CustomBackColor = System.Drawing.Color.Empty;
            this._weekLabel.CustomForeColor = System.Drawing.Color.Empty;
            this._weekLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this._weekLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._weekLabel.Location = new System.Drawing.Point(0, 0);
            this._weekLabel.Name = "weekLabel";
            this._weekLabel.ShowToolTip = false;
            this._weekLabel.Size = new System.Drawing.Size(329, 35);
            this._weekLabel.TabIndex = 0;
            this._weekLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._weekLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this._weekLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // filterPanel
            // 
            this.filterPanel.BackColor = System.Drawing.Color.Transparent;
            this.filterPanel.Controls.Add(this.exchangesPanel);
            this.filterPanel.Controls.Add(this.calendarPanel);
            this.filterPanel.Controls.Add(this.tabStripPanel);
            this.filterPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.filterPanel.Location = new System.Drawing.Point(0, 0);
            this.filterPanel.Margin = new System.Windows.Forms.Padding(0);
            this.filterPanel.Name = "filterPanel";
            this.filterPanel.Padding = new System.Windows.Forms.Padding(0, 0, 5, 0);
            this.filterPanel.Size = new System.Drawing.Size(196, 453);
            this.filterPanel.TabIndex = 0;
            // 
            // exchangesPanel
            // 
            this.exchangesPanel.BackColor = System.Drawing.Color.Transparent;
            this.exchangesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.exchangesPanel.Location = new System.Drawing.Point(0, 298);
            this.exchangesPanel.Name = "exchangesPanel";
            this.exchangesPanel.Size = new System.Drawing.Size(191, 155);
            this.exchangesPanel.TabIndex = 2;
            // 
            // calendarPanel
            // 
            this.calendarPanel.BackColor = System.Drawing.Color.Transparent;
            this.calendarPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.calendarPanel.Location = new System.Drawing.Point(0, 35);
            this.calendarPanel.Name = "calendarPanel";
            this.calendarPanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.calendarPanel.Size = new System.Drawing.Size(191, 241);
            this.calendarPanel.TabIndex = 1;
            // 
            // tabStripPanel
            // 
            this.tabStripPanel.BackColor = System.Drawing.Color.Transparent;
            this.tabStripPanel.Controls.Add(this._calendarTypeTabStrip);
            this.tabStripPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.tabStripPanel.Location = new System.Drawing.Point(0, 0);
            this.tabStripPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tabStripPanel.Name = "tabStripPanel";
            this.tabStripPanel.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.tabStripPanel.Size = new System.Drawing.Size(191, 35);
            this.tabStripPanel.TabIndex = 0;
            // 
            // _calendarTypeTabStrip
            // 
            this._calendarTypeTabStrip.AdvancedTabStripStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStripStyle.InstrumentFilter;
            this._calendarTypeTabStrip.OffsetBetweenTabs = 1;
            this._calendarTypeTabStrip.Dock = System.Windows.Forms.DockStyle.Fill;
            this._calendarTypeTabStrip.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(119)))), ((int)(((byte)(119)))), ((int)(((byte)(119)))));
            this._calendarTypeTabStrip.Location = new System.Drawing.Point(0, 5);
            this._calendarTypeTabStrip.Name = "calendarTypeTabStrip";
            this._calendarTypeTabStrip.SelectedTabIndex = -1;
            this._calendarTypeTabStrip.SelectedTabItem = null;
            this._calendarTypeTabStrip.ShowTooltips = false;
            this._calendarTypeTabStrip.Size = new System.Drawing.Size(191, 25);
            this._calendarTypeTabStrip.TabIndex = 0;
            this._calendarTypeTabStrip.TabItemsBackgroundColor = System.Drawing.Color.Empty;
            this._calendarTypeTabStrip.Text = "calendarTypeTabStrip";
            this._calendarTypeTabStrip.TooltipDirection = AdvancedControls.TooltipPlacement.Top;
            // 
            // _weekLabelPanel
            // 
            this._weekLabelPanel.Controls.Add(this._weekLabel);
            this._weekLabelPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this._weekLabelPanel.Location = new System.Drawing.Point(0, 0);
            this._weekLabelPanel.Name = "weekLabelPanel";
            this._weekLabelPanel.Size = new System.Drawing.Size(329, 35);
            this._weekLabelPanel.TabIndex = 1;
            // 
            // _weekTablePanel
            // 
            this._weekTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._weekTablePanel.Location = new System.Drawing.Point(0, 35);
            this._weekTablePanel.Name = "weekTablePanel";
            this._weekTablePanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this._weekTablePanel.Size = new System.Drawing.Size(329, 241);
            this._weekTablePanel.TabIndex = 2;
            // 
            // IPOCalendarControl
            // 
            this.Controls.Add(this.contentPanel);
            this.Name = "IPOCalendarControl";
            this.Size = new System.Drawing.Size(551, 453);
            this.contentPanel.ResumeLayout(false);
            this.weekPanel.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.tabStripPanel.ResumeLayout(false);
            this._weekLabelPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The tab text starts empty and is set by Localize; the type in Tag is read back by the
        /// tab handler and by Localize.
        /// </summary>
        internal static AdvancedTabItem CreateCalendarTab(IPOCalendarType type)
        {
            return new AdvancedTabItem(string.Empty)
            {
                Tag = type,
                AllowClose = false,
                AllowMoreActionsButton = false,
                AllowActionButton = false
            };
        }

        private ApplicationPanelBase _applicationPanel;
        private SessionSettings _sessionSettings;
        private IPOManagement _ipoManagement;
        private EntitlementSystemCache _entitlementSystemCache;

        private QuickTable _ipoUpcomingQuickTable;
        private QuickTable _ipoListedQuickTable;
        private QuickTable _weekQuickTable;
        private QuickTable _exchangesQuickTable;

        private ToolStripMenuItem _tableFindProductMenuItem;
        private ToolStripMenuItem _tableSymbolInfoMenuItem;
        private ToolStripMenuItem _tableColumnsManagerMenuItem;

        private IpoMonthCalendarView _monthCalendar;

        /// <summary>
        /// Starts as Upcoming, which matches the first tab that ShowCalendar selects.
        /// </summary>
        private IPOCalendarType _selectedType = IPOCalendarType.Upcoming;
        private string _placeholderMessage;
        private string _noResultsMessage;
        /// <summary>
        /// Null means no exchange filter has been built or restored yet, and then every exchange is
        /// checked.
        /// </summary>
        private List<string> _filteredExchanges;
        /// <summary>
        /// Null means rows of every weekday are shown.
        /// </summary>
        private DayOfWeek? _filterDayOfWeek;
        /// <summary>
        /// One instance shared by every week row and filled by PopulateTables.
        /// </summary>
        private IpoWeekItem _weekWorkingData = new IpoWeekItem();
        /// <summary>
        /// True only while applyExchangesFilter resets the week table rows.
        /// </summary>
        private bool _isWeekTableClearingNow;
        /// <summary>
        /// Incremented by each load, so that a finished load can tell whether a newer one has
        /// started.
        /// </summary>
        private int _dataLoad;

        /// <summary>
        /// Left and right alignment for the tooltip's labels and values, both vertically centered.
        /// </summary>
        private StringFormat tooltipLeftStringFormat = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
        private StringFormat tooltipRightStringFormat = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };
        private Brush _ipoInfoTooltipBackBrush;
        private Brush _ipoInfoTooltipHeadBrush;
        private Brush _ipoInfoTooltipTextBrush;
        private Font _ipoTextFont;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel contentPanel;
        private System.Windows.Forms.Panel ipoInfoPanel;
        private System.Windows.Forms.Panel weekPanel;
        private System.Windows.Forms.Panel filterPanel;
        private System.Windows.Forms.Panel exchangesPanel;
        private System.Windows.Forms.Panel calendarPanel;
        private System.Windows.Forms.Panel tabStripPanel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip _calendarTypeTabStrip;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel _weekLabel;
        private System.Windows.Forms.Panel _weekLabelPanel;
        private System.Windows.Forms.Panel _weekTablePanel;
    }
}
