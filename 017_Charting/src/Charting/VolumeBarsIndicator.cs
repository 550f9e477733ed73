/*
 * Draws volume histogram bars along the bottom of a chart window, scaled so the tallest visible
 * bar reaches a set percentage of the window height. It can also draw per-bar labels, hide bars
 * that fail a comparison filter, add a marker label for the latest bar and draw a moving-average
 * line. Volumes come from the drawn series; when tick data is enabled, CalculateVolume replaces
 * them with per-interval values chosen by the volume mode. VolumeCalculationHistorical builds the
 * moving average on a pool thread after a series reload or a settings change, FullUpdate prepares
 * the running sum when the depth source grows, and Draw finishes the newest bar's average on each
 * frame. These share m_movingAveragePoints and m_SummaryVolume under m_movingAverageLock, and
 * ThemeChanged must run before Draw, Properties or callBack because it creates the brushes, font
 * and pen they use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

using AppCore;
using ChartEnums;
using ChartModel;
using Localization;
using TimeUtils;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;

namespace Charting
{
    /// <summary>
    /// Display Volume Bars under the chart
    /// </summary>
    public class VolumeBarsIndicator : ChartElement
    {
        #region Properties

        /// <summary>
        /// Gets or sets boolean indicator whether it should be drawn.
        /// </summary>
        public override bool Visible { get => cashSettings != null && cashSettings.ShowVolume; set { if (cashSettings != null) cashSettings.ShowVolume = value; } }

        /// <summary>
        /// Gets or sets parent cash series.
        /// </summary>
        public CashSeries ItemSeries
        {
            get => (CashSeries)m_cashItemSeries;
            set
            {
                // Handlers are detached from the previous series first, so the old series no
                // longer raises reloads or depth changes into this indicator. The new
                // DepthChangedHandler instance removes the earlier one because delegates over the
                // same target and method compare equal.
                if (m_cashItemSeries != null)
                {
                    ItemSeries.VolumeReloadFinished -= m_chartData_IntervalPrepared;
                    if (ItemSeries.Source != null)
                        ItemSeries.Source.RemoveDepthChangedHandler(new DepthChangedHandler(FullUpdate));
                }
                m_cashItemSeries = value;
                // value is dereferenced here without a null check, so the setter expects a real
                // series.
                value.VolumeReloadFinished += m_chartData_IntervalPrepared;

                // With tick data enabled the cached averages are only cleared; otherwise the
                // moving-average cache is rebuilt on a pool thread through UpdateVolumeCache.
                if (cashSettings.UseTicksData)
                    m_movingAveragePoints.Clear();
                else
                    UpdateVolumeCache();

                // Only a series with a source gets depth notifications and a looked-up data
                // source; otherwise m_chartDataSource keeps whatever it held before.
                if (value.Source != null)
                {
                    value.Source.AddDepthChangedHandler(new DepthChangedHandler(FullUpdate));
                    // The lookup result supplies LotSize to the filter comparison in Draw; it may
                    // be null, in which case Draw passes -1 instead.
                    m_chartDataSource = ((Level2Instrument)ServiceLocator.GetInstance().Market.GetLevel2()).FindInstrument(value.Source.GetInstrumentId());
                }
            }
        }
        private Color VolumeFontColor
        {
            // Color.Empty is returned until ThemeChanged has created the font brush.
            get => VolumeFont != null ? VolumeFont.Color : Color.Empty;
            set
            {
                // The old brush is disposed before it is replaced, so repeated color changes do
                // not pile up GDI+ brushes.
                if (VolumeFont != null)
                    VolumeFont.Dispose();
                VolumeFont = new SolidBrush(value);
            }
        }

        /// <summary>
        /// Gets boolean indicator whether there is no volume to draw.
        /// </summary>
        public bool HasNoData
        {
            // Draw refreshes m_maximalVolume before reading this, so the value reflects the bars
            // of the current frame. Both a maximum of zero (all visible volumes zero) and the
            // negative-infinity start value left by an empty bar list count as no data.
            get => m_cashItemSeries == null || m_cashItemSeries.Count == 0 || m_maximalVolume <= 0;
        }

        private LineStyle MovingAverageLine
        {
            get => m_lineColor;
            set
            {
                if (m_movingAverageLinePen != null)
                    m_movingAverageLinePen.Dispose();
                // The new style is copied into the existing m_lineColor instance rather than
                // replacing the reference, and the pen is rebuilt from it with its width cast to
                // float.
                m_lineColor.CopyFrom(value);
                m_movingAverageLinePen = new Pen(m_lineColor.Color, (float)m_lineColor.Width);
                Utils.SetPenStyle(m_movingAverageLinePen, MovingAverageLine.Style);
            }
        }

        /// <summary>
        /// Background builder of the moving-average cache, kept so that a newer rebuild or Dispose
        /// can abort it.
        /// </summary>
        private Thread _cacheThread;
        private AggregationOptions m_chartDataSource;
        private ChartActionProcessor m_actionProcessor;
        /// <summary>
        /// Shared chart settings; visibility, volume mode and tick-data use are read from here on
        /// every call rather than cached.
        /// </summary>
        private IChartSettings cashSettings;
        private bool m_drawVolumeMarker = true;
        /// <summary>
        /// Percent of the client rectangle height that the tallest visible bar reaches; Properties
        /// limits it to 0 through 100.
        /// </summary>
        private int volumeHeight = 30;
        private VolumeColoringMode m_volumeMode;
        private SolidBrush volumeFixedBrush;
        private SolidBrush volumeUpBrush;
        private SolidBrush volumeDownBrush;
        private SolidBrush VolumeFont;
        private Font m_volumeFont;
        /// <summary>
        /// Largest absolute volume among the displayed bars, recomputed on each Draw.
        /// </summary>
        private double m_maximalVolume;
        private bool m_isFilterActive;
        private ComparingSymbols m_filterOperator;
        /// <summary>
        /// Threshold for the filter, compared against each bar's volume using m_filterOperator.
        /// </summary>
        private int m_filterValue;
        private bool m_isMovingAverageActive;
        /// <summary>
        /// Number of bars averaged; it is the divisor of every average, and Properties sets its
        /// minimum to 1.
        /// </summary>
        private int m_movingAveragePeriod;
        private LineStyle m_lineColor;
        private Pen m_movingAverageLinePen;
        /// <summary>
        /// Moving-average values keyed by interval index from GetIntervalIndex, not by position in
        /// the series.
        /// </summary>
        private Dictionary<int, double> m_movingAveragePoints;
        /// <summary>
        /// Guards m_movingAveragePoints and m_SummaryVolume shared by the pool thread, depth-change
        /// callbacks and drawing.
        /// </summary>
        private readonly object m_movingAverageLock = new object();
        /// <summary>
        /// Sum of the volumes of the period-1 bars before the newest one; Draw adds the newest
        /// bar's volume and divides by the period to get its live average.
        /// </summary>
        private double m_SummaryVolume;
        #endregion

        /// <summary>
        /// Brushes, font and pen stay null here and are created by ThemeChanged. Defaults are a
        /// filter off with Less and 0, and a moving average off with period 21.
        /// </summary>
        public VolumeBarsIndicator(ChartActionProcessor actionProcessor, IChartSettings cashSettings)
        {
            m_actionProcessor = actionProcessor;
            this.cashSettings = cashSettings;
            this.m_isFilterActive = false;
            this.m_filterOperator = ComparingSymbols.Less;
            this.m_filterValue = 0;
            this.m_isMovingAverageActive = false;
            this.m_movingAveragePeriod = 21;
            this.m_lineColor = new LineStyle(Color.Blue, 0, 1);
            m_movingAveragePoints = new Dictionary<int, double>();
            m_SummaryVolume = 0d;
        }

        #region Methods
        public override void Draw(System.Drawing.Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (!this.Visible)
                return;
            try
            {
                // Without DrawParams carrying a realtime instrument nothing is drawn, since both
                // the volume series and the instrument for volume calculation come from it.
                DrawParams param = advParams as DrawParams;
                if (param == null || param.m_InstrumentRealtime == null)
                    return;

                AdvancedChartDrawingType drawingType = param.m_InstrumentRealtime.ChartSettingsValue.drawingType;
                // An empty data set ends drawing except for Renko, and line-break and Kagi drawing
                // types never show volume.
                if (param.m_InstrumentRealtime.ChartData.GetCount() == 0 && param.m_InstrumentRealtime.ChartData.PeriodBase != eBaseInterval.RENKO)
                    return;

                if (drawingType == AdvancedChartDrawingType.LinesBreak || drawingType == AdvancedChartDrawingType.Kagi)
                    return;

                CashSeries volumeData = param.m_InstrumentRealtime.VolumeSeries;
                Rectangle clientRectangle = window.ContentRectangle;
                List<BarData> displayedBars = volumeData.DisplayedBars;

                // Clipping to the content rectangle trims the moving-average points placed one
                // cell outside each side later on.
                gr.SetClip(clientRectangle);

                // Each bar takes one cell: the rightmost bar is placed one cell left of the right
                // edge, and each next bar one cell further left.
                int rightMargin = (int)window.CellWidth;
                int barWidth = (int)window.CellWidth;
                double drawablePoint = clientRectangle.Right - rightMargin;

                int ts;
                int yty;
                // Only yty is used from this call; it shifts x and is subtracted again when each
                // rectangle is built, so rectangles start at drawablePoint.
                AdvancedChartRenderer.CalculateBarWidths(window, out ts, out yty);

                // Starting at negative infinity means an empty bar list leaves the maximum
                // negative, so HasNoData returns true.
                m_maximalVolume = double.NegativeInfinity;
                for (int i = 0; i < displayedBars.Count; i++)
                {
                    double v = Math.Abs(displayedBars[i].Volume);
                    if (v > m_maximalVolume)
                        m_maximalVolume = v;
                }

                if (HasNoData)
                    return;

                // Pixels per volume unit. The height product is divided by 100 in integer
                // arithmetic before dividing by the maximum: a 201 px rectangle at 30 percent
                // gives 201*30/100 = 60, and a maximum of 1200 gives 0.05, so a bar of 600 is 30
                // px tall.
                double perUnit = (double)(clientRectangle.Height * volumeHeight / 100) / (double)m_maximalVolume;

                SolidBrush opacity = volumeFixedBrush;

                // The newest bar's average is refreshed on each frame from the prepared running
                // sum plus the bar's current volume. With period 21, a sum of 2000 over the 20
                // earlier bars and a live volume of 100, the stored average is 2100 / 21 = 100.
                if (m_isMovingAverageActive)
                {
                    double tempVolValue = volumeData.GetVolume(volumeData.Count - 1);
                    int tmpIndex = volumeData.GetIntervalIndex(volumeData.Count - 1, SearchMode.Exact);
                    CalculateVolume(ref tempVolValue, tmpIndex, param.m_cashItemSeries, volumeData);
                    lock (m_movingAverageLock)
                        m_movingAveragePoints[tmpIndex] = (m_SummaryVolume + tempVolValue) / m_movingAveragePeriod;
                }

                double currentVolume = 0, previousVolume = 0;

                // Bars are one pixel narrower than the cell to leave a gap, but never narrower
                // than 1 pixel.
                var barWidthResult = barWidth <= 1 ? 1 : barWidth - 1;
                List<Point> averagePoints = new List<Point>();

                // Walks from the rightmost bar (last in DisplayedBars) to the leftmost, so
                // averagePoints ends up ordered right to left.
                for (int i = displayedBars.Count - 1; i >= 0; drawablePoint -= (double)rightMargin, i--)
                {
                    int x = (int)drawablePoint + yty;
                    currentVolume = displayedBars[i].Volume;

                    CalculateVolume(ref currentVolume, displayedBars[i].Index, param.m_cashItemSeries, volumeData);
                    // The previous volume comes from the bar to the left; for the leftmost
                    // displayed bar it is read from GetVolumeByMode at a position derived from the
                    // window width and bar width. It then goes through CalculateVolume with the
                    // index one below the current bar.
                    if (i > 0)
                        previousVolume = displayedBars[i - 1].Volume;
                    else
                        previousVolume = volumeData.GetVolumeByMode(window.DataWindowWidthWithOffset - (int)window.BarWidth - 1);
                    // Bar top in pixels, measured up from the bottom using the absolute volume, so
                    // negative volumes also draw upward.
                    int height = (int)(clientRectangle.Bottom - (double)Math.Abs(currentVolume) * perUnit);

                    CalculateVolume(ref previousVolume, displayedBars[i].Index - 1, param.m_cashItemSeries, volumeData);

                    // The average point is added before the filter check, so the moving-average
                    // line still passes over bars that the filter hides.
                    if (m_isMovingAverageActive && displayedBars[i].Index != -1 && m_movingAveragePoints.ContainsKey(displayedBars[i].Index))
                        averagePoints.Add(new Point((int)drawablePoint + barWidthResult / 2, (int)(clientRectangle.Bottom - Math.Abs(m_movingAveragePoints[displayedBars[i].Index]) * perUnit)));

                    // Bars failing the comparison are skipped entirely, with no rectangle and no
                    // label. In InPieces mode the absolute value is compared.
                    if (m_isFilterActive)
                    {
                        if (!Utils.CompareFloats(cashSettings.VolumeMode == VolumeMode.InPieces ? Math.Abs(currentVolume) : currentVolume, m_filterValue, m_filterOperator, m_chartDataSource != null ? m_chartDataSource.LotSize : -1))
                            continue;
                    }

                    // Split mode stacks two rectangles: the buy part starts at the bottom and the
                    // cut part sits directly on top of it, each with its own label. The height
                    // computed above from the total volume is replaced here.
                    if (cashSettings.VolumeMode == VolumeMode.SplittedVolume && IChartSettings.DefaultUseTicksDataValue && cashSettings.UseTicksData)
                    {
                        height = (int)(clientRectangle.Bottom - Math.Abs(displayedBars[i].BuyVolume) * perUnit);
                        Rectangle rectBuy = new Rectangle(x - yty, height, barWidthResult, clientRectangle.Bottom - height);
                        gr.FillRectangle(volumeUpBrush, rectBuy);
                        DrawVolume(gr, rectBuy, displayedBars[i].BuyVolume, param);
                        height = (int)(rectBuy.Y - Math.Abs(displayedBars[i].CutVolume) * perUnit);
                        Rectangle rectCut = new Rectangle(x - yty, height, barWidthResult, rectBuy.Y - height);
                        gr.FillRectangle(volumeDownBrush, rectCut);
                        DrawVolume(gr, rectCut, displayedBars[i].CutVolume, param);
                    }
                    else
                    {
                        // -1 is passed as the average when the bar has no cached value, and
                        // GetBarColor treats it as missing.
                        opacity = GetBarColor(displayedBars[i].Open, displayedBars[i].Close, previousVolume, currentVolume, m_movingAveragePoints.ContainsKey(displayedBars[i].Index) ? m_movingAveragePoints[displayedBars[i].Index] : -1);
                        Rectangle rect = new Rectangle(x - yty, height, barWidthResult, clientRectangle.Bottom - height);
                        gr.FillRectangle(opacity, rect);
                        DrawVolume(gr, rect, currentVolume, param);
                    }
                }

                // The marker describes the last bar of the whole volume series, not of the
                // displayed range. It is queued on linesToPostDraw as a price label for later
                // drawing rather than drawn here.
                int lastIdx = volumeData.Count - 1;
                if (lastIdx >= 0 && this.m_drawVolumeMarker)
                {
                    double value = volumeData.GetVolume(lastIdx);
                    previousVolume = (lastIdx > 0) ? volumeData.GetVolume(lastIdx - 1) : 0;

                    if (param != null)
                    {
                        CalculateVolume(ref value, lastIdx, param.m_cashItemSeries, volumeData);
                        if (lastIdx > 0)
                            CalculateVolume(ref previousVolume, lastIdx - 1, param.m_cashItemSeries, volumeData);

                        // Text comes from CashSeries.FormatVolume when tick data is used, else
                        // from Utils.GetFormatedData with data info from the instrument's cache;
                        // the cast expects m_cashItemSeries to be an InstrumentDescriptor.
                        var textForRect = IChartSettings.DefaultUseTicksDataValue && cashSettings.UseTicksData ? CashSeries.FormatVolume(value, cashSettings.VolumeMode, param.m_cashItemSeries) : Utils.GetFormatedData(value, ((InstrumentDescriptor)param.m_cashItemSeries).DataCache.GetDataInfo(param.m_cashItemSeries, value, true, Utils.CurrentCulture), null);

                        int y = (int)((double)clientRectangle.Bottom - Math.Abs(value) * perUnit);
                        // The label's y is kept at least 6 px above the bottom so that a tiny or
                        // zero volume still places it inside the pane; for example, a 2 px bar
                        // moves y up to Bottom - 6.
                        if (clientRectangle.Bottom - y < 6)
                            y = clientRectangle.Bottom - 6;

                        int ii = volumeData.GetIntervalIndex(lastIdx, SearchMode.Exact);
                        // GetValue with 1 and 2 supplies the open and close arguments, and the
                        // average is looked up by the bar's interval index.
                        opacity = GetBarColor(volumeData.GetValue(lastIdx, 1), volumeData.GetValue(lastIdx, 2), previousVolume, value, m_movingAveragePoints.ContainsKey(ii) ? m_movingAveragePoints[ii] : -1);
                        param.linesToPostDraw.Add(new PriceLabel(LabelStyle.Volume, -1, opacity, textForRect, yToLeftPane: y));
                    }
                }

                // Extends the line one cell beyond each edge, using the averages of the neighbours
                // just past the last and first displayed bars when they exist, so it runs to the
                // clip boundary. Inserting at 0 puts the right neighbour first, which keeps the
                // right-to-left order.
                if (m_isMovingAverageActive && averagePoints.Count > 0)
                {
                    int lastIndex = displayedBars[displayedBars.Count - 1].Index;
                    if (lastIndex != -1)
                        if (m_movingAveragePoints.ContainsKey(lastIndex + 1))
                            averagePoints.Insert(0, new Point(clientRectangle.Right + rightMargin + barWidthResult / 2, (int)(clientRectangle.Bottom - Math.Abs(m_movingAveragePoints[lastIndex + 1]) * perUnit)));

                    int firstIndex = displayedBars[0].Index;
                    if (firstIndex != -1)
                        if (m_movingAveragePoints.ContainsKey(firstIndex - 1))
                            averagePoints.Add(new Point(clientRectangle.Left - rightMargin + barWidthResult / 2, (int)(clientRectangle.Bottom - Math.Abs(m_movingAveragePoints[firstIndex - 1]) * perUnit)));

                    gr.DrawLines(m_movingAverageLinePen, averagePoints.ToArray());
                }
            }
            catch { }
        }

        private void DrawVolume(System.Drawing.Graphics gr, Rectangle barRect, double currentVolume, DrawParams param)
        {
            // Labels are tried only on bars wider than 10 px and drawn only when the text fits
            // with more than 8 px to spare in both width and height.
            if (barRect.Width > 10)
            {
                // Uses the same formatting choice as the marker; without DrawParams the data info
                // passed is null.
                string str = IChartSettings.DefaultUseTicksDataValue && cashSettings.UseTicksData ? CashSeries.FormatVolume(currentVolume, cashSettings.VolumeMode, param?.m_cashItemSeries) : Utils.GetFormatedData(currentVolume, param != null ? ((InstrumentDescriptor)param.m_cashItemSeries).DataCache.GetDataInfo(param.m_cashItemSeries, currentVolume, true, Utils.CurrentCulture) : null, null);
                SizeF size = gr.MeasureString(str, m_volumeFont);
                if (barRect.Width - 8 > size.Width && barRect.Height - 8 > size.Height)
                {
                    gr.DrawString(str, m_volumeFont, VolumeFont, barRect, Utils.StrFormatMiddleCenter);
                }
            }
        }

        /// <summary>
        /// Leaves currentVolume unchanged unless several conditions hold: the series, instrument
        /// and source exist, the source has an interval at index with Info, the chart has data or
        /// is Renko, and tick data is enabled. Only then does the volume mode pick GetVolume,
        /// GetUpVolume or GetDownVolume from Info, and any other mode keeps the incoming value.
        /// </summary>
        private void CalculateVolume(ref double currentVolume, int index, AggregationOptions instrument, CashSeries cashItemSeries)
        {
            if (cashItemSeries == null || instrument == null || cashItemSeries.Source == null)
                return;

            var cashItem = cashItemSeries.Source.GetInterval(index);

            var intInfo = cashItem != null && (cashItemSeries.Source.ChartData.GetCount() != 0 || cashItemSeries.Source.ChartData.PeriodBase == eBaseInterval.RENKO) ? cashItem.Info : null;
            if ((intInfo == null) || !cashSettings.UseTicksData)
                return;

            switch (cashSettings.VolumeMode)
            {
                case VolumeMode.ByDecimalNumber:
                    // The data model passed to each getter depends on the series drawing type.
                    currentVolume = intInfo.GetVolume(RectangleHelper.GetDataModelByAssignmentPane(instrument, cashItemSeries.Settings.DrawingType, false));
                    return;
                case VolumeMode.UniqueDecimalNumbers:
                    currentVolume = intInfo.GetUpVolume(RectangleHelper.GetDataModelByAssignmentPane(instrument, cashItemSeries.Settings.DrawingType, false));
                    return;
                case VolumeMode.DownDecimalNumbers:
                    currentVolume = intInfo.GetDownVolume(RectangleHelper.GetDataModelByAssignmentPane(instrument, cashItemSeries.Settings.DrawingType, false));
                    return;
            }
        }

        /// <summary>
        /// Depth-change handler. When newLength - 1 is not yet a key, it recomputes m_SummaryVolume
        /// from the period-1 bars before the newest one and stores a 0 placeholder at that key, so
        /// later events with the same length skip the work. With Count 30 and period 21, the loop
        /// sums positions 28 down to 9.
        /// </summary>
        private void FullUpdate(DepthSeries cashItem, int oldLength, int newLength)
        {
            if (ItemSeries == null)
                return;

            var candleSeries = ItemSeries;

            // Without a data source nothing is recalculated; this is checked inside the lock.
            AggregationOptions dataSource = ((Level2Instrument)ServiceLocator.GetInstance().Market.GetLevel2()).FindInstrument(candleSeries.Source.GetInstrumentId());

            lock (m_movingAverageLock)
            {
                if (dataSource == null || m_movingAveragePoints.ContainsKey(newLength - 1))
                    return;

                m_SummaryVolume = 0d;
                for (int i = candleSeries.Count - 2; i > candleSeries.Count - 1 - m_movingAveragePeriod; i--)
                {
                    double v = candleSeries.GetVolume(i);
                    CalculateVolume(ref v, candleSeries.GetIntervalIndex(i, SearchMode.Exact), dataSource, candleSeries);
                    m_SummaryVolume += v;
                }

                // The ContainsKey check above and this Add run under the same lock as the cache
                // builder, so the key cannot appear in between.
                m_movingAveragePoints.Add(newLength - 1, 0d);
            }
        }

        /// <summary>
        /// Series reload handler; each reload rebuilds the whole cache.
        /// </summary>
        void m_chartData_IntervalPrepared()
        {
            UpdateVolumeCache();
        }

        /// <summary>
        /// Aborts cache thread and runs new one
        /// </summary>
        private void UpdateVolumeCache()
        {
            // Any unfinished build is aborted first, so only one builder is tracked. When the
            // indicator is hidden or the average is off, no new build starts and the existing
            // points are kept.
            if (_cacheThread != null)
            {
                _cacheThread.Abort();
                _cacheThread = null;
            }

            if (!Visible || !m_isMovingAverageActive) return;

            _cacheThread = CacheThreadPool.BeginNewTask(new WaitCallback(VolumeCalculationHistorical));
        }

        /// <summary>
        /// Pool-thread builder of the moving-average cache, which needs more bars than the period.
        /// It gathers each bar's volume by interval index, then gives each position from period-1
        /// onward the mean of the period bars ending there. With period 3 and volumes 3, 6, 9, 12,
        /// the averages are 6 at position 2 and 9 at position 3.
        /// </summary>
        private void VolumeCalculationHistorical(object state = null)
        {
            if (ItemSeries == null || ItemSeries.Source == null)
                return;

            var candleSeries = ItemSeries;

            AggregationOptions dataSource = ((Level2Instrument)ServiceLocator.GetInstance().Market.GetLevel2()).FindInstrument(candleSeries.Source.GetInstrumentId());

            if (dataSource == null || m_movingAveragePeriod >= candleSeries.Count)
                return;

            // Clearing and refilling both happen under the lock, and the finished dictionary
            // replaces the field by reference at the end.
            lock (m_movingAverageLock)
            {
                m_movingAveragePoints.Clear();
                m_SummaryVolume = 0d;
                Dictionary<int, double> mAvarageAccum = new Dictionary<int, double>();
                int l = candleSeries.Count; //this is to prevent posible Collection mofified exception
                for (int i = 0; i < l; i++)
                {
                    int index = candleSeries.GetIntervalIndex(i, SearchMode.Exact);
                    double v = candleSeries.GetVolume(i);

                    CalculateVolume(ref v, index, dataSource, candleSeries);

                    // If an interval index repeats, the method returns at once, leaving the cache
                    // cleared and m_SummaryVolume only partly summed.
                    if (!mAvarageAccum.ContainsKey(index))
                        mAvarageAccum.Add(index, v);
                    else
                        return;

                    // Positions l-period through l-2 feed the running sum, which is period-1 bars
                    // excluding the newest, the amount Draw expects before adding the live volume.
                    if (i < l - 1 && i > l - m_movingAveragePeriod - 1)
                        m_SummaryVolume += v;
                }

                Dictionary<int, double> localMovingAveragePoints = new Dictionary<int, double>();

                for (int i = m_movingAveragePeriod - 1; i < l; i++)
                {
                    double sum = 0d;
                    // Reads mAvarageAccum by interval index; the gathering loop covered every
                    // position, so each window position has an entry.
                    for (int p = i - m_movingAveragePeriod + 1; p <= i; p++)
                    {
                        int index = candleSeries.GetIntervalIndex(p, SearchMode.Exact);
                        sum += mAvarageAccum[index];
                    }

                    localMovingAveragePoints.Add(candleSeries.GetIntervalIndex(i, SearchMode.Exact), sum / m_movingAveragePeriod);
                }

                m_movingAveragePoints = localMovingAveragePoints;
            }

            _cacheThread = null;
        }

        /// <summary>
        /// Returns bar color based on settings
        /// </summary>
        SolidBrush GetBarColor(double open, double close, double nextVolume, double currentVolume, double movingAverage)
        {
            // The fixed brush is the default whenever a rule finds no difference, such as equal
            // open and close.
            SolidBrush opacity = volumeFixedBrush;

            // Split volume always gets the fixed brush here; its buy and cut rectangles use the up
            // and down brushes directly in Draw.
            if (cashSettings.VolumeMode == VolumeMode.SplittedVolume)
                return opacity;

            switch (m_volumeMode)
            {
                case VolumeColoringMode.Fixed:
                    // Fixed coloring splits by sign only in InPieces mode, with positive volumes
                    // up and zero or negative down; other volume modes keep the fixed brush.
                    switch (cashSettings.VolumeMode)
                    {
                        case VolumeMode.InPieces:
                            if (currentVolume > 0)
                                opacity = volumeUpBrush;
                            else
                                opacity = volumeDownBrush;
                            break;
                    }
                    break;
                case VolumeColoringMode.ByBar:
                    if (open > close)
                        opacity = volumeDownBrush;
                    else if (open < close)
                        opacity = volumeUpBrush;
                    break;
                // Draw passes the left neighbour's volume as nextVolume, so a bar larger than the
                // previous one is colored up.
                case VolumeColoringMode.ByBarsDifference:
                    if (currentVolume > nextVolume)
                        opacity = volumeUpBrush;
                    else if (currentVolume < nextVolume)
                        opacity = volumeDownBrush;
                    break;
                // -1 signals that there is no cached average and keeps the fixed brush.
                case VolumeColoringMode.ByMovingAverage:
                    if (movingAverage != -1)
                        if (currentVolume > movingAverage)
                            opacity = volumeUpBrush;
                        else if (currentVolume < movingAverage)
                            opacity = volumeDownBrush;
                    break;
            }
            return opacity;
        }

        /// <summary>
        /// Detaches both handlers and aborts any running builder before base disposal, so the
        /// series stops calling into this indicator.
        /// </summary>
        public override void Dispose()
        {
            if (m_cashItemSeries != null)
                ItemSeries.VolumeReloadFinished -= m_chartData_IntervalPrepared;
            if (m_cashItemSeries != null && ItemSeries.Source != null)
                ItemSeries.Source.RemoveDepthChangedHandler(new DepthChangedHandler(FullUpdate));
            if (_cacheThread != null) { _cacheThread.Abort(); _cacheThread = null; }
            base.Dispose();
        }
        #endregion
        #region Theme
        /// <summary>This method will be called every time when program want to refresh chart color theme.</summary>
        public override void ThemeChanged()
        {
            // Old brushes are disposed and rebuilt from the current theme, which also discards
            // colors set through callBack. The moving-average line style is reset too, and the
            // font brush is replaced through VolumeFontColor.
            base.ThemeChanged();
            volumeFixedBrush?.Dispose();
            volumeUpBrush?.Dispose();
            volumeDownBrush?.Dispose();
            volumeFixedBrush = new SolidBrush(ThemeProvider.ThemeManager().CurrentTheme.Chart_VolumeFixedColor);
            volumeUpBrush = new SolidBrush(ThemeProvider.ThemeManager().CurrentTheme.Chart_VolumeUpColor);
            volumeDownBrush = new SolidBrush(ThemeProvider.ThemeManager().CurrentTheme.Chart_VolumeDownColor);
            VolumeFontColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_VolumeBarFontColor;
            m_volumeFont = ThemeProvider.ThemeManager().CurrentTheme.Font_11_25px_regular;
            MovingAverageLine = new LineStyle(ThemeProvider.ThemeManager().CurrentTheme.Chart_VolumeBars_MovingAverageColor, 0, 1);
        }
        #endregion
        #region Properties

        /// <summary> Gets all properties which can be interactively changed by the user.</summary>
        public override System.Collections.ArrayList Properties
        {
            get
            {
                // Entries are appended to the base list; AssignedProperty names the dependent
                // entries tied to a parent entry.
                System.Collections.ArrayList ret_val = base.Properties;

                DynProperty showVolumeProperty = new DynProperty("property.showVolume", Visible, 4, "property.Volume");
                showVolumeProperty.SortIndex = 0;
                showVolumeProperty.AssignedProperty.Add("property.VolumeBars.Filter.Active");
                showVolumeProperty.AssignedProperty.Add("property.VolumeHeightPercent");
                showVolumeProperty.AssignedProperty.Add("property.VolumeOpacityPercent");
                showVolumeProperty.AssignedProperty.Add("property.VolumeColoringMode");
                showVolumeProperty.AssignedProperty.Add("property.VolumeFixedColor");
                showVolumeProperty.AssignedProperty.Add("property.VolumeUpColor");
                showVolumeProperty.AssignedProperty.Add("property.VolumeDownColor");
                showVolumeProperty.AssignedProperty.Add("property.showVolumeMarker");
                showVolumeProperty.AssignedProperty.Add("property.Volume.UseTicksData");
                showVolumeProperty.AssignedProperty.Add("property.Volume.FontColor");

                ret_val.Add(showVolumeProperty);

                DynProperty filterProperty = new DynProperty("property.VolumeBars.Filter.Active", m_isFilterActive, 4, "property.Volume");
                // Operator and value entries below are shown only while the filter is on.
                filterProperty.Enabled = Visible;
                filterProperty.SortIndex = 2;
                filterProperty.AssignedProperty = new List<string>() { "property.VolumeBars.Filter.Operator", "property.VolumeBars.Filter.Value" };
                filterProperty.DynPropertyRelationType = DynPropertyRelation.Direct;
                ret_val.Add(filterProperty);

                DynProperty filterOperator = new DynProperty("property.VolumeBars.Filter.Operator", (int)m_filterOperator, 185, "property.Volume");
                filterOperator.SortIndex = 3;
                filterOperator.COMBOBOX_TYPE = 0;
                filterOperator.ObjectVariants = new object[] { new Utils.ComboItem("=", (int)ComparingSymbols.Equal),
                                                               new Utils.ComboItem(">", (int)ComparingSymbols.Greater),
                                                               new Utils.ComboItem(">=", (int)ComparingSymbols.GreaterEqual),
                                                               new Utils.ComboItem("<", (int)ComparingSymbols.Less),
                                                               new Utils.ComboItem("<=", (int)ComparingSymbols.LessEqual)};
                filterOperator.Visible = m_isFilterActive;
                ret_val.Add(filterOperator);

                DynProperty filterValueProperty = new DynProperty("property.VolumeBars.Filter.Value", m_filterValue, 0, "property.Volume");
                filterValueProperty.SortIndex = 4;
                filterValueProperty.Visible = m_isFilterActive;
                filterValueProperty.Minimal = 0;
                ret_val.Add(filterValueProperty);

                DynProperty heightProperty = new DynProperty("property.VolumeHeightPercent", volumeHeight, 0, "property.Volume");
                heightProperty.SortIndex = 5;
                heightProperty.Maximal = 100;
                heightProperty.Enabled = Visible;
                heightProperty.Minimal = 0;
                heightProperty.DecimalPlaces = 0;
                ret_val.Add(heightProperty);

                DynProperty methodProperty = new DynProperty("property.VolumeColoringMode", Convert.ToInt32(m_volumeMode), 185, "property.Volume");
                methodProperty.ObjectVariants = new object[] { 
                                        new Utils.ComboItem(Localizer.Translate("chart.volumeColoringMode.ByBar"), (int)VolumeColoringMode.ByBar), 
                                        new Utils.ComboItem(Localizer.Translate("chart.volumeColoringMode.ByDifference"), (int)VolumeColoringMode.ByBarsDifference),
                                        new Utils.ComboItem(Localizer.Translate("chart.volumeColoringMode.Fixed"), (int)VolumeColoringMode.Fixed),
                                        new Utils.ComboItem(Localizer.Translate("chart.volumeColoringMode.ByMovingAverage"), (int)VolumeColoringMode.ByMovingAverage)                                            
                                    };
                methodProperty.SortIndex = 8;
                // Coloring mode is disabled in split mode because GetBarColor ignores it there.
                methodProperty.Enabled = Visible && cashSettings != null && cashSettings.VolumeMode != VolumeMode.SplittedVolume;

                methodProperty.EnabilityValue = new int[] { 0, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
                ret_val.Add(methodProperty);

                // These entries read brush colors, so ThemeChanged must already have run.
                DynProperty volumeFixedColor = new DynProperty("property.VolumeFixedColor", volumeFixedBrush.Color.ToArgb(), 2, "property.Volume");
                volumeFixedColor.SortIndex = 9;
                volumeFixedColor.Enabled = Visible;
                ret_val.Add(volumeFixedColor);

                DynProperty volumeUpColor = new DynProperty("property.VolumeUpColor", volumeUpBrush.Color.ToArgb(), 2, "property.Volume");
                volumeUpColor.SortIndex = 10;
                volumeUpColor.Enabled = Visible;
                ret_val.Add(volumeUpColor);

                DynProperty volumeDownColor = new DynProperty("property.VolumeDownColor", volumeDownBrush.Color.ToArgb(), 2, "property.Volume");
                volumeDownColor.SortIndex = 11;
                volumeDownColor.Enabled = Visible;
                ret_val.Add(volumeDownColor);

                // Font color and the marker toggle are offered only when the action processor
                // reports the volume marker action as enabled.
                if (m_actionProcessor != null && m_actionProcessor.GetAdvancedChartActionState(MenuItemFactory.Create(MenuItemKind.VolumeMarker, null, true)).Enabled)
                {
                    DynProperty fontColor = new DynProperty("property.Volume.FontColor", VolumeFontColor.ToArgb(), 2, "property.Volume");
                    fontColor.Enabled = Visible;
                    fontColor.SortIndex = 13;
                    ret_val.Add(fontColor);

                    DynProperty showVolumeMarkerProperty = new DynProperty("property.showVolumeMarker", m_drawVolumeMarker, 4, "property.Volume");
                    showVolumeMarkerProperty.SortIndex = 20;
                    showVolumeMarkerProperty.Enabled = Visible;
                    ret_val.Add(showVolumeMarkerProperty);
                }

                DynProperty movingAverageActiveProperty = new DynProperty("property.VolumeBars.MovingAverage.Active", m_isMovingAverageActive, 4, "property.Volume");
                movingAverageActiveProperty.SortIndex = 15;
                movingAverageActiveProperty.DynPropertyRelationType = DynPropertyRelation.Direct;
                movingAverageActiveProperty.AssignedProperty = new List<string>() { "property.VolumeBars.MovingAverage.Line" };
                ret_val.Add(movingAverageActiveProperty);

                DynProperty lineProperty = new DynProperty("property.VolumeBars.MovingAverage.Line", m_lineColor.GetLineStr(), 187, "property.Volume");
                lineProperty.Visible = m_isMovingAverageActive;
                lineProperty.SortIndex = 16;
                ret_val.Add(lineProperty);

                DynProperty movingAveragePeriod = new DynProperty("property.VolumeBars.MovingAverage.Period", m_movingAveragePeriod, 0, "property.Volume");
                movingAveragePeriod.SortIndex = 17;
                // A minimum of 1 keeps the period usable as the divisor of the averages.
                movingAveragePeriod.Minimal = 1;
                ret_val.Add(movingAveragePeriod);

                return ret_val;
            }
        }

        /// <summary>Method invoked when user changes certain properties.</summary>
        /// <param name="properties">All properties changed by user.</param>
        public override void callBack(System.Collections.ArrayList properties)
        {
            // Each value is applied only when its property is in the list, so a partial update
            // leaves the other settings as they were.
            base.callBack(properties);

            DynProperty property = DynProperty.FindProperty(properties, "property.showVolume");
            // Visible writes through to cashSettings.ShowVolume and does nothing without settings.
            if (property != null) Visible = (bool)property.Value;

            property = DynProperty.FindProperty(properties, "property.VolumeBars.Filter.Active");
            if (property != null)
                m_isFilterActive = (bool)property.Value;

            property = DynProperty.FindProperty(properties, "property.VolumeBars.Filter.Operator");
            if (property != null)
                m_filterOperator = (ComparingSymbols)(int)property.Value;

            property = DynProperty.FindProperty(properties, "property.VolumeBars.Filter.Value");
            if (property != null)
                m_filterValue = (int)property.Value;

            property = DynProperty.FindProperty(properties, "property.VolumeHeightPercent");
            if (property != null)
                volumeHeight = (int)property.Value;

            property = DynProperty.FindProperty(properties, "property.VolumeFixedColor");
            if (property != null)
                volumeFixedBrush.Color = Color.FromArgb((int)property.Value);

            property = DynProperty.FindProperty(properties, "property.VolumeUpColor");
            if (property != null)
                volumeUpBrush.Color = Color.FromArgb((int)DynProperty.GetValue(properties, "property.VolumeUpColor", volumeUpBrush.Color.ToArgb()));

            property = DynProperty.FindProperty(properties, "property.VolumeDownColor");
            if (property != null) volumeDownBrush.Color = Color.FromArgb((int)property.Value);

            property = DynProperty.FindProperty(properties, "property.VolumeColoringMode");
            if (property != null) m_volumeMode = (VolumeColoringMode)Convert.ToInt32(property.Value);

            property = DynProperty.FindProperty(properties, "property.showVolumeMarker");
            if (property != null)
                m_drawVolumeMarker = (bool)property.Value;

            property = DynProperty.FindProperty(properties, "property.Volume.FontColor");
            if (property != null)
                VolumeFontColor = Color.FromArgb((int)property.Value);

            property = DynProperty.FindProperty(properties, "property.VolumeBars.MovingAverage.Active");
            if (property != null)
                m_isMovingAverageActive = (bool)property.Value;

            property = DynProperty.FindProperty(properties, "property.VolumeBars.MovingAverage.Period");
            if (property != null)
                m_movingAveragePeriod = (int)property.Value;

            property = DynProperty.FindProperty(properties, "property.VolumeBars.MovingAverage.Line");
            // The value is cast to LineStyle; the setter copies it into m_lineColor and rebuilds
            // the pen.
            if (property != null)
                MovingAverageLine = (LineStyle)property.Value;

            // The rebuild runs after every callback so period or activation changes take effect,
            // though it still starts only when visible and with the average on.
            UpdateVolumeCache();
        }

        #endregion
    }
}
