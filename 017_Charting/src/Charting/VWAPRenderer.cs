/*
 * Draws up to three VWAP lines over a chart series and feeds the chart's autoscale, price labels,
 * line plate and property dialog. The outer renderer holds the series, instrument, error flags and
 * shared settings. Each nested line renderer holds its own cycle settings, a calculator created
 * through a shared manager, and a map from bar open time to VWAP point. Setting ChartSeries checks
 * the bar type and instrument and then subscribes to bar additions, which each line turns into new
 * points. A line loads its history when UpdateVWAP gets a High status and merges live points from
 * Critical statuses. Draw walks the bars and joins points of the same cycle into polylines.
 */
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.VWAP;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using VwapPoint = MarketData.VwapPoint;

namespace Charting
{
    public partial class VwapRenderer : ChartIndicatorBase
    {
        /// <summary>
        /// The getter casts the base Series, so it yields null for any other series type. The
        /// setter needs a fixed order: detach from the old cash item, swap the series, look up the
        /// instrument, recompute both error flags, then subscribe, because Subscribe reads both
        /// flags.
        /// </summary>
        public ChartSeries2 ChartSeries
        {
            private get
            {
                return Series as ChartSeries2;
            }
            set
            {
                // This must run while Series still holds the old value, because Unsubscribe reads
                // ChartSeries to find the cash item to detach from.
                Unsubscribe();
                Series = value;
                if (ChartSeries?.CashItem == null)
                {
                    // Returning here leaves instrument and both error flags as the previous series
                    // set them, and attaches no handler.
                    return;
                }
                // The lookup may find nothing; CheckInstrument turns a null result into
                // instrumentMissing, which blocks drawing, subscribing and line refreshes.
                instrument = UserSession.Current.GetInstrumentCache().FindInstrument(ChartSeries.CashItem.InstrumentDescription);
                CheckAggregationSupport();
                CheckInstrument();
                Subscribe();
            }
        }

        /// <summary>
        /// Counts lines whose own flag is on, whether or not they have data yet or are still
        /// loading.
        /// </summary>
        public int VisibleLineCount
        {
            get
            {
                return lines.Count(lr => lr.isVisible);
            }
        }

        /// <summary>
        /// True from a line's Refresh until its UpdateVWAP gets a High status or its calculator is
        /// removed, since Unsubscribe clears isLoading.
        /// </summary>
        public bool HasPendingUpdate
        {
            get
            {
                return lines.Any(lr => lr.isLoading);
            }
        }

        public string StatusText
        {
            get
            {
                return statusText;
            }
            set
            {
                // Null clears the text; the plate is asked to redraw only when both the chart and
                // its plate exist.
                statusText = value;
                chart?.VwapPlate?.UpdatePlate();
            }
        }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // An unchanged value returns early, so assigning the same state never restarts
                // every line's calculator.
                if (base.Visible == value)
                {
                    return;
                }
                base.Visible = value;
                // With Visible now false, each line's Refresh removes its calculator, clears its
                // values and stops. With Visible true, each line starts a new calculator and
                // enters loading.
                ReloadLines(false);
                toggleVwapPlate?.Invoke();
            }
        }

        public bool ShowLines
        {
            get
            {
                return showLines;
            }
            set
            {
                // Only Draw reads this flag, so hidden lines keep calculating and still take part
                // in autoscale through FindMinMax.
                showLines = value;
                toggleVwapPlate?.Invoke();
            }
        }

        public override bool UseInAutoscale
        {
            get
            {
                // Autoscale follows Visible alone; the value given to the setter is stored in the
                // base but never read back here.
                return Visible;
            }
            set
            {
                base.UseInAutoscale = value;
            }
        }

        public string LayerTitle
        {
            get
            {
                return layerTitle;
            }
            private set
            {
                layerTitle = value;
            }
        }

        public VwapRenderer(AdvancedChartControl chart, Action toogleVWAPPlate)
        {
            // Lines and chart must be assigned before Visible below, because the Visible setter
            // can reach ReloadLines and, through ClearValues, the StatusText setter, which uses
            // chart.
            showLines = true;
            timeZone = Charting.AppContext.Instance.GetSettings().GetTimeZone();
            this.chart = chart;
            toggleVwapPlate = toogleVWAPPlate;
            lines = new List<VwapLineRenderer>();
            // Exactly three lines numbered 1 to 3 are created; the number picks a line's default
            // custom cycle length and its property key prefix, and ThemeChanged colours them by
            // position.
            for (int lineNumber = 0; lineNumber < 3; lineNumber++)
                lines.Add(new VwapLineRenderer(lineNumber + 1, this));
            Visible = false;
            // The map starts empty and is filled by Localize; GetLineLabel indexes it, so Localize
            // has to run before labels are asked for.
            cycleNames = new Dictionary<VWAPCalculationCycle, string>();
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            // Any failed condition skips drawing silently; the error text for an unsupported bar
            // type is shown through StatusText instead.
            if (!Visible || aggregationNotSupported || instrumentMissing || !ShowLines)
            {
                return;
            }
            // Lines append their price labels to the DrawParams, so nothing is drawn without them.
            DrawParams parameters = advParams as DrawParams;
            if (parameters == null)
            {
                return;
            }
            ChartSeries2 series = ChartSeries;
            if (series == null)
            {
                return;
            }
            // The clip keeps polylines inside the window, and the smoothing mode is put back
            // afterwards so later drawing in the same Graphics is not affected.
            gr.SetClip(window.ClientRectangle);
            SmoothingMode previousMode = gr.SmoothingMode;
            gr.SmoothingMode = SmoothingMode.HighQuality;
            foreach (VwapLineRenderer line in lines)
                line.DrawLine(gr, window, series, parameters);
            gr.SmoothingMode = previousMode;
            gr.ResetClip();
        }

        /// <summary>
        /// Turns the visible bars into a time interval and asks each line for the range of its
        /// values inside it. Min is the open time of bar LastBar - VisibleBarCount and Max is the
        /// open time of LastBar. For example, LastBar 200 and VisibleBarCount 50 cover bars 150 to
        /// 200. The result is the smallest line minimum and the largest line maximum, already in
        /// the scale's space. The base result is used when there is no series, the interval is
        /// empty, or no line has values in it.
        /// </summary>
        public override bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            ChartSeries2 series = ChartSeries;
            if (series != null)
            {
                ChartStyles.ValueRange<long> interval = default(ChartStyles.ValueRange<long>);
                decimal start = default(decimal);
                decimal end = default(decimal);
                // Both the bar count and the decimal start time are truncated by the casts; only
                // the start output of each GetBarBounds call is used.
                series.GetBarBounds(window.LastBar - (int)window.VisibleBarCount, ref start, ref end);
                interval.Min = (long)start;
                series.GetBarBounds(window.LastBar, ref start, ref end);
                interval.Max = (long)start;
                if (ChartStyles.ValueRange<long>.AreDifferent(interval, ChartStyles.ValueRange<long>.Empty()))
                {
                    List<double> minValues = new List<double>();
                    List<double> maxValues = new List<double>();
                    foreach (VwapLineRenderer line in lines)
                    {
                        ChartStyles.ValueRange<double> lineRange = line.GetRange(interval);
                        if (ChartStyles.ValueRange<double>.AreDifferent(lineRange, ChartStyles.ValueRange<double>.Empty()))
                        {
                            minValues.Add(lineRange.Min);
                            maxValues.Add(lineRange.Max);
                        }
                    }
                    // Both lists are filled together, so they always hold the same number of
                    // entries.
                    if (minValues.Count > 0 && maxValues.Count > 0)
                    {
                        min = minValues.Min();
                        max = maxValues.Max();
                        return true;
                    }
                }
            }
            return base.FindMinMax(out min, out max, window);
        }

        private void CheckAggregationSupport()
        {
            // VWAP is drawn on bars of the default type (time bars of any period, ticks included,
            // and price-range bars, whose mode reports that type) and Heikin-Ashi bars, which keep
            // the bar times; Renko, Kagi, line-break and volume bars have no fixed time and are not supported.
            Charting3.TimeFrameInfo seriesInterval = ChartSeries?.CashItem?.TimeFrame;
            bool isSupport = seriesInterval != null
                && (seriesInterval.ChartDataType == com.TalnoNor.Trading.cash.ChartDataType.Default
                    || seriesInterval.ChartDataType == com.TalnoNor.Trading.cash.ChartDataType.HeikinAshi);
            // Subscribe, Draw and each line's Refresh all check this flag. The error text is only
            // set here; ClearValues clears it only when both flags are off.
            aggregationNotSupported = !isSupport;
            if (aggregationNotSupported)
            {
                StatusText = "VWAPRenderer.Error.NotSupportedAggregation";
            }
        }

        /// <summary>
        /// The flag is set when no instrument exists and cleared when one does.
        /// </summary>
        private void CheckInstrument()
        {
            instrumentMissing = instrument == null;
        }

        public void ReloadLines(bool forceReload)
        {
            // Each line stores forceReload as reloadRequested. Its next GetVWAPSettings call
            // reports it as HistorySettings.IsActive and then resets it.
            lines.ForEach(lr => lr.Refresh(forceReload));
        }

        /// <summary>
        /// Handler for the cash item's backupedModified event. Only the interval at newLength - 1
        /// is read; for example, going from 100 to 101 bars hands interval 100 to every line.
        /// </summary>
        private void OnCashItemLengthChanged(Charting3.ChartHost cashItem, int oldLength, int newLength)
        {
            Charting3.BaseInterval interval = cashItem.GetInterval(newLength - 1);
            if (interval != null)
            {
                lines.ForEach(lr => lr.AddBar(interval));
            }
        }

        public override ArrayList Properties
        {
            get
            {
                // The renderer's items are added after the base items, followed by every line's
                // items; callBack and ApplySettings search by the same key strings.
                ArrayList properties = base.Properties;
                ChartStyles.PropertyItem visibleProperty = new ChartStyles.PropertyItem("VWAPRenderer.Visible", Visible, 4, "property.VWAP")
                {
                    SortIndex = 10
                };
                properties.Add(visibleProperty);
                ChartStyles.PropertyItem historicalProperty = new ChartStyles.PropertyItem("VWAPRenderer.IsHistoricalMode", isHistoricalMode, 4, "property.VWAP")
                {
                    SortIndex = 30,
                    Tooltip = Localization2.Translate("VWAPRenderer.IsHistoricalMode.Tooltip")
                };
                properties.Add(historicalProperty);
                // The key string must match the one searched in callBack, so both places change
                // together.
                ChartStyles.PropertyItem hiddenLinesProperty = new ChartStyles.PropertyItem("WAPRenderer.IsVisibleLines", ShowLines, 4, "property.hidden");
                properties.Add(hiddenLinesProperty);
                foreach (VwapLineRenderer item in lines)
                {
                    properties.AddRange(item.PropertyItems);
                }
                return properties;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            // Line 0 stands in for the shared settings, because it reads the parent's instrument
            // and historical mode. Comparing its settings before and after tells every
            // line whether the parent changed.
            MarketData.VwapSettings oldSettings = lines[0].GetVWAPSettings();
            ChartStyles.PropertyItem property = ChartStyles.PropertyItem.Find(properties, "VWAPRenderer.Visible");
            if (property != null)
            {
                // A changed Visible already reloads every line through its setter, and
                // ApplySettings below may refresh lines again.
                Visible = (bool)property.Value;
            }
            property = ChartStyles.PropertyItem.Find(properties, "VWAPRenderer.IsHistoricalMode");
            if (property != null)
            {
                isHistoricalMode = (bool)property.Value;
            }
            property = ChartStyles.PropertyItem.Find(properties, "WAPRenderer.IsVisibleLines");
            if (property != null)
            {
                object val = property.Value;
                if (val is bool)
                {
                    bool barsVisibleVal = (bool)val;
                    ShowLines = barsVisibleVal;
                }
            }
            // The flag is recomputed before the second snapshot and before the lines apply
            // settings, because each line's Refresh reads it.
            CheckInstrument();
            MarketData.VwapSettings newSettings = lines[0].GetVWAPSettings();
            bool parentSettingsChanged = !oldSettings.Equals(newSettings);
            foreach (VwapLineRenderer item in lines)
            {
                item.ApplySettings(properties, parentSettingsChanged);
            }
            toggleVwapPlate?.Invoke();
        }

        public void RefreshTimeZone()
        {
            TimeZoneInfo current = Charting.AppContext.Instance.GetSettings().GetTimeZone();
            // The zone was captured in the constructor or at the last change; only a difference
            // reloads the lines, and history is not forced.
            if (timeZone != current)
            {
                timeZone = current;
                ReloadLines(false);
            }
        }

        /// <summary>
        /// Here lineIndex counts all three lines, while GetLineLabel and GetLineBrush count only
        /// visible lines. Refresh then starts or stops the line's calculator to match the new flag.
        /// </summary>
        public void SetLineEnabled(int lineIndex, bool value)
        {
            if (lineIndex >= lines.Count)
            {
                return;
            }
            VwapLineRenderer line = lines[lineIndex];
            line.isVisible = value;
            line.Refresh(false);
        }

        public string GetLineLabel(int barIndex, int lineIndex)
        {
            ChartSeries2 series = ChartSeries;
            VwapLineRenderer line = lines.Where(lr => lr.isVisible).ToList()[lineIndex];
            string cycleType = cycleNames[line.calculationCycle];
            if (line.calculationCycle == VWAPCalculationCycle.Intraday)
            {
                cycleType = $"{line.GetPeriodMinutes()}{cycleType}";
            }
            else if (line.calculationCycle == VWAPCalculationCycle.Custom)
            {
                cycleType = $"{line.CustomCycleLength} {cycleType}";
            }
            // Shown when there is no series, no instrument, or no non-zero value for the bar.
            string priceToShow = "---";
            if (series != null && instrument != null)
            {
                VwapPoint item;
                // An index equal to the bar count means the bar after the last stored one, which
                // only the live point covers.
                if (barIndex == series.Count)
                {
                    item = line.LatestValue;
                }
                else
                {
                    // Values are keyed by bar open time, so the lookup uses the open time of the
                    // requested bar.
                    long time = series.CashItem.GetOpenTime(barIndex);
                    item = line.GetValueAt(time);
                }
                if (item != null)
                {
                    priceToShow = instrument.formatPrice(item.Vwap, true);
                }
            }
            return $"{cycleType}: {priceToShow}";
        }

        /// <summary>
        /// The returned brush belongs to the line and is disposed and replaced whenever its
        /// Appearance changes, so callers should not keep it.
        /// </summary>
        public SolidBrush GetLineBrush(int lineIndex)
        {
            if (lineIndex >= lines.Count)
            {
                return null;
            }
            return lines.Where(lr => lr.isVisible).ToList()[lineIndex].brush;
        }

        public double ConvertValue(double value)
        {
            // Values are drawn in the scale's space (log or relative scales convert them).
            var converter = chart.CurrentSeries?.Settings?.ActiveConverter;
            // Without an active converter the price is returned unchanged.
            if (converter != null)
                value = converter.ToScale(value);
            return value;
        }

        private void Subscribe()
        {
            // The handler is attached only when both checks passed, so an unsupported series or an
            // unknown instrument never adds bars to the lines.
            if (ChartSeries?.CashItem != null && !aggregationNotSupported && !instrumentMissing)
            {
                ChartSeries.CashItem.backupedModified += OnCashItemLengthChanged;
            }
        }

        private void Unsubscribe()
        {
            // Detaching does not depend on the error flags, because they may have changed since
            // the handler was attached.
            if (ChartSeries?.CashItem != null)
            {
                ChartSeries.CashItem.backupedModified -= OnCashItemLengthChanged;
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // Assigning by position relies on the three lines the constructor creates. LineColor
            // keeps each line's width and dash style and rebuilds its pen and brush.
            lines[0].LineColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_VWAPRenderer_Line1Color;
            lines[1].LineColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_VWAPRenderer_Line2Color;
            lines[2].LineColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_VWAPRenderer_Line3Color;
        }

        public override void Localize()
        {
            base.Localize();
            // The new map is filled completely and then swapped in, so GetLineLabel never reads a
            // partly built map.
            Dictionary<VWAPCalculationCycle, string> cycles = new Dictionary<VWAPCalculationCycle, string>();
            foreach (VWAPCalculationCycle value in Enum.GetValues(typeof(VWAPCalculationCycle)))
            {
                cycles.Add(value, Localization2.Translate($"VWAPRenderer.Plate.CalculationCycle.{value.ToString()}"));
            }
            cycleNames = cycles;
            LayerTitle = Localization2.Translate("chart.mainlayer.vwap");
        }

        public override void Dispose()
        {
            // The handler is detached before the lines dispose, so no bar addition reaches a line
            // whose calculator is gone.
            base.Dispose();
            Unsubscribe();
            foreach (VwapLineRenderer item in lines)
            {
                item.Dispose();
            }
        }

        private partial class VwapLineRenderer : Trading.Scheduling.IVwapConsumer, IDisposable
        {
            #region Args

            /// <summary>
            /// The number of days in a Custom cycle. GetPeriodMinutes multiplies it by 1440, and it
            /// is sent to the calculator as EndOffset. The property dialog limits it to 1 to 30.
            /// </summary>
            public int CustomCycleLength
            {
                get
                {
                    return customCycleLength;
                }
                private set
                {
                    customCycleLength = value;
                }
            }

            private ChartStyles.LineStyle Appearance
            {
                get
                {
                    return lineStyle;
                }
                // The old pen and brush are disposed before new ones are built from the style, so
                // a brush handed out earlier by GetLineBrush is no longer usable.
                set
                {
                    lineStyle = value;
                    pen?.Dispose();
                    brush?.Dispose();
                    pen = new Pen(lineStyle.lineColor, (float)lineStyle.width);
                    Utils.ApplyLineStyle(pen, lineStyle.dashStyle);
                    brush = new SolidBrush(lineStyle.lineColor);
                }
            }

            public Color LineColor
            {
                set
                {
                    // The style is cloned so that only the colour changes and the stored style is
                    // never edited in place.
                    ChartStyles.LineStyle appearance = lineStyle.Clone();
                    appearance.lineColor = value;
                    Appearance = appearance;
                }
            }

            /// <summary>
            /// The newest point, from the last loaded entry or the latest live update. DrawLine
            /// extends the line to it and labels its price, and GetLineLabel uses it for the bar
            /// after the last one.
            /// </summary>
            public VwapPoint LatestValue
            {
                get
                {
                    return latestValue;
                }
                private set
                {
                    latestValue = value;
                }
            }

            #endregion

            /// <summary>The line's calculator and the live point waiting to be stored.</summary>
            private Trading.Orders.VwapIndicator calculator;
            private VwapPoint pendingItem;
            private VwapPoint latestValue;

            #region Init

            /// <summary>
            /// No calculator starts here; Refresh creates one. The defaults are a Custom cycle of
            /// 1, 7 or 30 days by line number, a 1-minute intraday cycle and a session window from
            /// 0 to one day. ThemeChanged later replaces the blue colour.
            /// </summary>
            public VwapLineRenderer(int lineNumber, VwapRenderer parent)
            {
                number = lineNumber;
                owner = parent;
                calculationCycle = VWAPCalculationCycle.Custom;
                timeInterval = new ChartStyles.ValueRange<TimeSpan>(TimeSpan.FromMinutes(0), TimeSpan.FromDays(1));
                intradayCycle = 1;
                CustomCycleLength = GetDefaultCycleLength(lineNumber);
                Appearance = new ChartStyles.LineStyle(Color.Blue, 0, 3);
                items = new Dictionary<long, VwapPoint>();
            }

            private int GetDefaultCycleLength(int lineNumber)
            {
                switch (lineNumber)
                {
                    case 1: return 1;
                    case 2: return 7;
                    case 3: return 30;
                    default: return 1;
                }
            }

            #endregion

            #region Render

            /// <summary>
            /// Skipped while hidden or loading, when values are incomplete. Each bar with a
            /// non-zero stored value becomes a point centred on its candle: X is the bar time's
            /// pixel plus the gap plus half the candle width, and Y is the scaled VWAP. Points are
            /// grouped into polylines by cycle, and the live point is appended to the last one when
            /// it belongs to the same cycle.
            /// </summary>
            public void DrawLine(Graphics gr, ChartWindow window, ChartSeries2 series, DrawParams parameters)
            {
                if (!isVisible || isLoading)
                {
                    return;
                }
                AdvancedChartRenderer.CalculateBarMetrics(window, out int candleWidth, out int indentBetweenCandles);
                List<List<Point>> polylines = new List<List<Point>>();
                long lastCycleOn = -1;
                List<Point> currentPolyline = null;
                for (int i = 0; i < series.Bars.Count; i++)
                {
                    BarInfo part = series.Bars[i];
                    // Bars are matched by open time, the key LoadValues and AddBar use, while the
                    // X position below uses the bar's Time.
                    if (items.TryGetValue(part.OpenTime, out VwapPoint item) && item.Vwap != 0.0)
                    {
                        Point newPoint = default(Point);
                        newPoint.X = (int)window.Scaler.TimeToPixel((decimal)part.Time, null) + indentBetweenCandles + candleWidth / 2;
                        newPoint.Y = (int)window.Scaler.PriceToValue(owner.ConvertValue(item.Vwap));
                        // A new cycle start (a point's Volume holds it) closes the current polyline. A finished polyline is
                        // kept only if it has at least two points, except for a one-minute
                        // intraday cycle, where single points are kept too.
                        if (lastCycleOn != item.Volume)
                        {
                            if (currentPolyline != null)
                            {
                                if (currentPolyline.Count > 1 || calculationCycle == VWAPCalculationCycle.Intraday && intradayCycle == 1)
                                {
                                    polylines.Add(currentPolyline);
                                }
                            }
                            currentPolyline = new List<Point>();
                            lastCycleOn = item.Volume;
                        }
                        currentPolyline?.Add(newPoint);
                    }
                    // The final polyline is kept once it has any point, even a single one, unlike
                    // the finished polylines above, and even when the last bar itself had no
                    // value.
                    if (i == series.Bars.Count - 1)
                    {
                        if (currentPolyline != null && currentPolyline.Count > 0)
                        {
                            // The live point is added only when its cycle matches the last drawn
                            // point's cycle, and it is placed at latestTime.
                            if (LatestValue != null && LatestValue.Vwap != 0.0 && lastCycleOn == LatestValue.Volume)
                            {
                                Point newPoint = default(Point);
                                newPoint.X = (int)window.Scaler.TimeToPixel((decimal)latestTime, null) + indentBetweenCandles + candleWidth / 2;
                                newPoint.Y = (int)window.Scaler.PriceToValue(owner.ConvertValue(LatestValue.Vwap));
                                currentPolyline.Add(newPoint);
                            }
                            polylines.Add(currentPolyline);
                        }
                    }
                }

                bool hasNormalLines;
                // When no finished polyline, that is every one except the last, has more than one
                // point, all points are joined into one line. For example, a 1-minute intraday
                // cycle on 1-minute bars yields polylines of sizes 1, 1, 1, 1, which are drawn as
                // a single line through four points. Otherwise each polyline with at least two
                // points is drawn on its own, and single points are dropped.
                if (polylines.Count > 1)
                {
                    hasNormalLines = polylines.Take(polylines.Count - 1).Any(pl => pl.Count > 1);
                }
                else
                {
                    hasNormalLines = polylines.Any(pl => pl.Count > 1);
                }

                if (!hasNormalLines)
                {
                    Point[] points = polylines.SelectMany(pl => pl).ToArray();
                    if (points.Length > 1)
                    {
                        gr.DrawLines(pen, points);
                    }
                }
                else
                {
                    foreach (List<Point> pl in polylines)
                    {
                        if (pl.Count > 1)
                        {
                            gr.DrawLines(pen, pl.ToArray());
                        }
                    }
                }

                if (LatestValue != null && owner.instrument != null)
                {
                    // The label price is rounded and formatted with the instrument first and only
                    // then converted to the scale, so the text shows the real price while the
                    // marker sits in scale space.
                    double labelPrice = owner.instrument.RoundFloatPrice(LatestValue.Vwap);
                    string newPriceString = owner.instrument.formatPrice(labelPrice, true);
                    labelPrice = owner.ConvertValue(labelPrice);
                    // The label gets its own brush of the same colour, so replacing this line's
                    // brush through Appearance does not affect labels already queued.
                    parameters.Labels.Add(new ChartDrawItem(MarkerKind.HorizontalLine, labelPrice, new SolidBrush(brush.Color), newPriceString, null, null, null, -1));
                }
            }

            #endregion

            #region Item range

            /// <summary>
            /// Returns the scaled minimum and maximum of non-zero values whose bar open time lies
            /// in the interval, or Empty while hidden, loading or without matching values.
            /// </summary>
            public ChartStyles.ValueRange<double> GetRange(ChartStyles.ValueRange<long> windowInterval)
            {
                if (!isVisible || isLoading)
                    return ChartStyles.ValueRange<double>.Empty();
                // The pending live point is merged first, so autoscale already includes the latest
                // value.
                ApplyPendingItem();
                IEnumerable<double> values = items.Where(i => i.Value.Vwap != 0.0 && windowInterval.Contains(i.Key)).Select(i => i.Value.Vwap);
                if (values.Count() == 0)
                {
                    return ChartStyles.ValueRange<double>.Empty();
                }
                return new ChartStyles.ValueRange<double> { Min = owner.ConvertValue(values.Min()), Max = owner.ConvertValue(values.Max()) };
            }

            /// <summary>
            /// A stored zero VWAP counts as no value, just as in DrawLine and GetRange.
            /// </summary>
            public VwapPoint GetValueAt(long ticks)
            {
                if (items.TryGetValue(ticks, out VwapPoint value))
                {
                    if (value.Vwap != 0.0)
                    {
                        return value;
                    }
                }
                return null;
            }

            #endregion

            #region VWAP data processing
            public void Refresh(bool forceReload = false)
            {
                // The line always tears down and clears first, so a line that fails the checks
                // below ends with no calculator, no values and isLoading false.
                Unsubscribe();
                ClearValues(false);
                if (!owner.Visible || !isVisible || owner.aggregationNotSupported || owner.instrumentMissing || owner.ChartSeries == null)
                {
                    return;
                }
                // Stored so that the next GetVWAPSettings call reports a forced history reload;
                // that call resets it.
                reloadRequested = forceReload;
                Subscribe();
                // Stays true until UpdateVWAP gets a High status; in the meantime DrawLine and
                // GetRange ignore the line.
                isLoading = true;
            }

            public void ClearValues(bool isDispose = false)
            {
                items.Clear();
                LatestValue = null;
                pendingItem = null;
                // Error texts from the owner's checks are kept while a flag is set. Disposal
                // leaves the text alone, so the plate is not redrawn during teardown.
                if (!isDispose && !owner.aggregationNotSupported && !owner.instrumentMissing)
                {
                    owner.StatusText = null;
                }
            }

            /// <summary>
            /// Ignored before a calculator exists or while the line is hidden. The VWAP at the
            /// bar's right edge is stored under its left edge, the same key LoadValues uses.
            /// </summary>
            public void AddBar(Charting3.BaseInterval bi)
            {
                if (bi == null || calculator == null || !isVisible)
                    return;
                VwapPoint data = calculator.GetVwapAt(bi.RightTicks);
                if (data != null)
                {
                    items.Add(bi.LeftTicks, data);
                }
                else
                {
                    // With no value from the calculator, the latest point is reused when the bar
                    // period exceeds the cycle length in minutes. For example, 60-minute bars with
                    // a 15-minute intraday cycle satisfy 60 > 15. For cycles other than Custom and
                    // Intraday, GetPeriodMinutes returns -1, so any positive period qualifies.
                    if (LatestValue != null && owner.ChartSeries.CashItem.Period > GetPeriodMinutes())
                    {
                        items.Add(bi.LeftTicks, LatestValue);
                    }
                }
            }

            /// <summary>
            /// Rebuilds every entry from the calculator. Each series position is mapped to a
            /// cash-item index by time, and positions that map to a negative index are skipped.
            /// pendingItem is left in place for ApplyPendingItem to merge later.
            /// </summary>
            private void LoadValues()
            {
                items.Clear();
                ChartSeries2 series = owner.ChartSeries;
                if (series == null || calculator == null)
                {
                    return;
                }
                for (int i = 0; i < series.Count; i++)
                {
                    int seriesIndex = series.GetIndex(i, CompareMode.Time);
                    if (seriesIndex >= 0)
                    {
                        Charting3.BaseInterval interval = series.CashItem.GetInterval(seriesIndex);
                        if (interval != null)
                        {
                            long time = interval.RightTicks;
                            VwapPoint item;
                            // Bars with a period of 1440 or more take the VWAP over the whole bar
                            // from left to right edge; shorter bars take the value at the right
                            // edge.
                            if (series.CashItem.TimeFrame.Period >= 1440)
                            {
                                item = calculator.GetVwapInRange(interval.LeftTicks, time);
                            }
                            else
                            {
                                item = calculator.GetVwapAt(time);
                            }
                            if (item != null)
                            {
                                items.Add(interval.LeftTicks, item);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// A pending live item replaces the last stored value when it is not older than that
            /// bar's time. Otherwise it is stored under its own time as a new key. Nothing is applied
            /// while items is empty, so the item waits for LoadValues.
            /// </summary>
            private void ApplyPendingItem()
            {
                if (pendingItem != null && items.Count > 0)
                {
                    KeyValuePair<long, VwapPoint> last = items.Last();
                    // For example, if the last key is 1000, a pending point at 1005 overwrites the
                    // value under 1000, while one at 990 is stored under key 990.
                    if (pendingItem.Ticks >= last.Key)
                    {
                        items[last.Key] = pendingItem;
                    }
                    else
                    {
                        items[pendingItem.Ticks] = pendingItem;
                    }
                    pendingItem = null;
                }
            }

            /// <summary>
            /// Builds a snapshot of the line's settings together with the owner's instrument and
            /// historical mode: StartOffset carries the intraday minutes and EndOffset the custom
            /// days. The history range runs from the first bar time to BarsTime, both read as
            /// DateTime ticks.
            /// </summary>
            public MarketData.VwapSettings GetVWAPSettings()
            {
                MarketData.VwapSettings vwapSettings = new MarketData.VwapSettings();
                vwapSettings.Cycle = calculationCycle;
                vwapSettings.Instrument = owner.instrument;
                vwapSettings.StartOffset = intradayCycle;
                vwapSettings.EndOffset = CustomCycleLength;
                vwapSettings.UseVolumeHistory = owner.isHistoricalMode;
                vwapSettings.Period = new Interval<TimeSpan>(timeInterval.Min, timeInterval.Max);
                ChartSeries2 series = owner.ChartSeries;
                if (series != null)
                {
                    if (series.CashItem != null)
                    {
                        vwapSettings.HistorySettings = new MarketData.DateRange(new DateTime(series.FirstBarTime), new DateTime(series.BarsTime));
                        vwapSettings.HistorySettings.Step = series.CashItem.HistoryType;
                        // Calling this clears reloadRequested, so only the first call after
                        // Refresh(true) reports IsActive true. The comparisons in callBack and
                        // ApplySettings also call it.
                        vwapSettings.HistorySettings.IsActive = reloadRequested;
                        reloadRequested = false;
                    }
                }
                return vwapSettings;
            }

            /// <summary>
            /// Callback from the calculator; a null result and any status other than High or
            /// Critical are ignored.
            /// </summary>
            public void UpdateVWAP(MarketData.OperationResult info)
            {
                if (info == null)
                {
                    return;
                }
                switch (info.Status)
                {
                    // High means the data is ready: values are rebuilt, the last entry becomes the
                    // live point, any message is translated into the status text, and loading
                    // ends. With no entries, the previous LatestValue stays.
                    case MarketData.Priority.High:
                        {
                            LoadValues();
                            if (items.Count > 0)
                            {
                                KeyValuePair<long, VwapPoint> last = items.Last();
                                LatestValue = last.Value;
                                latestTime = last.Key;
                            }
                            if (!string.IsNullOrEmpty(info.Message))
                            {
                                owner.StatusText = Localization2.Translate(info.Message);
                            }
                            isLoading = false;
                        }
                        break;
                    // Critical carries a live point. The first one triggers a full LoadValues, and
                    // later ones are merged through ApplyPendingItem. latestTime is where DrawLine
                    // places the point.
                    case MarketData.Priority.Critical:
                        if (info.Data != null)
                        {
                            bool isFirst = LatestValue == null;
                            LatestValue = info.Data;
                            latestTime = info.Data.Ticks;
                            pendingItem = info.Data;
                            if (isFirst)
                            {
                                LoadValues();
                            }
                            else
                            {
                                ApplyPendingItem();
                            }
                        }
                        break;
                }
            }

            #endregion
            #region VWAP plot

            public ArrayList PropertyItems
            {
                get
                {
                    ArrayList plot = new ArrayList();
                    string prefix = GetPropertyPrefix();
                    string plotName = $"#{number}#{Localization2.Translate("VWAPLineRenderer.Line")} #{number}";
                    ChartStyles.PropertyItem visible = new ChartStyles.PropertyItem($"{prefix}Visible", isVisible, 4, "property.VWAP")
                    {
                        SortIndex = 10
                    };
                    visible.Description = Localization2.Translate("VWAPLineRenderer.Visible");
                    visible.hasNotDefaultValue = plotName;
                    plot.Add(visible);
                    ChartStyles.PropertyItem cycle = new ChartStyles.PropertyItem($"{prefix}CalculationCycle", (int)calculationCycle, 185, "property.VWAP")
                    {
                        SortIndex = 20
                    };
                    cycle.Description = Localization2.Translate("VWAPLineRenderer.CalculationCycle");
                    cycle.Tooltip = Localization2.Translate("VWAPLineRenderer.CalculationCycle.Tooltip");
                    cycle.SortIndex = 0;
                    cycle.hasNotDefaultValue = plotName;
                    List<object> lineCycles = new List<object>();
                    foreach (VWAPCalculationCycle type in Enum.GetValues(typeof(VWAPCalculationCycle)))
                    {
                        lineCycles.Add(new Utils.ComboItem(Localization2.Translate($"VWAPLineRenderer.CalculationCycle.{type.ToString()}"), (int)type));
                    }
                    cycle.ArgAsObject = lineCycles.ToArray();
                    cycle.ArgAsObject = new object[] { $"{prefix}IntradayCycle", $"{prefix}CustomCycle" };
                    plot.Add(cycle);
                    ChartStyles.PropertyItem customCycle = new ChartStyles.PropertyItem($"{prefix}CustomCycle", CustomCycleLength, 0, "property.VWAP")
                    {
                        SortIndex = 25
                    };
                    customCycle.Description = Localization2.Translate("VWAPLineRenderer.CustomCycle");
                    customCycle.MinValue = 1;
                    customCycle.MaxValue = 30;
                    customCycle.condition = calculationCycle == VWAPCalculationCycle.Custom;
                    customCycle.conditionedPropertyTabIndex = 0;
                    customCycle.Tooltip = Localization2.Translate("VWAPLineRenderer.CustomCycle.Tooltip");
                    customCycle.hasNotDefaultValue = plotName;
                    plot.Add(customCycle);
                    ChartStyles.PropertyItem timeIntervalProperty = new ChartStyles.PropertyItem($"{prefix}TimeInterval", timeInterval, 212, "property.VWAP")
                    {
                        SortIndex = 30
                    };
                    timeIntervalProperty.Description = Localization2.Translate("VWAPLineRenderer.TimeInterval");
                    timeIntervalProperty.hasNotDefaultValue = plotName;
                    plot.Add(timeIntervalProperty);
                    ChartStyles.PropertyItem intradayCycleThreshold = new ChartStyles.PropertyItem($"{prefix}IntradayCycle", intradayCycle, 0, "property.VWAP")
                    {
                        SortIndex = 40
                    };
                    intradayCycleThreshold.MinValue = 1;
                    intradayCycleThreshold.MaxValue = 1440;
                    intradayCycleThreshold.condition = calculationCycle == VWAPCalculationCycle.Intraday;
                    intradayCycleThreshold.conditionedPropertyTabIndex = 1;
                    intradayCycleThreshold.Description = Localization2.Translate("VWAPLineRenderer.IntradayCycle");
                    intradayCycleThreshold.Tooltip = Localization2.Translate("VWAPLineRenderer.IntradayCycle.Tooltip");
                    intradayCycleThreshold.hasNotDefaultValue = plotName;
                    plot.Add(intradayCycleThreshold);
                    // A clone is handed out, so edits in the dialog reach the line only through
                    // ApplySettings.
                    ChartStyles.PropertyItem penStyle = new ChartStyles.PropertyItem($"{prefix}LineSettings", Appearance.Clone(), 187, "property.VWAP")
                    {
                        SortIndex = 50
                    };
                    penStyle.Description = Localization2.Translate("VWAPLineRenderer.LineSettings");
                    penStyle.hasNotDefaultValue = plotName;
                    plot.Add(penStyle);
                    return plot;
                }
            }

            /// <summary>
            /// Snapshots the settings, applies every property that is present, and snapshots again.
            /// A refresh follows when the snapshots differ, visibility changed, or the owner's
            /// settings changed. Visibility is tracked separately because it is not part of the
            /// snapshot. A style change alone does not refresh, since Appearance rebuilds the pen
            /// and brush directly.
            /// </summary>
            public void ApplySettings(ArrayList properties, bool parentChanged)
            {
                MarketData.VwapSettings oldSettings = GetVWAPSettings();
                bool needsUpdate = false;
                string prefix = GetPropertyPrefix();
                ChartStyles.PropertyItem property = ChartStyles.PropertyItem.Find(properties, $"{prefix}Visible");
                if (property != null)
                {
                    // The value is unboxed directly, so a property value of another type throws
                    // InvalidCastException.
                    bool visible = (bool)property.Value;
                    needsUpdate = isVisible != visible;
                    isVisible = visible;
                }
                property = ChartStyles.PropertyItem.Find(properties, $"{prefix}CalculationCycle");
                if (property != null)
                {
                    object val = property.Value;
                    if (val is int)
                    {
                        int calcCycleType = (int)val;
                        // Stored values are mapped before the cast: 2 becomes Custom, 3 becomes
                        // Intraday, any other value above 1 becomes Custom, and 1 or less stays as
                        // given.
                        calcCycleType = NormalizeCycleType(calcCycleType);
                        calculationCycle = (VWAPCalculationCycle)calcCycleType;
                    }
                }
                property = ChartStyles.PropertyItem.Find(properties, $"{prefix}IntradayCycle");
                if (property != null)
                {
                    intradayCycle = (int)property.Value;
                }
                property = ChartStyles.PropertyItem.Find(properties, $"{prefix}CustomCycle");
                if (property != null)
                {
                    CustomCycleLength = (int)property.Value;
                }
                property = ChartStyles.PropertyItem.Find(properties, $"{prefix}TimeInterval");
                if (property != null)
                {
                    timeInterval = (ChartStyles.ValueRange<TimeSpan>)property.Value;
                }
                property = ChartStyles.PropertyItem.Find(properties, $"{prefix}LineSettings");
                if (property != null)
                {
                    Appearance = ((ChartStyles.LineStyle)property.Value).Clone();
                }
                MarketData.VwapSettings newSettings = GetVWAPSettings();
                bool anySettingsChanged = !oldSettings.Equals(newSettings);
                if (anySettingsChanged || needsUpdate || parentChanged)
                {
                    Refresh();
                }
            }

            #endregion

            #region Local VWAP data processing

            private void Subscribe()
            {
                // The manager creates a calculator with this line as its consumer; results come
                // back through UpdateVWAP.
                calculator = Trading.Orders.VwapManager.Instance.CreateCalculator(this);
            }

            private void Unsubscribe()
            {
                // The calculator is removed by its Phase and the field is cleared, so AddBar and
                // LoadValues do nothing until the next Subscribe. isLoading is cleared even when
                // there was no calculator.
                if (calculator != null)
                {
                    Trading.Orders.VwapManager.Instance.RemoveCalculator(calculator.Phase);
                    calculator = null;
                }
                isLoading = false;
            }

            #endregion

            #region Utils

            private string GetPropertyPrefix()
            {
                return $"VWAPLineRenderer_{number}.";
            }

            public int GetPeriodMinutes()
            {
                // For example, a 7-day Custom cycle gives 7 × 1440 = 10080 and a 15-minute
                // Intraday cycle gives 15; any other cycle gives -1.
                switch (calculationCycle)
                {
                    case VWAPCalculationCycle.Custom:
                        return 1440 * CustomCycleLength;
                    case VWAPCalculationCycle.Intraday:
                        return intradayCycle;
                    default:
                        return -1;
                }
            }

            #endregion

            #region Dispose

            public void Dispose()
            {
                // The calculator is removed before the data is cleared, and ClearValues(true)
                // leaves the owner's status text untouched.
                Unsubscribe();
                ClearValues(true);
                pen?.Dispose();
                brush?.Dispose();
            }

            #endregion

            #region Private

            private int NormalizeCycleType(int cycleType)
            {
                // For example, 5 maps to Custom, while 0, 1 and negative values pass through
                // unchanged.
                if (cycleType == 2) return (int)VWAPCalculationCycle.Custom;
                if (cycleType == 3) return (int)VWAPCalculationCycle.Intraday;
                if (cycleType > 1) return (int)VWAPCalculationCycle.Custom;
                return cycleType;
            }

            #endregion

        #region Fields the code above uses

        /// <summary>
        /// The brush and the pen below belong to the line; Appearance replaces them and Dispose
        /// releases them.
        /// </summary>
        protected internal SolidBrush brush;
        protected internal VWAPCalculationCycle calculationCycle;
        protected internal int customCycleLength;
        /// <summary>
        /// Minutes per intraday cycle, sent as StartOffset; a value of 1 also keeps single-point
        /// polylines in DrawLine.
        /// </summary>
        protected internal int intradayCycle;
        protected internal bool isLoading;
        protected internal bool isVisible;
        /// <summary>
        /// Keyed by bar open time in ticks. LoadValues and AddBar fill it, and ApplyPendingItem
        /// overwrites or adds the live point.
        /// </summary>
        protected internal Dictionary<long, VwapPoint> items;
        /// <summary>
        /// Tick time at which DrawLine places LatestValue.
        /// </summary>
        protected internal long latestTime;
        protected internal ChartStyles.LineStyle lineStyle;
        protected internal int number;
        protected internal VwapRenderer owner;
        protected internal Pen pen;
        /// <summary>
        /// One-shot flag: set by Refresh and reset by the next GetVWAPSettings call.
        /// </summary>
        protected internal bool reloadRequested;
        /// <summary>
        /// Daily session window, sent to the calculator as Period; the default runs from zero to
        /// one day.
        /// </summary>
        protected internal ChartStyles.ValueRange<TimeSpan> timeInterval;

        #endregion
    }

        #region Fields

        /// <summary>
        /// Set by CheckAggregationSupport and read by Draw, Subscribe and each line's Refresh and
        /// ClearValues.
        /// </summary>
        protected internal bool aggregationNotSupported;
        protected internal AdvancedChartControl chart;
        /// <summary>
        /// Maps each cycle to its translated plate name; Localize fills it and GetLineLabel reads
        /// it.
        /// </summary>
        protected internal Dictionary<VWAPCalculationCycle, string> cycleNames;
        protected internal bool instrumentMissing;
        /// <summary>
        /// Sent by every line as UseVolumeHistory, so changing it in callBack refreshes all lines.
        /// </summary>
        protected internal bool isHistoricalMode;
        protected internal string layerTitle;
        /// <summary>
        /// Always holds the three lines created in the constructor, in line-number order.
        /// </summary>
        private List<VwapRenderer.VwapLineRenderer> lines;
        protected internal bool showLines;
        protected internal string statusText;
        /// <summary>
        /// Zone last seen by RefreshTimeZone, which compares it against the current setting.
        /// </summary>
        protected internal TimeZoneInfo timeZone;
        protected internal Action toggleVwapPlate;

        #endregion

        #region Fields the code above uses

        /// <summary>
        /// Looked up when ChartSeries is set. Lines send it in their settings, and labels use it to
        /// round and format prices.
        /// </summary>
        protected internal Trading.Orders.IInstrument instrument;

        #endregion
    }
}
