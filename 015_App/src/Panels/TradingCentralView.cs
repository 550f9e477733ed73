/*
 * Hosts a panel that shows technical-analysis, technical-alert and candlestick-pattern reports for
 * the instrument picked in the symbol lookup, with a chart or a report picture above three report
 * tabs. Picking a symbol waits for the chart to be ready, then reads the instrument's ticker and
 * loads all three report types in parallel on pool threads. Each result fills its tab, and is
 * cached in reportsByType so the tabs can be redrawn without reloading. Selecting a
 * technical-analysis row looks up its picture, chart levels and term in entriesByDate, which is
 * guarded by a lock because pool threads fill it while the UI thread reads it. If no ticker is
 * found or no report loads, the report area is swapped for the signals view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.TradingCentral;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;

using AccountLookup;
using AdvancedTabControls;
using AppSettings;
using CoreTypes;
using Grid;
using Localization;
using ModelBinding;
using Theming;
using TradingCentralData;
using TradingCentralSignals;
using Ui2;
using Ui3;
using WidgetKit;

namespace Panels
{
	[ControlName("TradingCentralControl")]
	public partial class TradingCentralView : UserControl, IDynPropertyOwner, ILocalizableControl, IThemeable, IContentControl
	{
		public string Guid
		{
			get
			{
				return instanceGuid;
			}
		}

		/// <summary>
		/// Reads the instrument from the symbol lookup's current selection, and writes by passing
		/// the description to the lookup, which then drives the same path as a user pick.
		/// </summary>
		public LorbeVik.Cache.Instruments.InstrumentDescription SelectedInstrument 
		{
			get
			{
				return symbolLookup.SelectedInstrument?.InstrumentDescription;
			}
			set
			{
				symbolLookup.SetSelectionFromDescription(value);
			}
		}

		public TradingCentralView(AppContext2.AppContext app)
		{
			entriesByDate = new Dictionary<DateTime, ChartImageEntry>();
			reportsByType = new ConcurrentDictionary<DataType, ReportCollection>();
			instanceGuid = IdGenerator.NewId();
			InitializeComponent();

			// The panel is in screen mode unless the screen button's localization key is hidden;
			// that flag decides whether the chart panel and both view buttons are shown.
			bool isScreenMode = !Localizer.IsHidden("panel.tradingCentral.ScreenButton");
			columnsMenuItem = new System.Windows.Forms.ToolStripMenuItem(Localizer.Translate("panel.menu.ColumnsManager"), null, OnColumnsMenuClick);
			contextMenu = new AccountToolStrip() { Renderer = (ToolStripRenderer)ButtonImages.Current2() };
			contextMenu.Items.Add(columnsMenuItem);

			callbackRequests = new TradingCentralManagers();
			chartPanel = new TradingCentralChartPanel(app, true) { Visible = isScreenMode };
			topContentPanel.Controls.Add(chartPanel);
			buttonGroup = new AdvancedButtonGroup(new AdvancedButton[]
			{
				screenButton,
				chartButton
			});
			// All three report tabs share one context menu, so the columns item opens the dialog
			// for whichever tab is selected at click time.
			technicalAnalysisPanel = new TradingCentralInfoControl() { Dock = DockStyle.Fill, ContextMenuStrip = contextMenu };
			technicalAlertsPanel = new TradingCentralInfoControl() { Dock = DockStyle.Fill, ContextMenuStrip = contextMenu };
			candlestickPanel = new TradingCentralInfoControl() { Dock = DockStyle.Fill, ContextMenuStrip = contextMenu };

			blotterControl.AddTab(technicalAnalysisPanel, "panel.tradingCentral.TechnicalAnalysis");
			blotterControl.AddTab(technicalAlertsPanel, "panel.tradingCentral.TechnicalAlerts");
			blotterControl.AddTab(candlestickPanel, "panel.tradingCentral.CandlestickPatterns");
			// Only the technical-analysis tab reacts to row changes, because only its reports
			// carry a picture link and chart levels.
			technicalAnalysisPanel.DataItemsChanged += new Action<DateTime>(OnTechnicalAnalysisItemSelected);
			screenButton.Visible = chartButton.Visible = isScreenMode;
			// PerformClick checks one button of the group, which raises CheckedChanged and sets
			// the initial visibility of the picture or chart.
			if (isScreenMode)
				screenButton.PerformClick();
			else
				chartButton.PerformClick();
			ThemeChanged();
		}

		/// <summary>
		/// Only the first child element of the first TradingCentralChartPanelSettings element is
		/// used as the chart template; a null element, a missing tag or an empty tag leaves the
		/// chart as it is.
		/// </summary>
		internal void LoadXmlSettings(System.Xml.XmlElement el)
		{
			if (el == null)
				return;

			XmlNodeList ChartTablePanelSettings = el.GetElementsByTagName("TradingCentralChartPanelSettings");
			if (ChartTablePanelSettings != null && ChartTablePanelSettings.Count > 0 && ChartTablePanelSettings[0].ChildNodes.Count > 0)
			{
				XmlElement chartPanelElement = ChartTablePanelSettings[0].ChildNodes[0] as XmlElement;
				if (chartPanelElement != null)
					chartPanel.SetXmlSettingsTemplate(chartPanelElement);
			}
		}

		/// <summary>
		/// Writes the same nesting LoadXmlSettings reads: a TradingCentralControlSettings element
		/// wrapping a TradingCentralChartPanelSettings element that holds the chart template.
		/// </summary>
		internal XmlNode SaveXmlSettings(bool isCommon, bool allowHidden)
		{
			XmlElement el = XmlDocumentFactory.Document.CreateElement("TradingCentralControlSettings");

			XmlElement eleChart = XmlDocumentFactory.Document.CreateElement("TradingCentralChartPanelSettings");
			eleChart.AppendChild(chartPanel.GetXmlSettingsTemplate(isCommon, allowHidden));
			el.AppendChild(eleChart);
			return el;
		}

		public void ThemeChanged()
		{
			symbolLookup?.ApplyTheme();
			chartPanel?.ThemeChanged();
			blotterControl.ThemeChanged();
			technicalAnalysisPanel?.ThemeChanged();
			technicalAlertsPanel?.ThemeChanged();
			candlestickPanel?.ThemeChanged();
			signalsView?.ThemeChanged();
			// The picture box text colour follows the palette so the no-data message stays
			// readable after a theme switch.
			pictureBox.ForeColor = ThemeManager.Current2().ThemePalette.ContentColor;
		}

		public void Localize()
		{
			columnsMenuItem.Text = Localizer.Translate("panel.menu.ColumnsManager");
			screenButton.Text = Localizer.Translate("panel.tradingCentral.ScreenButton");
			chartButton.Text = Localizer.Translate("panel.advancedChart");
			noDataText = Localizer.Translate("Chart.No data to display!");

			blotterControl.Localize();
			signalsView?.Localize();
			technicalAnalysisPanel?.Localize();
			technicalAlertsPanel?.Localize();
			candlestickPanel?.Localize();
			// A pending reload runs on the thread pool, because LoadAllReports blocks until all
			// three requests finish.
			if (needsReload)
				Task.Run(LoadAllReports);
		}

		/// <summary>
		/// Builds the options shown in the columns dialog for the selected tab and, as a side
		/// effect, sets activeRequest to that tab's manager; callBack depends on this getter having
		/// run first.
		/// </summary>
		public System.Collections.ArrayList Properties
		{
			get
			{
				int maximumCount = 14;
				List<DynProperty> customSetting = new List<DynProperty>();

				if (blotterControl.SelectedTabContent == technicalAnalysisPanel)
				{
					activeRequest = callbackRequests.TechnicalAnalysisManager;

					customSetting.Add(new DynProperty("panel.tradingCentral.Term", callbackRequests.TechnicalAnalysisManager.GetTerm(), 185, "property.Options") { ObjectVariants = new[]
					{
						new ComboItem(Localizer.Translate("panel.tradingCentral.Term.All"), Term.All),
						new ComboItem(Localizer.Translate("panel.tradingCentral.Term.Intraday"), Term.Intraday),
						new ComboItem(Localizer.Translate("panel.tradingCentral.Term.ST"), Term.ST),
						new ComboItem(Localizer.Translate("panel.tradingCentral.Term.MT"), Term.MT)
					}});
					// The technical-analysis tab is limited to 7 days and also offers a Term
					// choice; the other two tabs allow up to 14 days and have no Term.
					maximumCount = 7;
				}
				else if (blotterControl.SelectedTabContent == technicalAlertsPanel)
					activeRequest = callbackRequests.TechnicalAlertManager;
				else
					activeRequest = callbackRequests.CandlestickPatternManager;

				ArrayList Items = new ArrayList(customSetting);

				DynProperty dynProperty = new DynProperty("panel.tradingCentral.Days", activeRequest.GetDays(), 0, "property.Options") { Minimal = 1, Maximal = maximumCount };
				Items.Add(dynProperty);

				dynProperty = new DynProperty("panel.tradingCentral.LastOnly", activeRequest.GetLastOnly(), 4, "property.Options");
				Items.Add(dynProperty);
				return Items;
			}
		}

		/// <summary>
		/// Applies the dialog's values to the manager chosen by the last Properties read, then
		/// clears activeRequest so that a later callBack without a new Properties read does
		/// nothing.
		/// </summary>
		public void callBack(System.Collections.ArrayList properties)
		{
			if (activeRequest != null)
			{
				bool somethinhChanged = false;

				DynProperty setProp = DynProperty.FindProperty(properties, "panel.tradingCentral.Days");
				if (setProp != null)
				{
					// Each value is compared with the current one before it is stored, so
					// reopening the dialog and confirming unchanged values does not trigger a
					// reload.
					somethinhChanged |= activeRequest.GetDays() != (int)setProp.Value;
					activeRequest.SetDays((int)setProp.Value);
				}

				setProp = DynProperty.FindProperty(properties, "panel.tradingCentral.LastOnly");
				if (setProp != null)
				{
					somethinhChanged |= activeRequest.GetLastOnly() != (bool)setProp.Value;
					activeRequest.SetLastOnly((bool)setProp.Value);
				}

				setProp = DynProperty.FindProperty(properties, "panel.tradingCentral.Term");
				if (setProp != null)
				{
					// Term is only stored for a manager of type TradingCentralManagerEx; for other
					// managers a Term property is ignored.
					if (activeRequest is TradingCentralManagerEx param)
					{
						somethinhChanged |= param.GetTerm() != (Term)setProp.Value;
						param.SetTerm((Term)setProp.Value);
					}
				}

				if (somethinhChanged)
					ReloadReports(activeRequest);

				activeRequest = null;
			}
		}

		public void RefreshContent()
		{
			chartPanel.populate();
			symbolLookup.Reset(null, false);
		}

		private void OnColumnsMenuClick(object sender, System.EventArgs e)
		{
			var selectedTabText = blotterControl.SelectedTabText;
			ActionDispatcher.ShowPropertiesDialog(new ColumnsDialogRequest(Properties, this, ColumnsDialogKind.Columns) { TabText = selectedTabText }, ParentForm);
		}

		/// <summary>
		/// Both view buttons share this handler; the screen button toggles the report picture and
		/// the chart button toggles the chart panel.
		/// </summary>
		private void OnViewButtonCheckedChanged(object sender, System.EventArgs e)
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
		/// The ready callback is registered before the instrument is assigned, so report loading
		/// waits until the chart has taken the new instrument.
		/// </summary>
		private void OnSymbolSelected(object sender)
		{
			chartPanel.AdvancedChart.AddReadyCallback(new ActionCallback(LoadForSelectedInstrument));
			chartPanel.Instrument = symbolLookup.SelectedInstrument;
		}

		/// <summary>
		/// Runs once per selection: it unregisters itself first. An instrument without a non-empty
		/// "Ticker for TC" field goes straight to the signals view; otherwise, the signals view is
		/// shown only when none of the three report types loads.
		/// </summary>
		private async void LoadForSelectedInstrument()
		{
			chartPanel.AdvancedChart.RemoveReadyCallback(new ActionCallback(LoadForSelectedInstrument));
			Dictionary<string, string> fields = symbolLookup.SelectedInstrument?.AdditionalFields;
			if (fields != null && fields.TryGetValue("Ticker for TC", out string tckr) && !string.IsNullOrEmpty(tckr))
			{
				callbackRequests.SetTicker(tckr);
				SetOpenAllSignalsMode(!await Task.Factory.StartNew(LoadAllReports));
			}
			else
				SetOpenAllSignalsMode(true);
		}

		/// <summary>
		/// The key is the timestamp FillBlotter stored for the row, including any tick offset added
		/// to keep keys unique; an unknown key clears the picture and levels and shows the no-data
		/// text on the chart.
		/// </summary>
		private void OnTechnicalAnalysisItemSelected(DateTime dateTime)
		{
			ChartImageEntry image;
			bool found;
			lock (entriesByDate)
				found = entriesByDate.TryGetValue(dateTime, out image);
			if (found)
			{
				pictureBox.LoadAsync(image.ImageLink);
				chartPanel.LevelsOverlay.Levels = image.ChartLevels;
				ApplyTermToChart(image.Term);
			}
			else
			{
				pictureBox.Image = null;
				chartPanel.AdvancedChart.MessageText = noDataText;
				chartPanel.LevelsOverlay.Levels = null;
			}
		}

		/// <summary>
		/// Marshals to the UI thread when called from a pool thread; the report area and the
		/// signals view are shown one at a time.
		/// </summary>
		private void SetOpenAllSignalsMode(bool isOpenAllSignalsMode)
		{
			if (InvokeRequired)
				Invoke(new Action<bool>(SetOpenAllSignalsMode), isOpenAllSignalsMode);
			else
			{
				contentPanel.Visible = !isOpenAllSignalsMode;
				signalsView.Visible = isOpenAllSignalsMode;
			}
		}

		/// <summary>
		/// Clears the whole cache, starts all three loads at once and blocks until they finish, so
		/// callers run it off the UI thread. It returns true if any one type loaded, for example
		/// when alerts load but the other two fail.
		/// </summary>
		private bool LoadAllReports()
		{
			reportsByType.Clear();
			Task<bool> technical = LoadReportAsync(DataType.TechnicalAnalysis);
			Task<bool> alert = LoadReportAsync(DataType.TechnicalAlert);
			Task<bool> pattern = LoadReportAsync(DataType.CandlesticPattern);
			Task.WaitAll(technical, alert, pattern);

			return technical.Result || alert.Result || pattern.Result;
		}

		/// <summary>
		/// Maps the manager back to its report type, with any manager other than the first two
		/// treated as candlestick patterns. The cached entry is removed before reloading because
		/// LoadReportAsync adds with TryAdd, which does not replace an existing entry.
		/// </summary>
		private void ReloadReports(TradingCentralManager callbackRequest)
		{
			DataType dataType;
			if (callbackRequest == callbackRequests.TechnicalAnalysisManager)
				dataType = DataType.TechnicalAnalysis;
			else if (callbackRequest == callbackRequests.TechnicalAlertManager)
				dataType = DataType.TechnicalAlert;
			else
				dataType = DataType.CandlesticPattern;

			reportsByType.TryRemove(dataType, out ReportCollection removed);
			Task.Factory.StartNew(() => LoadReportAsync(dataType));
		}

		/// <summary>
		/// A null collection still goes through FillBlotter, so the tab shows its placeholder, and
		/// it is cached as null. An exception is logged and counts as not loaded, leaving the tab
		/// and cache untouched.
		/// </summary>
		private async Task<bool> LoadReportAsync(DataType dataType)
		{
			bool isDone;
			try
			{
				var reportCollection = await callbackRequests.LoadReportsAsync(dataType);
				FillBlotter(dataType, reportCollection);
				reportsByType.TryAdd(dataType, reportCollection);
				isDone = reportCollection != null;
			}
			catch (Exception exception)
			{
				com.TalnoNor.Trading.util.Utils.LogException(exception);
				isDone = false;
			}

			return isDone;
		}

		/// <summary>
		/// Clears the tab before refilling. For technical analysis, the picture and entriesByDate
		/// are also reset, because the stored timestamps must match the new rows.
		/// </summary>
		private void FillBlotter(DataType dataType, ReportCollection collection)
		{
			TradingCentralInfoControl blotter = GetBlotter(dataType);
			if (blotter != null)
			{
				blotter.Clear2();
				if (dataType == DataType.TechnicalAnalysis)
					ResetChartImage(collection == null);
				blotter.IsPlaceholderShown = collection == null;

				if (collection == null)
					return;

				blotter = GetBlotter(dataType);
				foreach (Report report in collection.Reports)
				{
					Header header = report.Analysis.Content.Header;
					DateTime dateTime = ParseReportDate(header.Date, header.Hour);
					if (dataType == DataType.TechnicalAnalysis)
					{
						lock (entriesByDate)
						{
							// Reports that parse to the same timestamp are pushed apart by one
							// tick each, so three reports at the same minute get keys T, T+1 tick
							// and T+2 ticks; unparseable dates all start from DateTime.MinValue
							// and are spread the same way.
							while (entriesByDate.ContainsKey(dateTime))
								dateTime = dateTime.AddTicks(1);

							Term term = default;
							// A term that does not parse as a Term falls back to the manager's
							// current Term setting, so the chart still gets a time frame.
							if (!EnumHelper.TryParseEnum<Term>(header.Term, ref term))
								term = callbackRequests.TechnicalAnalysisManager.GetTerm();

							entriesByDate.Add(dateTime, new ChartImageEntry(header.Media.Link, term, header.Option.Chartlevels));
						}
					}
					blotter.AddLabels(dateTime, BuildInfoItems(dataType, dateTime, report));
				}
			}
		}

		/// <summary>
		/// Builds the display rows for one report in a layout that depends on its type; an unknown
		/// type returns null.
		/// </summary>
		private List<InfoRow> BuildInfoItems(DataType dataType, DateTime dateTime, Report report)
		{
			Header header = report.Analysis.Content.Header;
			Option option = header.Option;
			switch (dataType)
			{
				case DataType.TechnicalAnalysis:
					ChartLevels chartlevels = option.Chartlevels;
					List<InfoRow> list = new List<InfoRow>
					{
						new InfoRow("panel.tradingCentral.Info.Title", report.Analysis.Content.Story.Title),
						new InfoRow("panel.tradingCentral.Info.Date", dateTime.ToString()),
						new InfoRow("panel.tradingCentral.Info.Period", header.Term.ToString())
					};
					// Each paragraph row appears only if the story holds a paragraph starting with
					// the translated label; missing or empty paragraphs add no row.
					string content = ExtractParagraph(Localizer.Translate("panel.tradingCentral.Info.OurPreference"), report.Analysis.Content.Story.Paragraph);
					if (!string.IsNullOrEmpty(content))
						list.Add(new InfoRow("panel.tradingCentral.Info.OurPreference", content));
					content = ExtractParagraph(Localizer.Translate("panel.tradingCentral.Info.AltScenario"), report.Analysis.Content.Story.Paragraph);
					if (!string.IsNullOrEmpty(content))
						list.Add(new InfoRow("panel.tradingCentral.Info.AltScenario", content));
					content = ExtractParagraph(Localizer.Translate("panel.tradingCentral.Info.Comment"), report.Analysis.Content.Story.Paragraph);
					if (!string.IsNullOrEmpty(content))
						list.Add(new InfoRow("panel.tradingCentral.Info.Comment", content));
					content = ExtractParagraph(Localizer.Translate("panel.tradingCentral.Info.Trend"), report.Analysis.Content.Story.Paragraph);
					if (!string.IsNullOrEmpty(content))
						list.Add(new InfoRow("panel.tradingCentral.Info.Trend", content));
					list.Add(new InfoRow("panel.tradingCentral.Info.Pivot", chartlevels.Pivot.ToString()));
					list.Add(new InfoRow("panel.tradingCentral.Info.Last", chartlevels.Last.ToString()));

					// The translated label is used as a format string, with the level number 1, 2
					// or 3 passed as its argument; expected-move rows appear only when the report
					// has that value.
					string pres = Localizer.Translate("panel.tradingCentral.Info.ExpectedMovePr");
					if (option.ExpectedMove1_Percent.HasValue)
						list.Add(new InfoRow(string.Format(pres, 1), $"{option.ExpectedMove1_Percent}%"));
					if (option.ExpectedMove2_Percent.HasValue)
						list.Add(new InfoRow(string.Format(pres, 2), $"{option.ExpectedMove2_Percent}%"));

					pres = Localizer.Translate("panel.tradingCentral.Info.Resistances");
					list.Add(new InfoRow(string.Format(pres, 1), chartlevels.Resistance1.ToString()));
					list.Add(new InfoRow(string.Format(pres, 2), chartlevels.Resistance2.ToString()));
					list.Add(new InfoRow(string.Format(pres, 3), chartlevels.Resistance3.ToString()));

					pres = Localizer.Translate("panel.tradingCentral.Info.Supports");
					list.Add(new InfoRow(string.Format(pres, 1), chartlevels.Support1.ToString()));
					list.Add(new InfoRow(string.Format(pres, 2), chartlevels.Support2.ToString()));
					list.Add(new InfoRow(string.Format(pres, 3), chartlevels.Support3.ToString()));

					return list;
				case DataType.TechnicalAlert:
					List<InfoRow> list2 = new List<InfoRow>
					{
						new InfoRow("panel.tradingCentral.Info.Date", dateTime.ToString()),
						new InfoRow("panel.tradingCentral.Info.Period", $"{option.PeriodUnit} {option.PeriodUnitCount}")
					};
					if (option.Trends != null)
					{
						for (int i = 0; i < option.Trends.Count(); i++)
						{
							// Indicators with value 0 are skipped, so only indicators with a
							// nonzero direction appear, each with its symbol and colour.
							if (option.Trends[i].Value != 0)
							{
								list2.Add(new InfoRow(option.Trends[i].Type, GetTrendSymbol(option.Trends[i].Value).ToString(), GetTrendColor(option.Trends[i].Value)));
							}
						}
					}
					if (option.Volatilities != null)
					{
						for (int j = 0; j < option.Volatilities.Count(); j++)
						{
							if (option.Volatilities[j].Value != 0)
							{
								list2.Add(new InfoRow(option.Volatilities[j].Type, GetTrendSymbol(option.Volatilities[j].Value).ToString(), GetTrendColor(option.Volatilities[j].Value)));
							}
						}
					}
					if (option.Momentums != null)
					{
						for (int k = 0; k < option.Momentums.Count(); k++)
						{
							if (option.Momentums[k].Value != 0)
							{
								list2.Add(new InfoRow(option.Momentums[k].Type, GetTrendSymbol(option.Momentums[k].Value).ToString(), GetTrendColor(option.Momentums[k].Value)));
							}
						}
					}
					if (option.Strengths != null)
					{
						for (int l = 0; l < option.Strengths.Count(); l++)
						{
							if (option.Strengths[l].Value != 0)
							{
								list2.Add(new InfoRow(option.Strengths[l].Type, GetTrendSymbol(option.Strengths[l].Value).ToString(), GetTrendColor(option.Strengths[l].Value)));
							}
						}
					}
					return list2;
				case DataType.CandlesticPattern:
					List<InfoRow> list3 = new List<InfoRow>
					{
						new InfoRow("panel.tradingCentral.Info.Title", report.Analysis.Content.Story.Title),
						new InfoRow("panel.tradingCentral.Info.Date", dateTime.ToString()),
						new InfoRow("panel.tradingCentral.Info.CandlestickName", option.CandleStickName)
					};
					// The trend row uses only the first Watch entry.
					list3.Add(new InfoRow("panel.tradingCentral.Info.Trend", GetTrendSymbol(option.Watch[0].Value).ToString(), GetTrendColor(option.Watch[0].Value)));
					list3.Add(new InfoRow("panel.tradingCentral.Info.LastPrice", option.Last?.ToString()));
					list3.Add(new InfoRow("panel.tradingCentral.Info.InvalidationPrice", option.Invalidation?.ToString()));
					return list3;
				default:
					return null;
			}
		}

		/// <summary>
		/// Maps the report term to a bar size for the chart's main series: 1440 minutes (one day)
		/// for ST, 10080 minutes (one week) for MT, and 30 minutes for All, Intraday or any other
		/// value. The series is changed on a clone so the comparison below can still read the
		/// chart's current time frame.
		/// </summary>
		private void ApplyTermToChart(Term term)
		{
			IAdvancedChart chart = chartPanel.AdvancedChart;
			// Clears any no-data text left by an earlier row that had no picture.
			chart.MessageText = null;
			ChartSeries series = chart.SeriesManager.GetMainSeries().Clone() as ChartSeries;
			PeriodDesc pd;
			switch (term)
			{
				case Term.ST:
					series.SetTimeFrameMinutes(1440);
					pd = new PeriodDesc(1, 525960);
					break;
				case Term.MT:
					series.SetTimeFrameMinutes(10080);
					pd = new PeriodDesc(3, 525960);
					break;
				default:
					series.SetTimeFrameMinutes(30);
					pd = new PeriodDesc(3, 43200);
					break;
			}
			// The series and period commands are sent only when the bar size differs, so picking
			// rows with the same term does not rebuild the chart.
			if (series.GetTimeFrameMinutes() != chart.SeriesManager.GetMainSeries().GetTimeFrameMinutes())
			{
				((ICommandExecutor<ChartCommandId>)chart.CommandTarget).ExecuteCommand(new ChartCommand(ChartCommandId.ChangeSeries), series);
				((ICommandExecutor<ChartCommandId>)chart.CommandTarget).ExecuteCommand(new ChartCommand(ChartCommandId.ChangePeriod), pd);
			}
		}

		/// <summary>
		/// Redraws all tabs from the cache on a pool thread without requesting data; types that are
		/// missing or cached as null are skipped.
		/// </summary>
		public void RefreshReportsInBackground()
		{
			Task.Run(() =>
			{
				if (reportsByType.TryGetValue(DataType.TechnicalAnalysis, out ReportCollection reportCollection) && reportCollection != null)
					FillBlotter(DataType.TechnicalAnalysis, reportCollection);

				if (reportsByType.TryGetValue(DataType.TechnicalAlert, out ReportCollection value2) && value2 != null)
					FillBlotter(DataType.TechnicalAlert, value2);

				if (reportsByType.TryGetValue(DataType.CandlesticPattern, out ReportCollection value3) && value3 != null)
					FillBlotter(DataType.CandlesticPattern, value3);
			});
		}

		private TradingCentralInfoControl GetBlotter(DataType dataType)
		{
			switch (dataType)
			{
				case DataType.TechnicalAnalysis:
					return technicalAnalysisPanel;
				case DataType.TechnicalAlert:
					return technicalAlertsPanel;
				case DataType.CandlesticPattern:
					return candlestickPanel;
				default:
					return null;
			}
		}

		/// <summary>
		/// Joins date and time with a space and parses them as "yyyyMMdd HH:mm" in the invariant
		/// culture, then converts to the current user's local time. Text that does not match yields
		/// DateTime.MinValue.
		/// </summary>
		private static DateTime ParseReportDate(string date, string time)
		{
			if (DateTime.TryParseExact($"{date} {time}", "yyyyMMdd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTime))
				return AppContext2.AppContext.CurrentUser().GetTimeConverter().ToLocalTime(dateTime, AppContext2.AppContext.CurrentUser().Connection.DCache);

			return DateTime.MinValue;
		}

		/// <summary>
		/// Returns the text after the first colon of the first paragraph that starts with keyName,
		/// trimmed and with its first letter upper-cased, so "Trend: bullish" gives "Bullish". A
		/// paragraph without a colon keeps its whole text, since IndexOf returns -1. A null array
		/// or no match gives an empty string, which callers treat as absent.
		/// </summary>
		private static string ExtractParagraph(string keyName, string[] array)
		{
			if (array != null)
			{
				for (int i = 0; i < array.Length; i++)
				{
					string text = array[i];
					if (text.StartsWith(keyName))
					{
						string str = text.Substring(text.IndexOf(":") + 1).Trim();
						if (str.Length == 0)
							return str;
						return str.First().ToString().ToUpper() + str.Substring(1);
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Code 1 maps to an up arrow and -1 to a down arrow; any other code, including 0, maps to
		/// a right arrow.
		/// </summary>
		private static char GetTrendSymbol(int trendCode)
		{
			if (trendCode == 1)
			{
				return '⯅';
			}
			else if (trendCode == -1)
			{
				return '⯆';
			}
			else
			{
				return '⯈';
			}
		}

		/// <summary>
		/// Uses the same codes as GetTrendSymbol: 1 is green, -1 is red and any other code is gray.
		/// </summary>
		private static Color GetTrendColor(int trendCode)
		{
			if (trendCode == 1)
			{
				return Color.Green;
			}
			else if (trendCode == -1)
			{
				return Color.Red;
			}
			else
			{
				return Color.Gray;
			}
		}

		/// <summary>
		/// Re-invokes itself on the picture box's thread if needed. It disposes the old picture
		/// unless it is the shared no-data icon, because that icon is reused by SetNoDataMode.
		/// </summary>
		private void ResetChartImage(bool isNoDataMode)
		{
			if (pictureBox.InvokeRequired)
			{
				pictureBox.Invoke(new Action<bool>(ResetChartImage), isNoDataMode);
				return;
			}
			chartPanel.LevelsOverlay.Levels = null;
			if (pictureBox.Image != null)
			{
				var img = pictureBox.Image;
				pictureBox.Image = null;
				if (img != Icons.NoData.GetImage(IconSize.Small))
					img.Dispose();
			}
			// Picture keys are cleared together with the picture, so a row from the previous load
			// cannot show an old picture.
			lock (entriesByDate)
				entriesByDate.Clear();
			if (pictureBox.InvokeRequired)
				pictureBox.Invoke(new Action<bool>(SetNoDataMode), isNoDataMode);
			else
				SetNoDataMode(isNoDataMode);
		}

		/// <summary>
		/// In no-data mode the box shows the translated message with the no-data icon before it;
		/// otherwise text and image are cleared and the text overlays the picture.
		/// </summary>
		private void SetNoDataMode(bool isNoDataMode)
		{
			if (isNoDataMode)
			{
				pictureBox.Text = noDataText;
				pictureBox.SetTextAlignment(System.Drawing.StringAlignment.Center);
				pictureBox.Image = (Image)Icons.NoData.GetImage(IconSize.Small);
				pictureBox.SetTextImageRelation(System.Windows.Forms.TextImageRelation.ImageBeforeText);
			}
			else
			{
				pictureBox.Text = null;
				pictureBox.Image = null;
				pictureBox.SetTextImageRelation(System.Windows.Forms.TextImageRelation.Overlay);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// WinForms docks the last-added control first. This puts bottomContentPanel at the bottom,
		/// the splitter just above it and topContentPanel in the rest, and docks the toolbar at the
		/// top before contentPanel fills the remaining space.
		/// </summary>
		private void InitializeComponent()
		{
			this.toolbarPanel = new System.Windows.Forms.Panel();
			this.contentPanel = new System.Windows.Forms.Panel();
			this.signalsView = new OpenAllSignalsPanel();
			this.topContentPanel = new System.Windows.Forms.Panel();
			this.splitter = new AppSettings.Splitter();
			this.bottomContentPanel = new System.Windows.Forms.Panel();
			this.blotterControl = new TabbedPanelHost();
			this.pictureBox = new TextPictureBox();
			this.chartButton = new AdvancedButton();
			this.screenButton = new AdvancedButton();
			this.symbolLookup = new AdvancedSymbolLookup(null);
			this.chartButton.SuspendLayout();
			this.screenButton.SuspendLayout();
			this.symbolLookup.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolbarPanel
			// 
			this.toolbarPanel.Controls.Add(this.symbolLookup);
			this.toolbarPanel.Controls.Add(this.screenButton);
			this.toolbarPanel.Controls.Add(this.chartButton);
			this.toolbarPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.toolbarPanel.Name = "toolbarPanel";
			this.toolbarPanel.Height = 30;
			this.toolbarPanel.TabIndex = 0;
			// 
			// contentPanel
			// 
			this.contentPanel.Controls.Add(this.topContentPanel);
			this.contentPanel.Controls.Add(this.splitter);
			this.contentPanel.Controls.Add(this.bottomContentPanel);
			this.contentPanel.Dock = DockStyle.Fill;
			this.contentPanel.Name = "contentPanel";
			// 
			// topContentPanel
			// 
			this.topContentPanel.Controls.Add(this.pictureBox);
			this.topContentPanel.Dock = DockStyle.Fill;
			this.topContentPanel.Name = "topContentPanel";
			this.topContentPanel.Height = 360;
			this.topContentPanel.TabIndex = 1;
			// 
			// bottomContentPanel
			// 
			this.bottomContentPanel.Controls.Add(this.blotterControl);
			this.bottomContentPanel.Dock = DockStyle.Bottom;
			this.bottomContentPanel.Name = "bottomContentPanel";
			this.bottomContentPanel.Height = 323;
			this.bottomContentPanel.TabIndex = 2;
			// 
			// splitter
			// 
			this.splitter.Dock = DockStyle.Bottom;
			this.splitter.Name = "splitter";
			this.splitter.Height = 5;
			this.splitter.TabStop = false;
			// 
			// blotterControl
			// 
			this.blotterControl.WidthStyle = AdvancedTabWidthStyle.Normal;
			this.blotterControl.Dock = DockStyle.Fill;
			this.blotterControl.Name = "blotterControl";
			this.blotterControl.TabStop = false;
			// 
			// pictureBox
			// 
			this.pictureBox.Dock = DockStyle.Fill;
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
			this.pictureBox.Visible = false;
			// 
			// symbolLookup
			// 
			this.symbolLookup.Name = "symbolLookup";
			this.symbolLookup.Location = new System.Drawing.Point(0, 2);
			this.symbolLookup.MaximumSize = new System.Drawing.Size(100, 25);
			this.symbolLookup.Size = new System.Drawing.Size(100, 25);
			this.symbolLookup.SymbolSelected += OnSymbolSelected;
			// 
			// screenButton
			// 
			this.screenButton.AdvancedButtonStyle = AdvancedButtonStyle.LEDRounded;
			this.screenButton.GroupLocation = AdvancedButtonGroupLocation.Left;
			this.screenButton.Size = new System.Drawing.Size(68, 23);
			this.screenButton.Location = new System.Drawing.Point(108, 3);
			this.screenButton.Text = "Screen";
			this.screenButton.CheckedChanged += OnViewButtonCheckedChanged;
			// 
			// chartButton
			// 
			this.chartButton.AdvancedButtonStyle = AdvancedButtonStyle.LEDRounded;
			this.chartButton.GroupLocation = AdvancedButtonGroupLocation.Right;
			this.chartButton.Size = new System.Drawing.Size(68, 23);
			this.chartButton.Location = new System.Drawing.Point(screenButton.Right, 3);
			this.chartButton.CheckedChanged += OnViewButtonCheckedChanged;
			this.chartButton.Text = "Chart";
			// 
			// TradingCentralControl
			// 
			this.Controls.Add(this.contentPanel);
			this.Controls.Add(this.toolbarPanel);
			this.Controls.Add(this.signalsView);
			this.Name = "TradingCentralControl";
			this.Size = new System.Drawing.Size(538, 652);
			this.symbolLookup.ResumeLayout();
			this.chartButton.ResumeLayout();
			this.screenButton.ResumeLayout();
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Fills all three tabs from the cache on the calling thread, skipping types that are
		/// missing or cached as null.
		/// </summary>
		private void FillBlotters()
		{
			var technical = reportsByType.TryGetValue(DataType.TechnicalAnalysis, out ReportCollection collection1);
			if (technical && collection1 != null)
				FillBlotter(DataType.TechnicalAnalysis, collection1);

			var alert = reportsByType.TryGetValue(DataType.TechnicalAlert, out ReportCollection collection);
			if (alert && collection != null)
				FillBlotter(DataType.TechnicalAlert, collection);

			var pattern = reportsByType.TryGetValue(DataType.CandlesticPattern, out ReportCollection collection2);
			if (pattern && collection2 != null)
				FillBlotter(DataType.CandlesticPattern, collection2);
		}
	}
}
