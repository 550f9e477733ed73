/*
 * Draws an order-book overlay on a chart: for each bar it stores one snapshot of bid and ask depth
 * and paints it as strips at the matching price rows, either as histograms sized by volume or as
 * alpha-faded blocks. Setting DepthSource subscribes this object to level-2 quotes and to the
 * host's length-change listener. Both newQuote and that listener call generateLevel2Data, which
 * reads the instrument's level-2 cache, trims each side to numberOfLevels, merges and sorts the
 * entries, and files them under the interval's start. Quote-driven snapshots are throttled unless
 * real-time updates are permitted, and a skipped one can be caught up by TryRefreshDepth. Draw
 * buckets the stored entries into price-scale rows and passes each column to drawForLevel2 or
 * drawBGRAForLevel2, while Properties and callBack expose and apply the settings.
 */
using com.TalnoNor.Trading.util;
using Charting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading;

namespace App.CumulativeCharts
{
    public class TickLevel2Chart : ChartIndicatorBase, IQuoteListener, ChartStyles.ChildTool
    {
        /// <summary>
        /// Snapshots keyed by interval.Start, one sorted entry list per bar. generateLevel2Data
        /// replaces a whole list, and a change of DepthSource clears the map.
        /// </summary>
        private Dictionary<long, List<TimeIntervalUtils.DepthEntry>> allLevelData;
        private BaseInstrument baseInstrument;
        private Charting3.ChartHost sharedCashItem;
        /// <summary>
        /// Comes from the FUNCTION_ALLOW_UPDATE_LEVEL2_EACH_TIME permission. When true, newQuote
        /// takes a snapshot on every quote without throttling, and TryRefreshDepth does nothing.
        /// </summary>
        private bool isRealData;
        /// <summary>
        /// Tick count of the last snapshot, compared by shouldUpdateData against the current tick
        /// count.
        /// </summary>
        private long lastUpdate;
        /// <summary>
        /// Minimum gap, in the same tick units as lastUpdate, between throttled snapshots. The
        /// constructor sets it to 5,000,000.
        /// </summary>
        private long updateInterval;
        /// <summary>
        /// Set by newQuote when it skips a snapshot. TryRefreshDepth refreshes only while this is
        /// set.
        /// </summary>
        private bool shouldUpdateFromReadyness;
        private SolidBrush bidColorNew;
        private SolidBrush askColorNew;
        private Pen bidMarkerColor;
        private Pen askMarkerColor;
        private SolidBrush volumeTextColor;
        private Font font;
        private SolidBrush fontColor;
        /// <summary>
        /// In Custom mode Draw uses customMaximumVolume as the full-scale volume, and the draw
        /// helpers divide volumes by lot size when the account uses lots.
        /// </summary>
        private AggregationMode aggregationMode;
        private ColoringScheme coloringSchemeMode;
        private double customMaximumVolume;
        /// <summary>
        /// Depth passed to GetAggregatedLevel2Items for each side. Changing it affects only
        /// snapshots taken afterwards.
        /// </summary>
        private int numberOfLevels;
        private bool showVolumeMarkers;
        /// <summary>
        /// Holds the Level2Visible flag that Visible, Properties and TryRefreshDepth read.
        /// </summary>
        private AdvancedChartControl chart;

        public Charting3.ChartHost DepthSource
        {
            get
            {
                return this.sharedCashItem;
            }
            // Unsubscribes before the reference is cleared because unsubscribeData reads
            // sharedCashItem. All per-source state is then reset, so a rejected value leaves the
            // overlay empty and inert.
            set
            {
                this.unsubscribeData();
                if (this.sharedCashItem != null)
                {
                    this.sharedCashItem.RemoveCacheableItemListener(this.mainItemChanged_DEBUGHandler);
                }
                this.sharedCashItem = null;
                this.baseInstrument = null;
                this.allLevelData.Clear();
                this.isRealData = false;
                // Accepts only a non-null host whose instrument type value is 0 and whose exchange
                // string is empty. Any other value leaves sharedCashItem null, so Draw and
                // newQuote return at once.
                if (value == null || value.InstrumentType.GetVal() != 0 || !string.IsNullOrEmpty(value.InstrumentType.GetExchange()))
                {
                    return;
                }
                this.sharedCashItem = value;
                if (this.sharedCashItem != null)
                {
                    this.sharedCashItem.AddCacheableItemListener(this.mainItemChanged_DEBUGHandler);
                    // Looks up the instrument by the host's description. If this yields null, the
                    // listener, newQuote and drawVolumeText all return without working.
                    this.baseInstrument = ((CalculatorCatalog)AppHost.AppContext.CurrentContext().DateCache.GetCatalog()).GetByDescription(this.sharedCashItem.GetInstrumentDescription());
                }
                this.isRealData = AppHost.AppContext.CurrentContext().DateCache.DCache.GetFunctions().IsAllowed("FUNCTION_ALLOW_UPDATE_LEVEL2_EACH_TIME");
                this.subscribeData();
            }
        }

        /// <summary>
        /// Runs when the host reports a new length. It snapshots the interval at newLength - 1, the
        /// newest one, and stamps lastUpdate. It ignores the throttle and isRealData.
        /// </summary>
        void mainItemChanged_DEBUGHandler(Charting3.ChartHost cashItem, int oldLength, int newLength)
        {
            if (cashItem == null || cashItem.Count == 0 || (object)this.baseInstrument == null)
            {
                return;
            }
            this.generateLevel2Data(newLength - 1);
            this.lastUpdate = Utils.getCurrentTime().Ticks;
        }

        /// <summary>
        /// Each color property's getter reads the color back from its brush or pen. Each setter
        /// disposes the old GDI object before making a new one, so repeated theme changes do not
        /// pile up handles. callBack instead edits the Color of the existing objects in place.
        /// </summary>
        private Color BidColorNew
        {
            get
            {
                return this.bidColorNew.Color;
            }
            set
            {
                if (this.bidColorNew != null)
                {
                    this.bidColorNew.Dispose();
                }
                this.bidColorNew = new SolidBrush(value);
            }
        }

        private Color AskColorNew
        {
            get
            {
                return this.askColorNew.Color;
            }
            set
            {
                if (this.askColorNew != null)
                {
                    this.askColorNew.Dispose();
                }
                this.askColorNew = new SolidBrush(value);
            }
        }

        private Color BidMarkerColor
        {
            get
            {
                return this.bidMarkerColor.Color;
            }
            set
            {
                if (this.bidMarkerColor != null)
                {
                    this.bidMarkerColor.Dispose();
                }
                this.bidMarkerColor = new Pen(value);
            }
        }

        private Color AskMarkerColor
        {
            get
            {
                return this.askMarkerColor.Color;
            }
            set
            {
                if (this.askMarkerColor != null)
                {
                    this.askMarkerColor.Dispose();
                }
                this.askMarkerColor = new Pen(value);
            }
        }

        public Color FontColor
        {
            get
            {
                return this.fontColor.Color;
            }
            set
            {
                if (this.fontColor != null)
                {
                    this.fontColor.Dispose();
                }
                this.fontColor = new SolidBrush(value);
            }
        }

        /// <summary>
        /// Creates every brush and pen with Color.Empty so the getters and setters always have an
        /// object. ThemeChanged supplies the real colors and the font.
        /// </summary>
        public TickLevel2Chart(AdvancedChartControl advancedChart)
        {
            this.allLevelData = new Dictionary<long, List<TimeIntervalUtils.DepthEntry>>();
            // The throttle gap in ticks used by shouldUpdateData.
            this.updateInterval = 5000000L;
            this.bidColorNew = new SolidBrush(Color.Empty);
            this.askColorNew = new SolidBrush(Color.Empty);
            this.bidMarkerColor = new Pen(Color.Empty);
            this.askMarkerColor = new Pen(Color.Empty);
            this.volumeTextColor = new SolidBrush(Color.Empty);
            this.fontColor = new SolidBrush(Color.Empty);
            this.coloringSchemeMode = ColoringScheme.Gradient;
            this.customMaximumVolume = 1.0;
            this.numberOfLevels = 10;
            this.showVolumeMarkers = true;
            this.chart = advancedChart;
        }

        /// <summary>
        /// Returns early without a source, without an instrument, or when the host's bid-level list
        /// is empty. The last index of that list is passed to generateLevel2Data as the interval
        /// index.
        /// </summary>
        public void newQuote(QuoteMessage message)
        {
            if ((object)this.DepthSource == null || this.DepthSource.GetBidLevel().Count == 0 || (object)this.baseInstrument == null)
            {
                return;
            }
            long now = 0L;
            // Short-circuit: when isRealData is true, shouldUpdateData is not called, so now stays
            // 0 and lastUpdate is set to 0.
            if (this.isRealData || this.shouldUpdateData(out now))
            {
                this.generateLevel2Data(this.DepthSource.GetBidLevel().Count - 1);
                this.lastUpdate = now;
                return;
            }
            // Records that a quote was deferred so TryRefreshDepth can take the snapshot later.
            this.shouldUpdateFromReadyness = true;
        }

        /// <summary>
        /// Visibility lives on the chart control, so every Level2 overlay on that chart shares it.
        /// The setter writes both the chart flag and the base flag.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return this.chart.Level2Visible;
            }

            set
            {
                base.Visible = this.chart.Level2Visible = value;
            }
        }

        /// <summary>
        /// Draws nothing unless the overlay is visible, has a source and receives DrawParams with a
        /// chart. The first loop builds the visible price rows. The second loop walks bars
        /// newest-first, bucketing each stored snapshot into those rows. The resulting columns are
        /// then painted in the chosen coloring scheme.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!this.Visible)
            {
                return;
            }
            if ((object)this.sharedCashItem == null)
            {
                return;
            }
            DrawParams drawParams = advParams as DrawParams;
            if (drawParams == null || drawParams.Chart == null)
            {
                return;
            }
            ChartSeries2 series = drawParams.Chart.CurrentSeries;
            List<BarInfo> bars = series.Bars;
            Rectangle clientRect = window.ClientRectangle;
            gr.SetClip(clientRect);
            int barWidth = (int)window.BarWidth;
            // The first column starts one bar width left of the right edge. The x position drops
            // by barWidth for every bar, with or without data, so columns stay aligned with the
            // bars.
            double columnX = (double)(clientRect.Right - barWidth);
            int barSpace = 0;
            int barOffset = 1;
            AdvancedChartRenderer.CalculateBarMetrics(window, out barOffset, out barSpace);
            decimal step = this.colculateStep(window, drawParams);
            // Aligns the first row to a multiple of step near the window minimum.
            decimal bottom = this.roundLowValue(step, window.MinValue);
            List<decimal> prices = new List<decimal>();
            List<decimal> levels = new List<decimal>();
            // Rows run in steps up to three steps past MaxValue. Only rows whose y lies strictly
            // inside the client rectangle are kept. For example, with Bottom 400 and Height 300, y
            // = 250 gives offset -150 and is kept, while y = 400 gives offset 0 and is dropped.
            for (decimal level = bottom; level <= (decimal)window.MaxValue + (decimal)3 * step; level += step)
            {
                double offset = Math.Round(window.YScaler.getYFromDouble((double)level)) - (double)clientRect.Bottom;
                if ((double)clientRect.Height + offset > 0.0 && offset < 0.0)
                {
                    decimal price = level;
                    // In Percent and Logarithmic modes a row value is in transformed units. It is
                    // converted to a price for matching against depth entries, while levels keeps
                    // the transformed value for placing on the y axis. prices[k] and levels[k]
                    // always describe the same row.
                    switch (series.Settings.DataMode)
                    {
                        case DataMode.Percent:
                            price = (decimal)drawParams.Context.Transform.PercentTransform.getPriceAt((double)level);
                            break;
                        case DataMode.Logarithmic:
                            price = (decimal)drawParams.Context.Transform.LogTransform.getPriceAt((double)level);
                            break;
                    }
                    prices.Add(price);
                    levels.Add(level);
                }
            }
            double maxVolume = 0.0;
            Rectangle lastPriceRect = new Rectangle(0, 0, 0, 0);
            List<ChartBarData> columns = new List<ChartBarData>();
            // Iterating from the last bar means columns[0] is the rightmost bar that has data.
            for (int barIndex = bars.Count - 1; barIndex >= 0; barIndex--)
            {
                List<TimeIntervalUtils.DepthEntry> entries = null;
                Charting3.BaseInterval interval = this.sharedCashItem.GetInterval(bars[barIndex].Index);
                // A bar with no interval or no snapshot still uses up a column width.
                if ((object)interval == null || !this.allLevelData.TryGetValue(interval.Start, out entries))
                {
                    columnX -= (double)barWidth;
                }
                else
                {
                    ChartBarData column = new ChartBarData();
                    int entryIndex;
                    // Skips entries priced below the lowest row. This relies on the entries being
                    // sorted by ascending price.
                    for (entryIndex = 0; entryIndex < entries.Count; entryIndex++)
                    {
                        if ((decimal)entries[entryIndex].Price >= prices[0])
                        {
                            break;
                        }
                    }
                    // Each row takes every remaining entry priced at or below it, so a row covers
                    // the range above the previous row up to its own price. Example: rows 100.0,
                    // 100.5, 101.0 and entries 100.2 (bid 5), 100.4 (bid 3), 100.9 (ask 2) give
                    // row 100.0 nothing, row 100.5 a bid of 8 and row 101.0 an ask of 2.
                    for (int k = 0; k < prices.Count; k++)
                    {
                        if (entryIndex >= entries.Count)
                        {
                            break;
                        }
                        // Rows below the cheapest entry are skipped.
                        if ((decimal)entries[0].Price <= prices[k])
                        {
                            double volume = 0.0;
                            int side = 1;
                            while (entryIndex < entries.Count && (decimal)entries[entryIndex].Price <= prices[k])
                            {
                                volume += entries[entryIndex].Size;
                                // The side of the last entry in the bucket decides the side of the
                                // whole bucket. Side value 1 counts as bid and any other value as
                                // ask.
                                side = entries[entryIndex].Side;
                                entryIndex++;
                            }
                            // maxVolume is the largest raw bucket volume over all columns, so in
                            // Auto mode bars are scaled against each other.
                            if (volume > maxVolume)
                            {
                                maxVolume = volume;
                            }
                            if (volume != 0.0)
                            {
                                if (side == 1)
                                {
                                    column.bidData.Add((double)levels[k], volume);
                                }
                                else
                                {
                                    column.askData.Add((double)levels[k], volume);
                                }
                            }
                        }
                    }
                    // A column is kept only when at least one row in it has volume.
                    if (column.askData.Count != 0 || column.bidData.Count != 0)
                    {
                        column.x = (int)columnX;
                        columns.Add(column);
                    }
                    columnX -= (double)barWidth;
                }
            }
            // Row height in pixels. Example: a step of 0.5 at 40 pixels per price gives 20, which
            // the histogram shrinks to 18 and the gradient to 19, leaving a gap between rows.
            double levelHeight = (double)step * window.PixelsPerPrice;
            if (this.aggregationMode == AggregationMode.Custom)
            {
                maxVolume = this.customMaximumVolume;
            }
            if (this.coloringSchemeMode == ColoringScheme.Histogram)
            {
                levelHeight *= 0.9;
                // Columns are painted from leftmost to columns[0]. drawForLevel2 compares each
                // column with allData[i + 1], the older bar to its left.
                for (int l = columns.Count - 1; l >= 0; l--)
                {
                    this.drawForLevel2(gr, clientRect, window, columns, true, l, levelHeight, maxVolume, barWidth, lastPriceRect);
                    this.drawForLevel2(gr, clientRect, window, columns, false, l, levelHeight, maxVolume, barWidth, lastPriceRect);
                }
                return;
            }
            if (this.coloringSchemeMode == ColoringScheme.Gradient)
            {
                levelHeight -= 1.0;
                for (int m = columns.Count - 1; m >= 0; m--)
                {
                    this.drawBGRAForLevel2(gr, window, columns, true, m, levelHeight, maxVolume, barWidth);
                    this.drawBGRAForLevel2(gr, window, columns, false, m, levelHeight, maxVolume, barWidth);
                }
            }
        }

        /// <summary>
        /// Fills each row of one side as a block centered on the row's y, as wide as a bar. The
        /// opacity scales with volume: alpha is volume / maxVolume × 255, clamped to 1..255.
        /// Example: 30 against 120 gives 63.75, drawn as 63.
        /// </summary>
        private void drawBGRAForLevel2(Graphics gr, ChartWindow window, List<ChartBarData> allData, bool isBid, int i, double height, double maxVolume, int scX)
        {
            ChartBarData column = allData[i];
            Dictionary<double, double>.Enumerator enumerator = (isBid ? column.bidData : column.askData).GetEnumerator();
            while (enumerator.MoveNext())
            {
                KeyValuePair<double, double> current = enumerator.Current;
                double y = window.YScaler.getYFromDouble(current.Key);
                RectangleF rect = new RectangleF((float)column.x, (float)(y - height / 2.0), (float)scX, (float)height);
                double volume = current.Value;
                // In Custom mode volumes are converted to lots to match a maximum entered in the
                // account's units. Auto mode compares raw sizes.
                if (this.aggregationMode == AggregationMode.Custom && AppHost.AppContext.CurrentContext().GetAccountSettings().UseLots())
                {
                    volume /= this.baseInstrument.LotSize;
                }
                double alpha = volume / maxVolume * 255.0;
                alpha = Math.Max(1.0, alpha);
                alpha = Math.Min(255.0, alpha);
                using (SolidBrush solidBrush = new SolidBrush(Color.FromArgb((int)alpha, isBid ? this.BidColorNew : this.AskColorNew)))
                {
                    gr.FillRectangle(solidBrush, rect);
                }
                // Volume labels go only beside the rightmost column, 10 pixels past its right
                // edge. The raw value is passed because drawVolumeText does its own lot
                // conversion.
                if (this.showVolumeMarkers && i == 0)
                {
                    this.drawVolumeText(gr, current.Value, column.x + scX + 10, y);
                }
            }
        }

        /// <summary>
        /// Draws one side of a column as bars whose height is proportional to volume, clamped to
        /// 1..maxHeight. Bids grow upward from the row's y and asks downward. Example: maxHeight
        /// 18, maxVolume 120 and volume 30 give 4.5, drawn as 4 pixels.
        /// </summary>
        private void drawForLevel2(Graphics gr, Rectangle clientRect, ChartWindow window, List<ChartBarData> allData, bool isBid, int i, double maxHeight, double maxVolume, int scX, Rectangle lastPriceRect)
        {
            ChartBarData column = allData[i];
            bool changed = false;
            Dictionary<double, double> previous = null;
            Dictionary<double, double>.Enumerator enumerator = (isBid ? column.bidData : column.askData).GetEnumerator();
            while (enumerator.MoveNext())
            {
                KeyValuePair<double, double> current = enumerator.Current;
                double volume = current.Value;
                if (this.aggregationMode == AggregationMode.Custom && AppHost.AppContext.CurrentContext().GetAccountSettings().UseLots())
                {
                    volume /= this.baseInstrument.LotSize;
                }
                changed = false;
                // Only when the older neighbouring column has the same row with a different raw
                // volume does the row get a marker line on its left edge. Rows that are new or
                // unchanged get none, and so does the leftmost column.
                if (i != allData.Count - 1)
                {
                    previous = (isBid ? allData[i + 1].bidData : allData[i + 1].askData);
                    if (previous.ContainsKey(current.Key))
                    {
                        changed = (previous[current.Key] != current.Value);
                    }
                }
                double y = (double)((int)window.YScaler.getYFromDouble(current.Key));
                double height = volume * maxHeight / maxVolume;
                height = Math.Max(height, 1.0);
                height = Math.Min(height, maxHeight);
                Rectangle rectangle = new Rectangle(column.x, (int)(y - (isBid ? height : 0.0)), scX, (int)height);
                gr.FillRectangle(isBid ? this.bidColorNew : this.askColorNew, rectangle);
                if (changed)
                {
                    gr.DrawLine(isBid ? this.bidMarkerColor : this.askMarkerColor, rectangle.X, rectangle.Y, rectangle.X, rectangle.Bottom);
                }
                if (this.showVolumeMarkers && i == 0)
                {
                    this.drawVolumeText(gr, current.Value, column.x + scX + 10, y);
                }
            }
        }

        /// <summary>
        /// Returns without an instrument. Otherwise it converts to lots when the account uses them,
        /// formats with the digit count AccountMetrics gives, and draws the text left-aligned and
        /// vertically centered on priceY with 10 pixels of extra width. The font and fontColor come
        /// from ThemeChanged or callBack.
        /// </summary>
        private void drawVolumeText(Graphics gr, double volume, int x, double priceY)
        {
            if ((object)this.baseInstrument == null)
            {
                return;
            }
            if (AppHost.AppContext.CurrentContext().GetAccountSettings().UseLots())
            {
                volume /= this.baseInstrument.LotSize;
            }
            string text = Utils.formatAmountDouble(volume, AccountMetrics.GetAmountDigits(this.baseInstrument, volume, AppHost.AppContext.CurrentContext().GetAccountSettings().UseLots(), Utils.DefaultAmountFormatter), null);
            SizeF sizeF = gr.MeasureString(text, this.font);
            Rectangle layoutRectangle = new Rectangle(x, (int)((double)priceY - (double)sizeF.Height / 2.0), (int)sizeF.Width + 10, (int)sizeF.Height);
            gr.DrawString(text, this.font, this.fontColor, layoutRectangle, ChartTextFormat.Instance.LeftCenter);
        }

        /// <summary>
        /// Derives the row spacing from the window's price scale. The scale's GetStep takes the
        /// visible range, the margins and a minimum spacing of the axis font size plus 18.
        /// AdjustStep then applies the instrument's minimum pip size (0 without an instrument) and
        /// the series data mode (Normal without a series).
        /// </summary>
        private decimal colculateStep(ChartWindow window, DrawParams param)
        {
            PriceScaleRenderer2 priceScale = window.PriceScale;
            int fontSize = (int)priceScale.Settings.Font.Size;
            double step = priceScale.GetStep(window.MaxValue, window.MinValue, priceScale.MarginTop, priceScale.MarginBottom, fontSize + 18);
            double minimumPipSize = ((object)param.Instrument != null) ? (double)param.Instrument.MinimumPipsSize(true) : 0.0;
            step = priceScale.AdjustStep(step, param.Instrument, minimumPipSize, (param.Context.Series != null) ? ((ChartSeries2)param.Context.Series).Settings.DataMode : DataMode.Normal);
            return (decimal)step;
        }

        /// <summary>
        /// Rounds minV to the nearest multiple of step using decimal banker's rounding. Example:
        /// step 0.25 and minV 100.13 give d = 4 and 400.52, which rounds to 401, giving 100.25. The
        /// step must be non-zero.
        /// </summary>
        private decimal roundLowValue(decimal step, double minV)
        {
            decimal d = decimal.One / step;
            return Math.Round((decimal)minV * d) / d;
        }

        /// <summary>
        /// Registers this object as a Level2 quote listener through the host's subscription
        /// service. It does nothing if there is no source or no service.
        /// </summary>
        private void subscribeData()
        {
            if ((object)this.sharedCashItem == null)
            {
                return;
            }
            AppHost.QuoteSubscriptionService service = this.sharedCashItem.CashValue;
            if (service == null)
            {
                return;
            }
            service.SubscribeListener(this.sharedCashItem.GetInstrumentDescription(), this, AppHost.HistoryType.Level2, AppHost.HistoryFlags.None, true);
        }

        /// <summary>
        /// Mirrors subscribeData with the same description, history type and flags, so the matching
        /// registration is removed.
        /// </summary>
        private void unsubscribeData()
        {
            if ((object)this.sharedCashItem == null)
            {
                return;
            }
            AppHost.QuoteSubscriptionService service = this.sharedCashItem.CashValue;
            if (service == null)
            {
                return;
            }
            service.UnsubscribeListener(this.sharedCashItem.GetInstrumentDescription(), this, AppHost.HistoryType.Level2, AppHost.HistoryFlags.None);
        }

        /// <summary>
        /// Catch-up path for throttled mode. It runs only when a source and instrument exist, the
        /// overlay is visible, real-time updates are off, a quote was deferred and the interval has
        /// elapsed. It uses the same last-index rule as newQuote.
        /// </summary>
        public void TryRefreshDepth()
        {
            if ((object)this.DepthSource == null || (object)this.baseInstrument == null || !this.chart.Level2Visible || this.isRealData)
            {
                return;
            }
            long now;
            if (this.shouldUpdateFromReadyness && this.shouldUpdateData(out now))
            {
                this.generateLevel2Data(this.DepthSource.GetBidLevel().Count - 1);
            }
        }

        /// <summary>
        /// Builds the depth snapshot for the interval at the given index. It stops quietly if there
        /// is no interval or no level-2 cache for the instrument.
        /// </summary>
        private void generateLevel2Data(int index)
        {
            Charting3.BaseInterval interval = this.sharedCashItem.GetInterval(index);
            if ((object)interval == null)
            {
                return;
            }
            TimeIntervalUtils.Level2Cache level2Cash = ((CacheInstrument)this.baseInstrument).DataCache?.GetLevel2Caches().GetLevel2Cash(this.baseInstrument?.InstrumentDescription);
            if ((object)level2Cash == null)
            {
                return;
            }
            // Both sides are read by the source's symbol, in the cache's own order, and each side
            // is cut to numberOfLevels with no price grouping.
            List<TimeIntervalUtils.DepthRecord> bids = level2Cash.GetBidPrices(this.DepthSource.GetSymbol()).GetOrderedData();
            List<TimeIntervalUtils.DepthRecord> asks = level2Cash.GetAskPrices(this.DepthSource.GetSymbol()).GetOrderedData();
            bids = TimeIntervalUtils.DepthListUtils.GetAggregatedLevel2Items(bids, TimeIntervalUtils.AggregationType.None, true, null, -1.0, this.numberOfLevels);
            List<TimeIntervalUtils.DepthRecord> aggregatedAsks = TimeIntervalUtils.DepthListUtils.GetAggregatedLevel2Items(asks, TimeIntervalUtils.AggregationType.None, true, null, -1.0, this.numberOfLevels);
            List<TimeIntervalUtils.DepthEntry> entries = new List<TimeIntervalUtils.DepthEntry>();
            foreach (TimeIntervalUtils.DepthRecord ask in aggregatedAsks)
            {
                entries.Add(new TimeIntervalUtils.DepthEntry(ask.Info.Price, ask.Info.Size, ask.Info.Side));
            }
            foreach (TimeIntervalUtils.DepthRecord bid in bids)
            {
                entries.Add(new TimeIntervalUtils.DepthEntry(bid.Info.Price, bid.Info.Size, bid.Info.Side));
            }
            // Draw's row bucketing assumes this ascending order. Asks and bids are merged before
            // sorting, so the order they are added in does not matter.
            entries.Sort();
            // Overwrites any earlier snapshot for the same bar, so a bar shows the last depth seen
            // while it was the newest.
            this.allLevelData[interval.Start] = entries;
        }

        /// <summary>
        /// Always outputs the current tick count. It returns true once more than updateInterval has
        /// passed since lastUpdate, so with lastUpdate at 0 the first call passes.
        /// </summary>
        private bool shouldUpdateData(out long now)
        {
            now = Utils.getCurrentTime().Ticks;
            return now - this.lastUpdate > this.updateInterval;
        }

        /// <summary>
        /// Goes through the color setters so the old brushes and pens are disposed. Any colors or
        /// font chosen in callBack are replaced by the theme.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            this.font = AppHost.AppContext2.Current().GetFonts().GetDefaultIndicatorAxisTextFont();
            this.FontColor = AppHost.AppContext2.Current().AppTheme.Colors.TickLevel2_FontColor;
            this.BidColorNew = AppHost.AppContext2.Current().AppTheme.Colors.TickLevel2_BidColor;
            this.AskColorNew = AppHost.AppContext2.Current().AppTheme.Colors.TickLevel2_AskColor;
            this.BidMarkerColor = AppHost.AppContext2.Current().AppTheme.Colors.TickLevel2_BidNewColor;
            this.AskMarkerColor = AppHost.AppContext2.Current().AppTheme.Colors.TickLevel2_AskNewColor;
        }

        public override ArrayList Properties
        {
            get
            {
                // The tick-level-2 items are added only when a source with instrument type value 0
                // exists and the FUNCTION_CHART_ORDER_FLOW_SURFACE rule manages tools. Otherwise
                // only the base items are returned.
                ArrayList arrayList = base.Properties;
                if ((object)this.DepthSource == null || this.DepthSource.InstrumentType.GetVal() != 0 || !AppHost.AppContext.CurrentContext().DateCache.IsToolsManagedByRule("FUNCTION_CHART_ORDER_FLOW_SURFACE"))
                {
                    return arrayList;
                }
                ChartStyles.PropertyItem typedProperty = null;
                // The master switch enables the listed dependents by their keys, so those keys
                // must match the item captions below.
                typedProperty = new ChartStyles.PropertyItem("property.tickLevel2.ShowMarketData", this.chart.Level2Visible, 4, "property.Data Style");
                typedProperty.dependent = new List<string>
                {
                    "property.tickLevel2.AggergationMode",
                    "property.tickLevel2.NumberOfLevels",
                    "property.tickLevel2.LimitOrders",
                    "property.tickLevel2.NewLimitOrders",
                    "property.tickLevel2.ShowVolumeMarkers",
                    "property.tickLevel2.ColoringScheme",
                    "property.tickLevel2.Font",
                    "property.tickLevel2.FontColor"
                };
                typedProperty.parentState = ChartStyles.PropertyEditorKind.EnableDependents;
                typedProperty.enableIndicator = 7;
                arrayList.Add(typedProperty);
                // The combo values 0 and 1 are cast straight back to AggregationMode in callBack,
                // so they must equal the enum's numeric values.
                typedProperty = new ChartStyles.PropertyItem("property.tickLevel2.AggergationMode", (int)this.aggregationMode, 185, "property.Data Style")
                {
                    emptyIndex = 0,
                    possibleValues = new object[]
                    {
                        new Utils.ComboItem(ChartStyles.Localizer.getLangCaption("property.tickLevel2.AggergationMode.Auto"), 0),
                        new Utils.ComboItem(ChartStyles.Localizer.getLangCaption("property.tickLevel2.AggergationMode.Custom"), 1)
                    },
                    dependent = new List<string>
                    {
                        "property.tickLevel2.AggregationValue"
                    },
                    parentState = ChartStyles.PropertyEditorKind.EnableDependents,
                    enableIndicator = 8,
                    visible = this.chart.Level2Visible
                };
                arrayList.Add(typedProperty);
                typedProperty = new ChartStyles.PropertyItem("property.tickLevel2.AggregationValue", this.customMaximumVolume, 1, "property.Data Style");
                typedProperty.setMinValue(1.0);
                // The upper bound is the instrument's maximum amount, or 0.01 when no instrument
                // is resolved.
                typedProperty.setMaxValue((this.baseInstrument != null) ? ((double)AccountMetrics.GetMaximumAmount(this.baseInstrument, Utils.DefaultAmountFormatter)) : 0.01);
                typedProperty.tag = 1;
                typedProperty.visible = (this.aggregationMode == AggregationMode.Custom);
                typedProperty.enableIndicator = 9;
                arrayList.Add(typedProperty);
                typedProperty = new ChartStyles.PropertyItem("property.tickLevel2.NumberOfLevels", this.numberOfLevels, 0, "property.Data Style");
                typedProperty.setMinValue(1.0);
                typedProperty.setMaxValue((double)int.MaxValue);
                typedProperty.enableIndicator = 10;
                typedProperty.visible = this.chart.Level2Visible;
                arrayList.Add(typedProperty);
                // The values 0 for Histogram and 1 for Gradient are cast back to ColoringScheme in
                // callBack. The marker-color item is shown only under Histogram, the only scheme
                // that draws markers.
                typedProperty = new ChartStyles.PropertyItem("property.tickLevel2.ColoringScheme", (int)this.coloringSchemeMode, 185, "property.Data Style");
                typedProperty.emptyIndex = 0;
                typedProperty.possibleValues = new object[]
                {
                    new Utils.ComboItem(ChartStyles.Localizer.getLangCaption("property.tickLevel2.ColoringScheme.Histogram"), 0),
                    new Utils.ComboItem(ChartStyles.Localizer.getLangCaption("property.tickLevel2.ColoringScheme.Gradient"), 1)
                };
                typedProperty.enableIndicator = 11;
                typedProperty.dependent = new List<string>{ "property.tickLevel2.NewLimitOrders" };
                typedProperty.parentState = ChartStyles.PropertyEditorKind.ShowDependents;
                typedProperty.visible = this.chart.Level2Visible;
                arrayList.Add(typedProperty);
                string caption = "property.tickLevel2.LimitOrders";
                // Reads the current brush colors so the editor opens showing the colors in use.
                global::Charting.ColorPair value = new global::Charting.ColorPair(this.bidColorNew.Color, this.askColorNew.Color);
                value.SetBidCaption("Buy");
                value.SetAskCaption("Sell");
                typedProperty = new ChartStyles.PropertyItem(caption, value, 183, "property.Data Style");
                typedProperty.enableIndicator = 12;
                typedProperty.visible = this.chart.Level2Visible;
                arrayList.Add(typedProperty);
                string caption2 = "property.tickLevel2.NewLimitOrders";
                global::Charting.ColorPair value2 = new global::Charting.ColorPair(this.bidMarkerColor.Color, this.askMarkerColor.Color);
                value2.SetBidCaption("Buy");
                value2.SetAskCaption("Sell");
                typedProperty = new ChartStyles.PropertyItem(caption2, value2, 183, "property.Data Style");
                typedProperty.enableIndicator = 13;
                typedProperty.visible = this.chart.Level2Visible;
                typedProperty.tag = new int[1];
                typedProperty.visibleOnCondition = (this.coloringSchemeMode == ColoringScheme.Histogram);
                arrayList.Add(typedProperty);
                typedProperty = new ChartStyles.PropertyItem("property.tickLevel2.ShowVolumeMarkers", this.showVolumeMarkers, 4, "property.Data Style");
                typedProperty.enableIndicator = 14;
                typedProperty.visible = this.chart.Level2Visible;
                arrayList.Add(typedProperty);
                typedProperty = new ChartStyles.PropertyItem("property.tickLevel2.Font", this.font, 26, "property.Data Style");
                typedProperty.enableIndicator = 15;
                typedProperty.visible = this.chart.Level2Visible;
                arrayList.Add(typedProperty);
                // Passed as an ARGB integer, which callBack turns back into a color with
                // Color.FromArgb.
                typedProperty = new ChartStyles.PropertyItem("property.tickLevel2.FontColor", this.FontColor.ToArgb(), 2, "property.Data Style");
                typedProperty.enableIndicator = 16;
                typedProperty.visible = this.chart.Level2Visible;
                arrayList.Add(typedProperty);
                return arrayList;
            }
        }

        /// <summary>
        /// Applies each setting only if its item is present and holds the expected type, so missing
        /// or mistyped items leave the current value. Colors are written into the existing brushes
        /// and pens instead of replacing them. The level count takes effect at the next snapshot.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            ChartStyles.PropertyItem typedProperty = ChartStyles.PropertyItem.getTypedProperty(properties, "property.tickLevel2.ShowMarketData");
            if (typedProperty != null && typedProperty.GetValue() is bool)
            {
                // Writes the chart flag directly rather than through Visible, so base.Visible is
                // not touched here.
                this.chart.Level2Visible = (bool)typedProperty.GetValue();
            }
            typedProperty = ChartStyles.PropertyItem.getTypedProperty(properties, "property.tickLevel2.AggergationMode");
            if (typedProperty != null && typedProperty.GetValue() is int)
            {
                this.aggregationMode = (AggregationMode)(int)typedProperty.GetValue();
            }
            typedProperty = ChartStyles.PropertyItem.getTypedProperty(properties, "property.tickLevel2.AggregationValue");
            if (typedProperty != null && typedProperty.GetValue() is double)
            {
                this.customMaximumVolume = (double)typedProperty.GetValue();
            }
            typedProperty = ChartStyles.PropertyItem.getTypedProperty(properties, "property.tickLevel2.ColoringScheme");
            if (typedProperty != null && typedProperty.GetValue() is int)
            {
                this.coloringSchemeMode = (ColoringScheme)(int)typedProperty.GetValue();
            }
            typedProperty = ChartStyles.PropertyItem.getTypedProperty(properties, "property.tickLevel2.NumberOfLevels");
            if (typedProperty != null && typedProperty.GetValue() is int)
            {
                this.numberOfLevels = (int)typedProperty.GetValue();
            }
            typedProperty = ChartStyles.PropertyItem.getTypedProperty(properties, "property.tickLevel2.LimitOrders");
            if (typedProperty != null && typedProperty.GetValue() is global::Charting.ColorPair)
            {
                global::Charting.ColorPair limitColors = (global::Charting.ColorPair)typedProperty.GetValue();
                this.bidColorNew.Color = limitColors.BidColor();
                this.askColorNew.Color = limitColors.AskColor();
            }
            typedProperty = ChartStyles.PropertyItem.getTypedProperty(properties, "property.tickLevel2.NewLimitOrders");
            if (typedProperty != null && typedProperty.GetValue() is global::Charting.ColorPair)
            {
                global::Charting.ColorPair markerColors = (global::Charting.ColorPair)typedProperty.GetValue();
                this.bidMarkerColor.Color = markerColors.BidColor();
                this.askMarkerColor.Color = markerColors.AskColor();
            }
            typedProperty = ChartStyles.PropertyItem.getTypedProperty(properties, "property.tickLevel2.ShowVolumeMarkers");
            if (typedProperty != null && typedProperty.GetValue() is bool)
            {
                this.showVolumeMarkers = (bool)typedProperty.GetValue();
            }
            typedProperty = ChartStyles.PropertyItem.getTypedProperty(properties, "property.tickLevel2.Font");
            if (typedProperty != null && typedProperty.GetValue() is Font)
            {
                this.font = (Font)typedProperty.GetValue();
            }
            typedProperty = ChartStyles.PropertyItem.getTypedProperty(properties, "property.tickLevel2.FontColor");
            if (typedProperty != null && typedProperty.GetValue() is int)
            {
                this.FontColor = Color.FromArgb((int)typedProperty.GetValue());
            }
        }
    }
}
