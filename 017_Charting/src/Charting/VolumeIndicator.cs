/*
 * Draws a volume histogram under the price chart, one rectangle per visible bar, scaled so the
 * largest absolute visible volume fills volumeHeightPercent of the window height, plus an optional
 * moving-average line and a label for the series' latest volume. The CashSeries setter binds a
 * ChartSeries2 and subscribes to its reload, new-interval and quote events, whose handlers keep
 * movingAverageCache (bar index to average) and movingAverageSum (volume of the period-1 bars
 * before the newest) current. RecalcMovingAverage rebuilds the whole cache on a pool thread under
 * movingAverageLock, and Draw reads the cache and picks colours through GetCurrentBrush.
 * ThemeChanged creates the brushes, font and pen that Draw, Properties and callBack dereference,
 * so it has to run before them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using System.Drawing.Drawing2D;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading;
using MenuAction = global::Charting.ChartActionType;
using ContextMenuFactory = global::Charting.ChartAction;

namespace Charting
{
    public partial class VolumeIndicator : ChartIndicatorBase
    {
        /// <summary>
        /// Visibility is stored in the shared cashSettings, not in this object: with no settings
        /// the indicator reports hidden and ignores writes.
        /// </summary>
        public override Boolean Visible
        {
            get
            {
                if (cashSettings == null)
                    return false;
                else
                    return cashSettings.EnableVolHistDrawer;
            }
            set
            {
                if (cashSettings != null)
                    cashSettings.EnableVolHistDrawer = value;
            }
        }

        /// <summary>
        /// The getter is a cast of Series, so it is null whenever Series is null or holds another
        /// series type.
        /// </summary>
        public ChartSeries2 CashSeries
        {
            get { return (ChartSeries2)Series; }
            set
            {
                // Handlers come off the old series and its CashItem before Series is replaced,
                // because CashSeries reads Series; otherwise the old series would keep calling
                // into this instance.
                if (Series != null)
                {
                    CashSeries.VolumeReloadFinished -= CashSeriesUpdateEnd;
                    if (CashSeries.CashItem != null)
                    {
                        CashSeries.CashItem.backupedModified -= IntervalChanged;
                        CashSeries.CashItem.QuoteReceived -= QuoteReceived;
                    }
                }

                Series = value;
                // The setter dereferences value and cashSettings with no null check, so both must
                // be non-null here.
                value.VolumeReloadFinished += CashSeriesUpdateEnd;

                // With tick data drawn, the averages are not rebuilt and the cache is just
                // emptied, so no average line or average colouring shows until a later
                // recalculation.
                if(!cashSettings.DrawTicks)
                    RecalcMovingAverage();
                else
                    movingAverageCache.Clear();

                if (value.CashItem != null)
                {
                    value.CashItem.backupedModified += IntervalChanged;
                    value.CashItem.QuoteReceived += QuoteReceived;
                    // The looked-up instrument is kept for its lot size, which Draw passes to the
                    // volume filter.
                    instrument = UserSession.Current.GetInstrumentCache().FindInstrument(value.CashItem.InstrumentDescription);
                }
            }
        }

        /// <summary>
        /// The getter gives Color.Empty until a colour is first set; the setter disposes the
        /// previous brush before creating the new one.
        /// </summary>
        private Color textColor
        {
            get { return (textBrushVal == null) ? Color.Empty : textBrushVal.Color; }
            set
            {
                if (textBrushVal != null)
                    textBrushVal.Dispose();
                textBrushVal = new SolidBrush(value);
            }
        }

        public bool IsEmpty
        {
            // maxVolume is only computed inside Draw, so this reflects the last drawn frame; with
            // no visible bars Draw leaves it at negative infinity, which the <= 0 test also
            // catches.
            get { return (Series == null || Series.Count == 0 || maxVolume <= 0); }
        }

        /// <summary>
        /// The getter returns the stored style object itself; the setter copies the new values into
        /// it with Set and rebuilds the pen, disposing the old pen first.
        /// </summary>
        ChartStyles.LineStyle movingAverageLine
        {
            get { return movingAverageLineStyle; }
            set
            {
                if (movingAveragePen != null)
                    movingAveragePen.Dispose();

                movingAverageLineStyle.Set(value);
                movingAveragePen = new Pen(movingAverageLineStyle.lineColor, (float)movingAverageLineStyle.width);
                Utils.ApplyLineStyle(movingAveragePen, movingAverageLine.dashStyle);
            }
        }

        /// <summary>
        /// Sets defaults only (30% height, period 21, filter off); brushes, font and pen stay null
        /// until ThemeChanged runs.
        /// </summary>
        public VolumeIndicator(ChartActionProcessor actionProcessor, CashItemSettings cashSettings)
        {
            this.showVolumeMarker = true;
            this.volumeHeightPercent = 30;
            this.actionProcessor = actionProcessor;
            this.cashSettings = cashSettings;
            this.filterActive = false;
            this.filterOperator = ComparingSymbols.Less;
            this.filterValue = 0;
            this.drawMovingAverageMarker = false;
            this.movingAveragePeriod = 21;
            this.movingAverageLineStyle = new ChartStyles.LineStyle(Color.Blue, 0, 1);
            this.movingAverageCache = new Dictionary<int, double>();
            this.movingAverageSum = 0;
        }

        /// <summary>
        /// Works only when advParams is a DrawParams with a Chart; otherwise nothing is drawn and
        /// maxVolume keeps its value from the previous call.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, Object advParams = null)
        {
            if (!this.Visible)
                return;

            try
            {
                DrawParams curAdvParams = advParams as DrawParams;

                if (curAdvParams != null && curAdvParams.Chart != null)
                {
                    AdvancedChartDrawingType advType = curAdvParams.Chart.ChartStyle;

                    // this drawer isn't compatible with LinesBreak
                    if (advType == AdvancedChartDrawingType.LinesBreak || advType == AdvancedChartDrawingType.Kagi)
                        return;

                    // The bound series wins; the renderer's series is a fallback for an unbound
                    // indicator.
                    ChartSeries2 cashSeries = CashSeries ?? curAdvParams.SeriesRenderer?.Series as ChartSeries2;
                    if (cashSeries == null)
                        return;

                    Rectangle wnd = window.ClientRectangle;
                    // The bars in view (oldest first); each knows its index in the series.
                    List<BarInfo> items = cashSeries.Bars;

                    gr.SetClip(wnd);

                    // Bar spacing is truncated to whole pixels with a floor of 1, so a spacing of
                    // 0.6 still gives 1-pixel bars.
                    int itemWidth = Math.Max(1, (int)window.BarSpacing); // width of the volume histogram item
                    int barWidth = itemWidth;

                    // Final right position of the volume histogram item
                    double x = wnd.Right - itemWidth;

                    int deltaPixels = 0;
                    int dummy = 1;

                    AdvancedChartRenderer.CalculateBarMetrics(window, out dummy, out deltaPixels);

                    // The maximum is taken over the raw absolute volumes of the visible bars,
                    // before any delta substitution: volumes 100, -250 and 50 give 250.
                    maxVolume = double.NegativeInfinity;

                    for (int i = 0; i < items.Count; i++)
                    {
                        double currentVolume = Math.Abs(items[i].Volume);
                        if (currentVolume > maxVolume)
                        {
                            maxVolume = currentVolume;
                        }
                    }

                    if (IsEmpty)
                        return;

                    // The window share is computed in integer arithmetic before dividing by
                    // maxVolume: height 400 at 30% gives 120 pixels, and with maxVolume 250 each
                    // unit of volume is 0.48 pixels.
                    double heightScale = (wnd.Height * this.volumeHeightPercent / 100) / maxVolume;

                    SolidBrush currentBrush = fixedColorBrush;
                    // The last bar's average is refreshed with its live volume as (sum of the
                    // previous period-1 bars + current volume) / period; with period 21, a prior
                    // sum of 2000 and volume 100 this stores 100.
                    if (drawMovingAverageMarker)
                    {
                        int lastIndex = cashSeries.Count - 1;
                        double currentVolume = cashSeries.GetVolumeValue(lastIndex);
                        int itemId = cashSeries.GetIndex(lastIndex, CompareMode.Exact);
                        ModifyDataBySettingsFilter(ref currentVolume, itemId, curAdvParams.Instrument, cashSeries);
                        movingAverageCache[itemId] = (movingAverageSum + currentVolume) / movingAveragePeriod;
                    }

                    double currentGraphVolume = 0, nextGraphVolume = 0;

                    // Bars wider than one pixel lose one column so neighbouring bars keep a
                    // 1-pixel gap.
                    int pixelsInLine = barWidth > 1 ? barWidth - 1 : 1;
                    List<Point> movingAverageLine = new List<Point>();

                    // Bars are walked newest first, so the average points collect right to left.
                    for (int i = items.Count - 1; i >= 0; x -= itemWidth, i--)
                    {
                        // Get the current X shift: the left edge of the bar's slot.
                        x = window.PointsConverter.BarIndexToPixel(items[i].SourceIndex) - itemWidth / 2.0;
                        int curX = (int)x + deltaPixels;

                        // Calculate heights
                        nextGraphVolume = items[i].Volume;
                        ModifyDataBySettingsFilter(ref nextGraphVolume, items[i].SourceIndex, curAdvParams.Instrument, cashSeries);
                        // The comparison volume is the previous bar's; for the oldest visible bar
                        // it comes from the series bar before it, or 0 at the series start.
                        if (i > 0)
                            currentGraphVolume = items[i - 1].Volume;
                        else
                            currentGraphVolume = items[0].SourceIndex > 0 ? cashSeries.GetVolumeValue(items[0].SourceIndex - 1) : 0;

                        // The bar top is measured up from the window bottom using the volume after
                        // delta substitution, so negative deltas draw as tall as positive ones.
                        int currentGraphVolumeHeight = (int)((wnd.Bottom - Math.Abs(nextGraphVolume) * heightScale));
                        ModifyDataBySettingsFilter(ref currentGraphVolume, items[i].SourceIndex - 1, curAdvParams.Instrument, cashSeries);

                        double ma;
                        // A point is added only for bars with a cached, non-NaN average; the first
                        // period-1 bars of the series never have one.
                        if (drawMovingAverageMarker && items[i].SourceIndex != -1 && movingAverageCache.TryGetValue(items[i].SourceIndex, out ma) && !double.IsNaN(ma))
                            movingAverageLine.Add(new Point((int)x + pixelsInLine / 2, (int)(wnd.Bottom - Math.Abs(movingAverageCache[items[i].SourceIndex]) * heightScale)));

                        // Bars that fail the comparison are skipped entirely, with no rectangle or
                        // text, but their average point has already been added.
                        if (this.filterActive)
                        {
                            var tick = Math.Abs(nextGraphVolume);

                            // In total-volume mode the absolute volume is compared, otherwise the
                            // signed one; a lot size of -1 is passed when no instrument was found.
                            if (!Utils.IsValueIsDesiredByComparingSymbols(cashSettings.RawVolumeColoringMode == VolumeMode.TotalVolume ? tick : nextGraphVolume,
                                this.filterValue, filterOperator, instrument != null ? instrument.LotSize : -1))
                                continue;
                        }

                        // Stacked mode puts ask volume at the bottom in the up colour and bid
                        // volume on top in the down colour: with Bottom 400, scale 0.5, ask 60 and
                        // bid 40, the buy rectangle spans y 370 to 400 and the sell rectangle y
                        // 350 to 370.
                        if (cashSettings.RawVolumeColoringMode == VolumeMode.TotalVolumeDelta && CashItemSettings.isOptionEnabled && cashSettings.DrawTicks)
                        {
                            currentGraphVolumeHeight = (int)(wnd.Bottom - Math.Abs(items[i].AskVolume) * heightScale);
                            Rectangle buyRect = new Rectangle(curX - deltaPixels, currentGraphVolumeHeight, pixelsInLine, wnd.Bottom - currentGraphVolumeHeight);
                            gr.FillRectangle(upBrush, buyRect);
                            DrawVolumeText(gr, buyRect, items[i].AskVolume, curAdvParams);

                            currentGraphVolumeHeight = (int)(buyRect.Y - Math.Abs(items[i].BidVolume) * heightScale);
                            Rectangle sellRect = new Rectangle(curX - deltaPixels, currentGraphVolumeHeight, pixelsInLine, buyRect.Y - currentGraphVolumeHeight);
                            gr.FillRectangle(downBrush, sellRect);
                            DrawVolumeText(gr, sellRect, items[i].BidVolume, curAdvParams);
                        }
                        else
                        {
                            // This bar's volume goes in as GetCurrentBrush's currentVolume and the
                            // previous bar's as nextVolume; -1 marks a missing average and turns
                            // off average-based colouring.
                            currentBrush = GetCurrentBrush(items[i].Open, items[i].Close, currentGraphVolume, nextGraphVolume, movingAverageCache.ContainsKey(items[i].SourceIndex) ? movingAverageCache[items[i].SourceIndex] : -1);
                            Rectangle curRect = new Rectangle(curX - deltaPixels, currentGraphVolumeHeight, pixelsInLine, wnd.Bottom - currentGraphVolumeHeight);
                            gr.FillRectangle(currentBrush, curRect);
                            DrawVolumeText(gr, curRect, nextGraphVolume, curAdvParams);
                        }
                    }

                    // The label describes the last bar of the whole series, whether or not it is
                    // in view.
                    int curIndex = cashSeries.Count - 1;
                    if (curIndex >= 0 && showVolumeMarker)
                    {
                        double currentVolume = cashSeries.GetVolumeValue(curIndex);
                        // The previous volume falls back to 0 when the series has a single bar.
                        currentGraphVolume = curIndex != 0 ? cashSeries.GetVolumeValue(curIndex - 1) : 0;
                        if (curAdvParams != null)
                        {
                            ModifyDataBySettingsFilter(ref currentVolume, curIndex, curAdvParams.Instrument, cashSeries);
                            if (curIndex != 0)
                                ModifyDataBySettingsFilter(ref currentGraphVolume, curIndex - 1, curAdvParams.Instrument, cashSeries);
                            string volumeText = CashItemSettings.isOptionEnabled && cashSettings.DrawTicks ?
                                ChartSeries2.FormatVolume(currentVolume, cashSettings.RawVolumeColoringMode, curAdvParams.Instrument) :
                                Utils.FormatVolume(currentVolume, AccountMetrics.GetVolumeUnit(curAdvParams.Instrument, currentVolume, true, global::com.TalnoNor.Trading.cache.ProductType.General), null);

                            int height = (int)(wnd.Bottom - Math.Abs(currentVolume) * heightScale);
                            // The label is kept at least 6 pixels above the bottom: a computed top
                            // of 397 with Bottom 400 becomes 394.
                            if ((wnd.Bottom - height) < 6)
                                height = wnd.Bottom - 6;

                            // Cache keys are the values GetIndex returns, so the position is
                            // converted before the lookup.
                            int index = cashSeries.GetIndex(curIndex, CompareMode.Exact);
                            // Columns 1 and 2 of the last bar are passed as the open and close
                            // arguments for ByBar colouring.
                            currentBrush = GetCurrentBrush(cashSeries.GetValue(curIndex, 1),
                                cashSeries.GetValue(curIndex, 2),
                                currentGraphVolume, currentVolume, movingAverageCache.ContainsKey(index) ? movingAverageCache[index] : -1);

                            // The label is only queued on the draw parameters here, to be drawn by
                            // whoever processes Labels.
                            curAdvParams.Labels.Add(new ChartDrawItem(
                                MarkerKind.Volume, -1, currentBrush, volumeText, null, null, null, height));
                        }
                    }

                    // The line is extended past both edges using the averages of the bar just
                    // after the newest visible bar and the bar just before the oldest, so it does
                    // not stop short of the window edge.
                    if (drawMovingAverageMarker && movingAverageLine.Count > 0)
                    {
                        int lastId = items[items.Count - 1].SourceIndex;
                        double lastMovingAverage;
                        // This point goes first because the list runs from newest to oldest.
                        if (lastId != -1 && movingAverageCache.TryGetValue(lastId + 1, out lastMovingAverage) && !double.IsNaN(lastMovingAverage))
                            movingAverageLine.Insert(0, new Point(wnd.Right + itemWidth + pixelsInLine / 2, (int)(wnd.Bottom - Math.Abs(lastMovingAverage) * heightScale)));
                        int firstId = items[0].SourceIndex;
                        double firstMovingAverage;
                        if (firstId != -1 && movingAverageCache.TryGetValue(firstId - 1, out firstMovingAverage) && !double.IsNaN(firstMovingAverage))
                            movingAverageLine.Add(new Point(wnd.Left - itemWidth + pixelsInLine / 2, (int)(wnd.Bottom - Math.Abs(firstMovingAverage) * heightScale)));

                        gr.DrawLines(movingAveragePen, movingAverageLine.ToArray());
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Shared format that centres the text horizontally and puts it at the bottom of the bar.
        /// </summary>
        private static readonly StringFormat BottomCenterFormat = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Far };

        /// <summary>
        /// Text is drawn only in bars wider than 10 pixels, and only if it fits with 8 pixels to
        /// spare in each direction: a 20x30 bar takes an 11x12 label (12 &gt; 11 and 22 &gt; 12).
        /// </summary>
        void DrawVolumeText(Graphics gr, Rectangle barRect, double currentVolume, DrawParams param)
        {
            if (barRect.Width > 10)
            {
                // In tick mode the value is formatted by the series for the current coloring mode;
                // otherwise a volume unit is looked up for the instrument and is null when there
                // are no parameters.
                string volumeText = CashItemSettings.isOptionEnabled && cashSettings.DrawTicks ? ChartSeries2.FormatVolume(currentVolume, cashSettings.RawVolumeColoringMode, param != null ? param.Instrument : null) : 
                    Utils.FormatVolume(currentVolume, param != null ? AccountMetrics.GetVolumeUnit(param.Instrument, currentVolume, true, global::com.TalnoNor.Trading.cache.ProductType.General) : null, null);
                SizeF measuredText = gr.MeasureString(volumeText, textFont);
                if (barRect.Width - 8 > measuredText.Width && barRect.Height - 8 > measuredText.Height)
                    gr.DrawString(volumeText, textFont, textBrushVal, barRect, BottomCenterFormat);
            }
        }

        /// <summary>
        /// Leaves the value unchanged unless tick data is drawn, the mode is Delta and the interval
        /// at index has statistics. Then it replaces the value with that interval's delta. Missing
        /// series, instrument or CashItem also leave it unchanged.
        /// </summary>
        void ModifyDataBySettingsFilter(ref double currentVolume, int index, IInstrument instrument, ChartSeries2 cashItemSeries)
        {
            if (cashItemSeries == null || instrument == null || cashItemSeries.CashItem == null)
                return;

            Charting3.BaseInterval item = cashItemSeries.CashItem.GetInterval(index);
            Charting3.VolumeStatistics info = item?.Info;

            // With tick data drawn, delta mode shows the bar's buy minus sell volume.
            if (info != null && cashSettings.DrawTicks && cashSettings.RawVolumeColoringMode == VolumeMode.Delta)
            {
                currentVolume = info.Delta;
            }
        }

        /// <summary>
        /// Called when the interval data changes. When a new last interval appears, it re-sums the
        /// volumes of the period-1 bars before the newest and seeds the new key with 0. The seeded
        /// key turns away repeat notifications for the same length and lets QuoteReceived start
        /// updating that bar.
        /// </summary>
        void IntervalChanged(Charting3.ChartHost cashItem, int oldLength, int newLength)
        {
            if (Series == null)
                return;

            ChartSeries2 cashItemSeries = CashSeries;
            IInstrument instrument = UserSession.Current.GetInstrumentCache().FindInstrument(cashItemSeries.CashItem.InstrumentDescription);

            lock (movingAverageLock)
            {
                // No instrument, or a key that already exists for the new last interval, means no
                // work and the sum stays as it was.
                if (instrument == null || movingAverageCache.ContainsKey(newLength - 1))
                    return;

                movingAverageSum = 0;
                // The loop covers positions Count-2 down to Count-period: with Count 100 and
                // period 21 it sums positions 98 to 79, which is 20 bars.
                for (int i = cashItemSeries.Count - 2; i > cashItemSeries.Count - 1 - movingAveragePeriod; i--)
                {
                    double currentVolume = cashItemSeries.GetVolumeValue(i);
                    ModifyDataBySettingsFilter(ref currentVolume, cashItemSeries.GetIndex(i, CompareMode.Exact), instrument, cashItemSeries);
                    movingAverageSum += currentVolume;
                }

                movingAverageCache.Add(newLength - 1, 0);
            }
        }

        /// <summary>
        /// Updates only the newest bar's average, and only once its key exists in the cache, using
        /// the same sum-plus-live-volume formula as Draw.
        /// </summary>
        void QuoteReceived(Charting3.ChartHost arg1, QuoteMessage arg2)
        {
            if (Series == null)
                return;

            ChartSeries2 cashItemSeries = CashSeries;
            IInstrument instrument = UserSession.Current.GetInstrumentCache().FindInstrument(cashItemSeries.CashItem.InstrumentDescription);
            int curIndex = cashItemSeries.Count - 1;

            // This check reads the cache without the lock; only the write below is locked.
            if (instrument == null || !movingAverageCache.ContainsKey(curIndex))
                return;

            if (drawMovingAverageMarker)
            {
                double currentVolume = cashItemSeries.GetVolumeValue(curIndex);
                int itemId = cashItemSeries.GetIndex(curIndex, CompareMode.Exact);
                ModifyDataBySettingsFilter(ref currentVolume, itemId, instrument, cashItemSeries);
                lock (movingAverageLock)
                    movingAverageCache[itemId] = (movingAverageSum + currentVolume) / movingAveragePeriod;
            }
        }

        /// <summary>
        /// A full volume reload rebuilds every average.
        /// </summary>
        void CashSeriesUpdateEnd()
        {
            RecalcMovingAverage();
        }

        /// <summary>
        /// Any rebuild still running is aborted first, so at most one worker writes the cache at a
        /// time.
        /// </summary>
        void RecalcMovingAverage()
        {
            if (movingAverageWorkerThread != null)
            {
                movingAverageWorkerThread.Abort();
                movingAverageWorkerThread = null;
            }

            // The rebuild is skipped when the indicator is hidden or when neither the average line
            // nor average-based colouring needs it; the cache then keeps its old contents.
            if (!Visible || (!drawMovingAverageMarker && volumeColoringMode != VolumeColoringMode.ByMovingAverage))
                return;

            // The returned thread is kept so a later call or Dispose can abort it.
            movingAverageWorkerThread = AppHost.ThreadPoolHost.Run(new System.Threading.WaitCallback(RecalcMovingAverage));
        }

        /// <summary>
        /// Needs more bars than the period; otherwise it returns and leaves the cache untouched.
        /// </summary>
        void RecalcMovingAverage(object state = null)
        {
            if (Series == null || CashSeries.CashItem == null)
                return;

            ChartSeries2 cashItemSeries = CashSeries;
            IInstrument instrument = UserSession.Current.GetInstrumentCache().FindInstrument(cashItemSeries.CashItem.InstrumentDescription);

            if (instrument == null || movingAveragePeriod >= cashItemSeries.Count)
                return;

            lock (movingAverageLock)
            {
                // Readers see an empty cache from here until the finished dictionary is swapped
                // in.
                movingAverageCache.Clear();
                movingAverageSum = 0;
                Dictionary<int, double> itemsVolume = new Dictionary<int, double>();

                int itemsCount = cashItemSeries.Count;
                for (int i = 0; i < itemsCount; i++)
                {
                    int itemId = cashItemSeries.GetIndex(i, CompareMode.Exact);
                    double currentVolume = cashItemSeries.GetVolumeValue(i);
                    ModifyDataBySettingsFilter(ref currentVolume, itemId, instrument, cashItemSeries);

                    // If two positions map to the same key, the rebuild stops with the cache empty
                    // and the sum at zero.
                    if (!itemsVolume.ContainsKey(itemId))
                        itemsVolume.Add(itemId, currentVolume);
                    else
                        return;

                    // Positions itemsCount-period to itemsCount-2 are summed: with 100 bars and
                    // period 21 that is positions 79 to 98, the same 20 bars IntervalChanged sums.
                    if (i < itemsCount - 1 && i > itemsCount - movingAveragePeriod - 1)
                        movingAverageSum += currentVolume;
                }

                Dictionary<int, double> resultDictionary = new Dictionary<int, double>();

                // A plain average over the period bars ending at each position: with period 3 and
                // volumes 10, 20, 30, 40, positions 2 and 3 get 20 and 30, and positions 0 and 1
                // get no entry.
                for (int i = movingAveragePeriod - 1; i < itemsCount; i++)
                {
                    double ma = 0;
                    for (int j = i - (movingAveragePeriod - 1); j <= i; j++)
                    {
                        int itemId = cashItemSeries.GetIndex(j, CompareMode.Exact);
                        ma += itemsVolume[itemId];
                    }

                    resultDictionary.Add(cashItemSeries.GetIndex(i, CompareMode.Exact), ma / movingAveragePeriod);
                }

                // The finished dictionary replaces the old one in a single assignment.
                movingAverageCache = resultDictionary;
            }

            movingAverageWorkerThread = null;
        }

        /// <summary>
        /// Starts from the fixed colour and returns it whenever no rule below decides. Equal
        /// values, unknown modes and an average of -1 keep it.
        /// </summary>
        private SolidBrush GetCurrentBrush(double open, double close, double nextVolume, double currentVolume, double movingAverage)
        {
            SolidBrush u_volume_LightTurquoise = fixedColorBrush;
            // Stacked ask/bid mode draws its own colours, so single bars are always fixed-coloured
            // here.
            if (cashSettings.RawVolumeColoringMode == VolumeMode.TotalVolumeDelta)
                return u_volume_LightTurquoise;

            if (volumeColoringMode == VolumeColoringMode.Fixed)
            {
                // Fixed mode colours by the sign of the volume only in total-volume mode, and zero
                // counts as down.
                if (cashSettings.RawVolumeColoringMode == VolumeMode.TotalVolume)
                {
                    if (currentVolume > 0)
                        u_volume_LightTurquoise = upBrush;
                    else
                        u_volume_LightTurquoise = downBrush;
                }
            }
            else if (volumeColoringMode == VolumeColoringMode.ByBar)
            {
                if (open > close)
                    u_volume_LightTurquoise = downBrush;
                else if (open < close)
                    u_volume_LightTurquoise = upBrush;
            }
            else if (volumeColoringMode == VolumeColoringMode.ByDifference)
            {
                // Here currentVolume is the bar's own volume and nextVolume the previous bar's, as
                // Draw passes them, so a rise is up.
                if (currentVolume > nextVolume)
                    u_volume_LightTurquoise = upBrush;
                else if (currentVolume < nextVolume)
                    u_volume_LightTurquoise = downBrush;
            }
            else if (movingAverage != -1 && volumeColoringMode == VolumeColoringMode.ByMovingAverage)
            {
                // With an average of 100, a volume of 150 is up and 80 is down.
                if (currentVolume > movingAverage)
                    u_volume_LightTurquoise = upBrush;
                else if (currentVolume < movingAverage)
                    u_volume_LightTurquoise = downBrush;
            }

            return u_volume_LightTurquoise;
        }

        /// <summary>
        /// Unsubscribes the same handlers the CashSeries setter attached and aborts any running
        /// worker before base cleanup.
        /// </summary>
        public override void Dispose()
        {
            if (Series != null)
                CashSeries.VolumeReloadFinished -= CashSeriesUpdateEnd;
            if (Series != null && CashSeries.CashItem != null)
            {
                CashSeries.CashItem.backupedModified -= IntervalChanged;
                CashSeries.CashItem.QuoteReceived -= QuoteReceived;
            }

            if (movingAverageWorkerThread != null)
            {
                movingAverageWorkerThread.Abort();
                movingAverageWorkerThread = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Replaces the three volume brushes with theme colours, disposing the old ones, so colours
        /// set through callBack are replaced too; the font and the average line style are reset
        /// from the theme as well.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            ThemeColors currentThemeColors = ThemeManager.Instance.ActiveTheme.Colors;
            fixedColorBrush?.Dispose();
            upBrush?.Dispose();
            downBrush?.Dispose();
            fixedColorBrush = ChartStyles.BrushFactory.CreateSolidBrush(currentThemeColors.Chart_VolumeFixedColor);
            upBrush = ChartStyles.BrushFactory.CreateSolidBrush(currentThemeColors.Chart_VolumeUpColor);
            downBrush = ChartStyles.BrushFactory.CreateSolidBrush(currentThemeColors.Chart_VolumeDownColor);
            textColor = currentThemeColors.Chart_VolumeBarFontColor;
            textFont = AppHost.AppContext2.GetInstance().FontList.GetChartVolumeBarFont();
            movingAverageLine = new ChartStyles.LineStyle(ThemeManager.Instance.ActiveTheme.Colors.Chart_VolumeBars_MovingAverageColor, 0, 1);
        }

        /// <summary>
        /// Builds the editor items for this indicator on top of the base list, each with a sort
        /// position, a default taken from the current state, and the names of the items it controls
        /// in actList.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;

                ChartStyles.PropertyItem prop = new ChartStyles.PropertyItem("property.showVolume", Visible, 4, "property.Volume");
                prop.SortIndex = 0;

                prop.actList.AddRange(new String[]
                    {
                        "property.VolumeBars.Filter.Active",
                        "property.VolumeHeightPercent",
                        "property.VolumeOpacityPercent",
                        "property.VolumeColoringMode",
                        "property.VolumeFixedColor",
                        "property.VolumeUpColor",
                        "property.VolumeDownColor",
                        "property.showVolumeMarker",
                        "property.Volume.UseTicksData",
                        "property.Volume.FontColor",
                    });
                // Entries named in actList are the items the editor ties to this checkbox.
                properties.Add(prop);

                prop = new ChartStyles.PropertyItem("property.VolumeBars.Filter.Active", filterActive, 4, "property.Volume");
                prop.Enabled = Visible;
                prop.SortIndex = 2;
                prop.actList = new List<String>() {
                        "property.VolumeBars.Filter.Operator",
                        "property.VolumeBars.Filter.Value",
                    };
                prop.indent = ChartStyles.PropertyEditorKind.Indented;
                properties.Add(prop);

                prop = new ChartStyles.PropertyItem("property.VolumeBars.Filter.Operator", (int)filterOperator, 185, "property.Volume");
                prop.SortIndex = 3;
                prop.actIndex = 0;
                prop.ArgAsObject = new object[]
                    {
                        new Utils.ComboItem("=", (int)ComparingSymbols.Equal),
                        new Utils.ComboItem(">", (int)ComparingSymbols.More),
                        new Utils.ComboItem(">=", (int)ComparingSymbols.MoreOrEqual),
                        new Utils.ComboItem("<", (int)ComparingSymbols.Less),
                        new Utils.ComboItem("<=", (int)ComparingSymbols.LessOrEqual),
                    };
                // The operator and value editors are shown only while the filter is on.
                prop.IsVisible = filterActive;
                properties.Add(prop);

                prop = new ChartStyles.PropertyItem("property.VolumeBars.Filter.Value", filterValue, 0, "property.Volume");
                prop.SortIndex = 4;
                prop.IsVisible = filterActive;
                prop.MinValue = 0;
                properties.Add(prop);

                prop = new ChartStyles.PropertyItem("property.VolumeHeightPercent", volumeHeightPercent, 0, "property.Volume");
                prop.SortIndex = 5;
                prop.MaxValue = 100;
                prop.Enabled = Visible;
                prop.MinValue = 0;
                prop.DecimalPlaces = 0;
                properties.Add(prop);

                prop = new ChartStyles.PropertyItem("property.VolumeColoringMode", (int)volumeColoringMode, 185, "property.Volume");
                prop.ArgAsObject = new object[]
                    {
                        new Utils.ComboItem(Localization2.Translate("chart.volumeColoringMode.ByBar"), (int)VolumeColoringMode.ByBar),
                        new Utils.ComboItem(Localization2.Translate("chart.volumeColoringMode.ByDifference"), (int)VolumeColoringMode.ByDifference),
                        new Utils.ComboItem(Localization2.Translate("chart.volumeColoringMode.Fixed"), (int)VolumeColoringMode.Fixed),
                        new Utils.ComboItem(Localization2.Translate("chart.volumeColoringMode.ByMovingAverage"), (int)VolumeColoringMode.ByMovingAverage),
                    };
                prop.SortIndex = 8;
                // The coloring mode cannot be changed while the raw mode is Delta.
                prop.Enabled = Visible && cashSettings != null && cashSettings.RawVolumeColoringMode != VolumeMode.Delta;
                prop.showForSeries = new int[] { 0, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
                properties.Add(prop);

                // Reads the brushes directly, so ThemeChanged must have created them first.
                prop = new ChartStyles.PropertyItem("property.VolumeFixedColor", fixedColorBrush.Color.ToArgb(), 2, "property.Volume");
                prop.SortIndex = 9;
                prop.Enabled = Visible;
                properties.Add(prop);

                prop = new ChartStyles.PropertyItem("property.VolumeUpColor", upBrush.Color.ToArgb(), 2, "property.Volume");
                prop.SortIndex = 10;
                prop.Enabled = Visible;
                properties.Add(prop);

                prop = new ChartStyles.PropertyItem("property.VolumeDownColor", downBrush.Color.ToArgb(), 2, "property.Volume");
                prop.SortIndex = 11;
                prop.Enabled = Visible;
                properties.Add(prop);

                // Font colour and the latest-volume marker are offered only while the tick-data
                // histogram action is checked.
                if (actionProcessor != null && actionProcessor.GetAdvancedChartActionState(ContextMenuFactory.CreateActionInfo(MenuAction.ToggleHistogramTickDataMode, null, true)).IsChecked)
                {
                    prop = new ChartStyles.PropertyItem("property.Volume.FontColor", textColor.ToArgb(), 2, "property.Volume");
                    prop.Enabled = Visible;
                    prop.SortIndex = 13;
                    properties.Add(prop);

                    prop = new ChartStyles.PropertyItem("property.showVolumeMarker", showVolumeMarker, 4, "property.Volume");
                    prop.SortIndex = 20;
                    prop.Enabled = Visible;
                    properties.Add(prop);
                }

                prop = new ChartStyles.PropertyItem("property.VolumeBars.MovingAverage.Active", drawMovingAverageMarker, 4, "property.Volume");
                prop.SortIndex = 15;
                prop.indent = ChartStyles.PropertyEditorKind.Indented;
                prop.actList = new List<String>() {
                    "property.VolumeBars.MovingAverage.Line",
                };
                properties.Add(prop);

                prop = new ChartStyles.PropertyItem("property.VolumeBars.MovingAverage.Line", movingAverageLineStyle.Clone(), 187, "property.Volume");
                // The line style is handed over as a clone, so edits reach the indicator only
                // through callBack.
                prop.IsVisible = drawMovingAverageMarker;
                prop.SortIndex = 16;
                properties.Add(prop);

                prop = new ChartStyles.PropertyItem("property.VolumeBars.MovingAverage.Period", movingAveragePeriod, 0, "property.Volume");
                prop.SortIndex = 17;
                // A minimum of 1 keeps the average divisions away from zero.
                prop.MinValue = 1;
                properties.Add(prop);

                return properties;
            }
        }

        /// <summary>
        /// Reads back each setting that is present in the list, casting it to the type Properties
        /// used, and leaves absent ones unchanged.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            ChartStyles.PropertyItem prop;

            prop = ChartStyles.PropertyItem.Find(properties, "property.showVolume");
            if (prop != null)
                Visible = (Boolean)prop.Value;

            prop = ChartStyles.PropertyItem.Find(properties, "property.VolumeBars.Filter.Active");
            if (prop != null)
                filterActive = (Boolean)prop.Value;

            prop = ChartStyles.PropertyItem.Find(properties, "property.VolumeBars.Filter.Operator");
            if (prop != null)
                filterOperator = (ComparingSymbols)(Int32)prop.Value;

            prop = ChartStyles.PropertyItem.Find(properties, "property.VolumeBars.Filter.Value");
            if (prop != null)
                filterValue = (Int32)prop.Value;

            prop = ChartStyles.PropertyItem.Find(properties, "property.VolumeHeightPercent");
            if (prop != null)
                volumeHeightPercent = (Int32)prop.Value;

            prop = ChartStyles.PropertyItem.Find(properties, "property.VolumeFixedColor");
            // Colours are written into the existing brushes, which ThemeChanged must already have
            // created.
            if (prop != null)
                fixedColorBrush.Color = Color.FromArgb((int)prop.Value);

            prop = ChartStyles.PropertyItem.Find(properties, "property.VolumeUpColor");
            // Reads the value through GetValue, with the current up colour as the fallback.
            if (prop != null)
                upBrush.Color = Color.FromArgb((int)ChartStyles.PropertyItem.GetValue(properties, "property.VolumeUpColor", upBrush.Color.ToArgb()));

            prop = ChartStyles.PropertyItem.Find(properties, "property.VolumeDownColor");
            if (prop != null)
                downBrush.Color = Color.FromArgb((int)prop.Value);

            prop = ChartStyles.PropertyItem.Find(properties, "property.VolumeColoringMode");
            if (prop != null)
                volumeColoringMode = (VolumeColoringMode)Convert.ToInt32(prop.Value);

            prop = ChartStyles.PropertyItem.Find(properties, "property.showVolumeMarker");
            if (prop != null)
                showVolumeMarker = (Boolean)prop.Value;

            prop = ChartStyles.PropertyItem.Find(properties, "property.Volume.FontColor");
            if (prop != null)
                textColor = Color.FromArgb((int)prop.Value);

            prop = ChartStyles.PropertyItem.Find(properties, "property.VolumeBars.MovingAverage.Active");
            if (prop != null)
                drawMovingAverageMarker = (Boolean)prop.Value;

            prop = ChartStyles.PropertyItem.Find(properties, "property.VolumeBars.MovingAverage.Period");
            if (prop != null)
                movingAveragePeriod = (int)prop.Value;

            prop = ChartStyles.PropertyItem.Find(properties, "property.VolumeBars.MovingAverage.Line");
            // Assigning through the property copies the style and rebuilds the pen.
            if (prop != null)
                movingAverageLine = (ChartStyles.LineStyle)prop.Value;

            // Always runs last, so a changed period, visibility or coloring mode gets a fresh
            // cache.
            RecalcMovingAverage();
        }

        #region Fields

        protected internal ChartActionProcessor actionProcessor;
        protected internal CashItemSettings cashSettings;
        protected internal SolidBrush downBrush;
        protected internal bool drawMovingAverageMarker;
        protected internal bool filterActive;
        protected internal ComparingSymbols filterOperator;
        protected internal int filterValue;
        protected internal SolidBrush fixedColorBrush;
        /// <summary>
        /// Largest absolute visible volume from the last Draw; IsEmpty and the bar scaling depend
        /// on it.
        /// </summary>
        protected internal double maxVolume;
        /// <summary>
        /// Maps a GetIndex bar key to its average. The rebuild replaces it whole, while Draw and
        /// QuoteReceived read it outside the lock.
        /// </summary>
        protected internal Dictionary<int, double> movingAverageCache;
        /// <summary>
        /// Guards the cache writes and movingAverageSum in the event handlers and the rebuild.
        /// </summary>
        private readonly object movingAverageLock = new object();
        protected internal ChartStyles.LineStyle movingAverageLineStyle;
        protected internal Pen movingAveragePen;
        protected internal int movingAveragePeriod;
        /// <summary>
        /// Sum of the period-1 volumes before the newest bar, so adding the live volume and
        /// dividing by the period gives the newest average.
        /// </summary>
        protected internal double movingAverageSum;
        protected internal bool showVolumeMarker;
        protected internal SolidBrush textBrushVal;
        protected internal Font textFont;
        protected internal SolidBrush upBrush;
        protected internal int volumeHeightPercent;

        #endregion

        #region Fields

        /// <summary>
        /// Pool thread running the rebuild; it is cleared when the rebuild ends normally or is
        /// aborted.
        /// </summary>
        protected internal System.Threading.Thread movingAverageWorkerThread;
        /// <summary>How the bars are coloured (the VolumeColoringMode setting).</summary>
        protected internal VolumeColoringMode volumeColoringMode;

        #endregion

        #region Fields the code above uses

        public bool HasNoTrades { get; set; }
        /// <summary>
        /// Set by the CashSeries setter; Draw passes its lot size to the volume filter, or -1 while
        /// it is null.
        /// </summary>
        protected internal Trading.Orders.IInstrument instrument;

        #endregion
    }
}
