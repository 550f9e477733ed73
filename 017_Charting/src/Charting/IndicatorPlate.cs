/*
 * Draws a script indicator on a chart window and reports its value range for autoscale. Draw sets
 * the clip and paints per-bar custom marks. It then paints the cloud fills between pairs of
 * series, and then each shown line according to its style code. Every bar scan runs from the
 * window's last bar back across the visible count. FindMinMax applies the same empty-value rules
 * to find the range. Properties and callBack expose and apply settings, and the XML template
 * members pass them to and from scheme files. indicatorModule, cnd and the cached title font and
 * brush are state that all of these share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using ChartObject = Indicators.ScriptIndicator;

namespace Charting {
    public partial class IndicatorPlate : AdvancedChartBaseIndicatorRenderer, ChartStyles.__nec5542474818adc98636b3ca, ChartStyles.ChildTool,
        ChartStyles.__nd0ad90fc11ac1208faa4c6f2 {

        /// <summary>
        /// Returns the same module as Processor and Name read from, which is null once Dispose has
        /// run.
        /// </summary>
        public override Indicators.IScriptItem Indicator {
            get { return indicatorModule; }
        }

        /// <summary>
        /// Autoscale is switched off while the timeframe filter rejects the current timeframe,
        /// because Draw then draws nothing. The setter still stores its value in the base, so that
        /// value returns once the data is valid again.
        /// </summary>
        public override bool UseInAutoscale {
            get {
                if (HasValidIndicatorData == false) {
                    return false;
                }
                return base.UseInAutoscale;
            }
            set { base.UseInAutoscale = value; }
        }

        /// <summary>
        /// A missing module or a missing TimeFrameFilter counts as invalid, not as a filter that
        /// matches everything. Only a filter that accepts cne.CurrentTimeFrame gives true.
        /// </summary>
        public bool HasValidIndicatorData {
            get {
                if (indicatorModule != null && indicatorModule.TimeFrameFilter != null && indicatorModule.TimeFrameFilter.Matches(cne.CurrentTimeFrame)) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The base call reads SeparateWindow before the field is assigned, so indicatorModule must
        /// not be null. The candle renderer made here is the one DrawCustomMarks reuses, and
        /// Dispose releases it.
        /// </summary>
        public IndicatorPlate(Indicators.ScriptIndicator indicatorModule, AdvancedChartControl chart)
            : base(chart, indicatorModule.SeparateWindow) {
            this.indicatorModule = indicatorModule;
            ohlcRenderer = new AdvancedChartRenderer(chart);
        }

        /// <summary>
        /// The guards run in order: hidden, then no module or a completed one, then a rejected
        /// timeframe, then advParams that is not DrawParams or a window under 2 pixels high. Each
        /// of these returns before the clip is set.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null) {
            if (Visible == false) {
                return;
            }
            if (indicatorModule == null || indicatorModule.IsCompleted()) {
                return;
            }
            if (HasValidIndicatorData == false) {
                return;
            }
            DrawParams mqWindowParams = advParams as DrawParams;
            if (mqWindowParams == null || window.ClientRectangle.Height < 2) {
                return;
            }
            gr.SetClip(window.ClientRectangle);
            // The series is cast directly, so a renderer whose series is not ChartSeries2 throws
            // here instead of skipping the draw.
            ChartSeries2 cashItemSeries = (ChartSeries2)mqWindowParams.SeriesRenderer.Series;
            // Values are run through the active converter only when cnd is 0, the window number
            // that WindowFindByName reports. In any other window they are plotted raw.
            ValueConverter converter = cnd == 0 ? mqWindowParams.Settings?.ActiveConverter : null;
            // Custom marks are painted first, so the cloud fills and lines drawn next lie on top
            // of them.
            if (indicatorModule.BarStamps.Graphics.HasElements) {
                DrawCustomMarks(gr, window, cashItemSeries, converter, mqWindowParams);
            }
            // Each cloud gives its Capacity as a bar shift, its Weight as an offset added to both
            // series, its two colours and its GradientMethod, which is passed to DrawGradientFill
            // as the fill mode.
            foreach (
                Indicators.TwoLineSeries shadow in indicatorModule.Clouds.Values) {
                int indicatorDeltaIndex = shadow.Capacity;
                double shadowShift = shadow.Weight;
                int colorInt = shadow.FirstLineColor;
                int colorBgInt = shadow.SecondLineColor;
                Color colorShadow = Color.Transparent;
                Color colorBgShadow = Color.Transparent;
                int width = shadow.GradientMethod;
                // The colours stay transparent unless both are nonzero, and bShowShadow needs the
                // same condition, so a cloud with one zero colour is never filled.
                if (colorInt != 0 && colorBgInt != 0) {
                    colorShadow = Color.FromArgb(colorInt);
                    colorBgShadow = Color.FromArgb(colorBgInt);
                }
                // The scan covers VisibleBarCount + 1 bars, from LastBar down. Here xFirst is
                // moved left before use. With Right 500 and spacing 10, the first segment runs
                // from x 495 (the current bar centre) to 485 (the previous bar centre).
                int max = window.LastBar;
                int min = (int)(window.LastBar - window.VisibleBarCount);
                double xFirst = window.ClientRectangle.Right - window.BarSpacing;
                double halfTickSize = window.BarSpacing / 2;
                for (int i = max; i >= min; i--) {
                    xFirst -= window.BarSpacing;
                    // The bar is shifted back by Capacity for the lookup and the shift is added to
                    // the result. With Capacity 2, bar 100 reads series slot GetIndex(98) + 2.
                    int index = cashItemSeries.GetIndex(i - indicatorDeltaIndex, CompareMode.Exact) +
                                indicatorDeltaIndex;
                    double currentVal = shadow[0][index] + shadowShift;
                    double prevVal = shadow[0][index - 1] + shadowShift;
                    double currentValBg = shadow[1][index] + shadowShift;
                    double prevValBg = shadow[1][index - 1] + shadowShift;
                    // A segment is drawn only when, at both the current and the previous slot, at
                    // least one of the two series is above zero and below Int32.MaxValue in
                    // magnitude. Zero and negative values count as no data.
                    if (((!(currentVal <= 0) && !(Math.Abs(currentVal) >= Int32.MaxValue))
                         || (!(currentValBg <= 0) && !(Math.Abs(currentValBg) >= Int32.MaxValue)))
                        && ((!(prevVal <= 0) && !(Math.Abs(prevVal) >= Int32.MaxValue))
                            || (!(prevValBg <= 0) && !(Math.Abs(prevValBg) >= Int32.MaxValue)))) {
                        double currentVal2, prevVal2, currentValBg2, prevValBg2;
                        // Only the values used for screen positions are converted. The range test
                        // above and bShowShadow below both use the raw values.
                        if (converter != null) {
                            currentVal2 = converter.ToScale(currentVal);
                            prevVal2 = converter.ToScale(prevVal);
                            currentValBg2 = converter.ToScale(currentValBg);
                            prevValBg2 = converter.ToScale(prevValBg);
                        } else {
                            currentVal2 = currentVal;
                            prevVal2 = prevVal;
                            currentValBg2 = currentValBg;
                            prevValBg2 = prevValBg;
                        }
                        // rightSide and rightSide2 are the x of the current and previous bar
                        // centres. left and left2 are the screen y of the first series at those
                        // bars, and topLeft and topLeft2 hold the second series.
                        double rightSide = xFirst + halfTickSize + window.BarSpacing;
                        double left = window.fie.PriceToValue(currentVal2);
                        double rightSide2 = xFirst + halfTickSize;
                        double left2 = window.fie.PriceToValue(prevVal2);
                        bool bShowShadow = width > 0 &&
                                           colorInt != 0 && colorBgInt != 0 &&
                                           (currentVal != 0 || currentValBg != 0 || prevVal != 0 ||
                                            prevValBg != 0);
                        if (bShowShadow) {
                            double topLeft = window.fie.PriceToValue(currentValBg2);
                            double topLeft2 = window.fie.PriceToValue(prevValBg2);
                            // Arguments follow DrawGradientFill's order: x0 and x1, then the first
                            // line at x0 and x1, then the second line, then both colours and the
                            // mode.
                            DrawGradientFill(gr, rightSide, rightSide2, left, left2, topLeft, topLeft2, colorShadow,
                                      colorBgShadow, width);
                        }
                    }
                }
            }
            // Each shown line gives its own bar offset (Offset when the vector is a VectorBase,
            // else 0), its first drawable index, its empty value and a style code. The code picks
            // one of the branches below.
            for (int i = 0; i < indicatorModule.LinesCount; i++) {
                if (indicatorModule.ShowLines[i]) {
                    TradeHistory.IDoubleVector newsItemsArray = indicatorModule[i];
                    int baseItemsDeltaIndex = newsItemsArray is TradeHistory.VectorBase shifted ? shifted.Offset : 0;
                    int startIndex = indicatorModule.BeginLineIndex[i];
                    int lineType = indicatorModule.LineStyles[i];
                    double emptyValue = indicatorModule.EmptyIndicatorValue[i];
                    switch (lineType) {
                        // This branch draws, at each bar centre, a vertical segment from the
                        // line's value to the price from TryGetBuddyPrice. The width is capped at
                        // the bar spacing. When cnf is set, the theme's Chart_IndicatorLineHover
                        // colour is used and the width grows by one.
                        case 7: {
                            int tickSize = (int) window.BarSpacing;
                            Color color = cnf
                                              ? ThemeManager.Instance.ActiveTheme.Colors.
                                                  Chart_IndicatorLineHover
                                              : Color.FromArgb(indicatorModule.LineColors[i]);
                            int width = Math.Min(tickSize,
                                                 indicatorModule.LineWidths[i] + (cnf ? 1 : 0));
                            int penStyle = indicatorModule.LineStyles[i];
                            CommonVectorStorage barsColorGradientProc =
                                new LineMarkerColors(indicatorModule.Lines[i]);
                            int max = window.LastBar;
                            int min = (int) (window.LastBar - window.VisibleBarCount);
                            double xFirst = window.ClientRectangle.Right - window.BarSpacing;
                            double halfTickSize = window.BarSpacing / 2;
                            // Here xFirst moves left at the end of each pass, so the first bar
                            // centre is Right - spacing/2. Every skip branch also moves it, which
                            // keeps x in step with the bar.
                            for (int i1 = max; i1 >= min; i1--) {
                                int lootX = (int) (xFirst + halfTickSize);
                                int index = cashItemSeries.GetIndex(i1 - baseItemsDeltaIndex, CompareMode.Exact);
                                double y = newsItemsArray[index];
                                // Zero is treated as empty only when cnd is 0. In other windows a
                                // zero value is drawn.
                                if (index < startIndex ||
                                    (y == 0 && cnd == 0) ||
                                    (Math.Abs(y) == Int32.MaxValue || y == emptyValue)) {
                                    xFirst -= window.BarSpacing;
                                    continue;
                                }
                                double yPrev = 0;
                                // When the buddy check succeeds with price 0 (cnd not 0, no paired
                                // line, or an empty paired value), the segment runs down to the
                                // screen y of price 0.
                                if (TryGetBuddyPrice(i, index, out yPrev) == false) {
                                    xFirst -= window.BarSpacing;
                                    continue;
                                }
                                if (converter != null) {
                                    y = converter.ToScale(y);
                                    yPrev = converter.ToScale(yPrev);
                                }

                                int y1 = (int) window.fie.PriceToValue(y);
                                int y2 = (int) window.fie.PriceToValue(yPrev);

                                // A per-bar colour from LineMarkerColors wins when the index is in
                                // range and the colour is not Color.Empty. Otherwise the line's
                                // colour (or the hover colour) is used.
                                Pen pen = new Pen((index >= 0 && barsColorGradientProc != null &&
                                                   index < barsColorGradientProc.GetCount() &&
                                                   barsColorGradientProc.GetColor(index) !=
                                                   Color.Empty)
                                                      ? barsColorGradientProc.GetColor(index)
                                                      : color, width);
                                // penStyle is the same LineStyles entry that chose this branch, so
                                // it is 7 here and Utils.ApplyLineStyle is always applied.
                                if (penStyle >= 0) {
                                    com.TalnoNor.Trading.util.Utils.ApplyLineStyle(pen, penStyle);
                                }
                                gr.DrawLine(pen, lootX, y1, lootX, y2);
                                xFirst -= window.BarSpacing;
                            }
                            // The value plate is added after all bars are drawn, in the line's own
                            // colour and not the hover colour.
                            if (indicatorModule.ShowLines[i]) {
                                AddValuePlate(window, mqWindowParams, newsItemsArray, indicatorModule.LineColors[i]);
                            }
                            break;
                        }
                        case 8: {
                            // One ArrowTool and one ArrowMarker are reused for every bar. Only the
                            // point and the colour change between draws.
                            ChartTools2.ArrowTool line = new ChartTools2.ArrowTool();
                            line.ArrowCode = indicatorModule.LineArrowCode[i];
                            int width = indicatorModule.LineWidths[i];
                            // The font grows by 3 for each width step above 1. For example, width
                            // 3 adds 6 and width 1 or less adds nothing.
                            if (width > 0) {
                                line.FontSize += (3 * (width - 1));
                            }
                            App.Drawing.ArrowMarker indicator = new App.Drawing.ArrowMarker(line);
                            // Capping the top bar at Count + offset - 1 keeps the shifted index
                            // inside the series. With Count 500 and offset 2, the top bar is 501,
                            // which maps to slot 499.
                            int max = Math.Min(window.LastBar, cashItemSeries.Count + baseItemsDeltaIndex - 1);
                            int min = (int) (window.LastBar - window.VisibleBarCount);
                            double halfTickSize = window.BarSpacing / 2;
                            CommonVectorStorage barsColorGradientProc =
                                new LineMarkerColors(indicatorModule.Lines[i]);
                            for (int i1 = max; i1 >= min; i1--) {
                                int index = cashItemSeries.GetIndex(i1 - baseItemsDeltaIndex, CompareMode.Exact);
                                // An index of -1 from GetIndex means no exact bar exists, and it
                                // is rejected before the array is read.
                                if (index < startIndex || index == -1) {
                                    continue;
                                }
                                double y = newsItemsArray[index];
                                if (index < 0 || Math.Abs(y) >= Int32.MaxValue || y == emptyValue) {
                                    continue;
                                }
                                if (converter != null) {
                                    y = converter.ToScale(y);
                                }
                                // The x comes from the series' GetValue(i1, 0) plus half a bar
                                // spacing, not from xFirst. The marker recomputes its screen
                                // points from this point before it draws.
                                line.gcq[0][0] = cashItemSeries.GetValue(i1, 0) + halfTickSize;
                                line.gcq[0][1] = y;
                                Color gradienColor = barsColorGradientProc.GetColor(index);
                                line.Color = (gradienColor != Color.Empty)
                                                 ? gradienColor
                                                 : Color.FromArgb(indicatorModule.LineColors[i]);
                                indicator.UpdateScreenPoints(window, null);
                                indicator.Draw(gr, window, mqWindowParams);
                            }
                            break;
                        }
                        // These styles draw a horizontal step across the bar width at the value.
                        // Style 10 also joins each step to the previous bar's step with a vertical
                        // line at the bar's left edge. Hover adds 2 to the width.
                        case 9:
                        case 10:
                        {
                            int width = indicatorModule.LineWidths[i];
                            width += cnf ? 2 : 0;
                            Pen linePen = new Pen(cnf
                                                      ? ThemeManager.Instance.ActiveTheme.Colors.Chart_IndicatorLineHover
                                                      : Color.FromArgb(indicatorModule.LineColors[i]), width);
                            int tickSize = (int) window.BarSpacing;
                            int max = window.LastBar;
                            int min = (int) (window.LastBar - window.VisibleBarCount);
                            double xFirst = window.ClientRectangle.Right - window.BarSpacing;
                            // xFirst is the left edge of the bar here, so the step spans from
                            // xFirst to xFirst + spacing.
                            for (int i1 = max; i1 >= min; i1--) {
                                int index = cashItemSeries.GetIndex(i1 - baseItemsDeltaIndex, CompareMode.Exact);
                                double y = newsItemsArray[index];
                                if (index < startIndex ||
                                    (y == 0 && cnd == 0) ||
                                    (Math.Abs(y) == Int32.MaxValue || y == emptyValue || double.IsNaN(y))) {
                                    xFirst -= window.BarSpacing;
                                    continue;
                                }
                                if (converter != null) {
                                    y = converter.ToScale(y);
                                }

                                int y1 = (int) window.fie.PriceToValue(y);
                                gr.DrawLine(linePen, (int) xFirst, y1, (int) (xFirst + tickSize), y1);
                                if (lineType == 10) {
                                    // The previous bar's slot is looked up one bar earlier with
                                    // the same offset. The connector is drawn only if that value
                                    // passes the start, zero and empty tests.
                                    int index2 = cashItemSeries.GetIndex(i1 - baseItemsDeltaIndex - 1, CompareMode.Exact);
                                    double y12 = newsItemsArray[index2];
                                    if (index2 >= startIndex &&
                                        (y12 != 0 || cnd != 0) &&
                                        (Math.Abs(y12) != Int32.MaxValue && y12 != emptyValue)) {
                                        if (converter != null) {
                                            y12 = converter.ToScale(y12);
                                        }
                                        int pY = (int) (window.fie.PriceToValue(y12));
                                        gr.DrawLine(linePen, (int) (xFirst), pY, (int) (xFirst), y1);
                                    }
                                }
                                xFirst -= window.BarSpacing;
                            }
                            if (indicatorModule.ShowLines[i]) {
                                AddValuePlate(window, mqWindowParams, newsItemsArray, indicatorModule.LineColors[i]);
                            }
                            break;
                        }
                        // All other style codes go to the shared DrawCurve. cnd != 0 is passed so
                        // it can apply the same zero rule, and the per-bar colours are passed with
                        // the line's merge flag.
                        default: {
                            System.Drawing.Drawing2D.SmoothingMode oldSm = gr.SmoothingMode;
                            gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                            AdvancedChartBaseIndicatorRenderer.DrawCurve(gr, indicatorModule[i], cnf, window, cnd != 0, cashItemSeries, startIndex, emptyValue,
                                   indicatorModule.LineWidths[i],
                                   indicatorModule.LineColors[i], lineType, true,
                                   indicatorModule.MergeLineParts[i], new LineMarkerColors(indicatorModule.Lines[i]),
                                   converter);
                            // Restoring the smoothing mode keeps the high-quality setting from
                            // leaking into the later lines and into whatever the caller draws
                            // next.
                            gr.SmoothingMode = oldSm; 
                            if (indicatorModule.ShowLines[i]) {
                                AddValuePlate(window, mqWindowParams, newsItemsArray, indicatorModule.LineColors[i]);
                            }
                            break;
                        }
                    }
                }

            }
            // This pairs with SetClip above. Only the paths that reached SetClip get here.
            gr.ResetClip();
        }

        /// <summary>
        /// For each visible bar, the bar colouring and five marker lists are read from
        /// BarStamps.Graphics at the series index and drawn in a fixed order: candle, figures,
        /// paths, images, texts, lines. Unlike the lines, no bar offset is applied. xFirst is the
        /// bar's left edge and moves one spacing left per bar.
        /// </summary>
        private void DrawCustomMarks(Graphics gr, ChartWindow window, ChartSeries2 cashItemSeries, ValueConverter converter,
                                  DrawParams drawParams) {
            Indicators.ChartGraphics bLscData =
                indicatorModule.BarStamps.Graphics;
            int max = window.LastBar;
            int min = (int) (window.LastBar - window.VisibleBarCount);
            double halfTickSize = window.BarSpacing / 2;
            double xFirst = window.ClientRectangle.Right - window.BarSpacing;
            for (int i = max; i >= min; i--) {
                // A bar with no exact match gives -1. Each marker kind checks index >= 0 before
                // drawing, and the candle branch does not.
                int index = cashItemSeries.GetIndex(i, CompareMode.Exact);
                Indicators.BarColorPair bLscDescr =
                    bLscData.GetBar(index);
                List<Indicators.PrimitiveFigureMarker> plateshItems =
                    bLscData.GetFigures(index);
                List<Indicators.PathMarker> labelsItems =
                    bLscData.GetPaths(index);
                List<Indicators.ImageMarker> imageItems =
                    bLscData.GetImages(index);
                List<Indicators.TextMarker> txtPlateItems =
                    bLscData.GetTexts(index);
                List<Indicators.LineMarker> lineItems =
                    bLscData.GetLines(index);
                // A colour pair for the bar means the bar is redrawn as a candle from the CashItem
                // prices at this index, using the shared ohlcRenderer.
                if (bLscDescr != null) {
                    Charting3.ChartHost cashItemPseudo = cashItemSeries.CashItem;
                    double open = cashItemPseudo[index, com.TalnoNor.Trading.cash.PriceType.Open];
                    double high = cashItemPseudo[index, com.TalnoNor.Trading.cash.PriceType.Low];
                    double close = cashItemPseudo[index, com.TalnoNor.Trading.cash.PriceType.Close];
                    double low = cashItemPseudo[index, com.TalnoNor.Trading.cash.PriceType.High];
                    // Every outline pen takes WickColor and both body brushes take BarColor, so
                    // rising and falling candles look alike. The render context is refreshed for
                    // this window before each candle is drawn.
                    ohlcRenderer.upBorderPen = ohlcRenderer.wickUpPen = ohlcRenderer.wickDownPen = new Pen(bLscDescr.WickColor);
                    ohlcRenderer.downBorderPen = ohlcRenderer.dojiPen = new Pen(bLscDescr.WickColor);
                    ohlcRenderer.UpBrush = ohlcRenderer.DownBrush = new SolidBrush(bLscDescr.BarColor);
                    ohlcRenderer.UpdateDrawContext(window, drawParams);
                    ohlcRenderer.DrawCandle(gr, window, xFirst, open, high, low, close);
                }
                if (plateshItems != null) {
                    foreach (Indicators.PrimitiveFigureMarker plateshItem in plateshItems) {
                        // The font is made once and kept until Dispose. It is shared by every
                        // figure on every bar.
                        if (titleFont == null) {
                            titleFont = new Font("Times New Roman", 12, FontStyle.Bold);
                        }
                        // The cached brush is replaced only when a figure's colour differs from
                        // it, so a run of figures in the same colour reuses one brush.
                        if (titleBrush != null && plateshItem.FigureColor != titleBrush.Color) {
                            titleBrush.Dispose();
                            titleBrush = null;
                        }
                        if (titleBrush == null) {
                            titleBrush = new SolidBrush(plateshItem.FigureColor);
                        }
                        if (index != -1) {
                            double value = plateshItem.Value;
                            if (index >= 0 && Math.Abs(value) < Int32.MaxValue) {
                                if (converter != null) {
                                    value = converter.ToScale(value);
                                }
                                string txt = plateshItem.GetSymbol();
                                SizeF sf = gr.MeasureString(txt, titleFont);
                                // The symbol is centred on the bar centre and on the value's y.
                                // With xFirst 490, spacing 10 and text width 20, nx = 490 + 5 - 10
                                // = 485.
                                float nx = (float) (xFirst + halfTickSize - Math.Round(sf.Width / 2));
                                float ny = (float) (window.fie.PriceToValue(value) +
                                                    (-sf.Height / 2));
                                gr.DrawString(txt, titleFont, titleBrush, nx, ny);
                            }
                        }
                    }
                }
                // Smoothing is set to antialias for the paths and restored after them, so it
                // covers only this marker kind.
                if (labelsItems != null) {
                    System.Drawing.Drawing2D.SmoothingMode sm = gr.SmoothingMode;
                    gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    foreach (
                        Indicators.PathMarker labelItem in labelsItems) {
                        Pen labPen = new Pen(labelItem.PathColor, 2);

                        // The path's points are read relative to the bar's left edge and the
                        // value's y, and are shifted by (xFirst, y). A new path is built from them
                        // with the original point types.
                        System.Drawing.Drawing2D.GraphicsPath path = labelItem.Path;
                        if (path != null) {
                            PointF[] points = path.PathPoints;
                            double value = labelItem.Value; 
                            if (index >= 0) {
                                if (converter != null) {
                                    value = converter.ToScale(value);
                                }

                                // Unlike figures and images, path values are not checked against
                                // Int32.MaxValue, and only the index test applies.
                                float nx = (float) xFirst;
                                float ny = (float) (window.fie.PriceToValue(value));
                                for (int j = 0; j < points.Length; j++) {
                                    points[j].X += nx;
                                    points[j].Y += ny;
                                }

                                gr.DrawPath(labPen,
                                            new System.Drawing.Drawing2D.GraphicsPath(points, path.PathTypes));

                            }
                        }
                    }
                    gr.SmoothingMode = sm;
                }
                // An image is centred on the bar centre, and its top edge sits at the value's y.
                if (imageItems != null) {
                    foreach (Indicators.ImageMarker imageItem in imageItems) {
                        if (imageItem.Image != null) {
                            double value = imageItem.Value; 
                            if (index >= 0 && Math.Abs(value) < Int32.MaxValue) {
                                if (converter != null) {
                                    value = converter.ToScale(value);
                                }

                                // The width is halved in integer arithmetic before rounding. A
                                // 15-pixel image is moved left by 7.
                                float nx = (float) (xFirst + halfTickSize -
                                                    Math.Round((Double) (imageItem.Image.Width / 2)));
                                float ny = (float) (window.fie.PriceToValue(value));
                                gr.DrawImage(imageItem.Image, new PointF(nx, ny)); 
                            }
                        }
                    }
                }

                // Each text sits in a box 3 pixels larger than its measured size in each
                // direction. The box is anchored bottom-left at the bar's left edge on the value's
                // y, so it sits above the price level.
                if (txtPlateItems != null) {
                    foreach (
                        Indicators.TextMarker txtPlateItem in
                            txtPlateItems) {
                        string text = txtPlateItem.Text;
                        double value = txtPlateItem.Value; 
                        Font font = txtPlateItem.Font;
                        Color fgColor = txtPlateItem.ForeColor;
                        Color bgColor = txtPlateItem.BackColor;

                        if (index >= 0) {
                            if (converter != null) {
                                value = converter.ToScale(value);
                            }

                            float x = (float) xFirst;
                            float nY = (float) (window.fie.PriceToValue(value));
                            SizeF textSize = gr.MeasureString(text, font);
                            int dy = (int) textSize.Height + 3;
                            int dx = (int) textSize.Width + 3;
                            Brush bgBrush = new SolidBrush(bgColor);
                            // With text measured at 40×12 and the value at y 200, the box spans x
                            // to x + 43 and y 185 to 200.
                            Rectangle textRectangle = new Rectangle((int) x, (int) nY - dy, dx, dy);
                            AppHost.AppContext2.GradientRectWithText(gr, textRectangle, 5,
                                                                            text, bgBrush,
                                                                            fgColor, null, false,
                                                                            new StringFormat(),
                                                                            font,
                                                                            AppHost.TextAnchor.BottomLeft,
                                                                            Point.Empty,
                                                                            1, 0);
                            bgBrush.Dispose();
                        }
                    }
                }

                // A line marker draws a 2-pixel horizontal line at its value, from the bar centre
                // to the window's right edge. NaN values are skipped.
                if (lineItems != null) {
                    foreach (Indicators.LineMarker lineItem in lineItems) {
                        if (index >= 0) {
                            double value = lineItem.Value;
                            if (!double.IsNaN(value)) {
                                Pen labPen = new Pen(lineItem.LineColor, 2);
                                if (converter != null) {
                                    value = converter.ToScale(value);
                                }
                                float nx = (float) xFirst;
                                float ny = (float) (window.fie.PriceToValue(value));
                                gr.DrawLine(labPen, nx + (float) halfTickSize, ny, window.ClientRectangle.Right, ny);
                            }
                        }
                    }
                }
                // The move to the next bar happens once per bar, after all marker kinds, whatever
                // was drawn.
                xFirst -= window.BarSpacing;
            }
        }

        /// <summary>
        /// IndicatorsDigits from 0 to 8 formats with that many digits through
        /// CachedInstrument.FormatPriceText. Any other value, such as -1, falls back to the base
        /// formatting.
        /// </summary>
        protected override string FormatPlateText(double value, DrawParams advParamsObj,
                                                  DataMode seriesDataType,
                                                  PriceScaleRenderer2 scaleRenderer) {
            if (indicatorModule.IndicatorsDigits < 0 || indicatorModule.IndicatorsDigits > 8) {
                return base.FormatPlateText(value, advParamsObj, seriesDataType, scaleRenderer);
            } 
            return global::Trading.Orders.CachedInstrument.FormatPriceText(value, indicatorModule.IndicatorsDigits);
            
        }

        /// <summary>
        /// min and max start at opposite extremes, so the first accepted value sets both. When
        /// nothing is accepted, the method returns false with those starting values. It covers the
        /// same bars as Draw but only the indicator lines, not the clouds or the custom marks.
        /// </summary>
        public override bool FindMinMax(out double min, out double max, ChartWindow window) {
            min = double.MaxValue;
            max = double.MinValue;

            if (indicatorModule == null || indicatorModule.IsCompleted() || indicatorModule.LinesCount == 0 ||
                indicatorModule[0] == null || Visible == false) {
                return false;
            }
            ChartSeries2 cashItemSeries = Series as ChartSeries2;
            if (cashItemSeries == null) {
                return false;
            }
            int max1 = window.LastBar;
            int min1 = (int) (window.LastBar - window.VisibleBarCount);
            bool isSuccess = false;
            // The converter comes from the series' settings rather than from the draw parameters.
            // It follows the same cnd == 0 rule, so the range matches the scale Draw plots on.
            ValueConverter converter = cnd == 0 ? cashItemSeries.Settings.ActiveConverter : null; 
            for (int i = 0; i < indicatorModule.LinesCount; i++) {
                if (indicatorModule[i] == null || indicatorModule.ShowLines[i] == false) {
                    continue;
                }
                double emptyValue = indicatorModule.EmptyIndicatorValue[i];
                double startPos = indicatorModule.BeginLineIndex[i];
                TradeHistory.VectorBase newsItemsArray = indicatorModule[i] as TradeHistory.VectorBase;
                int baseItemsDeltaIndex = newsItemsArray != null ? newsItemsArray.Offset : 0;
                // Each line's offset shifts the bar lookup just as Draw does, so the range matches
                // the drawn points.
                for (int j = max1; j >= min1; j--) {
                    int index = cashItemSeries.GetIndex(j - baseItemsDeltaIndex, CompareMode.Exact);
                    if (index == -1) {
                        continue;
                    }
                    double value = indicatorModule[i][index];
                    // Zero is skipped only when the indicator shares a window (SeparateWindow
                    // false). In a separate window, zero counts toward the range.
                    if (value == 0 && indicatorModule.SeparateWindow == false) {
                        continue;
                    }
                    if (value == emptyValue) {
                        continue;
                    }
                    if (index < startPos) {
                        continue;
                    }
                    if (Double.IsInfinity(value)) {
                        continue;
                    }
                    if (Double.IsNaN(value)) {
                        continue;
                    }
                    if (Math.Abs(value) == Int32.MaxValue) {
                        continue;
                    }
                    if (converter != null) {
                        value = converter.ToScale(value);
                    }
                    isSuccess = true;
                    if (value < min) {
                        min = value;
                    }
                    if (value > max) {
                        max = value;
                    }
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// winNum is written by WindowFindByName whenever the name matches, even when the sender is
        /// a different module and false is returned.
        /// </summary>
        public override bool WindowFind(
            Indicators.ScriptIndicator sender, string name,
            ref int winNum) {
            if (WindowFindByName(name, ref winNum) == false) {
                return false;
            }
            return indicatorModule == sender;
        }

        /// <summary>
        /// A name match reports cnd as the window number. On a mismatch or a missing module, winNum
        /// is left unchanged.
        /// </summary>
        public override bool WindowFindByName(string name,
                                              ref int winNum) {
            if (indicatorModule == null || indicatorModule.Name != name) {
                return false;
            }
            winNum = cnd;
            return true;
        }

        /// <summary>
        /// Each call makes a new IndicatorPlateItem bound to this plate.
        /// </summary>
        internal override global::IndicatorPlate PlateFactory() {
            return new IndicatorPlateItem(this);
        }

        public override bool NeedRecalc {
            get { return indicatorModule.NeedsRecalculation(); }
        }

        /// <summary>
        /// Always true, so the same plate may be placed more than once.
        /// </summary>
        public override bool AllowDublicate {
            get { return true; }
        }

        /// <summary>
        /// Lines are paired as 0–1, 2–3 and so on, and an odd line pairs with the even line before
        /// it, for example 3 with 2. The method returns true with price 0 when cnd is not 0 or when
        /// no paired line exists. Otherwise it returns true with the paired value when its own
        /// value is higher and the paired one is nonzero, or true with 0 when the paired value is
        /// empty. In every other case it returns false and the bar is skipped.
        /// </summary>
        private bool TryGetBuddyPrice(int i, int index, out double price) {
            price = 0;
            if (cnd != 0) {
                return true;
            }
            int buddyCandle = i % 2 == 0 ? i + 1 : i - 1;
            if (buddyCandle < 0 || buddyCandle >= indicatorModule.LinesCount) {
                return true;
            }
            double val0 = indicatorModule[i][index];
            double val1 = indicatorModule[buddyCandle][index];
            // With own 10 and paired 8 the price is 8. With own 8 and paired 10 the bar is
            // skipped, so only the higher line of a pair draws the segment.
            if ((val0 > val1) && val1 != 0) {
                price = val1;
                return true;
            }
            if (val1 == indicatorModule.EmptyIndicatorValue[buddyCandle]) {
                price = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gradien drawing of two dimentional line
        /// </summary>
        /// <param name="gr">Graphics</param>
        /// <param name="x0">X0</param>
        /// <param name="x1">X1</param>
        /// <param name="y0">First line, y0</param>
        /// <param name="y1">First line, y1</param>
        /// <param name="y2">Second line, y0</param>
        /// <param name="y3">Second line, y1</param>
        /// <param name="color1">First color</param>
        /// <param name="color2">Second color</param>
        /// <param name="gradienMethod">
        /// Gradiend method, 1 - single color fill, 
        /// otherwise - color gradient </param>
        public static void DrawGradientFill(Graphics gr, double x0, double x1, double y0, double y1, double y2,
                                  double y3, Color color1, Color color2,
                                  int gradienMethod) {
            // size is the band height in pixels for gradient fills. Each band of 4 rows shares one
            // colour, and every pen uses alpha 128.
            int size = 4;
            // The flat branch runs when both lines are level in whole pixels and the span is not a
            // single column. Otherwise each column gets its own interpolated y.
            if ((int) y0 == (int) y1 && (int) y2 == (int) y3 && (int) x0 != (int) (x1 + 1)) {
                // Mode 1 fills each column from x0 down to just after x1 with one colour: color1
                // when the first line is above (smaller y) the second, else color2.
                if (gradienMethod == 1) {
                    for (var i = (int) x0; i > x1; i--) {
                        int y1Local = (int) y1;
                        int y2Local = (int) y3;
                        Color colorFrom = y1Local < y2Local ? color1 : color2;
                        Pen lTarget2 = new Pen(Color.FromArgb(128, colorFrom));
                        gr.DrawLine(lTarget2, i, y1Local, i, y2Local);
                        lTarget2.Dispose();
                    }
                }
                else {
                    // For a gradient, colourFrom goes at the upper line and colourTo at the lower
                    // one. The colour changes per band, and each band is drawn as horizontal lines
                    // from x0 to x1 + 1.
                    int flag = (int) y1;
                    int flag1 = (int) y3;
                    Color colorFrom = flag < flag1 ? color1 : color2;
                    Color colorTo = flag < flag1 ? color2 : color1;
                    Pen lTarget1 = new Pen(Color.FromArgb(128, colorFrom));
                    int red = colorFrom.R;
                    int green = colorFrom.G;	//now going to create graduiend colors
                    int blue = colorFrom.B;
                    byte red2 = colorTo.R;
                    int green2 = colorTo.G;
                    int blue2 = colorTo.B;
                    int num;
                    int num1;
                    int num2;
                    // With y 100 and 120, the span is 20. Bands start at offsets 1, 5, 9, 13 and
                    // 17, and each step in red is (red2 - red) / 20 times the offset.
                    int num3 = Math.Abs(flag - flag1);
                    double num4 = (double) (red2 - red) / num3;
                    double num5 = (double) (green2 - green) / num3;
                    double num6 = (double) (blue2 - blue) / num3;
                    int index = 0;
                    int min = Math.Min(flag, flag1);
                    int num9 = (int) x0;
                    int num10 = (int) x1 + 1;
                    for (var i = 1; i < num3; i += size) {
                        index = i + min;
                        num = red + (int) (i * num4);
                        num2 = green + (int) (i * num5);
                        num1 = blue + (int) (i * num6);
                        lTarget1.Dispose();
                        lTarget1 = new Pen(Color.FromArgb(128, num, num2, num1));
                        int num11 = index + size - 1;
                        if (size == 1) {
                            num11 = index + 1;
                        }
                        // The last band is clipped to the lower line, so the band at offset 17
                        // covers rows 118 to 120 only.
                        if (num11 > min + num3) {
                            num11 = num3 + min;
                        }
                        for (int i1 = index; i1 <= num11; i1++) {
                            gr.DrawLine(lTarget1, num9, i1, num10, i1);
                        }
                    }
                    lTarget1.Dispose();
                }
            }
            else {
                // Each column from x0 down to just after x1 interpolates both lines linearly. With
                // x0 495, x1 485, y0 200 and y1 220, column 490 gets y 220 + 5 × (-20) / 10 = 210.
                for (var i = (int) x0; i > x1; i--) {
                    int num12 = (int) (y1 + ((i - x1)*(y0 - y1)/(x0 - x1)));
                    int num13 = (int) (y3 + ((i - x1)*(y2 - y3)/(x0 - x1)));
                    Color colorFrom = num12 < num13 ? color1 : color2;
                    Color colorTo = num12 < num13 ? color2 : color1;
                    Pen pen = new Pen(Color.FromArgb(128, colorFrom));
                    if (gradienMethod == 1) {
                        gr.DrawLine(pen, i, num12, i, num13);
                    }
                    else {
                        // When both lines meet in a column, a 1-pixel line to the next column is
                        // drawn instead of a gradient, because the span would be zero.
                        if (num12 == num13) {
                            gr.DrawLine(pen, i, num12, i + 1, num13);
                            pen.Dispose();
                            continue;
                        }
                        int red = colorFrom.R;
                        int green = colorFrom.G;
                        int blue = colorFrom.B;
                        byte red2 = colorTo.R;
                        int green2 = colorTo.G;
                        int blue2 = colorTo.B;
                        int num14;
                        int num15;
                        int num16;
                        int num17 = Math.Abs(num12 - num13);
                        double num18 = (double) (red2 - red)/num17;
                        double num19 = (double) (green2 - green)/num17;
                        double num20 = (double) (blue2 - blue)/num17;
                        int index = 0;
                        int min = Math.Min(num12, num13);
                        // The column is filled in 4-pixel vertical runs, each shaded between the
                        // two colours by its distance from the upper line, like the flat branch.
                        for (var j = 1; j < num17; j += size) {
                            index = j + min;
                            num14 = red + (int) (j*num18);
                            num16 = green + (int) (j*num19);
                            num15 = blue + (int) (j*num20);
                            pen.Dispose();
                            pen = new Pen(Color.FromArgb(128, num14, num16, num15));
                            int num22 = index + size - 1;
                            if (size == 1) {
                                num22 = index + 1;
                            }
                            if (num22 > min + num17) {
                                num22 = num17 + min;
                            }
                            gr.DrawLine(pen, i, index, i, num22);
                        }
                    }
                    pen.Dispose();
                }
            }
        }

        /// <summary>
        /// The list is the base properties plus the module's, followed by the window number, OnTop
        /// and the visibility flag in the hidden category. callBack reads these same names back.
        /// </summary>
        public override System.Collections.ArrayList Properties {
            get {
                ArrayList props = base.Properties;
                if (indicatorModule != null) {
                    props.AddRange(indicatorModule.Properties);
                }
                // The window number is limited to 0 (the price window) through the current window count.
                ChartStyles.PropertyItem pty = new ChartStyles.PropertyItem("property.Win num", cnd, 180,
                                       "property.Parameters");
                // The window number can be set up to gat.Count.
                pty.MinValue = 0;
                pty.MaxValue = cne.WindowsContainer.gat.Count;
                pty.SortIndex = 100000;
                props.Add(pty);
                // OnTop shows cng, which callBack sets from OnTop or from an inverted
                // IsBackground.
                pty = new ChartStyles.PropertyItem("OnTop", cng, 4, "property.Parameters");
                pty.SortIndex = -100000;
                props.Add(pty);
                pty = new ChartStyles.PropertyItem("indicator.visible", Visible, 4,
                                    "property.hidden");
                props.Add(pty);
                return props;
            }
        }

        /// <summary>
        /// Settings are applied in this order: window number, layering, the module's own
        /// properties, visibility, then the base. When a list holds both, IsBackground takes
        /// precedence over OnTop.
        /// </summary>
        public override void callBack(ArrayList props) {
            ChartStyles.PropertyItem plate =
                ChartStyles.PropertyItem.Find(props, "property.Win num");
            if (plate != null) {
                cnd = Convert.ToInt32(plate.Value);
            }
            // IsBackground is stored inverted into cng, so a true background flag turns OnTop off.
            plate =
                ChartStyles.PropertyItem.Find(props,
                                                "IsBackground");
            if (plate != null) {
                cng = !((bool) plate.Value);
            }
            else {
                plate =
                    ChartStyles.PropertyItem.Find(props,
                                                    "OnTop");
                if (plate != null) {
                    object tag = plate.Value;
                    if (tag is bool) {
                        bool tb = (bool) tag;
                        cng = tb;
                    }
                }
            }
            // The module receives the whole list and picks out its own entries.
            if (indicatorModule != null) {
                indicatorModule.callBack(props);
            }
            plate = ChartStyles.PropertyItem.Find(props,
                                                    "indicator.visible");
            if (plate != null && plate.Value != null) {
                Visible = (bool) (plate.Value);
            }
            base.callBack(props);
        }

        /// <summary>
        /// The getter writes every property except the window number into a "tool" element, so a
        /// saved template never pins a window. Errors are logged and the element built so far is
        /// returned.
        /// </summary>
        public virtual System.Xml.XmlElement XmlSettingsTemplate {
            get {
                System.Xml.XmlElement tmp =
                    Charting.SettingsXmlStore.XmlDocumentProvider.
                                                                             CreateElement("tool");

                try {
                    ArrayList props = Properties;
                    for (int i = 0; i < props.Count; i++) {
                        ChartStyles.PropertyItem prop = props[i] as ChartStyles.PropertyItem;
                        // The exclusion matches by name against the window-number property that
                        // Properties adds.
                        if (prop != null && prop.Name == "property.Win num") {
                            continue;
                        }
                        tmp.AppendChild(
                            Charting.SettingsXmlStore.XmlDocumentProvider.
                                                               ImportNode((props[i] as ChartStyles.PropertyItem).
                                                                              ToXmlNode(), true));
                    }
                }
                catch (Exception ex) {
                    com.TalnoNor.Trading.util.Utils.LogException(ex);
                }
                return tmp;
            }
            // The setter ignores null and turns only the "property" child elements into
            // PropertyItems, then applies them through callBack. Errors are logged.
            set {
                try {
                    if (value == null) {
                        return;
                    }
                    ArrayList tmp = new ArrayList();
                    for (int i = 0; i < value.ChildNodes.Count; i++) {
                        if (value.ChildNodes[i].NodeType ==
                            System.Xml.XmlNodeType.Element &&
                            value.ChildNodes[i].Name == "property") {
                            // Other node types and other element names are passed over, so
                            // comments or unknown tags in the file have no effect.
                            tmp.Add(new ChartStyles.PropertyItem(value.ChildNodes[i]));
                        }
                    }
                    callBack(tmp);
                }
                catch (Exception ex) {
                    com.TalnoNor.Trading.util.Utils.LogException(ex);
                }
            }
        }

        /// <summary>
        /// The scheme file is named default.&lt;indicator name without
        /// extension&gt;.&lt;SchemeExtension&gt; in the templates folder. For example, "Trend.ind"
        /// becomes default.Trend.&lt;ext&gt;. A translated message reports success or failure, and
        /// exceptions are only logged.
        /// </summary>
        public void SaveSchemeDefault() {
            try {
                // LoadSchemeMyProperties builds the same path, so a save and a later load refer to
                // the same file.
                string fileName =
                    System.IO.Path.Combine(
                        Charting.AppConfig.ChartTemplatesFolder,
                        "default." + System.IO.Path.GetFileNameWithoutExtension(indicatorModule.Name) +
                        "." + ChartTools.DrawingSchemes.SchemeExtension);
                if (Charting.AppConfig.SaveSettingsNode
                                                (XmlSettingsTemplate,
                                                 fileName) == false) {
                    Dialogs.MessageBoxes.ShowMessage(
                        Localization2.Translate("workspace.errorSavingFile"),
                        "Error",
                        Dialogs.PromptButtons.OK,
                        Dialogs.PromptIcon.None,
                        true, null, null, true);
                }
                else {

                    Dialogs.MessageBoxes.ShowMessage(
                        Localization2.Translate("panel.settings.saveDefault"),
                        Localization2.Translate(
                            "panel.settings.Information"),
                        Dialogs.PromptButtons.OK,
                        Dialogs.PromptIcon.None,
                        true, null, null, true);
                }
            }
            catch (Exception ec) {
                com.TalnoNor.Trading.util.Utils.LogException(ec);
            }
        }


        /// <summary>
        /// When the file is missing, nothing happens. A loaded "tool" node is applied through the
        /// XmlSettingsTemplate setter and so through callBack, and the window number stays as it
        /// was.
        /// </summary>
        public void LoadSchemeMyProperties() {
            try {
                string fileName =
                    System.IO.Path.Combine(
                        Charting.AppConfig.ChartTemplatesFolder,
                        "default." + System.IO.Path.GetFileNameWithoutExtension(indicatorModule.Name) +
                        "." + ChartTools.DrawingSchemes.SchemeExtension);
                // A missing file is not an error and shows no message, unlike a failed save.
                if (!System.IO.File.Exists(fileName)) {
                    return;
                }
                System.Xml.XmlElement q =
                    (System.Xml.XmlElement) Charting.AppConfig.LoadSettingsNode(
                        "tool", fileName);
                if (q != null) {
                    // A null node from LoadSettingsNode leaves the current settings untouched.
                    XmlSettingsTemplate = q;
                }
            }
            catch (Exception ec) {
                com.TalnoNor.Trading.util.Utils.LogException(ec);
            }
        }

        /// <summary>
        /// Returns the module's default property list, or null when reading it throws. The
        /// exception is logged.
        /// </summary>
        public virtual ArrayList LoadSchemeDefaultProperties() {
            try {
                return indicatorModule.GetDefaultProperties();
            }
            catch (Exception ec) {
                com.TalnoNor.Trading.util.Utils.LogException(ec);
            }
            return null;
        }

        // Its backing field was declared nowhere; the value is only kept and read here.
        public bool TemplateMode { get; set; }

        /// <summary>
        /// The module is cleared first, so later Draw and FindMinMax calls return at their null
        /// checks. The cached title font and brush and the candle renderer are then released.
        /// </summary>
        public override void Dispose() {
            indicatorModule = null;
            if (titleBrush != null) {
                titleBrush.Dispose();
            }
            if (titleFont != null) {
                titleFont.Dispose();
            }
            if (ohlcRenderer != null) {
                ohlcRenderer.Dispose();
            }
            base.Dispose();
        }

        public override void UpdateIndicatorProperties() {
            if (indicatorModule != null) {
                indicatorModule.RefreshProperties();
            }
        }

        /// <summary>
        /// Only a ScriptIndicator replaces the drawn module. Null or any other IScriptItem leaves
        /// the current one in place without notice.
        /// </summary>
        public override void ReplaceIndicator(Indicators.IScriptItem indicator) {
            if (indicator == null) {
                return;
            }
            if (!(indicator is Indicators.ScriptIndicator)) {
                return;
            }

            indicatorModule = (Indicators.ScriptIndicator)indicator;
        }

        /// <summary>
        /// Null when no module is attached, for example after Dispose.
        /// </summary>
        public string Name {
            get { return indicatorModule?.Name; }
        }

        /// <summary>The script indicator the plate draws (the chart's name for it).</summary>
        public Indicators.ScriptIndicator Processor {
            get { return indicatorModule; }
        }

        #region Fields

        /// <summary>
        /// Set by the constructor, swapped by ReplaceIndicator and cleared by Dispose. The drawing,
        /// range and settings members read it.
        /// </summary>
        protected internal Indicators.ScriptIndicator indicatorModule;
        /// <summary>Draws the indicator's own candles (DrawCustomMarks).</summary>
        protected internal AdvancedChartRenderer ohlcRenderer;
        /// <summary>The font and brush of the indicator's title text, made on first use.</summary>
        protected internal Font titleFont;
        protected internal SolidBrush titleBrush;

        #endregion
    }
}
