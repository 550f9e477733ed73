/*
 * Shows account performance as four alternative charts in one WinForms control: cumulative P/L,
 * P/L summed by hour, weekday or month, trade counts per instrument with a P/L line for the chosen
 * instrument, and drawdowns. UpdateData3 receives a data provider and rebuilds each chart from the
 * StatisticItem entries of its report. Each chart's data is built as parallel lists of x
 * positions, values and labels, which become series in that chart's SeriesSource. The selector
 * combo box makes one chart visible. The Total/Long/Short radio buttons and the charts' scale
 * events change shared state (rowType, scaleType) and refill the cumulative and aggregate charts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using App.Panels;
using BuilderPanels;
using Bindings2;
using Charting;
using ChartData;
using ChartViews;
using AdvancedCharts;
using Controls2;
using Core2;
using Infrastructure;
using Instruments2;
using Performance;
using Resources;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using NumberFormats = ChartStyles.NumberFormats;
using ChartDataPoint = Charting.Series;
using SeriesSource = Charting.SeriesCollection;
using IChartDataSource = Charting.ILevelSeries;
using CONTRIBUTION_TYPE = com.TalnoNor.Trading.util.AccountPerformanceRowsType;

namespace AccountPerformanceUi
{
    [ScreenName("AccountPerfomanceChartControl")]
    public partial class AccountPerformanceChartControl : UserControl, IThemeable, ILocalizable, CellBase
    {
        /// <summary>
        /// Identifier generated once in the constructor; it does not change for the life of the
        /// control.
        /// </summary>
        public string Guid { get { return controlGuid; } }
        /// <summary>
        /// Accounts come only from a provider that is an AccountPerformancePanel; for any other
        /// provider, or before UpdateData3 has run, this is null, and the trade-message helper then
        /// falls back to plain number formatting.
        /// </summary>
        private List<Account> accounts { get { if (dataProvider as global::AccountPerformance.AccountPerformancePanel != null) { return (dataProvider as global::AccountPerformance.AccountPerformancePanel).Accounts; } return null; } }

        /// <summary>
        /// Order matters here: InitializeComponent creates chartPanel and the radio buttons that
        /// later steps use, and init_charts must run before init_components because the selector
        /// handler that choosing the default item can trigger sets Visible on all four charts.
        /// </summary>
        public AccountPerformanceChartControl(Charting.AppContext App)
        {
            controlGuid = GuidFactory.NewGuid();

            InitializeComponent();

            // Default two-decimal format for P/L in trade messages, used when no account is
            // available to format the value.
            symbolFormat = NumberFormats.GetFormat(2, "");

            init_charts();
            init_components();

            // A button is hidden when the localizer marks its key hidden; the button still exists
            // and keeps its Tag, so code can still check it, as the selector handler does with
            // Total.
            totalRadioButton.Visible = !Localizer.IsHidden("panel.AccountPerformance.Charts.Total");
            longRadioButton.Visible = !Localizer.IsHidden("panel.AccountPerformance.Charts.Long");
            shortRadioButton.Visible = !Localizer.IsHidden("panel.AccountPerformance.Charts.Short");

            // Forcing the first call stores the current permission even if it equals the field's
            // initial value; later calls through the session event redraw only on a change.
            // Dispose removes this handler again.
            UpdateRiskVisibility(true);
            UserSession.Current.OnIsAllowedChanged += new RefreshHandler(accountData_FunctionsChanged);
        }

        /// <summary>
        /// Creates four chart/source pairs, each docked to fill chartPanel, so all four are stacked
        /// in the same panel and only the selector handler decides which one shows. The cumulative
        /// and aggregate charts report horizontal scale changes to the same handler, so both share
        /// one scaleType.
        /// </summary>
        private void init_charts()
        {
            totalChartSource = new SeriesSource();
            totalChart = new CumulativePlChart(totalChartSource);
            totalChart.Dock = DockStyle.Fill;
            totalChart.HorizontalScaleTypeChanged += scale => cumulativePnLChartEngine_PnLChart_YScaleChange((YAxeScaleType)scale);
            chartPanel.Controls.Add(totalChart);

            periodChartSource = new SeriesSource();
            periodChart = new AdvancedColumnZeroCenterChart(periodChartSource);
            periodChart.Dock = DockStyle.Fill;
            periodChart.HorizontalScaleTypeChanged += scale => cumulativePnLChartEngine_PnLChart_YScaleChange((YAxeScaleType)scale);
            chartPanel.Controls.Add(periodChart);

            valueChartSource = new SeriesSource();
            valueChart = new DrawDownChart(valueChartSource);
            valueChart.Dock = DockStyle.Fill;
            chartPanel.Controls.Add(valueChart);

            instrumentChartSource = new SeriesSource();
            instrumentChartData = new InstrumentCountSource();
            // The instrument chart gets two sources: instrumentChartSource carries the P/L line
            // for one instrument, and instrumentChartData carries the trade counts per instrument
            // plus the names merged into the Other slice.
            instrumentChart = new AdvancedCumulativePLAgregatedChart(instrumentChartSource, instrumentChartData);
            // Choosing an item on the instrument chart reports its index, which
            // chart_scaleType_Changed turns into a rebuild of the P/L line for that instrument.
            instrumentChart.ItemIndexSelected += chart_scaleType_Changed;
            instrumentChart.Dock = DockStyle.Fill;
            chartPanel.Controls.Add(instrumentChart);
        }

        private void init_components()
        {
            chartSelector.SelectedIndexChanged += new EventHandler(ComboBoxCumulativePnLSelector_SelectedIndexChanged);

            // Each combo item pairs a translated caption with a ChartKind; the selector handler
            // reads the kind back from ComboItem.value, so captions can change without affecting
            // behavior.
            List<Utils.ComboItem> combos = new List<Utils.ComboItem>();
            combos.Add(new Utils.ComboItem(Localization2.Translate("panel.AccountPerformance.PanelHeader.CumulativeP/L"), ChartKind.CumulativePnL));
            combos.Add(new Utils.ComboItem(Localization2.Translate("panel.AutoTrading.Aggregate P/L"), ChartKind.AggregatePnL));
            combos.Add(new Utils.ComboItem(Localization2.Translate("panel.AccountPerformance.PanelHeader.TradesPopulation"), ChartKind.TradesPopulation));
            combos.Add(new Utils.ComboItem(Localization2.Translate("panel.AccountPerformance.PanelHeader.Drawdowns"), ChartKind.Drawdowns));

            chartSelector.Items.AddRange(combos);
            // The handler is subscribed above before this default is chosen, and chartSelector
            // starts at SelectedIndex -1, so choosing CumulativePnL here counts as a change that
            // the handler can see.
            ComboBoxHelper.SelectValue(chartSelector, ChartKind.CumulativePnL);
        }

        /// <summary>
        /// Entry point for new data. The provider is stored even when it has no Item, so later
        /// scale or radio changes read this same provider. With no Item the charts are cleared on
        /// the UI thread through BeginInvoke, which is skipped while the control's handle is not
        /// yet created. Otherwise the aggregate and cumulative charts, then the instrument charts,
        /// then the drawdown chart are rebuilt. With fullRefresh false, existing series are updated
        /// in place instead of being replaced.
        /// </summary>
        public void UpdateData3(global::AccountPerformance.DataSeriesBase dataProvider, bool fullRefresh = true)
        {
            this.dataProvider = dataProvider;

            if (this.dataProvider.Item == null)
            {
                if (this.Created)
                {
                    this.BeginInvoke(new RefreshHandler(_FillStatisticGraphicsEngine_NoData));
                }
                return;
            }

            _FillPnLHistory_MainData(fullRefresh);
            _FillPnLHistory_Trades(fullRefresh);
            _FillPnLHistory_Drawdowns(fullRefresh);
        }

        /// <summary>
        /// Empties every series of all four charts, including the list of names merged into the
        /// Other slice, and requests a redraw of each; Refresh then repaints the control at once.
        /// </summary>
        private void _FillStatisticGraphicsEngine_NoData()
        {
            if (periodChart != null)
            {
                ((ISeriesHolder)periodChartSource).GetSeries().Clear();
                periodChart.RenderTimer.NeedRedraw = true;
            }
            if (totalChart != null)
            {
                ((ISeriesHolder)totalChartSource).GetSeries().Clear();
                totalChart.RenderTimer.NeedRedraw = true;
            }
            if (instrumentChart != null)
            {
                ((ISeriesHolder)instrumentChartData).GetSeries().Clear();
                instrumentChartData.OtherInstruments.Clear();
                ((ISeriesHolder)instrumentChartSource).GetSeries().Clear();
                instrumentChart.RenderTimer.NeedRedraw = true;
            }
            if (valueChart != null)
            {
                ((ISeriesHolder)valueChartSource).GetSeries().Clear();
                valueChart.RenderTimer.NeedRedraw = true;
            }

            this.Refresh();
        }

        /// <summary>
        /// Shows exactly one chart for the chosen kind. The radio panel is offered only for the
        /// cumulative and aggregate views. For the cumulative view it is also hidden, after Total
        /// is checked, unless the localizer reports the HideRadioButtons key as hidden.
        /// </summary>
        private void ComboBoxCumulativePnLSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (chartSelector.SelectedItem != null)
            {
                var item = chartSelector.SelectedItem as Utils.ComboItem;
                if (item != null)
                {
                    var value = (ChartKind)item.value;
                    totalChart.Visible = value == ChartKind.CumulativePnL;
                    instrumentChart.Visible = value == ChartKind.TradesPopulation;
                    valueChart.Visible = value == ChartKind.Drawdowns;
                    periodChart.Visible = value == ChartKind.AggregatePnL;

                    var showSelectorsScale = value == ChartKind.CumulativePnL || value == ChartKind.AggregatePnL;

                    if (value == ChartKind.CumulativePnL && !Localizer.IsHidden("panel.AccountPerformance.Charts.Cumulative.HideRadioButtons"))
                    {
                        // Checking Total raises CheckedChanged when it was not already checked, so
                        // the cumulative and aggregate charts are refilled without the Long/Short
                        // filter before the panel that could change it disappears.
                        totalRadioButton.Checked = true;
                        showSelectorsScale = false;
                    }

                    radioButtonsPanel.Visible = showSelectorsScale;
                }
            }
        }

        /// <summary>
        /// CheckedChanged fires for the button losing its check and for the one gaining it; acting
        /// only on the checked one gives a single refill per switch. The Tag set in
        /// InitializeComponent supplies the StatisticRowType: Total, Buy for Long, Sell for Short.
        /// </summary>
        private void scaleTypeButton_CheckedChanged(object sender, EventArgs e)
        {
            AdvancedRadioButton radio = sender as AdvancedRadioButton;
            if (radio != null && radio.Checked)
            {
                rowType = (StatisticRowType)radio.Tag;

                _FillPnLHistory_CumulatibePnLChart(true);
                _FillPnLHistory_AggregatePnLChart(true);
            }
        }

        /// <summary>
        /// Both the cumulative and the aggregate chart raise this, so changing the scale on either
        /// one rebuilds both with the new grouping.
        /// </summary>
        private void cumulativePnLChartEngine_PnLChart_YScaleChange(YAxeScaleType scaleType)
        {
            this.scaleType = scaleType;

            _FillPnLHistory_CumulatibePnLChart(true);
            _FillPnLHistory_AggregatePnLChart(true);
        }

        /// <summary>
        /// Rebuilds the cumulative chart from _getDataForCumulativePnL. A full refresh, or an empty
        /// source, replaces the series list. Otherwise each existing series copies data from the
        /// entry at the same position, so the new list must hold at least as many entries as the
        /// source, in the same order. Any exception during the rebuild is caught and discarded,
        /// leaving the chart in whatever state it had reached.
        /// </summary>
        private void _FillPnLHistory_CumulatibePnLChart(bool fullRefresh = true)
        {
            if (dataProvider == null)
            {
                return;
            }

            try
            {
                if (totalChart != null)
                {
                    var cumulativePnLDataForDisplay = _getDataForCumulativePnL();
                    if (fullRefresh || ((ISeriesHolder)totalChartSource).GetSeries().Count == 0)
                    {
                        ((ISeriesHolder)totalChartSource).GetSeries().Clear();
                        ((ISeriesHolder)totalChartSource).GetSeries().AddRange(cumulativePnLDataForDisplay);
                    }
                    else
                    {
                        for (int i = 0; i < ((ISeriesHolder)totalChartSource).GetSeries().Count; i++)
                        {
                            var valuesToDisplay = ((ISeriesHolder)totalChartSource).GetSeries()[i];
                            var item = cumulativePnLDataForDisplay[i];

                            valuesToDisplay.CopyDataFrom(item);
                        }
                    }

                    // valueMode 0 shows the balance itself with two decimals; any other mode shows
                    // the ratio values from the data method as a percentage, and the title
                    // switches to Return.
                    totalChart.SetValueFormat((int)valueMode == 0 ? NumberFormats.GetFormat(2, "") : "#0.00 %");
                    totalChart.Title = (int)valueMode == 0 ? Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Cumulative P/L") : Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Return=Return");

                    switch (scaleType)
                    {
                        case YAxeScaleType.TRADES:
                            // The TRADES scale labels the x axis by trade number, and
                            // showTradesLabel picks between the Trades and Operations captions; a
                            // scale without a case keeps the previous caption.
                            totalChart.BottomScaleText = showTradesLabel ? Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Trades") : Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Operations");
                            break;
                        case YAxeScaleType.HOUR:
                            totalChart.BottomScaleText = Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Hours");
                            break;
                        case YAxeScaleType.DAY:
                            totalChart.BottomScaleText = Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Days");
                            break;
                        case YAxeScaleType.MONTH:
                            totalChart.BottomScaleText = Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Months");
                            break;
                        default:
                            break;
                    }

                    totalChart.LeftScaleText = Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.PnL");

                    // Runs after the series are set, because the distance is derived from the
                    // source's current Count.
                    _updateCumulativePnLValuesDistance();

                    totalChart.RenderTimer.NeedRedraw = true;
                    // After each render-timer refresh this callback sets NeedRedraw again;
                    // assigning rather than adding replaces the callback from the previous
                    // rebuild, so repeated rebuilds do not pile up callbacks.
                    totalChart.RenderTimer.AfterRefresh = () =>
                    {
                        totalChart.RenderTimer.NeedRedraw = true;
                    };
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the five series for the cumulative chart from the report's StatisticItem entries,
        /// in report order. Each kept entry adds profit plus commission to a running balance. On
        /// the TRADES scale every kept entry becomes one point numbered from 1. On the HOUR, DAY
        /// and MONTH scales entries are grouped by period: each period keeps the balance after its
        /// last entry, volumes are summed, messages are joined with ';', and empty periods between
        /// the first and last trade are filled in.
        /// </summary>
        private List<ChartDataPoint> _getDataForCumulativePnL()
        {
            var dataForCumulativePnLStatisticChart = new Dictionary<string, double>();
            var dataForCumulativeVolumeStatisticChart = new Dictionary<string, double>();
            var dataForCumulativeTradeMessageStatisticChart = new Dictionary<string, string>();
            DateTime minTradeTimeOfReport = DateTime.MaxValue;
            DateTime maxTradeTimeOfReport = DateTime.MinValue;
            var xdataCumulativePnL = new List<double>();
            var strXDataCumulativePnL = new List<string>();
            var cumulativePnLData = new List<double>();
            var tradeTimeCumulativePnLData = new List<string>();
            var volumeCumulativePnLData = new List<double>();
            var tradeMessageList_cumulativePnL = new List<string>();

            var performanceItems = dataProvider.Item;
            var backtestResult = performanceItems as BacktestResult;
            if (backtestResult != null && !backtestResult.IsFullyLoaded)
            {
                backtestResult.IsFullyLoaded = true;
            }

            var report = performanceItems != null ? performanceItems.Report : null;

            List<StatisticItem> tradeEntryReportHistory = new List<StatisticItem>();
            // Entries that are not StatisticItem are dropped, so a missing report or history gives
            // an empty list and, further on, series with no points.
            if (report?.ReportHistory != null)
            {
                for (int i = 0; i < report.ReportHistory.Count; i++)
                {
                    if (report.ReportHistory[i] is StatisticItem)
                    {
                        tradeEntryReportHistory.Add((StatisticItem)report.ReportHistory[i]);
                    }
                }
            }

            // For Buy and Sell the filter holds a side code, 10000 or 10001, and entries whose
            // side equals it are skipped below; Total keeps -1, which turns the side filter off.
            int statItemSide = -1;
            switch (rowType)
            {
                case StatisticRowType.Buy:
                    statItemSide = 10000;
                    break;
                case StatisticRowType.Sell:
                    statItemSide = 10001;
                    break;
                default:
                    break;
            }

            int itemNo = 1;
            var backtestContext = dataProvider.Item as BacktestContext;
            // Starting balance: the backtest context's StartPrice when the item is one, otherwise
            // the report's InitialBalance, otherwise 0.
            double balance = backtestContext != null ? backtestContext.StartPrice : dataProvider != null && dataProvider.Item != null && dataProvider.Item.Report != null ? dataProvider.Item.Report.InitialBalance : 0d;

            // With showTradesLabel the curve starts from 0, so it shows P/L accumulated since the
            // start rather than the account balance; contributions in are also dropped in that
            // mode.
            balance = showTradesLabel ? 0d : balance;
            double currentBalance = balance;

            for (int i = 0; i < tradeEntryReportHistory.Count; i++)
            {
                var statItem = tradeEntryReportHistory[i];
                double currVol = 0d;
                DateTime currentTime = DateTime.MinValue;

                if (showTradesLabel && statItem.type == CONTRIBUTION_TYPE.CONTRIBUTION_IN)
                {
                    continue;
                }

                // Contributions out are kept only when they carry a nonzero commission.
                if (statItem.type == CONTRIBUTION_TYPE.CONTRIBUTION_OUT && statItem.commission == 0d)
                {
                    continue;
                }

                // The side filter never removes contributions in, so deposits still move the
                // balance in the Long and Short views.
                if (statItemSide != -1 && statItem.type != CONTRIBUTION_TYPE.CONTRIBUTION_IN && statItem.side == statItemSide)
                {
                    continue;
                }

                // Profitable keeps entries with profit above 0 and Losing keeps those below 0, so
                // an entry with profit exactly 0 is dropped by both. Filtered entries also leave
                // the running balance untouched.
                if (tradeFilterMode == TradeFilterMode.Profitable && statItem.profit <= 0d)
                {
                    continue;
                }

                if (tradeFilterMode == TradeFilterMode.Losing && statItem.profit >= 0d)
                {
                    continue;
                }

                // Example: starting balance 1000, then entries with profit plus commission of +50
                // and -20 give balances 1050 and 1030; on the TRADES scale these become points 1
                // and 2 after a leading point 0 at 1000.
                currentBalance += statItem.profit + statItem.commission;

                currVol = statItem.volume;

                // When settings show quantities in units rather than lots, volume is multiplied by
                // the instrument's LotSize, e.g. 2 lots with LotSize 1000 gives 2000; if the
                // instrument is not in the cache the lot value is kept.
                if (!Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
                {
                    var instrument = UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(statItem.tradableId, statItem.routeId);
                    if (instrument != null)
                    {
                        currVol *= instrument.LotSize;
                    }
                }

                // Trade times are converted to local time before grouping, so period boundaries
                // follow local hours, days and months. The min and max times set here give the
                // range for the gap fill below.
                currentTime = Charting.AppContext.Instance.GetSettings().ToLocalTime(statItem.createdTime, UserSession.Current.DCache);

                if (minTradeTimeOfReport > currentTime)
                {
                    minTradeTimeOfReport = currentTime;
                }

                if (maxTradeTimeOfReport < currentTime)
                {
                    maxTradeTimeOfReport = currentTime;
                }

                if (scaleType == YAxeScaleType.TRADES)
                {
                    xdataCumulativePnL.Add(itemNo);
                    strXDataCumulativePnL.Add(itemNo.ToString());
                    // valueMode 0 stores the balance itself; other modes store it as a multiple of
                    // the starting balance, e.g. 1050 / 1000 = 1.05, which the percent format
                    // shows as 105.00 %.
                    if ((int)valueMode == 0)
                    {
                        cumulativePnLData.Add(currentBalance);
                    }
                    else
                    {
                        cumulativePnLData.Add(currentBalance / balance);
                    }
                    volumeCumulativePnLData.Add(currVol);
                    tradeTimeCumulativePnLData.Add(currentTime.ToString());

                    tradeMessageList_cumulativePnL.Add(_GetTradeMessage(statItem, currVol));

                    itemNo = itemNo + 1;
                }
                else
                {
                    // The bucket key is the local date string for DAY, the start of the hour for
                    // HOUR and the first day of the month for MONTH, all as culture-formatted
                    // strings; the gap fill below must rebuild exactly the same strings to find
                    // these buckets.
                    string strCurrTime = currentTime.ToShortDateString();
                    if (scaleType == YAxeScaleType.HOUR)
                    {
                        strCurrTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour, 0, 0).ToString();
                    }
                    else if (scaleType == YAxeScaleType.MONTH)
                    {
                        strCurrTime = new DateTime(currentTime.Year, currentTime.Month, 1, 0, 0, 0).ToString();
                    }

                    // The first entry of a period opens its bucket; later entries overwrite the
                    // value with the newer balance, add their volume and append their message, so
                    // a day with balances 1050 then 1030 ends at 1030 with both volumes summed.
                    if (!dataForCumulativePnLStatisticChart.ContainsKey(strCurrTime))
                    {
                        if ((int)valueMode == 0)
                        {
                            dataForCumulativePnLStatisticChart[strCurrTime] = currentBalance;
                        }
                        else
                        {
                            dataForCumulativePnLStatisticChart[strCurrTime] = currentBalance / balance;
                        }
                        dataForCumulativeVolumeStatisticChart[strCurrTime] = currVol;
                        dataForCumulativeTradeMessageStatisticChart[strCurrTime] = _GetTradeMessage(statItem, currVol);
                    }
                    else
                    {
                        if ((int)valueMode == 0)
                        {
                            dataForCumulativePnLStatisticChart[strCurrTime] = currentBalance;
                        }
                        else
                        {
                            dataForCumulativePnLStatisticChart[strCurrTime] = currentBalance / balance;
                        }

                        dataForCumulativeVolumeStatisticChart[strCurrTime] += currVol;
                        dataForCumulativeTradeMessageStatisticChart[strCurrTime] = string.Concat(dataForCumulativeTradeMessageStatisticChart[strCurrTime], ";", _GetTradeMessage(statItem, currVol));
                    }
                }
            }

            // For period scales, min and max are truncated to the start of their period so that
            // stepping one period at a time from min reaches max exactly. Buckets exist only if at
            // least one entry passed the filters, which also means min and max were set from real
            // trade times.
            if (scaleType != YAxeScaleType.TRADES)
            {
                if (dataForCumulativePnLStatisticChart.Count != 0 || dataForCumulativeVolumeStatisticChart.Count != 0)
                {
                    double cumulativeValue = 0d;

                    int ticks = 1;

                    switch (scaleType)
                    {
                        case YAxeScaleType.HOUR:
                            minTradeTimeOfReport = new DateTime(minTradeTimeOfReport.Year, minTradeTimeOfReport.Month, minTradeTimeOfReport.Day, minTradeTimeOfReport.Hour, 0, 0);
                            maxTradeTimeOfReport = new DateTime(maxTradeTimeOfReport.Year, maxTradeTimeOfReport.Month, maxTradeTimeOfReport.Day, maxTradeTimeOfReport.Hour, 0, 0);
                            break;
                        case YAxeScaleType.DAY:
                            minTradeTimeOfReport = new DateTime(minTradeTimeOfReport.Year, minTradeTimeOfReport.Month, minTradeTimeOfReport.Day, 0, 0, 0);
                            maxTradeTimeOfReport = new DateTime(maxTradeTimeOfReport.Year, maxTradeTimeOfReport.Month, maxTradeTimeOfReport.Day, 0, 0, 0);
                            break;
                        case YAxeScaleType.MONTH:
                            minTradeTimeOfReport = new DateTime(minTradeTimeOfReport.Year, minTradeTimeOfReport.Month, 1, 0, 0, 0);
                            maxTradeTimeOfReport = new DateTime(maxTradeTimeOfReport.Year, maxTradeTimeOfReport.Month, 1, 0, 0, 0);
                            break;
                    }

                    // First pass: walk every period from the first to the last and create any
                    // empty bucket with the last value seen, zero volume and no message. The first
                    // period always holds a trade, so cumulativeValue is set before any gap; e.g.
                    // day 1 at 1050, day 2 empty, day 3 at 1030 gives day 2 the value 1050.
                    var periodTime = minTradeTimeOfReport;
                    while (periodTime <= maxTradeTimeOfReport)
                    {
                        var keyi = periodTime.ToShortDateString();
                        if (scaleType == YAxeScaleType.HOUR)
                        {
                            keyi = new DateTime(periodTime.Year, periodTime.Month, periodTime.Day, periodTime.Hour, 0, 0).ToString();
                        }
                        else if (scaleType == YAxeScaleType.MONTH)
                        {
                            // For MONTH the hour comes from periodTime, which is 0 after the
                            // truncation above, so this key equals the first-of-month key built in
                            // the loop over entries.
                            keyi = new DateTime(periodTime.Year, periodTime.Month, 1, periodTime.Hour, 0, 0).ToString();
                        }

                        if (!dataForCumulativePnLStatisticChart.ContainsKey(keyi))
                        {
                            dataForCumulativePnLStatisticChart[keyi] = cumulativeValue;
                            dataForCumulativeVolumeStatisticChart[keyi] = 0d;
                            dataForCumulativeTradeMessageStatisticChart[keyi] = String.Empty;
                        }
                        else
                        {
                            cumulativeValue = dataForCumulativePnLStatisticChart[keyi];
                        }

                        switch (scaleType)
                        {
                            case YAxeScaleType.HOUR:
                                periodTime = periodTime.AddHours(1d);
                                break;
                            case YAxeScaleType.DAY:
                                periodTime = periodTime.AddDays(1d);
                                break;
                            case YAxeScaleType.MONTH:
                                periodTime = periodTime.AddMonths(1);
                                break;
                        }
                    }

                    // Second pass: emit the buckets in time order with x positions 1, 2, 3 and so
                    // on and a formatted label per period; every key is found because the first
                    // pass created all of them.
                    var displayTime = minTradeTimeOfReport;
                    while (displayTime <= maxTradeTimeOfReport)
                    {
                        var key = displayTime.ToShortDateString();
                        if (scaleType == YAxeScaleType.HOUR)
                        {
                            key = new DateTime(displayTime.Year, displayTime.Month, displayTime.Day, displayTime.Hour, 0, 0).ToString();
                        }
                        else if (scaleType == YAxeScaleType.MONTH)
                        {
                            key = new DateTime(displayTime.Year, displayTime.Month, 1, displayTime.Hour, 0, 0).ToString();
                        }

                        xdataCumulativePnL.Add(ticks);
                        cumulativePnLData.Add(dataForCumulativePnLStatisticChart[key]);
                        volumeCumulativePnLData.Add(dataForCumulativeVolumeStatisticChart[key]);
                        tradeMessageList_cumulativePnL.Add(dataForCumulativeTradeMessageStatisticChart[key]);

                        ticks++;

                        switch (scaleType)
                        {
                            case YAxeScaleType.HOUR:
                                strXDataCumulativePnL.Add(displayTime.ToString("HH:mm dd.MM.yyyy"));
                                displayTime = displayTime.AddHours(1d);
                                break;
                            case YAxeScaleType.DAY:
                                strXDataCumulativePnL.Add(displayTime.ToString("dd.MM.yyyy"));
                                displayTime = displayTime.AddDays(1d);
                                break;
                            case YAxeScaleType.MONTH:
                                strXDataCumulativePnL.Add(displayTime.ToString("MM.yyyy"));
                                displayTime = displayTime.AddMonths(1);
                                break;
                        }
                    }

                    // For period scales the time-label series reuses the period labels, since a
                    // bucket has no single trade time.
                    tradeTimeCumulativePnLData.AddRange(strXDataCumulativePnL);
                }
            }

            // The leading point at x 0 with label "0" holds the starting balance, or 0 with
            // showTradesLabel, so the curve starts at its origin; all six lists get an entry here
            // so they stay the same length.
            if (xdataCumulativePnL.Count > 0)
            {
                xdataCumulativePnL.Insert(0, 0d);
                strXDataCumulativePnL.Insert(0, "0");
                cumulativePnLData.Insert(0, balance);
                volumeCumulativePnLData.Insert(0, 0d);
                tradeTimeCumulativePnLData.Insert(0, String.Empty);
                tradeMessageList_cumulativePnL.Insert(0, String.Empty);
            }

            // Resulting order: x axis with number labels, Balance, Volume, x axis with time
            // labels, x axis with trade messages. The in-place update in the fill method copies by
            // position, so this order has to stay fixed.
            var newlyData1 = new AxisSeries();
            newlyData1.Values.AddRange(xdataCumulativePnL);
            newlyData1.Labels.AddRange(strXDataCumulativePnL);

            var cumulativePnLDataForDisplay = new List<ChartDataPoint>()
            {
                newlyData1,
                new ChartDataPoint(Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Balance"), AppContext2.Instance.ThemeColors.Colors.Chart_SolidPriceColor, cumulativePnLData),
                new ChartDataPoint(Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Volume"), AppContext2.Instance.ThemeColors.Colors.Chart_VolumeFixedColor, volumeCumulativePnLData)
            };

            var newlyData2 = new AxisSeries();
            newlyData2.Values.AddRange(xdataCumulativePnL);
            newlyData2.Labels.AddRange(tradeTimeCumulativePnLData);
            cumulativePnLDataForDisplay.Add(newlyData2);

            var newlyData3 = new AxisSeries();
            newlyData3.Values.AddRange(xdataCumulativePnL);
            newlyData3.Labels.AddRange(tradeMessageList_cumulativePnL);
            cumulativePnLDataForDisplay.Add(newlyData3);

            return cumulativePnLDataForDisplay;
        }

        /// <summary>
        /// Spreads the points over the chart width: the main window's client width divided by the
        /// source's Count, e.g. 600 pixels over 5 gives 120. An empty source is skipped, so the
        /// division never sees zero.
        /// </summary>
        private void _updateCumulativePnLValuesDistance()
        {
            if (totalChart != null && ((IChartDataSource)totalChartSource).Count != 0)
            {
                totalChart.BarIndex = totalChart.MainWindow.ClientRectangle.Width / ((IChartDataSource)totalChartSource).Count;
            }
        }

        /// <summary>
        /// Uses the provider's first account for formatting when there is one; otherwise the value
        /// is formatted with the two-decimal symbolFormat.
        /// </summary>
        private string _GetTradeMessage(StatisticItem st, double volume)
        {
            return _GetTradeMessage(accounts?.Count > 0 ? accounts[0] : null, st, volume, symbolFormat);
        }

        /// <summary>
        /// Builds "&lt;translated operation&gt;: &lt;profit plus commission&gt;" and, when the
        /// entry's own volume is nonzero, ", &lt;volume&gt;" with " lots" appended in lot mode,
        /// e.g. "&lt;operation&gt;: 12.50, 2 lots". The zero test reads st.volume, while the number
        /// shown is the volume passed in, which may already be converted to units.
        /// </summary>
        internal static string _GetTradeMessage(Account account, StatisticItem st, double volume, string dataFormat)
        {
            var profitNoCommissionValue = st.profit + st.commission;
            var profitNoCommission = account?.formatTruncatePrice(profitNoCommissionValue) ?? profitNoCommissionValue.ToString(dataFormat);

            return Localization2.Translate(st.operationType) + ": " +
                       profitNoCommission +
                       (st.volume == 0d ? "" : (", " + volume.ToString() + (Charting.AppContext.Instance.GetSettings().IsQuantityInLots ? " lots" : "")));
        }

        /// <summary>
        /// Refreshes the aggregate chart before the cumulative one; both read the same provider and
        /// shared filter state, and nothing happens when the provider has no Item.
        /// </summary>
        private void _FillPnLHistory_MainData(bool fullRefresh = true)
        {
            var performanceItems = dataProvider.Item;
            if (performanceItems == null)
            {
                return;
            }

            _FillPnLHistory_AggregatePnLChart(fullRefresh);
            _FillPnLHistory_CumulatibePnLChart(fullRefresh);
        }

        /// <summary>
        /// Rebuilds the drawdown chart. _getDataForDrawdowns also stores fresh statistics in
        /// dataProvider.samples, so it must run before the samples are read below. Samples 0 and 1
        /// go to UpdateDrawDownPoints together with selectedInstrumentNames, which the statistics
        /// method fills with the x positions of the deepest drawdown; samples 2 and 3 go to
        /// UpdateDrawDownValue.
        /// </summary>
        private void _FillPnLHistory_Drawdowns(bool fullRefresh = true)
        {
            if (valueChart != null)
            {
                var drawdownsDataForDisplay = _getDataForDrawdowns();
                // Same replace-or-copy rule as the cumulative chart: the new list must hold at
                // least as many series as the source, in the same order.
                if (fullRefresh || ((ISeriesHolder)valueChartSource).GetSeries().Count == 0)
                {
                    ((ISeriesHolder)valueChartSource).GetSeries().Clear();
                    ((ISeriesHolder)valueChartSource).GetSeries().AddRange(drawdownsDataForDisplay);
                }
                else
                {
                    for (int i = 0; i < ((ISeriesHolder)valueChartSource).GetSeries().Count; i++)
                    {
                        var valuesToDisplay = ((ISeriesHolder)valueChartSource).GetSeries()[i];
                        var item = drawdownsDataForDisplay[i];

                        valuesToDisplay.CopyDataFrom(item);
                    }
                }

                if (dataProvider.samples != null)
                {
                    valueChart.UpdateDrawDownPoints(selectedInstrumentNames, dataProvider.samples[0], dataProvider.samples[1]);
                    valueChart.UpdateDrawDownValue(dataProvider.samples[2], dataProvider.samples[3]);
                }

                // BarIndex is set only when the chart reports HasCorrectData, as the main window's
                // width divided by the source's Count.
                if (valueChart.HasCorrectData)
                {
                    valueChart.BarIndex = valueChart.MainWindow.ClientRectangle.Width / ((IChartDataSource)valueChartSource).Count;
                }

                valueChart.BottomScaleText = Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Trades");
                valueChart.LeftScaleText = Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Value");

                valueChart.RenderTimer.NeedRedraw = true;
                valueChart.RenderTimer.AfterRefresh = () =>
                {
                    valueChart.RenderTimer.NeedRedraw = true;
                };
            }
        }

        /// <summary>
        /// Builds the drawdown series. The running balance and its peak include every
        /// StatisticItem, contributions and entries removed by the profit filter among them, but
        /// only entries passing the profit filter become points. Drawdown is the distance below the
        /// highest balance so far: start 1000, +100 gives peak 1100 and drawdown 0, -50 gives 50,
        /// -30 gives 80, and +100 reaches 1120, a new peak with drawdown 0.
        /// </summary>
        private List<ChartDataPoint> _getDataForDrawdowns()
        {
            var xdataDrawdowns = new List<double>();
            var strXDataDrawdowns = new List<string>();
            var balanceData = new List<double>();
            var drawdownsData = new List<double>();
            var volumeData = new List<double>();
            var tradeTimeData = new List<string>();

            var performanceItems = dataProvider.Item;
            var report = performanceItems.Report;
            // Item is non-null here because UpdateData3 returns before any fill when it is null;
            // without a report history the result is an empty list and the samples are not
            // recomputed.
            if (report?.ReportHistory == null)
            {
                return new List<ChartDataPoint>();
            }

            List<StatisticItem> tradeEntryReportHistory = new List<StatisticItem>();
            for (int i = 0; i < report.ReportHistory.Count; i++)
            {
                if (report.ReportHistory[i] is StatisticItem)
                {
                    tradeEntryReportHistory.Add((StatisticItem)report.ReportHistory[i]);
                }
            }

            int itemNo = 1;
            // Starting balance: StartPrice for a backtest context, otherwise the report's
            // InitialBalance; this method has no showTradesLabel reset, so drawdowns are measured
            // on the balance.
            double balance = performanceItems is BacktestContext ? (performanceItems as BacktestContext).StartPrice : report.InitialBalance;
            double currentBalance = balance;
            double currentDrawdown = 0d;
            double maxEquity = balance;

            for (int i = 0; i < tradeEntryReportHistory.Count; i++)
            {
                var statItem = tradeEntryReportHistory[i];

                currentBalance += statItem.profit + statItem.commission;

                // A balance equal to the previous peak is not a new peak but still gives drawdown
                // 0 through the subtraction.
                if (currentBalance > maxEquity)
                {
                    maxEquity = currentBalance;
                    currentDrawdown = 0d;
                }
                else
                {
                    currentDrawdown = maxEquity - currentBalance;
                }

                double currVol = 0d;

                // Same Profitable/Losing rule as the cumulative chart, and volume is converted to
                // units with LotSize when not in lot mode.
                if (!(tradeFilterMode == TradeFilterMode.Profitable && statItem.profit <= 0d) && !(tradeFilterMode == TradeFilterMode.Losing && statItem.profit >= 0d))
                {
                    currVol = statItem.volume;

                    var instrument = UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(statItem.tradableId, statItem.routeId);
                    if (!Charting.AppContext.Instance.GetSettings().IsQuantityInLots
                        && instrument != null)
                    {
                        currVol *= instrument.LotSize;
                    }

                    xdataDrawdowns.Add(itemNo);
                    strXDataDrawdowns.Add(itemNo.ToString());
                    drawdownsData.Add(currentDrawdown);
                    balanceData.Add(currentBalance);
                    volumeData.Add(currVol);
                    tradeTimeData.Add(Charting.AppContext.Instance.GetSettings().ToLocalTime(statItem.createdTime, UserSession.Current.DCache).ToString());

                    itemNo = itemNo + 1;
                }
            }

            // The leading point 0 holds the starting balance and drawdown 0. After this insert the
            // x values are 0, 1, 2 and so on, equal to their list positions, which
            // CalculateDrawdownStats relies on when it uses an x value as an index into the
            // balance list.
            if (xdataDrawdowns.Count > 0)
            {
                xdataDrawdowns.Insert(0, 0d);
                strXDataDrawdowns.Insert(0, "0");
                balanceData.Insert(0, balance);
                drawdownsData.Insert(0, 0d);
                volumeData.Insert(0, 0d);
                tradeTimeData.Insert(0, string.Empty);
            }

            // Statistics are computed from the filtered points, leading point included, and stored
            // on the provider for _FillPnLHistory_Drawdowns to read.
            dataProvider.samples = CalculateDrawdownStats(drawdownsData, balanceData, xdataDrawdowns);

            var newlyData1 = new AxisSeries();
            newlyData1.Values.AddRange(xdataDrawdowns);
            newlyData1.Labels.AddRange(strXDataDrawdowns);

            // Order: x axis with number labels, Downs, Volume, x axis with time labels; the
            // in-place copy relies on this order.
            var drawdownsDataForDisplay = new List<ChartDataPoint>()
            {
                newlyData1,
                new ChartDataPoint(Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Downs"), AppContext2.Instance.ThemeColors.Colors.Chart_SolidPriceColor, drawdownsData),
                new ChartDataPoint(Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Volume"), AppContext2.Instance.ThemeColors.Colors.Chart_VolumeFixedColor, volumeData)
            };

            var newlyData2 = new AxisSeries();
            newlyData2.Values.AddRange(xdataDrawdowns);
            newlyData2.Labels.AddRange(tradeTimeData);
            drawdownsDataForDisplay.Add(newlyData2);

            return drawdownsDataForDisplay;
        }

        /// <summary>
        /// Returns five values: [0] the deepest drawdown in the list, [1] that drawdown as a
        /// percent of the peak it fell from, [2] the average depth of drawdown episodes, [3] the
        /// average of each episode's depth relative to its peak, in percent, and [4] how far the
        /// last balance is below the first, or 0. An episode runs from a nonzero drawdown until the
        /// next zero, or to the end of the list. A null drawdown list or empty x list gives five
        /// zeros.
        /// </summary>
        public double[] CalculateDrawdownStats(List<double> drawnsData, List<double> balanceData, List<double> xdata)
        {
            if (drawnsData == null || xdata.Count == 0)
            {
                return new double[5];
            }

            double maxDrawn = 0d;
            int downsCount = 0;
            double drawnsSum = 0d;

            var topIndexes = new List<double>();
            double grossResult = 0d;
            double balanceForMaxDrawn = 0d;

            var drawnsList = new List<double>();
            var drawnDowns = new List<double>();

            for (int i = 0; i < drawnsData.Count; i++)
            {
                double currentDrawned = drawnsData[i];

                // maxDrawn is the depth of the current episode and is reset to 0 when the episode
                // ends. topIndexes collects the x positions reaching that depth; it also collects
                // positions while the drawdown is 0, since 0 equals the reset maximum.
                if (currentDrawned > maxDrawn)
                {
                    maxDrawn = currentDrawned;
                    topIndexes.Clear();
                }

                if (currentDrawned == maxDrawn)
                {
                    topIndexes.Add(xdata[i]);
                }

                // grossResult is the deepest drawdown across all episodes and is never reset;
                // drawnsList holds every x position at that depth, and balanceForMaxDrawn keeps
                // the balance at the last of them.
                if (currentDrawned > grossResult)
                {
                    grossResult = currentDrawned;
                    drawnsList.Clear();
                }

                if (currentDrawned == grossResult)
                {
                    drawnsList.Add(xdata[i]);

                    balanceForMaxDrawn = balanceData[i];
                }

                // An episode closes when the drawdown returns to 0 after a nonzero value. Its
                // relative depth is depth / (depth + balance at its deepest point), i.e. depth
                // over the peak it fell from: with peak 1100 and deepest balance 1020, 80 / 1100
                // is about 0.0727. The x value from topIndexes serves as the list index, which
                // matches because x values equal positions.
                if (i > 0 && drawnsData[i - 1] != 0d && drawnsData[i] == 0d)
                {
                    drawnsSum += maxDrawn;
                    drawnDowns.Add(maxDrawn / (maxDrawn + balanceData[(int)topIndexes.Last()]));
                    downsCount++;
                    maxDrawn = 0d;
                }

                // A drawdown still open at the last point is closed here with its current depth,
                // so an unfinished decline counts in the averages.
                if (i == drawnsData.Count - 1 && drawnsData[i] != 0d)
                {
                    drawnsSum += maxDrawn;
                    drawnDowns.Add(maxDrawn / (maxDrawn + balanceData[(int)topIndexes.Last()]));
                    downsCount++;
                    maxDrawn = 0d;
                }
            }

            // Adding the deepest drawdown back to the balance at that point gives the peak it fell
            // from; e.g. 80 + 1020 = 1100, so res[1] is 80 * 100 / 1100, about 7.27. A peak of 0
            // or below reports 100.
            double peakEquity = grossResult + balanceForMaxDrawn;

            // The x positions of the deepest drawdown are kept in this field for the drawdown
            // chart call in _FillPnLHistory_Drawdowns.
            selectedInstrumentNames = drawnsList.ToArray();

            var res = new double[] {
                grossResult,
                peakEquity > 0d ? grossResult * 100d / peakEquity : 100d,
                drawnsSum / downsCount,
                drawnDowns.Sum() * 100d / drawnDowns.Count,
                0d
            };

            // res[4] is first balance minus last, kept only when the balance ended lower: 1000
            // down to 950 gives 50, while 1000 up to 1120 gives 0.
            double balanceDiff = balanceData[0] - balanceData[balanceData.Count - 1];
            if (balanceDiff < 0d)
            {
                balanceDiff = 0d;
            }
            res[4] = balanceDiff;

            return res;
        }

        /// <summary>
        /// Rebuilds the aggregate chart from _getDataForAggregatePnL with the same replace-or-copy
        /// rule and discarded exceptions as the cumulative chart. Only the HOUR, DAY and MONTH
        /// scales set a bottom axis title; TRADES keeps the previous one.
        /// </summary>
        private void _FillPnLHistory_AggregatePnLChart(bool fullRefresh = true)
        {
            if (dataProvider?.Item == null)
            {
                return;
            }

            try
            {
                if (periodChart != null)
                {
                    var aggregatePnLDataForDisplay = _getDataForAggregatePnL();
                    if (fullRefresh || ((ISeriesHolder)periodChartSource).GetSeries().Count == 0)
                    {
                        ((ISeriesHolder)periodChartSource).GetSeries().Clear();
                        ((ISeriesHolder)periodChartSource).GetSeries().AddRange(aggregatePnLDataForDisplay);
                    }
                    else
                    {
                        for (int i = 0; i < ((ISeriesHolder)periodChartSource).GetSeries().Count; i++)
                        {
                            var valuesToDisplay = ((ISeriesHolder)periodChartSource).GetSeries()[i];
                            var item = aggregatePnLDataForDisplay[i];

                            valuesToDisplay.CopyDataFrom(item);
                        }
                    }

                    switch (scaleType)
                    {
                        case YAxeScaleType.HOUR:
                            periodChart.BottomAxisTitle = Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Hours");
                            break;
                        case YAxeScaleType.DAY:
                            periodChart.BottomAxisTitle = Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Days");
                            break;
                        case YAxeScaleType.MONTH:
                            periodChart.BottomAxisTitle = Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Months");
                            break;
                        default:
                            break;
                    }

                    periodChart.LeftAxisTitle = Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.PnL");

                    periodChart.RenderTimer.NeedRedraw = true;
                    periodChart.RenderTimer.AfterRefresh = () =>
                    {
                        periodChart.RenderTimer.NeedRedraw = true;
                    };
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sums gross profit, and net profit plus commission, per hour of day, day of week or month
        /// of year across the whole report, so trades from different dates in the same slot add
        /// together. Contributions in are always skipped, and the side and profit filters work as
        /// in the cumulative chart, except that here the side filter applies to every remaining
        /// entry. Each sum is split into a positive and a negative series, each with its own color.
        /// </summary>
        private List<ChartDataPoint> _getDataForAggregatePnL()
        {
            var report = dataProvider.Item.Report;

            List<StatisticItem> tradeEntryReportHistory = new List<StatisticItem>();
            if (report?.ReportHistory == null)
            {
                return new List<ChartDataPoint>();
            }

            for (int i = 0; i < report.ReportHistory.Count; i++)
            {
                if (report.ReportHistory[i] is StatisticItem)
                {
                    tradeEntryReportHistory.Add((StatisticItem)report.ReportHistory[i]);
                }
            }

            if (tradeEntryReportHistory.Count > 0)
            {
                var periodsData = new SortedDictionary<int, List<StatisticItem>>();
                var dsf = UserSession.Current.DCache;
                var tg = Charting.AppContext.Instance.GetSettings();

                int statItemSide = -1;
                switch (rowType)
                {
                    case StatisticRowType.Buy:
                        statItemSide = 10000;
                        break;
                    case StatisticRowType.Sell:
                        statItemSide = 10001;
                        break;
                    default:
                        break;
                }

                for (int i = 0; i < tradeEntryReportHistory.Count; i++)
                {
                    var statItem = tradeEntryReportHistory[i];

                    if (statItem.type == CONTRIBUTION_TYPE.CONTRIBUTION_IN)
                        continue;

                    if (statItemSide != -1 && statItem.side == statItemSide)
                    {
                        continue;
                    }

                    if (tradeFilterMode == TradeFilterMode.Profitable && statItem.profit <= 0d)
                    {
                        continue;
                    }

                    if (tradeFilterMode == TradeFilterMode.Losing && statItem.profit >= 0d)
                    {
                        continue;
                    }

                    // Keys start at 0: 0 to 23 for hours, DayOfWeek 0 (Sunday) to 6 for days, and
                    // month minus 1, 0 to 11, for months. A scale without a case leaves -1, which
                    // the loops below never read.
                    int currentTradeKey = -1;
                    switch (scaleType)
                    {
                        case YAxeScaleType.TRADES:
                        // TRADES uses the hourly grouping. The key is Hour - 1, and midnight
                        // takes the last key, 23.
                        case YAxeScaleType.HOUR:
                            currentTradeKey = (tg.ToLocalTime(statItem.createdTime, dsf).Hour + 23) % 24;
                            break;
                        case YAxeScaleType.DAY:
                            currentTradeKey = (int)tg.ToLocalTime(statItem.createdTime, dsf).DayOfWeek;
                            break;
                        case YAxeScaleType.MONTH:
                            currentTradeKey = tg.ToLocalTime(statItem.createdTime, dsf).Month - 1;
                            break;
                        default:
                            break;
                    }

                    if (!periodsData.ContainsKey(currentTradeKey))
                    {
                        periodsData[currentTradeKey] = new List<StatisticItem>();
                    }

                    periodsData[currentTradeKey].Add(statItem);
                }

                // periodsDivision is the number of slots on the x axis, 24, 7 or 12; any other
                // scale leaves 0, which gives empty series.
                int periodsDivision = 0;

                switch (scaleType)
                {
                    case YAxeScaleType.TRADES:
                    case YAxeScaleType.HOUR:
                        periodsDivision = 24;
                        break;
                    case YAxeScaleType.DAY:
                        periodsDivision = 7;
                        break;
                    case YAxeScaleType.MONTH:
                        periodsDivision = 12;
                        break;
                    default:
                        break;
                }

                // Empty slots get empty lists only when some entry was grouped; otherwise the
                // ContainsKey check in the next loop supplies zeros, so the result has
                // periodsDivision points either way.
                for (int i = 0; i < periodsDivision && periodsData.Count > 0; i++)
                {
                    if (!periodsData.ContainsKey(i))
                    {
                        periodsData[i] = new List<StatisticItem>();
                    }
                }

                var xdataPeriods = new List<double>();
                var grossData = new List<double>();
                var netData = new List<double>();

                // Example: two trades at 14:30 local time with profit 40 and -10 and commission -2
                // each fall in key 13 and give gross 30 and net 26.
                for (int i = 0; i < periodsDivision; i++)
                {
                    xdataPeriods.Add(i);

                    if (!periodsData.ContainsKey(i))
                    {
                        grossData.Add(0d);
                        netData.Add(0d);
                    }
                    else
                    {
                        var items = periodsData[i];

                        double grossValue = 0d;
                        double netValue = 0d;

                        if (items != null)
                        {
                            for (int j = 0; j < items.Count; j++)
                            {
                                grossValue += items[j].profit;
                                netValue += items[j].profit + items[j].commission;
                            }
                        }

                        grossData.Add(grossValue);
                        netData.Add(netValue);
                    }
                }

                var grossNegativeData = new List<double>();
                var netNegativeData = new List<double>();

                // A negative sum moves to the negative series and leaves 0 in the positive one,
                // e.g. net -12 becomes positive 0 and negative -12, so each slot has a nonzero
                // value in at most one series of each pair.
                for (int i = 0; i < grossData.Count && i < netData.Count; i++)
                {
                    grossNegativeData.Add(0d);
                    netNegativeData.Add(0d);

                    if (grossData[i] < 0d)
                    {
                        grossNegativeData[i] = grossData[i];
                        grossData[i] = 0d;
                    }

                    if (netData[i] < 0d)
                    {
                        netNegativeData[i] = netData[i];
                        netData[i] = 0d;
                    }
                }

                var axisData = new AxisSeries();
                axisData.Values.AddRange(xdataPeriods);

                for (int i = 0; i < periodsDivision; i++)
                {
                    switch (scaleType)
                    {
                        case YAxeScaleType.TRADES:
                        case YAxeScaleType.HOUR:
                            // Hour labels are shifted by one to match the Hour - 1 key. For
                            // example, key 0 holds trades from 01:00 and is labelled "1", and key
                            // 23 holds those from midnight and is labelled "24".
                            axisData.Labels.Add((i + 1).ToString());
                            break;
                        case YAxeScaleType.DAY:
                            // Day labels are translation keys built from the DayOfWeek name, e.g.
                            // key 0 becomes "general.Sunday"; month labels use "general.month."
                            // plus the month number, so key 0 becomes "general.month.1".
                            axisData.Labels.Add(Localization2.Translate("general." + ((DayOfWeek)i).ToString()));
                            break;
                        case YAxeScaleType.MONTH:
                            axisData.Labels.Add(Localization2.Translate("general.month." + (i + 1).ToString()));
                            break;
                        default:
                            break;
                    }
                }

                // Order: x axis, Gross positive, Net positive, Gross negative, Net negative; the
                // negative series reuse the positive captions and differ only in color.
                return new List<ChartDataPoint>()
                {
                    axisData,
                    new ChartDataPoint(Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Gross"), AppContext2.Instance.ThemeColors.Colors.AccountPerformance_AgregatePlChartGrossPositive, grossData),
                    new ChartDataPoint(Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Net"), AppContext2.Instance.ThemeColors.Colors.AccountPerformance_AgregatePlChartNetPositive, netData),
                    new ChartDataPoint(Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Gross"), AppContext2.Instance.ThemeColors.Colors.AccountPerformance_AgregatePlChartGrossNegative, grossNegativeData),
                    new ChartDataPoint(Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Net"), AppContext2.Instance.ThemeColors.Colors.AccountPerformance_AgregatePlChartNetNegative, netNegativeData)
                };
            }

            // A history with no StatisticItem entries gives an empty list, which clears the chart
            // on a full refresh.
            return new List<ChartDataPoint>();
        }

        /// <summary>
        /// Index -1 from the instrument chart is ignored, leaving the current P/L line as it is.
        /// </summary>
        private void chart_scaleType_Changed(int i)
        {
            if (i == -1)
            {
                return;
            }

            _FillPnLHistory_TradesPopulation(i, true);
        }

        /// <summary>
        /// Rebuilds the P/L line for the instrument at index i of the count source. An index
        /// outside the source leaves the name null, and the data method then returns series with no
        /// points, so the line is cleared. Axis titles and BringToFront run later through
        /// BeginInvoke on the chart, after the series are in place.
        /// </summary>
        private void _FillPnLHistory_TradesPopulation(int i, bool fullRefresh = true)
        {
            string text = null;
            var instrumentData = instrumentChartData;
            if (instrumentData != null && i >= 0 && ((IChartDataSource)instrumentData).Length > i)
            {
                text = ((ISeriesHolder)instrumentData).GetName(i);
            }

            if (instrumentChart != null)
            {
                var tradePopulationDataForDisplay = _getDataForTradesPopulation(text);
                if (fullRefresh || ((ISeriesHolder)instrumentChartSource).GetSeries().Count == 0)
                {
                    ((ISeriesHolder)instrumentChartSource).GetSeries().Clear();
                    ((ISeriesHolder)instrumentChartSource).GetSeries().AddRange(tradePopulationDataForDisplay);
                }
                else
                {
                    for (int j = 0; j < ((ISeriesHolder)instrumentChartSource).GetSeries().Count; j++)
                    {
                        var valuesToDisplay = ((ISeriesHolder)instrumentChartSource).GetSeries()[j];
                        var item = tradePopulationDataForDisplay[j];

                        valuesToDisplay.CopyDataFrom(item);
                    }
                }

                instrumentChart.RenderTimer.NeedRedraw = true;
                instrumentChart.BeginInvoke(new Action(() =>
                {
                    instrumentChart.BottomAxisTitle = Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Trades");
                    instrumentChart.LeftAxisTitle = Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.PnL");
                    instrumentChart.BringToFront();
                }));
                instrumentChart.RenderTimer.AfterRefresh = () =>
                {
                    instrumentChart.RenderTimer.NeedRedraw = true;
                };
            }
        }

        /// <summary>
        /// Builds a running P/L from 0 over the report's TradesReportHistory for one instrument
        /// name. A trade matches when its symbol equals the name, when the base part from
        /// SplitSymbol equals it, which is how short slice labels from _getInstrumentCounts are
        /// matched, or when the name is the translated Other caption and the symbol is one of the
        /// instruments merged into Other. A null or empty name matches nothing.
        /// </summary>
        private List<InstrumentDataPoint> _getDataForTradesPopulation(string instrumentName)
        {
            var xdataTradesPopulation = new List<double>();
            var strXDataTradesPopulation = new List<string>();
            var cumulativePnLData = new List<double>();
            var volumeCumulativePnLData = new List<double>();
            var tradeTimeCumulativePnLData = new List<string>();

            var report = dataProvider.Item.Report;
            if (report == null)
            {
                return new List<InstrumentDataPoint>();
            }

            List<StatisticItem> tradesReportHistory = new List<StatisticItem>();
            for (int i = 0; i < report.TradesReportHistory.Count; i++)
            {
                if (report.TradesReportHistory[i] is StatisticItem)
                {
                    tradesReportHistory.Add((StatisticItem)report.TradesReportHistory[i]);
                }
            }

            int itemNo = 1;
            double cumulativeValue = 0d;
            string instrumentBase = null;
            string instrumentQuoted = null;

            for (int i = 0; i < tradesReportHistory.Count; i++)
            {
                if (tradesReportHistory[i].type == CONTRIBUTION_TYPE.CONTRIBUTION_IN)
                    continue;

                if (tradesReportHistory[i].type == CONTRIBUTION_TYPE.CONTRIBUTION_OUT && tradesReportHistory[i].commission == 0d)
                {
                    continue;
                }

                double currVol = 0d;

                // The symbol is the entry's tradableId, falling back to the cached instrument's
                // display name when tradableId is empty; entries with neither are skipped, as in
                // the count method, so names here line up with the slices.
                string tradeMessageSymbol = tradesReportHistory[i].tradableId;
                if (String.IsNullOrEmpty(tradeMessageSymbol))
                {
                    tradeMessageSymbol = UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(tradesReportHistory[i].tradableId, tradesReportHistory[i].routeId)?.DisplayName;
                }

                if (!String.IsNullOrEmpty(tradeMessageSymbol))
                {
                    // instrumentBase and instrumentQuoted are declared outside the loop and passed
                    // by ref, so they are reused for every symbol.
                    CachedInstrument.SplitSymbol(tradeMessageSymbol, ref instrumentBase, ref instrumentQuoted);

                    if (!String.IsNullOrEmpty(instrumentName))
                    {
                        if ((tradeMessageSymbol == instrumentName) ||
                            (instrumentBase == instrumentName) ||
                            (instrumentName == Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Other") && instrumentChartData.OtherInstruments.Any(item => string.Equals(item.Key, tradeMessageSymbol))))
                        {
                            cumulativeValue += tradesReportHistory[i].profit + tradesReportHistory[i].commission;
                            // Contributions out that reach this point, which carry a nonzero
                            // commission, add to the P/L but contribute volume 0.
                            currVol = (tradesReportHistory[i].type != CONTRIBUTION_TYPE.CONTRIBUTION_OUT) ? tradesReportHistory[i].volume : 0d;

                            xdataTradesPopulation.Add(itemNo);
                            strXDataTradesPopulation.Add(itemNo.ToString());
                            cumulativePnLData.Add(cumulativeValue);
                            volumeCumulativePnLData.Add(currVol);
                            tradeTimeCumulativePnLData.Add(Charting.AppContext.Instance.GetSettings().ToLocalTime(tradesReportHistory[i].createdTime, UserSession.Current.DCache).ToString());
                            itemNo++;
                        }
                    }
                }
            }

            // As in the other charts, a leading point 0 with value 0 starts the line at the origin
            // whenever any trade matched.
            if (xdataTradesPopulation.Count > 0)
            {
                xdataTradesPopulation.Insert(0, 0d);
                strXDataTradesPopulation.Insert(0, "0");
                cumulativePnLData.Insert(0, 0d);
                volumeCumulativePnLData.Insert(0, 0d);
                tradeTimeCumulativePnLData.Insert(0, string.Empty);
            }

            var gd = new InstrumentAxisSeries();
            gd.Values.AddRange(xdataTradesPopulation);
            gd.Labels.AddRange(strXDataTradesPopulation);

            // Order: x axis with number labels, Balance, Volume, x axis with time labels.
            var tradesPopulationDataForDisplay = new List<InstrumentDataPoint>() {
                gd,
                new InstrumentDataPoint(Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Balance"), AppContext2.Instance.ThemeColors.Colors.Chart_SolidPriceColor, cumulativePnLData),
                new InstrumentDataPoint(Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Volume"), AppContext2.Instance.ThemeColors.Colors.Chart_VolumeFixedColor, volumeCumulativePnLData)
            };

            var timeData = new InstrumentAxisSeries();
            timeData.Values.AddRange(xdataTradesPopulation);
            timeData.Labels.AddRange(tradeTimeCumulativePnLData);
            tradesPopulationDataForDisplay.Add(timeData);

            return tradesPopulationDataForDisplay;
        }

        /// <summary>
        /// Rebuilds the instrument counts and then the P/L line for the first slice.
        /// OtherInstruments is emptied first because _getInstrumentCounts appends the merged names
        /// to it; without this, names from earlier data would stay in the Other match. Exceptions
        /// here are logged instead of being thrown.
        /// </summary>
        private void _FillPnLHistory_Trades(bool fullRefresh = true)
        {
            try
            {
                if (instrumentChart != null)
                {
                    // The list is created on first use and cleared on later calls.
                    if (instrumentChartData.OtherInstruments == null)
                    {
                        instrumentChartData.OtherInstruments = new List<KeyValuePair<string, int>>();
                    }
                    else
                    {
                        instrumentChartData.OtherInstruments.Clear();
                    }

                    var tradesPopulationDataForDisplay_0 = _getDataForTradesPopulationTrades();
                    if (fullRefresh || ((ISeriesHolder)instrumentChartData).GetSeries().Count == 0)
                    {
                        ((ISeriesHolder)instrumentChartData).GetSeries().Clear();
                        ((ISeriesHolder)instrumentChartData).GetSeries().AddRange(tradesPopulationDataForDisplay_0);
                    }
                    else
                    {
                        for (int j = 0; j < ((ISeriesHolder)instrumentChartData).GetSeries().Count; j++)
                        {
                            var valuesToDisplay = ((ISeriesHolder)instrumentChartData).GetSeries()[j];
                            var item = tradesPopulationDataForDisplay_0[j];

                            valuesToDisplay.CopyDataFrom(item);
                        }
                    }
                }

                // Index 0 is the slice with the most trades, because the counts are sorted highest
                // first.
                _FillPnLHistory_TradesPopulation(0, true);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Turns each name/count pair into a series named after the instrument with its count as
        /// value, keeping the count order.
        /// </summary>
        private List<ChartDataPoint> _getDataForTradesPopulationTrades()
        {
            var tradesPopulationDataForDisplay = new List<ChartDataPoint>();

            foreach (var instrumentCount in _getInstrumentCounts())
            {
                double count = instrumentCount.Value;
                string name = instrumentCount.Key;
                tradesPopulationDataForDisplay.Add(new ChartDataPoint(name, count));
            }

            return tradesPopulationDataForDisplay;
        }

        /// <summary>
        /// Counts trades per symbol in TradesReportHistory, skipping contributions in,
        /// contributions out without commission and entries with no symbol. Returns null without a
        /// provider and an empty list without an Item or report. The result is sorted by count,
        /// highest first; with more than seven symbols the first six are kept and the rest merge
        /// into one Other entry whose members are recorded in instrumentChartData.OtherInstruments.
        /// </summary>
        private List<KeyValuePair<string, int>> _getInstrumentCounts()
        {
            if (dataProvider == null)
            {
                return null;
            }

            var performanceItems = dataProvider.Item;
            if (performanceItems == null || performanceItems.Report == null)
            {
                return new List<KeyValuePair<string, int>>();
            }

            var symbolStats = new SortedDictionary<string, SymbolStats>();
            var tradesReportHistory = new List<StatisticItem>();

            for (int i = 0; i < performanceItems.Report.TradesReportHistory.Count; i++)
            {
                var statItem = performanceItems.Report.TradesReportHistory[i] as StatisticItem;
                if (statItem != null)
                {
                    tradesReportHistory.Add(statItem);
                }
            }

            for (int i = 0; i < tradesReportHistory.Count; i++)
            {
                var statItem = tradesReportHistory[i];

                if (statItem.type == CONTRIBUTION_TYPE.CONTRIBUTION_IN)
                    continue;

                if (statItem.type == CONTRIBUTION_TYPE.CONTRIBUTION_OUT && statItem.commission == 0d)
                    continue;

                string symbol = statItem.tradableId;
                if (string.IsNullOrEmpty(symbol))
                {
                    symbol = UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(statItem.tradableId, statItem.routeId)?.DisplayName;
                    if (string.IsNullOrEmpty(symbol))
                    {
                        continue;
                    }
                }

                // The first occurrence of a symbol stores the base and quoted parts from
                // SplitSymbol, which decide its label below; later occurrences only raise the
                // count.
                if (!symbolStats.ContainsKey(symbol))
                {
                    string instrumentBase = "";
                    string instrumentQuoted = "";
                    CachedInstrument.SplitSymbol(symbol, ref instrumentBase, ref instrumentQuoted);
                    symbolStats[symbol] = new SymbolStats() { TradeCount = 1, InstrumentKey = instrumentBase, InstrumentDisplay = instrumentQuoted };
                }
                else
                {
                    symbolStats[symbol].TradeCount++;
                }
            }

            var list = symbolStats.ToList();
            // Sorts by trade count, highest first; List.Sort is not stable, so symbols with equal
            // counts may come out in any order.
            list.Sort((el1, el2) => el2.Value.TradeCount.CompareTo(el1.Value.TradeCount));

            // Example: nine symbols give the six largest plus Other, whose count is the sum of the
            // last three; with exactly seven, all are kept. RemoveAt at index 6 shifts the next
            // symbol into that index, so the loop drains everything after the sixth entry.
            if (list.Count > 7)
            {
                int otherCount = 0;
                int otherIndex = 6;
                while (otherIndex < list.Count)
                {
                    otherCount += list[otherIndex].Value.TradeCount;
                    instrumentChartData.OtherInstruments.Add(new KeyValuePair<string, int>(list[otherIndex].Key, list[otherIndex].Value.TradeCount));
                    list.RemoveAt(otherIndex);
                }

                if (otherCount > 0)
                {
                    list.Add(new KeyValuePair<string, SymbolStats>(Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Other"), new SymbolStats() { TradeCount = otherCount }));
                }
            }

            var result = new List<KeyValuePair<string, int>>();
            for (int i = 0; i < list.Count; i++)
            {
                // A slice is labelled with its base part unless that part is null, as for Other,
                // or shared by more than one listed symbol; then the full symbol is used, so two
                // symbols with the same base keep distinct labels.
                if (list[i].Value.InstrumentKey == null || list.Count(x => x.Value.InstrumentKey == list[i].Value.InstrumentKey) > 1)
                {
                    result.Add(new KeyValuePair<string, int>(list[i].Key, list[i].Value.TradeCount));
                }
                else
                {
                    result.Add(new KeyValuePair<string, int>(list[i].Value.InstrumentKey, list[i].Value.TradeCount));
                }
            }

            return result;
        }

        /// <summary>
        /// Called through the session's OnIsAllowedChanged; redraws only when the external-risk
        /// permission really changed.
        /// </summary>
        private void accountData_FunctionsChanged()
        {
            UpdateRiskVisibility(false);
        }

        /// <summary>
        /// Reads whether FUNCTION_EXT_RISK is allowed without a specific account. The
        /// non-short-circuit | evaluates both operands, and the value is stored and the control
        /// redrawn when it differs from the stored one or forceUpdate is set.
        /// </summary>
        public void UpdateRiskVisibility(bool forceUpdate)
        {
            bool riskFlag = UserSession.Current.IsFunctionAllowed("FUNCTION_EXT_RISK", (Account)null);
            if ((allowExternalRisks != riskFlag) | forceUpdate)
            {
                allowExternalRisks = riskFlag;

                redraw_controls(allowExternalRisks);
            }
        }

        /// <summary>
        /// When called off the UI thread, the call is re-posted to the UI thread with BeginInvoke;
        /// Update then repaints any invalidated areas of the control.
        /// </summary>
        private void redraw_controls(Boolean allowExternalRisks)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool>(redraw_controls), new object[] { allowExternalRisks });

                return;
            }

            this.Update();
        }

        /// <summary>
        /// Applies the theme's chart background to the container, then re-themes and re-lays out
        /// each chart that exists.
        /// </summary>
        public void ThemeChanged()
        {
            chartPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Chart_BackgroundColor;

            if (totalChart != null)
            {
                totalChart.ThemeChanged();
                totalChart.LayoutWindowsContainers();
            }
            if (valueChart != null)
            {
                valueChart.ThemeChanged();
                valueChart.LayoutWindowsContainers();
            }
            if (periodChart != null)
            {
                periodChart.ThemeChanged();
                periodChart.LayoutWindowsContainers();
            }
            if (instrumentChart != null)
            {
                instrumentChart.ThemeChanged();
                instrumentChart.LayoutWindowsContainers();
            }
        }

        /// <summary>
        /// Re-translates the chart texts, radio captions and tooltips; titles and axis captions set
        /// by the fill methods are translated again only on the next rebuild.
        /// </summary>
        public void Localize()
        {
            if (totalChart != null)
            {
                totalChart.Localize();
            }
            if (periodChart != null)
            {
                periodChart.Localize();
            }
            if (instrumentChart != null)
            {
                instrumentChart.Localize();
            }

            totalRadioButton.Text = Localization2.Translate("panel.AccountPerformance.Charts.Total");
            longRadioButton.Text = Localization2.Translate("panel.AccountPerformance.Charts.Long");
            shortRadioButton.Text = Localization2.Translate("panel.AccountPerformance.Charts.Short");

            TooltipTypes.ToolTipR.Instance().SetToolTip(chartSelector, Localization2.Translate("panel.AccountPerformance.Charts.ChartSelector.Tooltip"), false, false);

            TooltipTypes.ToolTipR.Instance().SetToolTip(totalRadioButton, Localization2.Translate("panel.AccountPerformance.Charts.Total.Tooltip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(longRadioButton, Localization2.Translate("panel.AccountPerformance.Charts.Long.Tooltip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(shortRadioButton, Localization2.Translate("panel.AccountPerformance.Charts.Short.Tooltip"), false, false);
        }

        /// <summary>
        /// The session handler is removed with a new delegate, which works because delegate
        /// equality compares target and method. The provider passed to UpdateData3 is disposed here
        /// even when disposing is false, so the control owns it and callers must not use it
        /// afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            UserSession.Current.OnIsAllowedChanged -= new RefreshHandler(accountData_FunctionsChanged);

            if (disposing && (disposables != null))
            {
                disposables.Dispose();
            }

            dataProvider?.Dispose();
            dataProvider = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls docked to the same edge are laid out in reverse order of addition, so
        /// chartPanel, added before topPanel, fills the space below it, and the radio buttons,
        /// added Short, Long, Total, appear left to right as Total, Long, Short. Each radio
        /// button's Tag holds the StatisticRowType its handler reads, and Total is checked before
        /// its handler is attached, so construction triggers no refill.
        /// </summary>
        private void InitializeComponent()
        {
            this.topPanel = new Panel();
            this.radioButtonsPanel = new Panel();
            this.chartSelectorPanel = new Panel();
            this.shortRadioButton = new AdvancedRadioButton();
            this.longRadioButton = new AdvancedRadioButton();
            this.totalRadioButton = new AdvancedRadioButton();
            this.chartSelector = new AdvancedComboBox();
            this.chartPanel = new Panel();
            this.topPanel.SuspendLayout();
            this.radioButtonsPanel.SuspendLayout();
            this.chartSelectorPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // topPanel
            // 
            this.topPanel.Controls.Add(this.radioButtonsPanel);
            this.topPanel.Controls.Add(this.chartSelectorPanel);
            this.topPanel.Dock = DockStyle.Top;
            this.topPanel.Location = new System.Drawing.Point(0, 0);
            this.topPanel.Name = "topPanel";
            this.topPanel.Padding = new Padding(8, 0, 0, 1);
            this.topPanel.Size = new System.Drawing.Size(380, 41);
            this.topPanel.TabIndex = 0;
            // 
            // radioButtonsPanel
            // 
            this.radioButtonsPanel.Controls.Add(this.shortRadioButton);
            this.radioButtonsPanel.Controls.Add(this.longRadioButton);
            this.radioButtonsPanel.Controls.Add(this.totalRadioButton);
            this.radioButtonsPanel.Dock = DockStyle.Fill;
            this.radioButtonsPanel.Padding = new Padding(12, 0, 0, 0);
            this.radioButtonsPanel.Name = "radioButtonsPanel";
            this.radioButtonsPanel.TabIndex = 1;
            // 
            // chartSelectorPanel
            // 
            this.chartSelectorPanel.Controls.Add(this.chartSelector);
            this.chartSelectorPanel.Name = "chartSelectorPanel";
            this.chartSelectorPanel.Dock = DockStyle.Left;
            this.chartSelectorPanel.Width = 155;
            // 
            // shortRadioButton
            // 
            this.shortRadioButton.AutoSize = true;
            this.shortRadioButton.Dock = DockStyle.Left;
            this.shortRadioButton.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.shortRadioButton.Name = "shortRadioButton";
            this.shortRadioButton.Size = new System.Drawing.Size(0, 25);
            this.shortRadioButton.TabIndex = 2;
            this.shortRadioButton.TabStop = true;
            this.shortRadioButton.Text = "Short";
            this.shortRadioButton.UseVisualStyleBackColor = true;
            this.shortRadioButton.Tag = StatisticRowType.Sell;
            this.shortRadioButton.TooltipDirection = AdvancedControls.TooltipPlacement.Default;
            this.shortRadioButton.CheckedChanged += new EventHandler(scaleTypeButton_CheckedChanged);
            // 
            // longRadioButton
            // 
            this.longRadioButton.AutoSize = true;
            this.longRadioButton.Padding = new Padding(10, 0, 0, 0);
            this.longRadioButton.Dock = DockStyle.Left;
            this.longRadioButton.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.longRadioButton.Location = new System.Drawing.Point(53, 9);
            this.longRadioButton.Name = "longRadioButton";
            this.longRadioButton.Size = new System.Drawing.Size(0, 25);
            this.longRadioButton.TabIndex = 1;
            this.longRadioButton.TabStop = true;
            this.longRadioButton.Text = "Long";
            this.longRadioButton.UseVisualStyleBackColor = true;
            this.longRadioButton.Tag = StatisticRowType.Buy;
            this.longRadioButton.TooltipDirection = AdvancedControls.TooltipPlacement.Default;
            this.longRadioButton.CheckedChanged += new EventHandler(scaleTypeButton_CheckedChanged);
            // 
            // totalRadioButton
            // 
            this.totalRadioButton.AutoSize = true;
            this.totalRadioButton.Padding = new Padding(10, 0, 0, 0);
            this.totalRadioButton.Dock = DockStyle.Left;
            this.totalRadioButton.Checked = true;
            this.totalRadioButton.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.totalRadioButton.Name = "totalRadioButton";
            this.totalRadioButton.Size = new System.Drawing.Size(0, 25);
            this.totalRadioButton.TabIndex = 0;
            this.totalRadioButton.TabStop = true;
            this.totalRadioButton.Text = "Total";
            this.totalRadioButton.UseVisualStyleBackColor = true;
            this.totalRadioButton.Tag = StatisticRowType.Total;
            this.totalRadioButton.TooltipDirection = AdvancedControls.TooltipPlacement.Default;
            this.totalRadioButton.CheckedChanged += new EventHandler(scaleTypeButton_CheckedChanged);
            // 
            // chartSelector
            // 
            this.chartSelector.DropDownStyle = ComboBoxStyle.DropDownList;
            this.chartSelector.DroppedDown = false;
            this.chartSelector.Location = new System.Drawing.Point(0, 8);
            this.chartSelector.Size = new System.Drawing.Size(154, 25);
            this.chartSelector.MaxDisplayedItems = 10;
            this.chartSelector.MaxDropDownWidth = 400;
            this.chartSelector.MinDropDownWidth = 20;
            this.chartSelector.Name = "chartSelector";
            this.chartSelector.SelectedIndex = -1;
            this.chartSelector.SelectedItem = null;
            this.chartSelector.TabIndex = 0;
            this.chartSelector.ToolStripItemGroupIndex = -1;
            this.chartSelector.ToolStripItemText = "";
            this.chartSelector.TooltipDirection = AdvancedControls.TooltipPlacement.Default;
            this.chartSelector.UseVisualStyleBackColor = true;
            // 
            // chartPanel
            // 
            this.chartPanel.Dock = DockStyle.Fill;
            this.chartPanel.Location = new System.Drawing.Point(0, 27);
            this.chartPanel.Name = "chartPanel";
            this.chartPanel.Size = new System.Drawing.Size(380, 123);
            this.chartPanel.TabIndex = 1;
            // 
            // AccountPerformanceChartControl
            // 
            this.Controls.Add(this.chartPanel);
            this.Controls.Add(this.topPanel);
            this.Name = "AccountPerfomanceChartControl";
            this.Size = new System.Drawing.Size(380, 150);
            this.topPanel.ResumeLayout(false);
            this.radioButtonsPanel.ResumeLayout(false);
            this.radioButtonsPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private partial class SymbolStats
        {
        }
    }
}
