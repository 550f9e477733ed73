/*
 * A user control that shows a dividends calendar. Picking a date in the month calendar cancels any
 * earlier load and fetches dividend records for the calendar's range on a worker thread. The
 * records fill a dividends table and are grouped into per-day buckets that feed a week table. An
 * exchanges checkbox table, a day-type combo box and a clicked week column together decide which
 * dividend rows stay visible, and ApplyFilter is where these shared selections are combined. The
 * checked exchanges are saved as a hidden custom property, and product changes in the entitlement
 * cache reload the exchange list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using AccountSelection;
using App.Panels;
using Bindings2;
using Charts;
using com.TalnoNor.Trading.DividendsCalendar;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using static com.TalnoNor.Trading.util.Utils;
using Controls2;
using Core2;
using Dividends;
using DividendsManagement;
using Entitlements;
using EnumHelper;
using Exchange2;
using Instruments;
using IpoCalendar;
using OrderEntry2;
using QuickTableControls;
using Resources;
using LorbeVik.Cache.Instruments;
using TableRow = QuickTableControls.TableRow;
using WeekDayEntry = IpoCalendar.IPOItem;
using CalendarSelectionType = IpoCalendar.CalendarViewMode;
using InstrumentsCache = App.DataSource.InstrumentCache;
using DividendsManagementCache = App.Requests.DividendsQuery;
using DividendsResponse = App.Requests.DividendsResult;
using DividendsItem = App.Calendar.DividendCalendarEntry;
using EntitlementSystemCache = EntitlementSubscriptions.ProductManager;
using Product = EntitlementSubscriptions.ProductEntitlement;
using DividendsExchanges = EntitlementSubscriptions.ProductEntitlement;
using IncludeOption = EntitlementSubscriptions.IncludeOption;

namespace App.DividendsCalendar
{
	using static ITableItem2.TableItemExtensions;
	public class DividendsCalendarControl : UserControl, IXmlReader, ICustomPropertiesHolder
	{
		private ApplicationPanelBase applicationPanel;

		private SessionSettings sessionSettings;

		private DividendsManagementCache dividendsManagementCache;

		private EntitlementSystemCache entitlementSystemCache;

		private InstrumentsCache instrumentsCache;

		private IpoMonthCalendarView monthCalendar;

		private QuickTable exchangesTable;

		private QuickTable weekTable;

		private QuickTable dividendsTable;

		private ToolStripMenuItem findMenuItem;

		private ToolStripMenuItem symbolInfoMenuItem;

		private ToolStripMenuItem columnsManagerMenuItem;

		/// <summary>
		/// Null until ApplyFilter runs with at least one exchange row or LoadCustomProperties
		/// restores it. While it is null, LoadExchanges checks every exchange. Once set, it holds
		/// the codes of the checked exchanges and is what CustomProperties saves.
		/// </summary>
		private List<string> exchangeFilter;

		/// <summary>
		/// Null means no week column is selected, so MatchesFilter gets no day restriction.
		/// </summary>
		private DayOfWeek? selectedDayOfWeek;

		/// <summary>
		/// Per-day buckets rebuilt by FillWeekItems from loadedDividends. Every week row is created
		/// over this one shared instance, and the header painter reads it too.
		/// </summary>
		private IpoWeekItem weekItems;

		/// <summary>
		/// True only while weekTable.ResetRows runs, so OnWeekSelectionChanged ignores the
		/// selection loss the reset causes and keeps the chosen day.
		/// </summary>
		private bool isRepopulating;

		/// <summary>
		/// Records from the latest load, kept so a day-type change can regroup the week buckets
		/// without a new request.
		/// </summary>
		private List<DividendsItem> loadedDividends;

		private string waitingForDataText;

		private string noResultsText;

		/// <summary>
		/// Source of the token for the newest load; each date change cancels it and replaces it.
		/// </summary>
		private CancellationTokenSource loadCancellation;

		private IContainer components;

		private Panel contentPanel;

		private NoItemsToolStripEx dividendsTablePanel;

		private Panel weekPanel;

		private Panel weekTablePanel;

		private Panel dayTypePanel;

		private Panel calendarPanel;

		private Panel exchangesPanel;

		private Panel filterPanel;

		private AdvancedComboBox dayTypeComboBox;

		public event Action<QuickTable> SearchRequested;

		public event Action<QuickTable> SettingsRequested;

		public event Action<InstrumentDescription> SymbolInfoRequested;

		/// <summary>
		/// Reads and writes the DividendsDayType value stored in the selected combo item.
		/// </summary>
		private DividendsDayType SelectedDayType
		{
			get
			{
				return ComboBoxHelper.GetSelectedValue<DividendsDayType>(dayTypeComboBox);
			}
			set
			{
				ComboBoxHelper.SelectValue(dayTypeComboBox, value);
			}
		}

		/// <summary>
		/// InitializeComponent must run before the Initialize* calls because they add tables to the
		/// panels it creates. The menu items must exist before the dividends table, whose popup
		/// menu adds them. The product event subscriptions are removed in Dispose.
		/// </summary>
		public DividendsCalendarControl(ApplicationPanelBase applicationPanel, SessionSettings sessionSettings, DividendsManagementCache dividendsManagementCache, EntitlementSystemCache entitlementSystemCache, InstrumentsCache instrumentsCache)
		{
			weekItems = new IpoWeekItem();
			loadedDividends = new List<DividendsItem>();
			this.applicationPanel = applicationPanel;
			this.sessionSettings = sessionSettings;
			this.dividendsManagementCache = dividendsManagementCache;
			this.entitlementSystemCache = entitlementSystemCache;
			this.instrumentsCache = instrumentsCache;
			InitializeComponent();
			InitializeMenuItems();
			InitializeMonthCalendar();
			InitializeExchangesTable();
			InitializeDayTypeComboBox();
			InitializeWeekTable();
			InitializeDividendsTable();
			this.entitlementSystemCache.ProductAdded += OnProductChanged;
			this.entitlementSystemCache.ProductUpdated += OnProductChanged;
		}

		private void InitializeMenuItems()
		{
			findMenuItem = new ToolStripMenuItem();
			findMenuItem.Click += OnFindClick;
			symbolInfoMenuItem = new ToolStripMenuItem();
			symbolInfoMenuItem.Click += OnSymbolInfoClick;
			columnsManagerMenuItem = new ToolStripMenuItem();
			columnsManagerMenuItem.Click += OnColumnsManagerClick;
		}

		private void InitializeDayTypeComboBox()
		{
			foreach (DividendsDayType item in Enum.GetValues(typeof(DividendsDayType)).Cast<DividendsDayType>())
			{
				// Items start with empty text; Localize fills in the translated enum descriptions.
				dayTypeComboBox.Items.Add(new ComboItem(string.Empty, item));
			}
			dayTypeComboBox.SelectedIndexChanged += OnDayTypeChanged;
		}

		private void InitializeWeekTable()
		{
			weekTable = new QuickTable
			{
				Name = "weekQuickTable",
				Dock = DockStyle.Fill,
				DisplayMode = TableSelectionMode.None,
				UseCustomSort = true,
				ShowTotals = true,
				AllowRowDrag = false,
				ShowCopyHeader = false
			};
			// The placeholder row, with index -1 and no week data, only binds the table; the real
			// rows are created in ApplyFilter.
			weekTable.BindTable(new IpoWeekRow(-1, null, sessionSettings), applicationPanel);
			weekTable.CellClicked += OnWeekCellClicked;
			weekTable.SelectionChanged += OnWeekSelectionChanged;
			foreach (QuickTableColumn tableColumn in weekTable.tableColumns)
			{
				// Every header cell is drawn by PaintWeekHeader, which appends that day's entry
				// count.
				tableColumn.PaintCell = PaintWeekHeader;
			}
			weekTablePanel.Controls.Add(weekTable);
		}

		private void InitializeDividendsTable()
		{
			dividendsTable = new QuickTable
			{
				Name = "dividendsQuickTable",
				Dock = DockStyle.Fill,
				ColoringRowsEnabled = false
			};
			dividendsTable.BindTable(new DividendsRow(null, null, sessionSettings), applicationPanel);
			dividendsTable.PopupMenu = new ChartActionToolStrip
			{
				Renderer = App.Runtime.ThemedMenuRenderer.Instance
			};
			dividendsTable.PopupMenu.Items.AddRange(new ToolStripItem[3] { findMenuItem, symbolInfoMenuItem, columnsManagerMenuItem });
			dividendsTable.ContextMenuOpening = OnDividendsMenuOpening;
			dividendsTablePanel.Controls.Add(dividendsTable);
		}

		private void InitializeExchangesTable()
		{
			exchangesTable = new QuickTable
			{
				Name = "exchangesQuickTable",
				Dock = DockStyle.Fill,
				AllowRowDrag = false,
				ShowCopyHeader = false,
				AllowTotal = false,
				UseCustomSort = true,
				EnableCheckBoxes = true,
				HeaderVisible = true,
				AllowSorting = false,
				AllowColumnResize = false
			};
			exchangesTable.BindTable(new ExchangeItemRow(null, sessionSettings), applicationPanel);
			exchangesTable.AfterEditItem += OnExchangeEdited;
			exchangesTable.CheckBoxInHeaderClicked += OnExchangeHeaderCheckClicked;
			// Column 0 holds the check state, which SetExchangeChecked and the header tri-state
			// refresh also use.
			exchangesTable.tableColumns[0].IsSortCheckedItems = true;
			exchangesTable.tableColumns[1].CellAlignment = DataGridViewContentAlignment.MiddleLeft;
			exchangesTable.tableColumns[1].SortCustom = new CustomExchangesSortColumn();
			exchangesPanel.Controls.Add(exchangesTable);
		}

		private void InitializeMonthCalendar()
		{
			monthCalendar = new IpoMonthCalendarView
			{
				Name = "monthCalendar",
				Dock = DockStyle.Fill,
				SelectedType = CalendarSelectionType.Week
			};
			calendarPanel.Controls.Add(monthCalendar);
			monthCalendar.SelectorVisible = false;
			// Set before SelectedDateChanged is subscribed, so this first assignment has no
			// handler to start a load.
			monthCalendar.SelectedDate = DateTime.Now.Date;
			monthCalendar.SelectedDateChanged += OnSelectedDateChanged;
		}

		/// <summary>
		/// Sets the row's check state, redraws the row and recomputes the header checkbox from all
		/// rows. LoadExchanges passes applyFilter false so that it filters only once after adding
		/// every row.
		/// </summary>
		private void SetExchangeChecked(ExchangeItemRow tableItem, bool isChecked, bool applyFilter)
		{
			QuickTable table = tableItem.Row.Table;
			tableItem.CheckedState = isChecked ? CheckState.Checked : CheckState.Unchecked;
			tableItem.Row.RefreshColumns(tableItem);
			table.RefreshHeaderCheckState(table.tableColumns[0]);
			if (applyFilter)
			{
				ApplyFilter(isRepopulateWeekTable: true);
			}
		}

		/// <summary>
		/// Highlights the one matching column with the current theme colors and clears all the
		/// others; -1 clears every column and drops the day filter. Because the colors are copied
		/// at call time, ThemeChanged calls this again.
		/// </summary>
		private void SelectWeekColumn(int columnIndex)
		{
			for (int num = 0; num < weekTable.tableColumns.Count; num++)
			{
				if (num == columnIndex)
				{
					weekTable.tableColumns[num].BackColor = AppContext2.Instance.ThemeColors.Colors.TableTotalForeColor;
					weekTable.tableColumns[num].SeparatorColor = AppContext2.Instance.ThemeColors.Colors.TableSelectionBackColor;
				}
				else
				{
					weekTable.tableColumns[num].BackColor = Color.Empty;
					weekTable.tableColumns[num].SeparatorColor = Color.Empty;
				}
			}
			if (columnIndex == -1)
			{
				selectedDayOfWeek = null;
			}
			else
			{
				selectedDayOfWeek = IpoWeekRow.ColumnDayOfWeek(columnIndex);
			}
			weekTable.RequestRepaint();
		}

		/// <summary>
		/// With no exchange rows the method returns early, leaving the filter and row visibility as
		/// they were. Otherwise it rebuilds exchangeFilter from the checked rows. For example, with
		/// A checked and B unchecked the filter becomes ["A"], and each dividend row's visibility
		/// comes from MatchesFilter with that list, the day type and the selected day.
		/// </summary>
		private void ApplyFilter(bool isRepopulateWeekTable)
		{
			if (exchangesTable.Rows.Count == 0)
			{
				return;
			}
			if (exchangeFilter == null)
			{
				exchangeFilter = new List<string>();
			}
			exchangeFilter.Clear();
			foreach (TableRow row in exchangesTable.Rows)
			{
				if (row.Item is ExchangeItemRow exchangeRow && exchangeRow.CheckedState == CheckState.Checked)
				{
					exchangeFilter.Add(exchangeRow.ExchangeItem.Exchange);
				}
			}
			foreach (TableRow row2 in dividendsTable.Rows)
			{
				if (row2.Item is DividendsRow dividendsRow)
				{
					dividendsRow.Visible = dividendsRow.MatchesFilter(exchangeFilter, SelectedDayType, selectedDayOfWeek);
				}
			}
			if (isRepopulateWeekTable)
			{
				isRepopulating = true;
				// Rows are reset before the week buckets are filtered; the flag stops the
				// selection-change handler from treating the reset as a user deselection.
				weekTable.ResetRows();
				isRepopulating = false;
				weekItems.ApplyFilter(exchangeFilter);
				int num = weekItems.GetDataCount();
				for (int num2 = 0; num2 < num; num2++)
				{
					// Each row is given only an index into the shared weekItems and reads its data
					// from there.
					weekTable.GetOrCreateRow(new IpoWeekRow(num2, weekItems, sessionSettings));
				}
				// The reset cleared the column styling, so the current day selection is applied
				// again.
				SelectWeekColumn(IpoWeekRow.DayOfWeekToIndex(selectedDayOfWeek));
			}
			dividendsTable.RemoveHiddenAlertRows();
			dividendsTable.RefreshGroupAlerts();
			dividendsTable.RequestRepaint();
			weekTable.RequestRepaint();
		}

		/// <summary>
		/// Clears both the rows and the cached records first, then runs the blocking request off
		/// the UI thread. If the token was cancelled while waiting, a newer load has started, so
		/// this one returns before touching the tables. Error code 445 shows a localized rejection
		/// message, and the response records are then added as usual.
		/// </summary>
		private async Task LoadDividendsAsync(CancellationToken cancellationToken)
		{
			SetLoadingState(isLoading: true);
			dividendsTable.ResetRows();
			loadedDividends.Clear();
			DividendsResponse response = await Task.Run(() => RequestDividends());
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}
			if (!response.Success && response.ErrorCode == 445)
			{
				string message = global::Charting.Localization2.Translate($"BusinessRejectMessage.{response.ErrorCode}");
				string caption = global::Charting.Localization2.Translate("panel.DividendsCalendar");
				AdvancedMessageBox.ShowWithFocus(message, caption, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
			}
			loadedDividends.AddRange(response.Records);
			AddDividendRows(loadedDividends);
			FillWeekItems(loadedDividends);
			// The day column selection is reset to the calendar's selected weekday for every new
			// load.
			SelectWeekColumn(IpoWeekRow.DayOfWeekToIndex(monthCalendar.SelectedDayOfWeek));
			ApplyFilter(isRepopulateWeekTable: true);
			SetLoadingState(isLoading: false);
		}

		private void AddDividendRows(List<DividendsItem> dividendsItems)
		{
			foreach (DividendsItem dividendsItem in dividendsItems)
			{
				dividendsTable.GetOrCreateRow(new DividendsRow(instrumentsCache, dividendsItem, sessionSettings));
			}
		}

		/// <summary>
		/// Each record is placed on the date that SelectedDayType picks from it, so changing the
		/// day type can move an entry to another weekday.
		/// </summary>
		private void FillWeekItems(List<DividendsItem> dividendsItems)
		{
			weekItems.RemoveCollection();
			foreach (DividendsItem dividendsItem in dividendsItems)
			{
				weekItems.Add(dividendsItem.GetDate(SelectedDayType), new WeekDayEntry(dividendsItem.Symbol, dividendsItem.Remarks));
			}
		}

		/// <summary>
		/// Adds one checkbox row for each exchange code of each dividends product. The rows' check
		/// state follows the saved filter, and the method ends with a single ApplyFilter.
		/// </summary>
		private void LoadExchanges(bool isRepopulateWeekTable)
		{
			exchangesTable.ResetRows();
			foreach (DividendsExchanges item in entitlementSystemCache.GetDividendsExchanges(true, IncludeOption.Yes))
			{
				foreach (string item2 in item.GetExchanges())
				{
					ExchangeItemRow exchangeRow = new ExchangeItemRow(new ExchangeItem(item2, item.Exchange), sessionSettings);
					TableRow row = exchangesTable.GetOrCreateRow(exchangeRow);
					row.Cells[0, true].Style = new CellStyle
					{
						Kind = 4
					};
					row.Cells[0, true].EnableButton = false;
					// For example, with a saved filter of ["A"], exchange A starts checked and B
					// starts unchecked; with no saved filter, both start checked.
					bool isChecked = exchangeFilter == null || exchangeFilter.Contains(exchangeRow.ExchangeItem.Exchange);
					SetExchangeChecked(exchangeRow, isChecked, applyFilter: false);
					row.Table.RefreshHeaderCheckState(row.Table.tableColumns[0]);
				}
			}
			exchangesTable.SortRowsAsync(null);
			ApplyFilter(isRepopulateWeekTable);
		}

		/// <summary>
		/// Reloads exchanges without rebuilding the week table. On the first call, when the combo
		/// box has no selection, it selects the All day type.
		/// </summary>
		public void RefreshData()
		{
			LoadExchanges(isRepopulateWeekTable: false);
			if (dayTypeComboBox.SelectedIndex == -1)
			{
				SelectedDayType = DividendsDayType.All;
			}
		}

		public void SuspendTableUpdates()
		{
			exchangesTable.ProcessUpdates();
			dividendsTable.ProcessUpdates();
			weekTable.ProcessUpdates();
		}

		public void ResumeTableUpdates()
		{
			exchangesTable.UpdateAggregates();
			dividendsTable.UpdateAggregates();
			weekTable.UpdateAggregates();
		}

		/// <summary>
		/// Each table's dirty flag is cleared and its count label refreshed, only for tables that
		/// are marked dirty.
		/// </summary>
		public void RefreshDirtyTables()
		{
			if (exchangesTable.IsDirty)
			{
				exchangesTable.IsDirty = false;
				exchangesTable.UpdateCountLabel();
			}
			if (dividendsTable.IsDirty)
			{
				dividendsTable.IsDirty = false;
				dividendsTable.UpdateCountLabel();
			}
			if (weekTable.IsDirty)
			{
				weekTable.IsDirty = false;
				weekTable.UpdateCountLabel();
			}
		}

		/// <summary>
		/// Also sets the waiting and no-results texts that SetLoadingState uses; these stay null
		/// until this runs.
		/// </summary>
		public void Localize()
		{
			monthCalendar.Localize();
			dividendsTable.Localize();
			dividendsTable.UpdateAllItems(true);
			weekTable.Localize();
			exchangesTable.Localize();
			foreach (ComboItem item in dayTypeComboBox.Items.OfType<ComboItem>())
			{
				item.Text = global::Charting.Localization2.Translate(global::Core.Enums.EnumDescriptionExtensions.GetDescription<DividendsDayType>((DividendsDayType)item.value));
			}
			findMenuItem.Text = global::Charting.Localization2.Translate("panel.menu.filter.Find");
			symbolInfoMenuItem.Text = global::Charting.Localization2.Translate("panel.menu.SymbolInfo");
			columnsManagerMenuItem.Text = global::Charting.Localization2.Translate("panel.menu.ColumnsManager");
			waitingForDataText = global::Charting.Localization2.Translate("general.WaitingForData");
			noResultsText = global::Charting.Localization2.Translate("general.NoResultsForSearchCriteria");
		}

		/// <summary>
		/// The week column highlight is reapplied so it takes the new theme colors.
		/// </summary>
		public void ThemeChanged()
		{
			monthCalendar.ThemeChanged();
			dividendsTable.ThemeChanged();
			weekTable.ThemeChanged();
			if (selectedDayOfWeek.HasValue)
			{
				SelectWeekColumn(IpoWeekRow.DayOfWeekToIndex(selectedDayOfWeek));
			}
			exchangesTable.ThemeChanged();
		}

		/// <summary>
		/// Returns the exchange filter joined with ';' as a hidden property (["A","B"] becomes
		/// "A;B"), or an empty list when no filter exists yet.
		/// </summary>
		public ArrayList CustomProperties
		{
			get
			{
				ArrayList arrayList = new ArrayList();
				if (exchangeFilter != null)
				{
					PropertyItem item = new PropertyItem("ExchangeFilter", string.Join(";", exchangeFilter), 3, "property.hidden");
					arrayList.Add(item);
				}
				return arrayList;
			}
		}

		/// <summary>
		/// Only restores exchangeFilter; the checkboxes reflect it the next time LoadExchanges
		/// runs.
		/// </summary>
		public void LoadCustomProperties(ArrayList properties)
		{
			PropertyItem property = PropertyItem.Find(properties, "ExchangeFilter");
			if (property != null && property.Value is string text)
			{
				exchangeFilter = text.Split(';').ToList();
			}
		}

		/// <summary>
		/// Wraps each table's XML in its own named element under one root, the same structure that
		/// RestoreLayout reads back.
		/// </summary>
		public XmlElement SerializeLayout(bool isCommon, bool allowHidden, bool isTemplate)
		{
			XmlElement xmlElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("dividendsCalendarControl");
			XmlElement xmlElement2 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("dividendsTable");
			xmlElement2.AppendChild(dividendsTable.BuildXml(isCommon));
			xmlElement.AppendChild(xmlElement2);
			XmlElement xmlElement3 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("weekTable");
			xmlElement3.AppendChild(weekTable.BuildXml(isCommon));
			xmlElement.AppendChild(xmlElement3);
			XmlElement xmlElement4 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("exchangesTable");
			xmlElement4.AppendChild(exchangesTable.BuildXml(isCommon));
			xmlElement.AppendChild(xmlElement4);
			return xmlElement;
		}

		/// <summary>
		/// Expects the dividendsCalendarControl element as a child of the given element. Each table
		/// section is optional, and only its first child node is loaded.
		/// </summary>
		public void RestoreLayout(XmlElement element)
		{
			XmlNode xmlElement = element.SelectSingleNode("dividendsCalendarControl");
			if (xmlElement != null)
			{
				XmlNode xmlElement2 = xmlElement.SelectSingleNode("dividendsTable");
				if (xmlElement2 != null)
				{
					dividendsTable.LoadXml(xmlElement2.ChildNodes[0] as XmlElement);
					dividendsTable.ResetAlerts(true);
				}
				XmlNode xmlElement3 = xmlElement.SelectSingleNode("weekTable");
				if (xmlElement3 != null)
				{
					weekTable.LoadXml(xmlElement3.ChildNodes[0] as XmlElement);
					weekTable.ResetAlerts(true);
				}
				XmlNode xmlElement4 = xmlElement.SelectSingleNode("exchangesTable");
				if (xmlElement4 != null)
				{
					exchangesTable.LoadXml(xmlElement4.ChildNodes[0] as XmlElement);
					exchangesTable.ResetAlerts(true);
				}
			}
		}

		/// <summary>
		/// Cancelling first makes any earlier, still-running load drop its results after its await.
		/// An exception is caught only when this load was not cancelled; the waiting text is
		/// cleared and the exception is rethrown. Exceptions from a load that has been cancelled
		/// propagate unchanged.
		/// </summary>
		private async void OnSelectedDateChanged(object sender, EventArgs e)
		{
			loadCancellation?.Cancel();
			loadCancellation = new CancellationTokenSource();
			CancellationToken token = loadCancellation.Token;
			try
			{
				await LoadDividendsAsync(token);
			}
			catch (Exception) when (!token.IsCancellationRequested)
			{
				SetLoadingState(isLoading: false);
				throw;
			}
		}

		private void OnExchangeEdited(object sender, ITableItem item, int index, object value, int comboIndex)
		{
			if (item is ExchangeItemRow tableItem)
			{
				SetExchangeChecked(tableItem, (bool)value, applyFilter: true);
			}
		}

		private void OnExchangeHeaderCheckClicked(object sender, int columnIndex)
		{
			ApplyFilter(isRepopulateWeekTable: true);
		}

		/// <summary>
		/// Selects the clicked column as the day filter and refilters the dividends without
		/// rebuilding the week rows, since a rebuild would reset them.
		/// </summary>
		private void OnWeekCellClicked(QuickTable table, int columnIndex, int rowIndex)
		{
			SelectWeekColumn(columnIndex);
			ApplyFilter(isRepopulateWeekTable: false);
		}

		/// <summary>
		/// When the user clears the selection, the day filter is dropped; clears caused by
		/// repopulation are skipped.
		/// </summary>
		private void OnWeekSelectionChanged(object sender, EventArgs e)
		{
			if (!isRepopulating && weekTable.SelectedTableRows.Count == 0)
			{
				SelectWeekColumn(-1);
				ApplyFilter(isRepopulateWeekTable: false);
			}
		}

		/// <summary>
		/// All week rows share weekItems, so the first row that has week data is enough to count
		/// the entries for this column's weekday. For example, a header "Mon" with three entries is
		/// drawn as "Mon (3)". With no such row, the count stays 0.
		/// </summary>
		private void PaintWeekHeader(Graphics graphics, QuickTableColumn column, Font font, Brush brush, Rectangle cellRect, StringFormat sf)
		{
			int num = 0;
			foreach (TableRow item in weekTable.Rows)
			{
				if (item.Item is IpoWeekRow weekRow && weekRow.WeekItem != null)
				{
					DayOfWeek day = IpoWeekRow.ColumnDayOfWeek(column.Index);
					num = weekRow.WeekItem.getIpoItemsForDay(day).Count;
					break;
				}
			}
			graphics.DrawString($"{column.HeaderText} ({num})", font, brush, cellRect, sf);
		}

		/// <summary>
		/// Regroups the cached records by the newly chosen date kind and rebuilds the week table;
		/// no request is made.
		/// </summary>
		private void OnDayTypeChanged(object sender, EventArgs e)
		{
			FillWeekItems(loadedDividends);
			ApplyFilter(isRepopulateWeekTable: true);
		}

		private void OnDividendsMenuOpening(object sender, CancelEventArgs e)
		{
			// Enabled only when exactly one row is selected and that row resolves to an
			// instrument.
			symbolInfoMenuItem.Enabled = dividendsTable.SelectedRows.Count == 1 && ((ITableItem)dividendsTable.SelectedRows[0]).GetCurrentInstrument() != null;
		}

		private void OnFindClick(object sender, EventArgs e)
		{
			SearchRequested?.Invoke(dividendsTable);
		}

		private void OnColumnsManagerClick(object sender, EventArgs e)
		{
			SettingsRequested?.Invoke(dividendsTable);
		}

		private void OnSymbolInfoClick(object sender, EventArgs e)
		{
			QuickTable table = dividendsTable;
			if (table.SelectedRows.Count == 1 && table.SelectedRows[0] is ITableItem gridItem)
			{
				// Raised with null when the selected row has no instrument.
				SymbolInfoRequested?.Invoke(gridItem.GetCurrentInstrument()?.InstrumentDescription);
			}
		}

		private void OnProductChanged(Product updatedProduct)
		{
			// Any product that is added or updated reloads the exchange list and also rebuilds the
			// week table.
			LoadExchanges(isRepopulateWeekTable: true);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribes so the long-lived cache stops referencing this control.
				entitlementSystemCache.ProductAdded -= OnProductChanged;
				entitlementSystemCache.ProductUpdated -= OnProductChanged;
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout: the filter panel is docked left, with the calendar at the top and the exchanges
		/// list below it. The content panel fills the rest, with the day-type combo box and week
		/// table at the top and the dividends table below.
		/// </summary>
		private void InitializeComponent()
		{
			contentPanel = new System.Windows.Forms.Panel();
			weekPanel = new System.Windows.Forms.Panel();
			calendarPanel = new System.Windows.Forms.Panel();
			exchangesPanel = new System.Windows.Forms.Panel();
			filterPanel = new System.Windows.Forms.Panel();
			dividendsTablePanel = new Controls2.NoItemsToolStripEx();
			dayTypePanel = new System.Windows.Forms.Panel();
			weekTablePanel = new System.Windows.Forms.Panel();
			dayTypeComboBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
			contentPanel.SuspendLayout();
			weekPanel.SuspendLayout();
			filterPanel.SuspendLayout();
			dayTypePanel.SuspendLayout();
			SuspendLayout();
			contentPanel.Controls.Add(dividendsTablePanel);
			contentPanel.Controls.Add(weekPanel);
			contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			contentPanel.Location = new System.Drawing.Point(227, 0);
			contentPanel.Name = "contentPanel";
			contentPanel.Size = new System.Drawing.Size(326, 374);
			contentPanel.TabIndex = 1;
			weekPanel.Controls.Add(weekTablePanel);
			weekPanel.Controls.Add(dayTypePanel);
			weekPanel.Dock = System.Windows.Forms.DockStyle.Top;
			weekPanel.Location = new System.Drawing.Point(0, 0);
			weekPanel.Name = "weekPanel";
			weekPanel.Size = new System.Drawing.Size(326, 218);
			weekPanel.TabIndex = 0;
			calendarPanel.Dock = System.Windows.Forms.DockStyle.Top;
			calendarPanel.Location = new System.Drawing.Point(0, 0);
			calendarPanel.Name = "calendarPanel";
			calendarPanel.Size = new System.Drawing.Size(191, 218);
			calendarPanel.TabIndex = 0;
			calendarPanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
			exchangesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			exchangesPanel.Location = new System.Drawing.Point(0, 235);
			exchangesPanel.Name = "exchangesPanel";
			exchangesPanel.Size = new System.Drawing.Size(196, 139);
			exchangesPanel.TabIndex = 1;
			filterPanel.Controls.Add(exchangesPanel);
			filterPanel.Controls.Add(calendarPanel);
			filterPanel.Dock = System.Windows.Forms.DockStyle.Left;
			filterPanel.Location = new System.Drawing.Point(0, 0);
			filterPanel.Name = "filterPanel";
			filterPanel.Size = new System.Drawing.Size(196, 374);
			filterPanel.TabIndex = 0;
			filterPanel.Padding = new System.Windows.Forms.Padding(0, 0, 5, 0);
			dividendsTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			dividendsTablePanel.Location = new System.Drawing.Point(0, 235);
			dividendsTablePanel.Name = "dividendsTablePanel";
			dividendsTablePanel.Size = new System.Drawing.Size(326, 139);
			dividendsTablePanel.TabIndex = 1;
			dayTypePanel.Controls.Add(dayTypeComboBox);
			dayTypePanel.Dock = System.Windows.Forms.DockStyle.Top;
			dayTypePanel.Location = new System.Drawing.Point(0, 0);
			dayTypePanel.Name = "dayTypePanel";
			dayTypePanel.Size = new System.Drawing.Size(326, 30);
			dayTypePanel.TabIndex = 0;
			weekTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			weekTablePanel.Location = new System.Drawing.Point(0, 30);
			weekTablePanel.Name = "weekTablePanel";
			weekTablePanel.Size = new System.Drawing.Size(326, 205);
			weekTablePanel.TabIndex = 1;
			weekTablePanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
			dayTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			dayTypeComboBox.DroppedDown = false;
			dayTypeComboBox.Location = new System.Drawing.Point(0, 0);
			dayTypeComboBox.MaxDisplayedItems = 10;
			dayTypeComboBox.MaxDropDownWidth = 400;
			dayTypeComboBox.MinDropDownWidth = 20;
			dayTypeComboBox.Name = "dayTypeCombobox";
			dayTypeComboBox.SelectedIndex = -1;
			dayTypeComboBox.SelectedItem = null;
			dayTypeComboBox.Size = new System.Drawing.Size(198, 25);
			dayTypeComboBox.TabIndex = 0;
			dayTypeComboBox.ToolStripItemGroupIndex = -1;
			dayTypeComboBox.ToolStripItemText = "";
			dayTypeComboBox.TooltipDirection = AdvancedControls.TooltipPlacement.Up;
			dayTypeComboBox.UseVisualStyleBackColor = true;
			Controls.Add(contentPanel);
			Controls.Add(filterPanel);
			Name = "DividendsCalendarControl";
			Size = new System.Drawing.Size(553, 374);
			contentPanel.ResumeLayout(false);
			weekPanel.ResumeLayout(false);
			filterPanel.ResumeLayout(false);
			dayTypePanel.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Runs on a worker thread through Task.Run and asks for records from the calendar's
		/// selected date to its end date.
		/// </summary>
		private DividendsResponse RequestDividends()
		{
			return dividendsManagementCache.GetDividends(monthCalendar.SelectedDate, monthCalendar.EndDate, null);
		}

		/// <summary>
		/// While loading, both tables show the waiting text. Afterwards the text is null when
		/// records were loaded, or the no-results text when none were.
		/// </summary>
		private void SetLoadingState(bool isLoading)
		{
			if (isLoading)
			{
				dividendsTable.EmptyText = (weekTable.EmptyText = waitingForDataText);
			}
			else
			{
				dividendsTable.EmptyText = (weekTable.EmptyText = ((loadedDividends.Count != 0) ? null : noResultsText));
			}
		}
	}
}
