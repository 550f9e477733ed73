/*
 * Builds an account performance panel in which a tab strip switches between a statistics table
 * view and a chart view, both docked to fill the panel. Updates arrive as a DataSeriesBase through
 * UpdateData2, UpdateCapital and UpdateItem, which pass it to the chart and/or the data view. The
 * data view feeds the series into one shared StatisticsProvider, reads each table row's values
 * back from it, and fills a summary strip with capital and profit figures. Each table row turns
 * one AccountPerfomanceDataType into five column texts, and a cell renderer colours those texts by
 * data type and sign. Theme and localization calls pass from the panel down to the tab strip, both
 * views and the renderer.
 */
using OrderEntry2;
using App.Panels;
using AccountSelection;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Accounts;
using QuickTableControls;
using Core2;
using Resources;
using System;

using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TableRow = QuickTableControls.TableRow;
using ITheme = Resources.IThemeable;
using ILocalization = Charting.ILocalizable;
using com.TalnoNor.Trading.controls.element.AccountPerfomanceControl;

namespace AccountPerformanceUi
{
    /// <summary>
    /// Top-level panel that owns the data view, the chart view and the tab strip over them.
    /// </summary>
    [Controls2.ScreenNameAttribute("AccountPerfomanceControl")]
    public class AccountPerformancePanel : UserControl, ITheme, ILocalization
    {
        private string id;
        private Charting.AppContext app;
        private SessionSettings settings;
        private AccountPerformanceDataView dataView;
        private AccountPerformanceChartControl chartView;
        /// <summary>The panel's parts under the names a derived panel reads them by.</summary>
        protected Charting.AppContext FApp { get { return app; } }
        protected SessionSettings AppSettings { get { return settings; } }
        protected AccountPerformanceDataView DataControl { get { return dataView; } }
        protected AccountPerformanceChartControl ChartControl { get { return chartView; } }
        private AdvancedTabStrip tabStrip;
        private AdvancedTabItem dataTab;
        private AdvancedTabItem chartTab;
        private System.ComponentModel.IContainer components = null;

        public string Id { get { return id; } }
        /// <summary>
        /// The context and settings are stored before InitChartAndDataControls because the two
        /// factory properties read them. InitAdvanced runs last because the tabs attach to views
        /// that must already exist.
        /// </summary>
        public AccountPerformancePanel(Charting.AppContext App, SessionSettings settings)
        {
            id = GuidFactory.NewGuid();
            InitializeComponent();
            app = App;
            this.settings = settings;
            InitChartAndDataControls();
            InitAdvanced();
        }

        /// <summary>
        /// Both views fill the panel. The tab strip is added to Controls after them, and WinForms
        /// docks controls from the end of the collection first, so the strip takes the top edge and
        /// the views fill the rest.
        /// </summary>
        private void InitChartAndDataControls()
        {
            dataView = CreateDataControl;
            dataView.Dock = DockStyle.Fill;
            Controls.Add(dataView);

            chartView = CreateChartControl;
            chartView.Dock = DockStyle.Fill;
            Controls.Add(chartView);
        }
        /// <summary>
        /// Virtual so a derived panel can supply its own view. It is called from the base
        /// constructor, so an override runs before the derived constructor body and can rely only
        /// on fields the base has already set.
        /// </summary>
        protected virtual AccountPerformanceDataView CreateDataControl
        {
            get
            {
                return new AccountPerformanceDataView(settings);
            }
        }
        protected virtual AccountPerformanceChartControl CreateChartControl
        {
            get
            {
                return new AccountPerformanceChartControl(app);
            }
        }
        /// <summary>
        /// Builds a fixed two-tab strip with no add button and tabs that cannot be closed. Each tab
        /// carries one view as its AttachedControl, and index 0 selects the data tab at start.
        /// </summary>
        private void InitAdvanced()
        {
            tabStrip = new AdvancedTabStrip();
            tabStrip.DrawBottomLine = true;
            tabStrip.LeftPadding = 8;
            tabStrip.OffsetBetweenTabs = 2;
            tabStrip.addButton.Visible = false;
            tabStrip.Height = 25;
            tabStrip.AdvancedTabStripStyle = AdvancedTabStripStyle.singleLetter;
            tabStrip.WidthStyle = AdvancedTabWidthStyle.rectangle;
            tabStrip.Dock = DockStyle.Top;

            dataTab = new AdvancedTabItem("data");
            dataTab.AllowClose = false;
            dataTab.AttachedControl = dataView;
            tabStrip.TabItems.Add(dataTab);
            chartTab = new AdvancedTabItem("chart");
            chartTab.AllowClose = false;
            chartTab.AttachedControl = chartView;
            tabStrip.TabItems.Add(chartTab);
            tabStrip.SelectedTabIndex = 0;
            Controls.Add(tabStrip);
        }
        /// <summary>
        /// Hides the chart's risk display. It does nothing if the chart was never created.
        /// </summary>
        public void ResetChart()
        {
            if (chartView != null)
            {
                chartView.UpdateRiskVisibility(false);
            }
        }
        /// <summary>
        /// The chart receives the caller's fullRefresh flag. The data view is always called with
        /// onlyCapitalPanel false, so every table row is recomputed whatever fullRefresh says.
        /// </summary>
        public void UpdateData2(global::AccountPerformance.DataSeriesBase dataProvider, bool fullRefresh = true)
        {
            if (chartView != null)
            {
                chartView.UpdateData3(dataProvider, fullRefresh);
            }
            if (dataView != null)
            {
                dataView.Refresh(dataProvider, false);
            }
        }
        /// <summary>
        /// Passes true so the data view updates its statistics cache and summary strip but leaves
        /// the table rows as they are.
        /// </summary>
        public void UpdateCapital(global::AccountPerformance.DataSeriesBase dataProvider)
        {
            if (dataView != null)
            {
                dataView.Refresh(dataProvider, true);
            }
        }
        /// <summary>
        /// Recomputes only the row of the given type, using the statistics the last Refresh loaded.
        /// </summary>
        public void UpdateItem(AccountPerfomanceDataType itemId)
        {
            if (dataView != null)
            {
                dataView.RefreshItem(itemId);
            }
        }

        /// <summary>
        /// Unlike the update methods there are no null checks here, so this needs the constructor
        /// to have finished building all three parts.
        /// </summary>
        public void ThemeChanged()
        {
            tabStrip.ThemeChanged();
            dataView.ThemeChanged();
            chartView.ThemeChanged();
        }

        /// <summary>
        /// Tab captions come from localization keys. Each view then localizes its own content.
        /// </summary>
        public void Localize()
        {
            dataTab.Text = Charting.Localization2.Translate("panel.AccountPerformance.DataTabItem");
            chartTab.Text = Charting.Localization2.Translate("panel.AccountPerformance.ChartTabItem");
            dataView.Localize();
            chartView.Localize();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }

    /// <summary>
    /// Statistics view: a grouped QuickTable with one row per data type, and a summary strip docked
    /// above it.
    /// </summary>
    [Controls2.ScreenNameAttribute("AccountPerfomanceDataControl")]
    public class AccountPerformanceDataView : UserControl, ITheme, ILocalization
    {
        private string id;
        private PerformanceSummaryStrip summaryStrip;
        /// <summary>The summary strip under the name a derived data view reads it by.</summary>
        protected PerformanceSummaryStrip header { get { return summaryStrip; } }
        protected QuickTable table;
        private AccountPerformanceCellStyle cellStyle;
        /// <summary>
        /// One provider shared by Refresh and RefreshItem. Only Refresh loads new data into it, so
        /// RefreshItem always reads figures from the data Refresh last passed in.
        /// </summary>
        private StatisticsProvider statistics;
        private SessionSettings settings;
        private System.ComponentModel.IContainer components = null;

        public string Id { get { return id; } }
        /// <summary>
        /// The table and strip are added in that order so that the Top-docked strip is laid out
        /// before the Fill-docked table. This code assigns row values only in Refresh and
        /// RefreshItem, so the rows show no figures before the first Refresh.
        /// </summary>
        public AccountPerformanceDataView(SessionSettings settings)
        {
            id = GuidFactory.NewGuid();
            InitializeComponent();
            InitAdvancedTable(settings);
            InitTable();
            this.settings = settings;
            statistics = new StatisticsProvider();
            Controls.Add(table);
            Controls.Add(summaryStrip);
        }
        /// <summary>
        /// Adds three cells at indexes 0 to 2, which Refresh reads directly. Refresh reaches
        /// indexes 3 and 4 only through GetCell, so they stay empty unless more cells are added,
        /// for example by a derived view through header.
        /// </summary>
        private void InitTable()
        {
            summaryStrip = new PerformanceSummaryStrip();
            summaryStrip.Dock = DockStyle.Top;
            summaryStrip.Height = 46;
            summaryStrip.Cells.Add(new PerformanceColumnInfo("", "Start capital", null, "panel.AccountPerformance.StartCapital", "panel.AccountPerformance.StartCapital.Tooltip"));
            summaryStrip.Cells.Add(new PerformanceColumnInfo("", "Final capital", null, "panel.AccountPerformance.FinalCapital", "panel.AccountPerformance.FinalCapital.Tooltip"));
            summaryStrip.Cells.Add(new PerformanceColumnInfo("", "Net P/L", "", "panel.AccountPerformance.NetP/L", "panel.AccountPerformance.NetP/L.Tooltip"));
        }

        /// <summary>
        /// Binds the table with a separate NetPL row, apart from the rows created below. Sorting
        /// uses column 4, the group column, whose text is the localized group header. Custom
        /// rendering covers columns 0 to 3, and DrawCell returns at once for column 0.
        /// </summary>
        private void InitAdvancedTable(SessionSettings settings)
        {
            table = new QuickTable();
            table.Dock = DockStyle.Fill;
            table.BindTable(new AccountPerformanceRow(settings, AccountPerfomanceDataType.NetPL), null);
            table.SortColumnIndex2 = 4;
            table.lastRowLineEnabled = false;
            table.lastRowLineLastColumnOnly = false;
            table.EditMode = false;
            table.FullRowSelect = true;
            cellStyle = new AccountPerformanceCellStyle();
            table.tableColumns[0].CellRenderer = cellStyle;
            table.tableColumns[1].CellRenderer = cellStyle;
            table.tableColumns[2].CellRenderer = cellStyle;
            table.tableColumns[3].CellRenderer = cellStyle;
            
            // Creates one row per enum value, from the last value to the first.
            var rowsValues = Enum.GetValues(typeof(AccountPerfomanceDataType)).Cast<AccountPerfomanceDataType>().ToArray();
            
            for (int i = rowsValues.Length - 1; i >= 0; i--)
            {
                var perfomanceData = new AccountPerformanceRow(settings, rowsValues[i]);
                // default(AccountPerfomanceDataType) is the enum value 0. Only the row with that
                // value has IsProbabilityDataType cleared here, and no row is touched if no member
                // has value 0.
                if (perfomanceData.DataType == default(AccountPerfomanceDataType))
                {
                    perfomanceData.IsProbabilityDataType = false;
                }
                table.GetOrCreateRow(perfomanceData);
            }
            // Group state is refreshed once all rows exist, and the groups then start expanded.
            table.RefreshGroupAlerts();
            table.ExpandAllGroups();
        }
        /// <summary>
        /// dataProvider is read without a null check, so it must not be null. Its cache goes to the
        /// statistics provider first, even when the cache is null, because the row loop below reads
        /// from that provider.
        /// </summary>
        public void Refresh(global::AccountPerformance.DataSeriesBase dataProvider, bool onlyCapitalPanel = false)
        {
            Indicators.IScriptRuntime cache = dataProvider.Item;
            statistics.ExecuteChangeCache(cache, dataProvider);
            if (!onlyCapitalPanel)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    AccountPerformanceRow perfomanceData = table.Rows[i].Item as AccountPerformanceRow;
                    if (perfomanceData != null)
                    {
                        perfomanceData.Values2 = statistics.GetCalculateByNetPLType(perfomanceData.DataType);
                    }
                }
                table.UpdateAllItems(true);
            }

            // With no cache, all summary texts are cleared and the method returns before the
            // report is read. Table rows have still been recomputed above unless onlyCapitalPanel
            // was set.
            if (cache == null)
            {
                summaryStrip.Cells.ForEach(delegate (PerformanceColumnInfo cell) {
                    cell.Data.Text = string.Empty;
                });
                summaryStrip.Invalidate();
                return;
            }

            // The account value property formats the capital figures. report is read without a
            // check on the next line, so the cache must carry a non-null Report.
            var column = cache.AccountValueProperty;
            StatisticReport report = cache.Report;
            double startCapital = report.InitialBalance;
            // Final capital starts as the initial balance. For a BacktestContext both figures come
            // from its start and end values. Otherwise net profit total is added, and a missing
            // net profit counts as 0.
            double finalCapital = startCapital;
            // Example: a plain cache with InitialBalance 1000 and NetProfit total 250 gives start
            // 1000 and final 1250. With NetProfit null the final capital stays 1000.
            BacktestContext extendedReport = cache as BacktestContext;
            if (extendedReport != null)
            {
                startCapital = extendedReport.StartPrice;
                finalCapital = extendedReport.EndPrice;
            }
            else
            {
                finalCapital = finalCapital + (report.NetProfit?[StatisticRowType.Total] ?? 0);
            }
            
            // With a formatter, capital is truncated to price format and the projected balance
            // goes to cell 3 only when the report has one. Without a formatter, plain ToString is
            // used and cell 3 shows the start capital.
            if (column != null)
            {
                summaryStrip.Cells[0].Data.Text = column.formatTruncatePrice(startCapital);
                summaryStrip.Cells[1].Data.Text = column.formatTruncatePrice(finalCapital);
                if (report?.ProjectedBalance != null)
                {
                    double value = report.ProjectedBalance[StatisticRowType.Total];
                    PerformanceColumnInfo cell = GetCell(3);
                    if (cell != null)
                    {
                        cell.Data.Text = column.formatTruncatePrice(value);
                        cell.IsPositive = value >= 0;
                    }
                }
            }
            else
            {
                summaryStrip.Cells[0].Data.Text = startCapital.ToString();
                summaryStrip.Cells[1].Data.Text = finalCapital.ToString();
                PerformanceColumnInfo cell = GetCell(3);
                if (cell != null)
                {
                    cell.Data.Text = startCapital.ToString();
                }
            }
            // Sign flags are set after either branch. A value of 0 counts as positive, and a final
            // capital of -50 sets IsPositive false.
            summaryStrip.Cells[0].IsPositive = startCapital >= 0;
            summaryStrip.Cells[1].IsPositive = finalCapital >= 0;
            // Net P/L is shown with two decimals in the current culture, so 1234.5 becomes
            // 1234.50.
            if (report?.NetProfit != null)
            {
                double value = report?.NetProfit[StatisticRowType.Total] ?? 0;
                summaryStrip.Cells[2].Data.Text = String.Format("{0:F2}", value);
                summaryStrip.Cells[2].IsPositive = value >= 0;
            }
            // Open P/L goes to cell 4 only if the strip has that cell.
            if (report?.OpenPnl != null)
            {
                double value = report.OpenPnl[StatisticRowType.Total];
                PerformanceColumnInfo cell = GetCell(4);
                if (cell != null)
                {
                    cell.Data.Text = String.Format("{0:F2}", value);
                    cell.IsPositive = value >= 0;
                }
            }
            // Asks the strip to repaint so the new texts and sign flags show.
            summaryStrip.Invalidate();
        }
        /// <summary>
        /// Guards indexes past the end. With the three cells from InitTable, index 3 or 4 returns
        /// null.
        /// </summary>
        private PerformanceColumnInfo GetCell(int index)
        {
            if (summaryStrip.Cells.Count <= index)
            {
                return null;
            }
            return summaryStrip.Cells[index];
        }
        /// <summary>
        /// Stops at the first row of the given type. If no row has that type, nothing changes and
        /// no repaint is asked for.
        /// </summary>
        public void RefreshItem(AccountPerfomanceDataType dataTypeId)
        {
            for (int i = 0; i < table.Rows.Count; i++)
            {
                AccountPerformanceRow perfomanceData = table.Rows[i].Item as AccountPerformanceRow;
                if (perfomanceData != null && perfomanceData.DataType == dataTypeId)
                {
                    perfomanceData.Values2 = statistics.GetCalculateByNetPLType(dataTypeId);
                    table.Rows[i].RefreshColumns(perfomanceData);
                    table.RequestRepaint();
                    break;
                }
            }
        }

        /// <summary>
        /// The cell style makes new brushes here. It draws with default colours until this has been
        /// called once.
        /// </summary>
        public void ThemeChanged()
        {
            summaryStrip.ApplyTheme();
            table.ThemeChanged();
            cellStyle.ThemeChanged();
        }

        /// <summary>
        /// Null checks let this run even if table or strip were not created.
        /// </summary>
        public void Localize()
        {
            if (summaryStrip != null)
            {
                summaryStrip.ApplyLocalization();
            }
            if (table != null)
            {
                table.Localize();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Inherit makes the view follow the scaling mode of its parent container.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Inherit;
        }
    }

    public partial class AccountPerformanceRow : TableItemBase, ITableItem2.ITableItem
    {
        /// <summary>
        /// Group is derived from DataType once in the constructor and decides the group header and
        /// which columns stay blank.
        /// </summary>
        public AccountPerfomanceGroupType Group { get; private set; }
        public AccountPerfomanceDataType DataType { get; private set; }
        /// <summary>
        /// The enum's numeric value as text, so a type with value 3 gives "3".
        /// </summary>
        public string ItemId { get { return ((int)DataType).ToString(); } }
        /// <summary>
        /// Builds a cell text. Null gives empty text. NaN gives a localized N/A for the main value
        /// and empty text for the second one. The main or second currency type picks the format.
        /// P_L rounds to two decimals first, and Percent appends "%". With format "{0}", a main
        /// value 12.347 and a Percent second value 4.1 combine in getValue to "12.35 (4.1%)".
        /// </summary>
        private string getText(double? value, bool isMain)
        {
            if (value == null || !value.HasValue)
            {
                return string.Empty;
            }

            double resultValue = value.Value;
            if (double.IsNaN(resultValue))
            {
                if (isMain == false)
                {
                    return string.Empty;
                }
                return Charting.Localization2.Translate("general.N_A");
            }
            string text = string.Empty;
            switch (isMain ? Values2.CurrentType : Values2.SecondType)
            {
                case CurrencyType.P_L:
                    text = string.Format(isMain ? Values2.Format : Values2.SecondFormat, Math.Round(resultValue, 2));
                    break;
                case CurrencyType.Percent:
                    text = string.Format(isMain ? Values2.Format : Values2.SecondFormat, value) + "%";
                    break;
            }
            return isMain ? text : " (" + text + ")";
        }
        /// <summary>
        /// Five columns, the length of the static columnParams table.
        /// </summary>
        public int ColumnCount()
        {
            return columnParams.Length;
        }
        /// <summary>
        /// The order matches getValue: variable name, total, long, short, group. The group column
        /// differs from the others in two of its flags.
        /// </summary>
        static ColumnParams[] columnParams = 
        {
            new ColumnParams("panel.AccountPerformance.Data.Variables", 110, ColumnAlignment.T_String, false, true, false, false, false, 0, 30, ColumnAlignment2.Center, true),
            new ColumnParams("panel.AccountPerformance.Data.Total", 110, ColumnAlignment.T_String, false, true, false, false, false, 0, 30, ColumnAlignment2.Center, true),
            new ColumnParams("panel.AccountPerformance.Data.Long", 110, ColumnAlignment.T_String, false, true, false, false, false, 0, 30, ColumnAlignment2.Center, true),
            new ColumnParams("panel.AccountPerformance.Data.Short", 110, ColumnAlignment.T_String, false, true, false, false, false, 0, 30, ColumnAlignment2.Center, true),
            new ColumnParams("panel.AccountPerformance.Data.Group", 110, ColumnAlignment.T_String, false, false, false, true, false, 0, 30, ColumnAlignment2.Center, true)
        };
        /// <summary>
        /// The base row receives the session settings.
        /// </summary>
        public AccountPerformanceRow(SessionSettings settings, AccountPerfomanceDataType id)
            : base(settings)
        {
            DataType = id;
            Group = StatisticsProvider.GetAccountPerfomanceGroupType(DataType);
        }

        /// <summary>
        /// Listeners are ignored. The data view repaints rows itself through UpdateAllItems and
        /// RefreshColumns.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// Hides the base getValue with new, so only calls made through this type reach it. Column
        /// 0 is the localized name keyed by enum name, e.g. NetPL gives
        /// "panel.AccountPerformance.DataItem.NetPL". Columns 2 and 3 are null for the DrawDowns
        /// group. Any exception gives an empty string.
        /// </summary>
        public new object getValue(int column)
        {
            try
            {
                switch (column)
                {
                    case 0:
                        return Charting.Localization2.Translate("panel.AccountPerformance.DataItem." + DataType.ToString());
                    case 1:
                        return Values2 == null ? null : string.Format("{0}{1}", getText((double?)Values2.MainValue, true), getText(Values2.SecondValue, false));
                    case 2:
                        return Values2 == null || Group == AccountPerfomanceGroupType.DrawDowns ? null : string.Format("{0}{1}", getText(Values2.LongValue, true), getText(Values2.LongSecondValue, false));
                    case 3:
                        return Values2 == null || Group == AccountPerfomanceGroupType.DrawDowns ? null : string.Format("{0}{1}", getText(Values2.ShortValue, true), getText(Values2.ShortSecondValue, false));
                    case 4:
                        switch (Group)
                        {
                            case AccountPerfomanceGroupType.CumulativePL:
                                return Charting.Localization2.Translate("panel.AccountPerformance.PanelHeader.CumulativeP/L");
                            case AccountPerfomanceGroupType.TradesPopulation:
                                return Charting.Localization2.Translate("panel.AccountPerformance.PanelHeader.TradesPopulation");
                            case AccountPerfomanceGroupType.DrawDowns:
                                return Charting.Localization2.Translate("panel.AccountPerformance.PanelHeader.Drawdowns");
                            default:
                                return string.Empty;
                        }
                    default:
                        return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the value's text, or an empty string for null, and also hands the raw value back
        /// through o.
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            if (o != null)
            {
                return o.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// No range check, so an index outside 0 to 4 throws IndexOutOfRangeException.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }
    }

    /// <summary>
    /// Renderer for columns 0 to 3 that colours the value cells by the row's data type.
    /// </summary>
    public class AccountPerformanceCellStyle : ColumnHandler, IDisposable, ITheme
    {
        /// <summary>
        /// Assigned only in ThemeChanged. Until then each is null, so DrawCell finds no brush and
        /// leaves every cell to default drawing.
        /// </summary>
        private Brush ratioBrush;
        private Brush negativeBrush;
        private Brush positiveBrush;

        /// <summary>
        /// Column 0 keeps default drawing. Ratio and drawdown types use the ratio brush, win types
        /// the positive brush, and fee and loss types the negative brush. NetPL is coloured by the
        /// sign of the value for its column: main in 1, long in 2, short in 3. For NetPL, a long
        /// value of -20 in column 2 draws with the negative brush, and zero keeps default drawing.
        /// Item must be an AccountPerformanceRow, because data is dereferenced without a check.
        /// </summary>
        public override void DrawCell(Graphics gr, CellPaintEventArgs ev)
        {
            if (ev.ColumnIndex == 0)
            {
                return;
            }
            Brush brush = null;
            AccountPerformanceRow data = ev.Item as AccountPerformanceRow;
            switch (data.DataType)
            {
                case AccountPerfomanceDataType.ProfitFactor:
                case AccountPerfomanceDataType.ExpectedPayoff:
                case AccountPerfomanceDataType.RecoveryFactor:
                case AccountPerfomanceDataType.SharpeRatio:
                case AccountPerfomanceDataType.WinLossRatio:
                case AccountPerfomanceDataType.DrawdownsMaximal:
                case AccountPerfomanceDataType.DrawdownsAbsolute:
                case AccountPerfomanceDataType.DrawdownsAverage:
                    brush = ratioBrush;
                    break;
                case AccountPerfomanceDataType.TradesWin:
                case AccountPerfomanceDataType.TradesAverageWin:
                case AccountPerfomanceDataType.TradesMaxConsecutiveWin:
                case AccountPerfomanceDataType.TradesLargestWin:
                    brush = positiveBrush;
                    break;
                case AccountPerfomanceDataType.Fee:
                case AccountPerfomanceDataType.TradesLoss:
                case AccountPerfomanceDataType.TradesAverageLoss:
                case AccountPerfomanceDataType.TradesMaxConsecutiveLoss:
                case AccountPerfomanceDataType.TradesLargestLoss:
                    brush = negativeBrush;
                    break;
                case AccountPerfomanceDataType.NetPL:
                    if (data.Values2 == null)
                    {
                        break;
                    }
                    double value = 0;
                    switch (ev.ColumnIndex)
                    {
                        case 1:
                            value = data.Values2.MainValue;
                            break;
                        case 2:
                            value = data.Values2.LongValue;
                            break;
                        case 3:
                            value = data.Values2.ShortValue;
                            break;
                    }
                    if (value > 0)
                    {
                        brush = positiveBrush;
                    }
                    else if (value < 0)
                    {
                        brush = negativeBrush;
                    }
                    break;
            }

            // The text is drawn inset 8 pixels on each side. Setting Handled marks the cell as
            // already painted.
            if (brush != null)
            {
                Rectangle rectangle = Rectangle.Inflate(ev.Cell.Bounds, -8, 0);
                gr.DrawString(ev.Cell.Text, ev.Font, brush, rectangle, ev.Format);
                ev.Handled = true;
            }
        }
        /// <summary>
        /// Tooltip text comes from the item key plus ".Tooltip", placed Near with an empty
        /// rectangle. A row holding another item type gets null.
        /// </summary>
        public Charting.TooltipInfo GetToolTipPrams(TableRow row)
        {
            AccountPerformanceRow data = row.Item as AccountPerformanceRow;
            if (data != null)
            {
                return new Charting.TooltipInfo(Charting.Localization2.Translate("panel.AccountPerformance.DataItem." + data.DataType.ToString() + ".Tooltip"), AdvancedControls.TooltipPlacement.Near, Rectangle.Empty);
            }
            return null;
        }
        /// <summary>
        /// Each mouse handler returns false and leaves the event unconsumed.
        /// </summary>
        public override bool ProcessMouseDown(TableRow row, MouseEventArgs e)
        {
            return false;
        }
        public bool ProcessMouseEnter()
        {
            return false;
        }
        public bool ProcessMouseLeave()
        {
            return false;
        }
        public bool ProcessMouseMove(TableRow row, Point lastMouseMove)
        {
            return false;
        }
        public void Dispose()
        {
        }
        /// <summary>
        /// Makes three new solid brushes from the current theme colours on every call.
        /// </summary>
        public void ThemeChanged()
        {
            var themeColors = AppContext2.Instance.ThemeColors.Colors;
            ratioBrush = BrushFactory.CreateSolidBrush(themeColors.AccountPerformance_Table_BluePositiveColor);
            negativeBrush = BrushFactory.CreateSolidBrush(themeColors.AccountPerformance_Table_LossColor);
            positiveBrush = BrushFactory.CreateSolidBrush(themeColors.AccountPerformance_Table_WinColor);
        }
    }
}
