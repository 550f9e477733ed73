/*
 * Shows analysis reports for the instrument picked in the symbol lookup. Picking a symbol loads
 * the chart, and once its loading finishes the instrument's report ticker goes to the service. All
 * three report kinds (technical analysis, alerts, candlestick patterns) are then fetched in
 * parallel, or the placeholder is shown when there is no ticker. Each fetched collection fills its
 * own tab and is cached per kind, and technical analysis entries are also kept by time in
 * dailyData, so picking a row shows its image, levels and term on the chart. The property editor
 * reads Properties, which records the selected tab's request, and callBack writes the edits back
 * and reloads that kind only on change.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using AccountLookup;
using Bindings2;
using BlotterTabs;
using ChartActions;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.TradingCentral;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Infrastructure;
using Parties;
using Placeholders;
using Resources;
using TableItems;
using LorbeVik.Cache.Instruments;
using TradingCentralClient;
// The report client's classes under the panel's names: the data provider is the panel's service,
// the technical analysis request (the one with a term) is the daily report's request, and a daily
// report keeps its chart (image, term, levels).
using TradingCentralService = TradingCentralClient.TradingCentralDataProvider;
using TermReportRequest = TradingCentralClient.TechnicalAnalysisRequest;
using DailyReportData = TradingCentralClient.ChartInfo;
// The panel's shared images (its report placeholder).
using ChartHost = App.Panels.TradingCentralImages;

namespace App.Panels
{
    [ScreenName("TradingCentralControl")]
    // AppPaths.ISettingsGroup: the panel is its own settings group for the property editor (its
    // Properties and callBack), which the column manager button opens.
    public partial class TradingCentralPanel : UserControl, IThemeable, ILocalizable, IPropertyProvider, AppPaths.ISettingsGroup, CellBase
    {
        /// <summary>
        /// Technical analysis reports keyed by their local publish time, the same keys the tab rows
        /// carry. ShowReports fills it, ShowDailyReport reads it and ResetScreen empties it, each
        /// under lock(dailyData), because ShowReports can run on worker threads.
        /// </summary>
        private readonly Dictionary<DateTime, DailyReportData> dailyData = new Dictionary<DateTime, DailyReportData>();
        /// <summary>
        /// Last fetched collection per report kind. LoadAllData clears it, ReloadData drops one
        /// kind, and LoadDataAsync stores results with TryAdd, which leaves an existing entry in
        /// place. A null collection can be stored too, which is why LoadAllReports checks for null.
        /// </summary>
        private readonly ConcurrentDictionary<DataType, ReportCollection> reportsCache = new ConcurrentDictionary<DataType, ReportCollection>();
        private readonly String guid = GuidFactory.NewGuid();
        /// <summary>
        /// Localize refetches every report kind only when this is set.
        /// </summary>
        private bool dataLoaded;
        private System.ComponentModel.IContainer components;

        private ChartActionToolStrip contextMenu;
        private ToolStripMenuItem columnsManagerMenuItem;
        private AdvancedButtonGroup viewButtonGroup;
        private TradingCentralChartPanel chartPanel;
        private TradingCentralInfoControl dailyInfoControl;
        private TradingCentralInfoControl alertsInfoControl;
        private TradingCentralInfoControl candlestickInfoControl;
        /// <summary>
        /// Request of the tab that was selected when Properties was last read; callBack edits it
        /// and then clears it, so callBack does nothing unless Properties was read first.
        /// </summary>
        private TradingCentralRequest currentRequest;
        private TradingCentralService service;
        /// <summary>
        /// Translated in Localize; shown by the picture box and the chart whenever there is no
        /// report to display.
        /// </summary>
        private String noDataText;

        private Panel toolbarPanel;
        private Panel contentPanel;
        private Panel topContentPanel;
        private AdvancedSplitter splitter;
        private Panel bottomContentPanel;
        private BlotterTabControl blotterControl;
        private TextPictureBox pictureBox;
        private AdvancedButton screenButton;
        private AdvancedButton chartButton;
        private AdvancedSymbolLookup symbolLookup;
        private PlaceholderPanel placeholderPanel;

        public String Guid => guid;

        /// <summary>
        /// The panel keeps no instrument of its own: reads and writes go straight to the symbol
        /// lookup.
        /// </summary>
        public InstrumentDescription Instrument
        {
            get => symbolLookup.SelectedInstrument?.InstrumentDescription;
            set => symbolLookup.SelectInstrument(value);
        }

        public TradingCentralPanel(global::Charting.AppContext app)
        {
            InitializeComponent();

            // One flag sets the view buttons' visibility, the chart panel's initial visibility and
            // which view button is clicked first.
            var showViewButtons = !Localizer.IsHidden("panel.tradingCentral.ScreenButton");

            columnsManagerMenuItem = new ToolStripMenuItem(Localization2.Translate("panel.menu.ColumnsManager"), null, OnColumnsManagerClick);
            contextMenu = new ChartActionToolStrip { Renderer = App.Runtime.ThemedMenuRenderer.Instance };
            contextMenu.Items.Add(columnsManagerMenuItem);

            service = new TradingCentralService();

            // Made here rather than in InitializeComponent because it needs the app context; it
            // sits in the top panel beside the picture box.
            chartPanel = new TradingCentralChartPanel(app, true) { Visible = showViewButtons };
            topContentPanel.Controls.Add(chartPanel);

            viewButtonGroup = new AdvancedButtonGroup(new[] { screenButton, chartButton });

            dailyInfoControl = new TradingCentralInfoControl { Dock = DockStyle.Fill, ContextMenuStrip = contextMenu };
            alertsInfoControl = new TradingCentralInfoControl { Dock = DockStyle.Fill, ContextMenuStrip = contextMenu };
            candlestickInfoControl = new TradingCentralInfoControl { Dock = DockStyle.Fill, ContextMenuStrip = contextMenu };

            blotterControl.AddTab(dailyInfoControl, "panel.tradingCentral.TechnicalAnalysis", null);
            blotterControl.AddTab(alertsInfoControl, "panel.tradingCentral.TechnicalAlerts", null);
            blotterControl.AddTab(candlestickInfoControl, "panel.tradingCentral.CandlestickPatterns", null);

            // Only the technical analysis tab reacts to its selected row; the DateTime it passes
            // is a key given to AddLabels, which ShowReports also used for dailyData.
            dailyInfoControl.DataItemsChanged += ShowDailyReport;

            screenButton.Visible = chartButton.Visible = showViewButtons;
            // The first click picks the view shown at start.
            if (showViewButtons)
                screenButton.PerformClick();
            else
                chartButton.PerformClick();

            // Applies theme colours once every child control exists.
            ThemeChanged();
        }

        /// <summary>
        /// Hands the first child of the first TradingCentralChartPanelSettings element to the chart
        /// panel, the shape CreateXmlSettings writes. A null element, a missing settings element,
        /// or a first child that is not an element leaves the chart as it is.
        /// </summary>
        internal void LoadXmlSettings(XmlElement el)
        {
            if (el is null) return;

            var nodeList = el.GetElementsByTagName("TradingCentralChartPanelSettings");
            if (nodeList is not null && nodeList.Count > 0 && nodeList[0].ChildNodes.Count > 0)
                if (nodeList[0].ChildNodes[0] is XmlElement node)
                    chartPanel.SetXmlSettings(node);
        }

        /// <summary>
        /// Nests the chart panel's settings in TradingCentralChartPanelSettings inside
        /// TradingCentralControlSettings, which LoadXmlSettings reads back; the three flags pass
        /// through unchanged.
        /// </summary>
        internal XmlNode CreateXmlSettings(Boolean isCommon, Boolean allowHidden, Boolean isTemplate)
        {
            var element = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("TradingCentralControlSettings");
            var chartPanelSettings = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("TradingCentralChartPanelSettings");
            chartPanelSettings.AppendChild(chartPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));
            element.AppendChild(chartPanelSettings);
            return element;
        }

        /// <summary>
        /// Null-conditional calls let this run even when a child control is not yet assigned;
        /// pictureBox is used directly because InitializeComponent always creates it.
        /// </summary>
        public void ThemeChanged()
        {
            symbolLookup?.LoadThemeResources();
            chartPanel?.ThemeChanged();
            blotterControl?.ThemeChanged();
            dailyInfoControl?.ThemeChanged();
            alertsInfoControl?.ThemeChanged();
            candlestickInfoControl?.ThemeChanged();
            placeholderPanel?.ThemeChanged();

            pictureBox.ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;

            splitter?.ThemeChanged();
        }

        public void Localize()
        {
            columnsManagerMenuItem.Text = Localization2.Translate("panel.menu.ColumnsManager");
            screenButton.Text = Localization2.Translate("panel.tradingCentral.ScreenButton");
            chartButton.Text = Localization2.Translate("panel.advancedChart");
            noDataText = Localization2.Translate("Chart.No data to display!");
            blotterControl.Localize();
            placeholderPanel?.Localize();
            dailyInfoControl?.Localize();
            alertsInfoControl?.Localize();
            candlestickInfoControl?.Localize();

            // Labels built by CreateLabels match paragraphs by translated prefixes, so after a
            // language change all reports are fetched and rebuilt in the background.
            if (dataLoaded)
                Task.Run(LoadAllData);
        }

        /// <summary>
        /// Builds the editor's Options items for the selected tab and, as a side effect, records
        /// that tab's request in currentRequest for callBack.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                // Upper bound for the Days item: 14 for alerts and candlesticks, lowered to 7 when
                // the technical analysis tab is selected.
                var termIndex = 14;

                var collection = new List<PropertyItem>();
                PropertyItem property;

                // Technical analysis is the only kind with a Term item; its combo values are Term
                // members, so callBack can cast the edited value to Term.
                if (blotterControl.SelectedTabContent == dailyInfoControl)
                {
                    currentRequest = service.TechnicalAnalysisQuery;
                    collection.Add(property = new PropertyItem("panel.tradingCentral.Term", service.TechnicalAnalysisQuery.Term, 185, "property.Options")
                    {
                        Items = new Utils.ComboItem[]
                        {
                            new Utils.ComboItem(Localization2.Translate("panel.tradingCentral.Term.All"), Term.All),
                            new Utils.ComboItem(Localization2.Translate("panel.tradingCentral.Term.Intraday"), Term.Intraday),
                            new Utils.ComboItem(Localization2.Translate("panel.tradingCentral.Term.ST"), Term.ShortTerm),
                            new Utils.ComboItem(Localization2.Translate("panel.tradingCentral.Term.MT"), Term.MiddleTerm)
                        }
                    });

                    termIndex = 7;
                }
                else if (blotterControl.SelectedTabContent == alertsInfoControl)
                {
                    currentRequest = service.AlertsQuery;
                }
                else
                {
                    currentRequest = service.CandlestickQuery;
                }

                // Term, when present, comes first, then Days and LastOnly for every tab; with the
                // alerts tab selected the list holds Days (1 to 14) and LastOnly only.
                var list = new ArrayList(collection);

                property = new PropertyItem("panel.tradingCentral.Days", currentRequest.Days, 0, "property.Options");
                property.MinValue = 1;
                property.MaxValue = termIndex;
                list.Add(property);

                property = new PropertyItem("panel.tradingCentral.LastOnly", currentRequest.LastOnly, 4, "property.Options");
                list.Add(property);

                return list;
            }
        }

        /// <summary>
        /// Copies each edited value into the request recorded by Properties and or-s a change flag,
        /// so one differing value is enough to reload. Example: Days changed from 3 to 5 with
        /// LastOnly unchanged sets send and reloads just that kind.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            if (currentRequest != null)
            {
                var send = false;
                PropertyItem property;

                if ((property = PropertyItem.Find(properties, "panel.tradingCentral.Days")) != null)
                {
                    send |= currentRequest.Days != (Int32)property.Value;
                    currentRequest.Days = (Int32)property.Value;
                }

                if ((property = PropertyItem.Find(properties, "panel.tradingCentral.LastOnly")) != null)
                {
                    send |= currentRequest.LastOnly != (Boolean)property.Value;
                    currentRequest.LastOnly = (Boolean)property.Value;
                }

                // Term is applied only when the recorded request is the term-bearing technical
                // analysis type.
                if ((property = PropertyItem.Find(properties, "panel.tradingCentral.Term")) != null)
                    if (currentRequest is TermReportRequest tc)
                    {
                        send |= tc.Term != (Term)property.Value;
                        tc.Term = (Term)property.Value;
                    }

                if (send)
                    ReloadData(currentRequest);

                // Cleared so a second callBack without a fresh Properties read changes nothing.
                currentRequest = null;
            }
        }

        /// <summary>
        /// Repopulates the chart panel and resets the symbol lookup without selecting anything.
        /// </summary>
        public void RefreshData()
        {
            chartPanel.populate();
            symbolLookup.ResetLookup(null, false);
        }

        private void OnColumnsManagerClick(object sender, EventArgs e)
        {
            // The property editor (OK / Cancel) over the panel's form, titled with the selected
            // tab; OK applies the values through callBack.
            App.Binding.PropertiesForm.ShowOrActivate(new ControlLayout.ButtonBarInfo(Properties, this, ControlLayout.FormMode.OkCancel)
            {
                HeaderText = blotterControl.SelectedTabText,
                ShowHeader = true
            }, ParentForm);
        }

        /// <summary>
        /// Each button toggles only its own view, so the picture box follows the screen button and
        /// the chart follows the chart button separately.
        /// </summary>
        private void OnViewButtonCheckedChanged(object sender, EventArgs e)
        {
            if (sender == screenButton)
            {
                pictureBox.Visible = screenButton.Checked;
            }
            else
            {
                chartPanel.Visible = chartButton.Checked;
            }
        }

        /// <summary>
        /// The finish handler is attached before the instrument is set, so reports load only after
        /// the chart has loaded the new instrument, even if loading ends during the assignment.
        /// </summary>
        private void OnSymbolChanged(object sender)
        {
            chartPanel.Chart.AllLoadingFinished += OnChartRefreshed;
            chartPanel.Instrument = symbolLookup.SelectedInstrument;
        }

        /// <summary>
        /// Starts the report load for the instrument the chart has just finished loading; the
        /// returned task is not awaited.
        /// </summary>
        private void OnChartRefreshed()
        {
            LoadTickerDataAsync();
        }

        private async Task LoadTickerDataAsync()
        {
            // Unsubscribes first so later chart reloads, such as ApplyTerm changing the period, do
            // not refetch reports; the next symbol change subscribes again.
            chartPanel.Chart.AllLoadingFinished -= OnChartRefreshed;
            var instrumentDescription = symbolLookup.SelectedInstrument;
            var additionalFields = instrumentDescription?.AdditionalFields;

            // The report ticker comes from the instrument's "Ticker for TC" field; without a
            // non-empty value nothing is fetched and the placeholder is shown.
            if (additionalFields != null && additionalFields.TryGetValue("Ticker for TC", out var ticker) && !string.IsNullOrEmpty(ticker))
            {
                service.Product = ticker;
                // LoadAllData blocks in Task.WaitAll, so it runs on its own task and only its
                // result is awaited; the placeholder stays hidden when at least one kind returned
                // a collection.
                var result = await Task.Factory.StartNew(LoadAllData);
                SetOpenAllSignalsMode(!result);
                return;
            }

            SetOpenAllSignalsMode(true);
        }

        /// <summary>
        /// A known time loads the report image from its link, puts its levels on the chart and
        /// switches the chart to the report's term. An unknown time clears the image and levels and
        /// sets the chart's no-data text.
        /// </summary>
        private void ShowDailyReport(DateTime dateTime)
        {
            DailyReportData data;
            bool found;
            lock (dailyData)
                found = dailyData.TryGetValue(dateTime, out data);
            if (found)
            {
                pictureBox.LoadAsync(data.ImageUrl);
                chartPanel.LevelsIndicator.Levels = data.Levels;
                ApplyTerm(data.Horizon);
            }
            else
            {
                pictureBox.Image = null;
                chartPanel.Chart.NoDataText = noDataText;
                chartPanel.LevelsIndicator.Levels = null;
            }
        }

        /// <summary>
        /// Called after awaits and from worker tasks, so it marshals itself to the UI thread; true
        /// hides the report content and shows the placeholder, false does the reverse.
        /// </summary>
        private void SetOpenAllSignalsMode(Boolean isOpenAllSignalsMode)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<Boolean>(SetOpenAllSignalsMode), new Object[] { isOpenAllSignalsMode });
                return;
            }

            contentPanel.Visible = !isOpenAllSignalsMode;
            placeholderPanel.Visible = isOpenAllSignalsMode;
        }

        /// <summary>
        /// Clears the cache, starts all three fetches at once and blocks until all end. It returns
        /// true when any kind produced a collection, so alerts alone give true. It is started on
        /// pool tasks by Localize and LoadTickerDataAsync, where the wait does not hold the UI
        /// thread.
        /// </summary>
        private Boolean LoadAllData()
        {
            reportsCache.Clear();

            var dailyReportTask = LoadDataAsync(DataType.TechnicalAnalysis);
            var technicalReportTask = LoadDataAsync(DataType.Alert);
            var candlestickPatternsReportTask = LoadDataAsync(DataType.Candlestick);

            Task.WaitAll(new Task[] { dailyReportTask, technicalReportTask, candlestickPatternsReportTask });

            // Each task catches its own exceptions and yields false, so a failed fetch shows up
            // here as false.
            return dailyReportTask.Result || technicalReportTask.Result || candlestickPatternsReportTask.Result;
        }

        /// <summary>
        /// Maps the request back to its kind by reference against the service's three queries, with
        /// anything else counted as candlestick. The cache entry is dropped first so the TryAdd in
        /// LoadDataAsync can store the new result.
        /// </summary>
        private void ReloadData(TradingCentralRequest callbackRequest)
        {
            DataType dataType;

            if (callbackRequest == service.TechnicalAnalysisQuery)
                dataType = DataType.TechnicalAnalysis;
            else if (callbackRequest == service.AlertsQuery)
                dataType = DataType.Alert;
            else
                dataType = DataType.Candlestick;

            reportsCache.TryRemove(dataType, out _);

            // StartNew with an async lambda hands back only the outer task; the reload runs in the
            // background and is not awaited.
            Task.Factory.StartNew(() => LoadDataAsync(dataType));
        }

        /// <summary>
        /// Fetches one kind, shows it, then caches it. A null collection is shown as the empty
        /// state and yields false. Any exception is reported through Utils.ShowException and also
        /// yields false.
        /// </summary>
        private async Task<Boolean> LoadDataAsync(DataType dataType)
        {
            try
            {
                var collection = await service.GetReportsAsync(dataType);

                ShowReports(dataType, collection);
                reportsCache.TryAdd(dataType, collection);

                return collection is not null;
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
                return false;
            }
        }

        /// <summary>
        /// Rebuilds one tab from a collection, possibly off the UI thread. For technical analysis
        /// it first resets the screen, which empties dailyData, then adds one dailyData entry per
        /// report under the same key as its tab row, so a picked row finds its chart data.
        /// </summary>
        private void ShowReports(DataType dataType, ReportCollection collection)
        {
            var controlByDataType = GetInfoControl(dataType);

            if (controlByDataType is not null)
            {
                controlByDataType.ClearLabels();
                // Only technical analysis owns the picture box and dailyData, so only it resets
                // them; a null collection also puts the no-data placeholder in the picture box.
                if (dataType == DataType.TechnicalAnalysis) ResetScreen(collection == null);
                controlByDataType.ShowEmptyState = collection == null;

                // The empty state stays shown and no rows are added when the fetch gave null.
                if (collection is null) return;

                var dailyControl = GetInfoControl(dataType);
                Term term = default;
                foreach (var report in collection.Reports)
                {
                    var header = report.Analysis.Content.Header;
                    // Header date and hour become the row key in local time; a pair that does not
                    // parse gives DateTime.MinValue.
                    var key = ParseDate(header.Date, header.Hour);
                    if (dataType == DataType.TechnicalAnalysis)
                    {
                        // Reports at the same time are moved one tick apart until their key is
                        // unique, so Add cannot throw: three reports at 10:00 get 10:00, 10:00
                        // plus one tick and plus two ticks. The moved key is also used for the tab
                        // row.
                        lock (dailyData)
                        {
                            while (dailyData.ContainsKey(key)) key = key.AddTicks(1);
                            // A term the parser does not accept falls back to the technical
                            // analysis request's current Term.
                            if (!EnumParser.TryParse(header.Term, ref term))
                                term = service.TechnicalAnalysisQuery.Term;

                            dailyData.Add(key, new DailyReportData(header.Media.Link, term, header.Option.Chartlevels));
                        }
                    }

                    dailyControl.AddLabels(key, CreateLabels(dataType, key, report));
                }
            }
        }

        /// <summary>
        /// Builds the label rows for one report, with a different set per kind; an unknown kind
        /// gives null.
        /// </summary>
        private List<LabelParams> CreateLabels(DataType dataType, DateTime dateTime, Report report)
        {
            var header = report.Analysis.Content.Header;
            var option = header.Option;

            switch (dataType)
            {
                case DataType.TechnicalAnalysis:
                    var chartLevels = option.Chartlevels;

                    var recoDailyList = new List<LabelParams>
                    {
                        new LabelParams("panel.tradingCentral.Info.Title", report.Analysis.Content.Story.Title),
                        new LabelParams("panel.tradingCentral.Info.Date", dateTime.ToString()),
                        new LabelParams("panel.tradingCentral.Info.Period", header.Term.ToString())
                    };

                    // Paragraphs are found by their translated prefix, so the result depends on
                    // the current language; a missing paragraph gives an empty string and its row
                    // is left out.
                    var ourPreference = FindParagraph(Localization2.Translate("panel.tradingCentral.Info.OurPreference"), report.Analysis.Content.Story.Paragraph);
                    if (!String.IsNullOrEmpty(ourPreference)) recoDailyList.Add(new LabelParams("panel.tradingCentral.Info.OurPreference", ourPreference));

                    var alternateScenario = FindParagraph(Localization2.Translate("panel.tradingCentral.Info.AltScenario"), report.Analysis.Content.Story.Paragraph);
                    if (!String.IsNullOrEmpty(alternateScenario)) recoDailyList.Add(new LabelParams("panel.tradingCentral.Info.AltScenario", alternateScenario));

                    var comment = FindParagraph(Localization2.Translate("panel.tradingCentral.Info.Comment"), report.Analysis.Content.Story.Paragraph);
                    if (!String.IsNullOrEmpty(comment)) recoDailyList.Add(new LabelParams("panel.tradingCentral.Info.Comment", comment));

                    var longTermTrend = FindParagraph(Localization2.Translate("panel.tradingCentral.Info.Trend"), report.Analysis.Content.Story.Paragraph);
                    if (!String.IsNullOrEmpty(longTermTrend)) recoDailyList.Add(new LabelParams("panel.tradingCentral.Info.Trend", longTermTrend));

                    recoDailyList.Add(new LabelParams("panel.tradingCentral.Info.Pivot", chartLevels.Pivot.ToString()));
                    recoDailyList.Add(new LabelParams("panel.tradingCentral.Info.Last", chartLevels.Last.ToString()));

                    // The translated text is formatted with the move number 1 or 2, and each row
                    // appears only when that percentage has a value.
                    var expectedMovePr = Localization2.Translate("panel.tradingCentral.Info.ExpectedMovePr");
                    if (option.ExpectedMove1_Percent.HasValue)
                        recoDailyList.Add(new LabelParams(String.Format(expectedMovePr, 1), $"{option.ExpectedMove1_Percent}%"));
                    if (option.ExpectedMove2_Percent.HasValue)
                        recoDailyList.Add(new LabelParams(String.Format(expectedMovePr, 2), $"{option.ExpectedMove2_Percent}%"));

                    // Three resistance rows and three support rows are always added, formatted
                    // with 1, 2 and 3.
                    var resistances = Localization2.Translate("panel.tradingCentral.Info.Resistances");
                    recoDailyList.Add(new LabelParams(String.Format(resistances, 1), chartLevels.Resistance1.ToString()));
                    recoDailyList.Add(new LabelParams(String.Format(resistances, 2), chartLevels.Resistance2.ToString()));
                    recoDailyList.Add(new LabelParams(String.Format(resistances, 3), chartLevels.Resistance3.ToString()));

                    var supports = Localization2.Translate("panel.tradingCentral.Info.Supports");
                    recoDailyList.Add(new LabelParams(String.Format(supports, 1), chartLevels.Support1.ToString()));
                    recoDailyList.Add(new LabelParams(String.Format(supports, 2), chartLevels.Support2.ToString()));
                    recoDailyList.Add(new LabelParams(String.Format(supports, 3), chartLevels.Support3.ToString()));

                    return recoDailyList;

                case DataType.Alert:
                    var technicalAnalysisList = new List<LabelParams>
                    {
                        new LabelParams("panel.tradingCentral.Info.Date", dateTime.ToString()),
                        new LabelParams("panel.tradingCentral.Info.Period", $"{option.PeriodUnit} {option.PeriodUnitCount}")
                    };

                    // Each indicator list adds one row per entry with a non-zero value: its Type
                    // as label, an arrow from GetTrendSymbol and a colour from GetTrendColor. Zero
                    // entries and null lists add nothing, so Trends values 1, 0 and -1 add a green
                    // up row and a red down row.
                    if (option.Trends != null)
                        for (var j = 0; j < option.Trends.Count(); j++)
                            if (option.Trends[j].Value != 0)
                                technicalAnalysisList.Add(new LabelParams(option.Trends[j].Type, GetTrendSymbol(option.Trends[j].Value).ToString(), GetTrendColor(option.Trends[j].Value)));

                    if (option.Volatilities != null)
                        for (var j = 0; j < option.Volatilities.Count(); j++)
                            if (option.Volatilities[j].Value != 0)
                                technicalAnalysisList.Add(new LabelParams(option.Volatilities[j].Type, GetTrendSymbol(option.Volatilities[j].Value).ToString(), GetTrendColor(option.Volatilities[j].Value)));

                    if (option.Momentums != null)
                        for (var j = 0; j < option.Momentums.Count(); j++)
                            if (option.Momentums[j].Value != 0)
                                technicalAnalysisList.Add(new LabelParams(option.Momentums[j].Type, GetTrendSymbol(option.Momentums[j].Value).ToString(), GetTrendColor(option.Momentums[j].Value)));

                    if (option.Strengths != null)
                        for (var j = 0; j < option.Strengths.Count(); j++)
                            if (option.Strengths[j].Value != 0)
                                technicalAnalysisList.Add(new LabelParams(option.Strengths[j].Type, GetTrendSymbol(option.Strengths[j].Value).ToString(), GetTrendColor(option.Strengths[j].Value)));

                    return technicalAnalysisList;

                case DataType.Candlestick:
                    // The trend row reads only the first Watch entry; last and invalidation prices
                    // are passed as null when absent.
                    var candlestickPatternsList = new List<LabelParams>
                    {
                        new LabelParams("panel.tradingCentral.Info.Title", report.Analysis.Content.Story.Title),
                        new LabelParams("panel.tradingCentral.Info.Date", dateTime.ToString()),
                        new LabelParams("panel.tradingCentral.Info.CandlestickName", option.CandleStickName),
                        new LabelParams("panel.tradingCentral.Info.Trend", GetTrendSymbol(option.Watch[0].Value).ToString(), GetTrendColor(option.Watch[0].Value)),
                        new LabelParams("panel.tradingCentral.Info.LastPrice", option.Last?.ToString()),
                        new LabelParams("panel.tradingCentral.Info.InvalidationPrice", option.Invalidation?.ToString())
                    };

                    return candlestickPatternsList;
            }

            return null;
        }

        /// <summary>
        /// Clears the no-data text, then moves the chart to the fixed time frame for the term;
        /// every term other than short and middle term falls to the default case.
        /// </summary>
        private void ApplyTerm(Term term)
        {
            var chart = chartPanel.Chart;
            chart.NoDataText = null;

            // The term's period and history depth (count, unit minutes: 525960 years, 43200
            // months), set on the chart's model: its selection rebuilt with the period, then its
            // history interval.
            Charting3.TimeFrameInfo current = chart.CurrentTimeFrame;
            int newPeriod;
            ChartStyles.ChartScale newFrequency;
            switch (term)
            {
                case Term.ShortTerm:
                    newPeriod = 1440;
                    newFrequency = new ChartStyles.ChartScale(1, 525960);
                    break;
                case Term.MiddleTerm:
                    newPeriod = 10080;
                    newFrequency = new ChartStyles.ChartScale(3, 525960);
                    break;
                default:
                    newPeriod = 30;
                    newFrequency = new ChartStyles.ChartScale(3, 43200);
                    break;
            }
            // Nothing changes without a current time frame or when its period already matches, so
            // picking rows of the same term does not reload the chart. From period 30, a
            // middle-term report sets period 10080 and scale (3, 525960).
            if (current != null && newPeriod != current.Period)
            {
                chart.ViewSettings.CurrentSelection = current.CopyWith(newPeriod, current.HistoryType);
                chart.ViewSettings.CurrentInterval = newFrequency;
            }
        }

        /// <summary>
        /// Redraws every cached kind on a pool task without fetching, skipping kinds with no entry
        /// or a null one; a technical analysis redraw also resets the picture box and rebuilds
        /// dailyData.
        /// </summary>
        public void LoadAllReports()
        {
            Task.Run(() =>
            {
                if (reportsCache.TryGetValue(DataType.TechnicalAnalysis, out var daily) && daily is not null)
                    ShowReports(DataType.TechnicalAnalysis, daily);

                if (reportsCache.TryGetValue(DataType.Alert, out var technicalAnalysis) && technicalAnalysis is not null)
                    ShowReports(DataType.Alert, technicalAnalysis);

                if (reportsCache.TryGetValue(DataType.Candlestick, out var candlestickPatterns) && candlestickPatterns is not null)
                    ShowReports(DataType.Candlestick, candlestickPatterns);
            });
        }

        /// <summary>
        /// An unknown kind gives null, which ShowReports treats as nothing to show.
        /// </summary>
        private TradingCentralInfoControl GetInfoControl(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.TechnicalAnalysis: return dailyInfoControl;
                case DataType.Alert: return alertsInfoControl;
                case DataType.Candlestick: return candlestickInfoControl;
                default: return null;
            }
        }

        /// <summary>
        /// Joins the date and time with a space, parses them invariantly as yyyyMMdd HH:mm, and
        /// converts the result to the user's local time through the app settings; a failed parse
        /// returns DateTime.MinValue.
        /// </summary>
        private static DateTime ParseDate(String date, String time)
        {
            if (DateTime.TryParseExact(String.Concat(date, " ", time), "yyyyMMdd HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var dateTime))
                return global::Charting.AppContext.Instance.GetSettings().ToLocalTime(dateTime, UserSession.Current.DCache);
            return DateTime.MinValue;
        }

        /// <summary>
        /// Returns the text after the first colon of the first paragraph that starts with the key,
        /// trimmed and with its first letter upper-cased: "Comment: price holds" gives "Price
        /// holds". A paragraph without a colon is returned whole, since IndexOf gives -1 and the
        /// substring starts at 0. A null array or no match gives an empty string.
        /// </summary>
        private static String FindParagraph(String keyName, String[] array)
        {
            if (array != null)
                foreach (var str in array)
                    if (str.StartsWith(keyName))
                    {
                        var s = str.Substring(str.IndexOf(":") + 1).Trim();
                        return s.First().ToString().ToUpper() + s.Substring(1);
                    }
            return String.Empty;
        }

        /// <summary>
        /// Code 1 gives an up arrow, -1 a down arrow and any other code a right arrow.
        /// </summary>
        private static Char GetTrendSymbol(Int32 trendCode)
        {
            if (trendCode == 1) return '⯅';
            if (trendCode == -1) return '⯆';
            return '⯈';
        }

        /// <summary>
        /// Same three cases as GetTrendSymbol: green for 1, red for -1, gray otherwise.
        /// </summary>
        private static Color GetTrendColor(Int32 trendCode)
        {
            if (trendCode == 1) return Color.Green;
            if (trendCode == -1) return Color.Red;
            return Color.Gray;
        }

        private void ResetScreen(Boolean isNoDataMode)
        {
            // ShowReports can run on a worker thread; the image is swapped and disposed on the UI
            // thread only.
            if (pictureBox.InvokeRequired)
            {
                pictureBox.Invoke(new Action<Boolean>(ResetScreen), new Object[] { isNoDataMode });
                return;
            }
            // Levels, image and dailyData are cleared together so nothing from the previous
            // collection stays on screen or remains pickable.
            chartPanel.LevelsIndicator.Levels = null;
            if (pictureBox.Image is not null)
            {
                var image = pictureBox.Image;
                pictureBox.Image = null;
                // The shared placeholder image is kept because SetNoDataMode reuses it on every
                // no-data reset; any other image, such as a loaded report chart, is disposed here.
                if (!ReferenceEquals(image, ChartHost.Images.GetImage(AppImage.TradingCentralPlaceholder))) image.Dispose();
            }
            lock (dailyData)
                dailyData.Clear();

            SetNoDataMode(isNoDataMode);
        }

        /// <summary>
        /// No data shows the translated text centred beside the shared placeholder image; otherwise
        /// text and image are cleared and the layout set to overlay, leaving the box empty for
        /// ShowDailyReport to load into.
        /// </summary>
        private void SetNoDataMode(Boolean isNoDataMode)
        {
            if (isNoDataMode)
            {
                pictureBox.Text = noDataText;
                pictureBox.SetTextAlignment(StringAlignment.Center);
                pictureBox.Image = ChartHost.Images.GetImage(AppImage.TradingCentralPlaceholder);
                pictureBox.SetTextImageRelation(TextImageRelation.ImageBeforeText);
            }
            else
            {
                pictureBox.Text = null;
                pictureBox.Image = null;
                pictureBox.SetTextImageRelation(TextImageRelation.Overlay);
            }
        }

        /// <summary>
        /// The designer container is disposed only on explicit disposal, before the base control.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the static layout: a toolbar with the lookup and the two view buttons, and a
        /// content panel with the image area above a splitter and the tabs. The placeholder panel
        /// sits beside the content panel. SymbolChanged and both CheckedChanged handlers are wired
        /// here, and layout stays suspended while controls are added. The toolbar is added after
        /// the content panel so it docks first at the top and the filled content takes what
        /// remains.
        /// </summary>
        private void InitializeComponent()
        {
            toolbarPanel = new Panel();
            contentPanel = new Panel();
            placeholderPanel = new PlaceholderPanel();
            topContentPanel = new Panel();
            splitter = new AdvancedSplitter();
            bottomContentPanel = new Panel();
            blotterControl = new BlotterTabControl();
            pictureBox = new TextPictureBox();
            chartButton = new AdvancedButton();
            screenButton = new AdvancedButton();
            symbolLookup = new AdvancedSymbolLookup(null, TradeHistory.SubscriptionFlags.TradingCentral, null);
            chartButton.SuspendLayout();
            screenButton.SuspendLayout();
            symbolLookup.SuspendLayout();
            SuspendLayout();

            toolbarPanel.Controls.Add(symbolLookup);
            toolbarPanel.Controls.Add(screenButton);
            toolbarPanel.Controls.Add(chartButton);
            toolbarPanel.Dock = DockStyle.Top;
            toolbarPanel.Name = "toolbarPanel";
            toolbarPanel.Height = 30;
            toolbarPanel.TabIndex = 0;

            contentPanel.Controls.Add(topContentPanel);
            contentPanel.Controls.Add(splitter);
            contentPanel.Controls.Add(bottomContentPanel);
            contentPanel.Dock = DockStyle.Fill;
            contentPanel.Name = "contentPanel";

            topContentPanel.Controls.Add(pictureBox);
            topContentPanel.Padding = new Padding(8, 0, 8, 0);
            topContentPanel.Dock = DockStyle.Fill;
            topContentPanel.Name = "topContentPanel";
            topContentPanel.Height = 360;
            topContentPanel.TabIndex = 1;

            bottomContentPanel.Controls.Add(blotterControl);
            bottomContentPanel.Dock = DockStyle.Bottom;
            bottomContentPanel.Name = "bottomContentPanel";
            bottomContentPanel.Height = 323;
            bottomContentPanel.TabIndex = 2;

            splitter.Dock = DockStyle.Bottom;
            splitter.Name = "splitter";
            splitter.Height = 5;
            splitter.TabStop = false;

            blotterControl.TabWidthStyle = AdvancedTabWidthStyle.Default;
            blotterControl.TabLeftPadding = 8;
            blotterControl.TabOffset = 2;
            blotterControl.Dock = DockStyle.Fill;
            blotterControl.Name = "blotterControl";
            blotterControl.TabStop = false;

            pictureBox.Dock = DockStyle.Fill;
            pictureBox.Name = "pictureBox";
            pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            pictureBox.Visible = false;

            symbolLookup.Name = "symbolLookup";
            symbolLookup.Location = new Point(8, 2);
            symbolLookup.MaximumSize = new Size(100, 25);
            symbolLookup.Size = new Size(100, 25);
            symbolLookup.SymbolChanged += OnSymbolChanged;

            screenButton.Style = AdvancedButtonStyle.GroupButton;
            screenButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Left;
            screenButton.Size = new Size(68, 23);
            screenButton.Location = new Point(116, 3);
            screenButton.Text = "Screen";
            screenButton.CheckedChanged += OnViewButtonCheckedChanged;

            chartButton.Style = AdvancedButtonStyle.GroupButton;
            chartButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
            chartButton.Size = new Size(68, 23);
            chartButton.Location = new Point(screenButton.Right, 3);
            chartButton.CheckedChanged += OnViewButtonCheckedChanged;
            chartButton.Text = "Chart";

            Controls.Add(contentPanel);
            Controls.Add(toolbarPanel);
            Controls.Add(placeholderPanel);
            Name = "TradingCentralControl";
            Size = new Size(538, 652);
            symbolLookup.ResumeLayout();
            chartButton.ResumeLayout();
            screenButton.ResumeLayout();
            ResumeLayout(false);
        }
    }
}
