/*
 * Loads older price history for a chart in rounds on a background thread, and shows an animated
 * indicator over the plot while it does so. A load starts from StartLoading, from a scroll
 * (PrepareForReload, then ApplyScrollOffset, then ApplyPendingReload) or from the auto-load check.
 * LoadingThread then asks the chart's loader for bars that end before the span already loaded.
 * Each loaded series passed to ProcessLoadedSeries either finishes the load, gives up after
 * repeated rounds with the same shortfall, or pushes the expected end time further back and
 * returns Continue. The pending bar count, the retry counters and the stage are shared by these
 * paths, and ResetLoading clears them all.
 */
using System.Threading;
using System;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System.Windows.Forms;
using System.Drawing;

namespace Charting
{
    public partial class HistoryLoader : IDisposable
    {
        /// <summary>
        /// Bars the current load must deliver beyond the chart's FullLoadingStamps. It is set
        /// before each start and zeroed by ResetLoading.
        /// </summary>
        public int pendingBarCount = 0;

        private AdvancedPictureBox loadingIndicator;

        public int loadRequestCount;

        /// <summary>
        /// Rounds with an unchanged shortfall that ProcessLoadedSeries tolerates before it marks
        /// the series as fully loaded.
        /// </summary>
        public const int MaxRetryCount = 3;

        /// <summary>
        /// Counts rounds whose shortfall equalled the previous one. lastRequestData holds that
        /// previous shortfall and is -1 after a reset, so the first round never counts.
        /// </summary>
        private int countRequestsCompleted = 0;
        private int lastRequestData = 0;

        private bool isLoading = false;

        /// <summary>
        /// Loading offset captured by PrepareForReload and added to every offset computed by
        /// ApplyScrollOffset.
        /// </summary>
        private int savedLoadingOffset = 0;

        /// <summary>
        /// Reason of the last start that was not a scroll. ProcessLoadedSeries uses it to stop a
        /// TimeFrameChanged load once more history is no longer allowed.
        /// </summary>
        private PriceSource loadingStage = PriceSource.None;

        private Thread loadThread;

        /// <summary>
        /// Set by ApplyScrollOffset and consumed by ApplyPendingReload, so each scroll triggers at
        /// most one reload.
        /// </summary>
        private bool reloadPending = false;

        /// <summary>
        /// Latch that lets the auto-load start only once until ResetAutoLoad clears it, which
        /// OnResizeChart does on every resize.
        /// </summary>
        private bool isLoadingOnhalt = false;

        protected bool IsLoading
        {
            get
            {
                return isLoading;
            }
            // LoadingThread also calls this setter, so the indicator is updated through
            // BeginInvoke on the chart's UI thread. Before the chart's handle exists, only the
            // flag changes.
            set
            {
                isLoading = value;

                if (chartBox.Created)
                {
                    chartBox.BeginInvoke(new Action(() =>
                    {
                        UpdateLoadingIndicatorPosition();

                        loadingIndicator.Visible = isLoading;
                        loadingIndicator.BringToFront();
                    }));
                }
            }
        }

        /// <summary>
        /// Creates the hidden indicator sized to its animated image, adds it to the chart's
        /// controls, and listens for resizes to keep it positioned.
        /// </summary>
        public HistoryLoader(ChartControl chart)
        {
            chartBox = chart;

            loadingIndicator = new AdvancedPictureBox();
            loadingIndicator.Image = Services.ResourceProvider.GetInstance().ResourceHandler.GetBitmap("h_chart.loadingHistory.gif", false);
            loadingIndicator.Visible = false;
            loadingIndicator.Size = loadingIndicator.Image.Size;
            loadingIndicator.BackColor = Color.Transparent;

            chart.Controls.Add(loadingIndicator);

            chart.Resize += OnResizeChart;
        }

        /// <summary>
        /// A ManualScroll start keeps the previous stage, so a scroll during a timeframe-change
        /// load still lets ProcessLoadedSeries stop that load. Any running load thread is aborted
        /// before a new one is requested from the thread host.
        /// </summary>
        public void StartLoading(ValueFormat context, PriceSource startingReason)
        {
            if (startingReason != PriceSource.ManualScroll)
            {
                loadingStage = startingReason;
            }

            CancelLoadThread();
            loadThread = Services.ThreadHost.GetNewThread(new WaitCallback(LoadingThread), context);
        }

        /// <summary>
        /// Falls back to GenericUpdate when the argument is not a ValueFormat, then shows the
        /// indicator and requests history.
        /// </summary>
        private void LoadingThread(object obj)
        {
            ValueFormat context = ValueFormat.GenericUpdate;
            if (obj is ValueFormat)
            {
                context = (ValueFormat)obj;
            }

            IsLoading = true;

            ChartData.HistoryRequest cashItemsObtainParameters = chartBox.GetNewObtainParameters();

            // The end time lies GetLoadRange ticks before the newest obtained data. For example, a
            // daily frame with GenericUpdate and two days already loaded gives a range of four
            // days, so history ends four days before DataObtainedAt.
            DateTime endHistoryTime = new DateTime(chartBox.CashSeriesMain.DataObtainedAt - GetLoadRange(chartBox.Model.TimeFrame, chartBox.CashSeriesMain.DataObtainedAt - chartBox.CashSeriesMain.DataStartedAt, context), DateTimeKind.Utc);

            cashItemsObtainParameters.EndTime = endHistoryTime.Ticks;
            cashItemsObtainParameters.BarsToObtain = pendingBarCount;

            chartBox.CashItemsLoader.GetMainInstrumentHistory(chartBox.Model.MainCashSeriesFromServer?.InstrumentDescription, chartBox.CurrentData.GetXPosition(), 0, null, false, cashItemsObtainParameters);

            // Polls every 20 ms until the left mouse button is released. The model's expected end
            // time and the redraw wait until then.
            while (Control.MouseButtons == MouseButtons.Left)
            {
                Thread.Sleep(20);
            }

            chartBox.Model.EndChartTimeExpected = new DateTime(cashItemsObtainParameters.EndTime, DateTimeKind.Utc);

            // IsLoading stays true here; only ResetLoading, called from ProcessLoadedSeries or
            // elsewhere, hides the indicator.
            chartBox.AdvancedOnDraw(null);
            loadThread = null;
        }

        public RoundMode ProcessLoadedSeries(CashItemSeries cashItemSeries, TimeModel model)
        {
            if (!isLoading)
            {
                return RoundMode.Completed;
            }

            // Bars are counted past FullLoadingStamps before they are compared with the pending
            // count.
            int countloadedBB = cashItemSeries.Count - chartBox.FullLoadingStamps;

            if (countloadedBB >= pendingBarCount)
            {
                countRequestsCompleted = 0;
                lastRequestData = -1;
                // Excess bars are skipped. With 100 pending and 130 loaded, fixedShift is 30, and
                // the column-0 time of bar 30 becomes both the series' first-data time and the
                // model's expected end time.
                int fixedShift = countloadedBB - pendingBarCount;

                var time = new DateTime((long)cashItemSeries.GetValue(fixedShift, 0), DateTimeKind.Utc);
                model.EndChartTimeExpected = cashItemSeries.DateFirstData = time;
                cashItemSeries.RecalcIndices();

                ResetLoading();
                return RoundMode.Completed;
            }
            // After MaxRetryCount unchanged rounds the series is marked as fully loaded, which
            // also makes IsLoadingHistoryAllowed false.
            if (countRequestsCompleted >= MaxRetryCount)
            {
                cashItemSeries.DataIsLoaded = true;
                ResetLoading();
                return RoundMode.Completed;
            }

            // The shortfall becomes the series' loading offset. The expected end time moves back
            // by the DeepHistory range: a year on monthly frames, otherwise at least three days,
            // and never less than twice the loaded span.
            int lastDiff = pendingBarCount - countloadedBB;
            cashItemSeries.ApplyLoadingIndicesOffset(lastDiff, true);

            model.EndChartTimeExpected = new DateTime(model.EndChartTimeExpected.Ticks - GetLoadRange(model.TimeFrame, chartBox.CashSeriesMain.DataObtainedAt - chartBox.CashSeriesMain.DataStartedAt, ValueFormat.DeepHistory), DateTimeKind.Utc);
            // The counter grows only when a round brought no new bars. With 100 pending and 60
            // loaded the shortfall is 40; four such rounds in a row raise the counter to 3, and
            // the fifth call gives up.
            if (lastRequestData == lastDiff)
            {
                countRequestsCompleted++;
            }
            lastRequestData = lastDiff;

            // A load started by a timeframe change ends once the visible area is filled or loading
            // is otherwise disallowed, and the offset is cleared first.
            if (loadingStage == PriceSource.TimeFrameChanged && !IsLoadingHistoryAllowed)
            {
                cashItemSeries.ApplyLoadingIndicesOffset(0, true);
                ResetLoading();
                return RoundMode.Completed;
            }

            return RoundMode.Continue;
        }
        #region Requesting logic

        /// <summary>
        /// Clears any pending reload and records the main series' current loading offset as the
        /// base for ApplyScrollOffset.
        /// </summary>
        public void PrepareForReload()
        {
            reloadPending = false;
            if (chartBox.CashSeriesMain != null)
            {
                savedLoadingOffset = chartBox.CashSeriesMain.LoadingOffset;
            }
        }

        /// <summary>
        /// Does nothing unless a scroll marked a reload. It then asks for every bar past
        /// FullLoadingStamps and starts a GenericUpdate load when none is running and the loading
        /// parameters are current; the flag is cleared either way.
        /// </summary>
        public void ApplyPendingReload()
        {
            if (!reloadPending)
            {
                return;
            }

            pendingBarCount = chartBox.CashSeriesMain.Count - chartBox.FullLoadingStamps;
            if (!IsLoading && chartBox.CashSeriesMain != null && !chartBox.AreParametersForLoadingNotActual)
            {
                StartLoading(ValueFormat.GenericUpdate, PriceSource.None);
            }
            reloadPending = false;
        }

        /// <summary>
        /// Shifts the main series and every window's series by one shared loading offset derived
        /// from the new position. It returns without marking a reload while the chart lacks a main
        /// series or correct data.
        /// </summary>
        public void ApplyScrollOffset(double newI1)
        {
            if (chartBox.CashSeriesMain == null || !chartBox.HasCorrectData)
            {
                return;
            }

            // Example: 100 visible bars, newI1 of 90.4 and a saved offset of 5 give Round(9.6) + 5
            // = 15. The cap keeps the offset at most 97, three below the visible bar count.
            int offset = (int)Math.Round(chartBox.VisibleArea.BarsCount - newI1) + savedLoadingOffset;
            offset = (int)Math.Min((double)offset, chartBox.VisibleArea.BarsCount - 3);
            chartBox.CashSeriesMain.ApplyLoadingIndicesOffset(offset, true);

            for (int i = 0; i < chartBox.Windows.Count; i++)
            {
                CashItemSeries series = (CashItemSeries)chartBox.Windows[i].Drawing.Series;
                if (series != null)
                {
                    series.ApplyLoadingIndicesOffset(offset, true);
                }
            }

            reloadPending = true;
        }

        /// <summary>
        /// True only while the main series exists and is not empty, the bars left after its loading
        /// offset do not fill the visible area, the loading parameters are current, and the series
        /// is not marked fully loaded.
        /// </summary>
        private bool IsLoadingHistoryAllowed
        {
            get
            {
                return
                    (chartBox.CashSeriesMain != null)
                    && (chartBox.CashSeriesMain.Count - chartBox.CashSeriesMain.LoadingOffset < chartBox.VisibleArea.BarsCount)
                    && (chartBox.CashSeriesMain.Count > 0)
                    && (!chartBox.AreParametersForLoadingNotActual)
                    && (!chartBox.CashSeriesMain.DataIsLoaded);
            }
        }

        /// <summary>
        /// Starts one TimeFrameChanged load when history is allowed, no load runs and the latch is
        /// clear, then sets the latch. The stage lets ProcessLoadedSeries end the load once the
        /// screen is filled.
        /// </summary>
        private bool IsDataLoadingAllowed()
        {
            if (!isLoadingOnhalt && IsLoadingHistoryAllowed && !IsLoading)
            {
                chartBox.CashSeriesMain.ApplyLoadingIndicesOffset((int)(chartBox.VisibleArea.BarsCount - chartBox.CashSeriesMain.Count - chartBox.FullLoadingStamps), true);
                pendingBarCount = chartBox.CashSeriesMain.Count - chartBox.FullLoadingStamps;
                StartLoading(ValueFormat.GenericUpdate, PriceSource.TimeFrameChanged);
                isLoadingOnhalt = true;

                return true;
            }

            return false;
        }

        public void ResetAutoLoad()
        {
            isLoadingOnhalt = false;
        }

        public void CheckAutoLoad()
        {
            IsDataLoadingAllowed();
        }

        /// <summary>
        /// Aborts the thread, hides the indicator and clears the counters. ProcessLoadedSeries then
        /// returns Completed until a new load starts.
        /// </summary>
        public void ResetLoading()
        {
            CancelLoadThread();
            IsLoading = false;
            countRequestsCompleted = 0;
            lastRequestData = -1;
            pendingBarCount = 0;
        }

        /// <summary>
        /// Matches the WaitCallback signature and starts a load as a manual scroll, which leaves
        /// loadingStage unchanged.
        /// </summary>
        public void StartLoading(object obj)
        {
            StartLoading(obj is ValueFormat ? (ValueFormat)obj : ValueFormat.GenericUpdate, PriceSource.ManualScroll);
        }

        /// <summary>
        /// Any exception thrown by Abort is ignored.
        /// </summary>
        private void CancelLoadThread()
        {
            if (loadThread != null)
            {
                try
                {
                    loadThread.Abort();
                    loadThread = null;
                }
                catch { }
            }
        }

        #endregion

        private void UpdateLoadingIndicatorPosition()
        {
            // Example: a plot top of 10 and a height of 200 put the indicator at (25, 90), twenty
            // pixels above the plot's vertical middle.
            loadingIndicator.Location = new Point(25, chartBox.VisibleArea.PlotBounds.Y + (chartBox.VisibleArea.PlotBounds.Height / 2) - 20);
        }

        /// <summary>
        /// Repositions a visible indicator and clears the auto-load latch, so the next
        /// CheckAutoLoad can fill the resized chart again.
        /// </summary>
        private void OnResizeChart(object sender, EventArgs e)
        {
            var tmp = chartBox.VisibleArea.BarsCount;

            if (isLoading)
            {
                UpdateLoadingIndicatorPosition();
            }

            ResetAutoLoad();
        }

        /// <summary>
        /// Gets the history depth in ticks for the time frame and context; it is never less than twice the desired range.
        /// </summary>
        public long GetLoadRange(ChartData.TimeFrameInfo tfinfo, long desiredRange, ValueFormat contextType = ValueFormat.GenericUpdate)
        {
            TimeSpan startDepth = new TimeSpan(1, 0, 0, 0);  // a day

            // Ticks start at an hour for GenericUpdate and three days otherwise, months at a year
            // in any context, and all other frames at a day or three days. The doubled desired
            // range wins when it is larger, so a day against a desired 2 days gives 4 days.
            switch (tfinfo.GetPeriod())
            {
                case TimePeriods.Tick:
                    if (contextType == ValueFormat.GenericUpdate)
                    {
                        startDepth = new TimeSpan(0, 1, 0, 0);  // an hour
                    }
                    else
                    {
                        startDepth = new TimeSpan(3, 0, 0, 0);  // 3 days
                    }
                    break;
                case TimePeriods.Month:
                    startDepth = new TimeSpan(365, 0, 0, 0);  // a year
                    break;
                default:
                    if (contextType == ValueFormat.GenericUpdate)
                    {
                        startDepth = new TimeSpan(1, 0, 0, 0);  // a day
                    }
                    else
                    {
                        startDepth = new TimeSpan(3, 0, 0, 0);  // 3 days
                    }
                    break;
            }

            desiredRange *= 2;
            if (startDepth.Ticks < desiredRange)
            {
                startDepth = new TimeSpan(desiredRange);
            }

            return startDepth.Ticks;
        }

        public void Dispose()
        {
            CancelLoadThread();
            if (chartBox != null)
            {
                chartBox.Resize -= OnResizeChart;
                chartBox = null;
            }
        }

        #region Fields

        /// <summary>
        /// Chart whose series, model, loader and controls this class drives. It is set by the
        /// constructor and cleared by Dispose.
        /// </summary>
        protected internal ChartControl chartBox;

        #endregion
    }
}
