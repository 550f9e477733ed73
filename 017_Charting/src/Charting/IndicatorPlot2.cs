/*
 * Draws one indicator series into a chart window and supplies the settings and autoscale data
 * around it. Draw clips to the window's content area and paints three layers: the series' per-bar
 * drawing objects, fill bands between paired value arrays, and then each visible line in the style
 * chosen by its line type. Each loop walks the visible bars from right to left. It maps each bar
 * to a data index through the main cash series' FindIndex and the line's shift, and converts
 * values to display units only in window 0. FindMinMax repeats that walk and those skip rules so
 * autoscale matches what is painted. Settings pass through Properties and callBack, which
 * XmlSettingsTemplate serialises; the constructor loads a saved default template and
 * SaveSchemeDefault writes one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Xml;
using ChartTools;
using Charting.Tools;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using Indicators;

namespace Charting
{
    public partial class IndicatorPlot2 : ChildRenderer, Localization.IPlateDrawable, Localization.IChartItem, Localization.IPropertyHolder
    {
        /// <summary>
        /// The base receives the chart and whether the indicator lives in its own window.
        /// indicatorSeries must be assigned before LoadSchemeMyProperties, because the template
        /// file name is built from its FullName and the loaded properties are forwarded to it
        /// through callBack.
        /// </summary>
        public IndicatorPlot2(IndicatorSeries indicatorModule, AdvancedChart2 chart) : base(chart, indicatorModule.IsSeparateWindow)
        {
            indicatorSeries = indicatorModule;
            LoadSchemeMyProperties();
            // Used only by DrawIndicatorData, to repaint candles whose style the indicator
            // overrides.
            candleRenderer = new AdvancedChartRenderer(chart);
        }

        public override IIndicator Indicator => indicatorSeries;

        /// <summary>
        /// Reports false until the indicator has computed data, so a series still loading does not
        /// pull the value scale toward its min/max defaults; once data is ready the base setting
        /// decides.
        /// </summary>
        public override bool UseInAutoscale
        {
            get
            {
                if (!HasVisibleData)
                {
                    return false;
                }

                return base.UseInAutoscale;
            }
            set => base.UseInAutoscale = value;
        }


        /// <summary>
        /// True only when the series and its Features exist and Features carries the DataReady
        /// flag.
        /// </summary>
        public bool HasVisibleData
        {
            get
            {
                if (indicatorSeries != null && indicatorSeries.Features != null &&
                    indicatorSeries.Features.Has(ChartConstants.DataReady))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns without painting when the plot is hidden, has no series, has no ready data,
        /// receives no DrawParams, or the content area is under 2 pixels tall.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (!Visible)
                return;
            if (indicatorSeries == null)
                return;

            if (!HasVisibleData)
                return;

            DrawParams advParamsObj = advParams as DrawParams;
            if (advParamsObj == null || window.ContentRectangle.Height < 2)
                return;
            // Clipping keeps bands, bars and labels inside this window's content rectangle; no
            // return follows this point, so the ResetClip at the end always runs.
            gr.SetClip(window.ContentRectangle);
            // The main renderer's series is cast directly, so a main series that is not a
            // CashSeries throws here.
            CashSeries cashSeries = (CashSeries)advParamsObj.MainRenderer.Series;
            // Only window 0 shares the price axis, so only there are raw values converted to
            // display units; in separate windows values are plotted as they are.
            ValueConverter converter = WindowNumber == 0 ? advParamsObj.Chart.Data.Converter : null;
            // Drawing objects are painted before fills and lines, which therefore appear on top of
            // them.
            if (indicatorSeries.Drawings.HasItems())
            {
                DrawIndicatorData(gr, window, cashSeries, converter, advParamsObj);
            }

            // Each fill holds two value arrays, lineModel[0] and lineModel[1], and the band is
            // painted between them.
            foreach (IndicatorValues lineModel in indicatorSeries.GetFills().Values)
            {
                int shift = lineModel.GetShift();
                double offset = lineModel.GetOffset();
                int argb1 = lineModel.GetColor1();
                int argb2 = lineModel.GetColor2();
                Color color1 = Color.Transparent;
                Color color2 = Color.Transparent;
                int graphType = lineModel.GetFillType();
                // Colors are set only when both ARGB values are nonzero; the check before FillBand
                // repeats that condition, so a fill with either color at zero paints nothing.
                if (argb1 != 0 && argb2 != 0)
                {
                    color1 = Color.FromArgb(argb1);
                    color2 = Color.FromArgb(argb2);
                }

                int lastBar = window.RightBarIndex;
                // The visible range runs from RightBarIndex back by BarWidth, truncated: with
                // RightBarIndex 500 and BarWidth 80.6, firstBar is 419 and the loop visits 82
                // bars.
                int firstBar = (int)(window.RightBarIndex - window.BarWidth);
                // barX is moved left before use in this loop. On the first bar it equals Right -
                // 2w, where w is BarPixelWidth, so x0 = barX + w/2 + w lands at Right - w/2, the
                // centre of the rightmost slot, and x1 lands one slot further left.
                double barX = window.ContentRectangle.Right - window.BarPixelWidth;
                double halfBar = window.BarPixelWidth / 2.0;
                for (int bar = lastBar; bar >= firstBar; bar--)
                {
                    barX -= window.BarPixelWidth;
                    // The bar is looked up without the shift, and the shift is added back to
                    // address the fill arrays. With shift 2 and bar 100, bar 98 is found and its
                    // index plus 2 is read.
                    int dataIndex = cashSeries.FindIndex(bar - shift, SearchMode.Exact) + shift;

                    double valueToPaint1 = lineModel[0][dataIndex] + offset;
                    double valueToPaint2 = lineModel[0][dataIndex - 1] + offset;
                    double valueToPaint3 = lineModel[1][dataIndex] + offset;
                    double valueToPaint4 = lineModel[1][dataIndex - 1] + offset;
                    // A segment is drawn only when both its current and its previous point are
                    // usable in at least one of the two arrays. A point counts as usable when it
                    // is above zero and below int.MaxValue, so zero and negative values act as
                    // gaps in fills.
                    if (!(valueToPaint1 <= 0.0) && !(Math.Abs(valueToPaint1) >= 2147483647.0) ||
                        !(valueToPaint3 <= 0.0) && !(Math.Abs(valueToPaint3) >= 2147483647.0))
                    {
                        if (!(valueToPaint2 <= 0.0) && !(Math.Abs(valueToPaint2) >= 2147483647.0) ||
                            !(valueToPaint4 <= 0.0) && !(Math.Abs(valueToPaint4) >= 2147483647.0))
                        {
                            double converted1, converted2, converted3, converted4;
                            if (converter != null)
                            {
                                converted1 = converter.ToDisplay(valueToPaint1);
                                converted2 = converter.ToDisplay(valueToPaint2);
                                converted3 = converter.ToDisplay(valueToPaint3);
                                converted4 = converter.ToDisplay(valueToPaint4);
                            }
                            else
                            {
                                converted1 = valueToPaint1;
                                converted2 = valueToPaint2;
                                converted3 = valueToPaint3;
                                converted4 = valueToPaint4;
                            }

                            double x0, x1, y0, y1, y2, y3;
                            // The segment runs from this bar's centre (x0, y0 and y2) back to the
                            // previous bar's centre (x1, y1 and y3).
                            x0 = barX + halfBar + window.BarPixelWidth;
                            y0 = window.ValueScale.ValueToY(converted1);
                            x1 = barX + halfBar;
                            y1 = window.ValueScale.ValueToY(converted2);
                            // A fill type of 0 or below disables the band even when both colors
                            // are set.
                            if (graphType > 0 && argb1 != 0 && argb2 != 0)
                            {
                                y2 = window.ValueScale.ValueToY(converted3);
                                y3 = window.ValueScale.ValueToY(converted4);
                                if (valueToPaint1 != 0.0 || valueToPaint3 != 0.0 || valueToPaint2 != 0.0 ||
                                    valueToPaint4 != 0.0)
                                {
                                    // FillBand receives the first array's edge as y0/y1 and the
                                    // second array's edge as y2/y3, together with the fill type
                                    // that selects its painting method.
                                    Rendering.GradientHelper.FillBand(gr, x0, x1, y0, y1, y2, y3
                                        , color1, color2, graphType);
                                }
                            }
                        }
                    }
                }
            }

            // Lines are painted in index order, so later lines overlay earlier ones; lines marked
            // invisible are skipped entirely.
            for (int index = 0; index < indicatorSeries.Length; index++)
            {
                if (!indicatorSeries.LineVisible[index])
                {
                    continue;
                }

                // Series that are not ShiftedSeries get a shift of 0.
                AppCore.ShiftedSeries line = indicatorSeries[index] as AppCore.ShiftedSeries;
                int shift = line != null ? line.GetShift() : 0;
                int firstIndex = indicatorSeries.FirstIndex[index];
                int lineType = indicatorSeries.LineTypes[index];
                // Each line has its own empty marker; bars holding exactly that value are left
                // blank.
                double emptyValue = indicatorSeries.EmptyValues[index];
                // Line type 7 draws a vertical bar per data point, running from the line value to
                // a base price found by TryGetBasePrice.
                if (lineType == 7)
                {
                    int barPixels = (int)window.BarPixelWidth;
                    Color color = IsHovered
                        ? AppCore.ThemeProvider.ThemeManager().Colors.Chart_IndicatorLineHover
                        : Color.FromArgb(indicatorSeries.LineColors[index]);
                    // The pen never grows wider than a whole bar: with BarPixelWidth 3.8 and a
                    // line width of 4 while hovered, the width is min(3, 5) = 3.
                    int penWidth = Math.Min(barPixels, indicatorSeries.LineWidths[index] + (IsHovered ? 1 : 0));
                    int dashStyle = indicatorSeries.LineStyles[index];
                    ColorSet barColors = indicatorSeries.BarColors[index];
                    int lastBar = window.RightBarIndex;
                    int firstBar = (int)(window.RightBarIndex - window.BarWidth);
                    double barX = window.ContentRectangle.Right - window.BarPixelWidth;
                    double halfBar = window.BarPixelWidth / 2.0;
                    for (int bar = lastBar; bar >= firstBar; bar--)
                    {
                        int lineX = (int)(barX + halfBar);
                        int dataIndex = cashSeries.FindIndex(bar - shift, SearchMode.Exact);
                        double value = line[dataIndex];
                        // Skipped bars still move barX one slot left, so later bars stay on their
                        // own slots. Zero counts as empty only in window 0.
                        if (dataIndex < firstIndex || value == 0.0 && WindowNumber == 0 || Math.Abs(value) == 2147483647.0 ||
                            value == emptyValue)
                        {
                            barX -= window.BarPixelWidth;
                            continue;
                        }

                        double PriceValue;
                        // When no base price applies, the bar is not drawn but the x position
                        // still advances.
                        if (!TryGetBasePrice(index, dataIndex, out PriceValue))
                        {
                            barX -= window.BarPixelWidth;
                        }
                        else
                        {
                            if (converter != null)
                            {
                                value = converter.ToDisplay(value);
                                PriceValue = converter.ToDisplay(PriceValue);
                            }

                            int valueY = (int)window.ValueScale.ValueToY(value);
                            int priceY = (int)window.ValueScale.ValueToY(PriceValue);
                            // A per-bar color from BarColors is used when the index is in range
                            // and the color is not Empty; otherwise the line color, or the theme
                            // hover color while hovered.
                            Pen pen = new Pen(
                                dataIndex >= 0 && barColors != null && dataIndex < barColors.GetCount() &&
                                barColors.GetColor(dataIndex) != Color.Empty
                                    ? barColors.GetColor(dataIndex)
                                    : color, penWidth);
                            if (dashStyle >= 0)
                                Utils.SetDashStyle(pen, dashStyle);
                            // Both ends share lineX, the bar's centre, because barX is decremented
                            // only after drawing in this loop.
                            gr.DrawLine(pen, lineX, valueY, lineX, priceY);
                            pen.Dispose();
                            barX -= window.BarPixelWidth;
                        }
                    }

                    // The value plate is added only after the whole line is drawn, and only when
                    // the line asks for one.
                    if (indicatorSeries.ShowPlates[index])
                    {
                        AddValuePlate(window, advParamsObj, line, indicatorSeries.LineColors[index]);
                    }
                }
                else if (lineType == 8)
                {
                    // Line type 8 places one arrow glyph per valid bar. A single ArrowTool and
                    // renderer are reused, and their point and color are rewritten for each bar.
                    ArrowTool arrow = new ArrowTool();
                    arrow.ArrowCode = indicatorSeries.ArrowCodes[index];
                    int width = indicatorSeries.LineWidths[index];
                    if (width > 0)
                    {
                        // The font grows 3 points per width step above 1: a width of 3 adds 6.
                        arrow.FontSize += 3 * (width - 1);
                    }

                    PolylineRenderer renderer = new PolylineRenderer(arrow);
                    // lastBar is capped at the last data bar moved forward by the shift. With 1000
                    // bars and a shift of 0 the cap is 999, so no arrows are looked up past the
                    // data.
                    int lastBar = Math.Min(window.RightBarIndex, cashSeries.Count + shift - 1);
                    int firstBar = (int)(window.RightBarIndex - window.BarWidth);
                    double halfBar = window.BarPixelWidth / 2.0;
                    ColorSet barColors = indicatorSeries.BarColors[index];
                    for (int bar = lastBar; bar >= firstBar; bar--)
                    {
                        int dataIndex = cashSeries.FindIndex(bar - shift, SearchMode.Exact);
                        if (dataIndex < firstIndex || dataIndex == -1)
                            continue;
                        double value = line[dataIndex];
                        if (dataIndex < 0 || Math.Abs(value) >= 2147483647.0 || value == emptyValue)
                            continue;
                        if (converter != null)
                            value = converter.ToDisplay(value);
                        // The arrow's X comes from the series' bar coordinate plus half a bar, and
                        // its Y is a price value. UpdateScreenPoints must run after every point
                        // change so the renderer draws at the new position.
                        arrow.Points[0][0] = cashSeries.GetValue(bar, 0) + halfBar;
                        arrow.Points[0][1] = value;
                        // Bars whose BarColors entry is Empty fall back to the line color.
                        Color color = barColors.GetColor(dataIndex);
                        arrow.Color = color != Color.Empty
                            ? color
                            : Color.FromArgb(indicatorSeries.LineColors[index]);
                        renderer.UpdateScreenPoints(window, null);
                        renderer.Draw(gr, window, advParamsObj);
                    }
                }
                else if (lineType == 9 || lineType == 10)
                {
                    int penWidth = indicatorSeries.LineWidths[index];
                    // Hovered lines are widened by 2 pixels and painted in the theme hover color.
                    if (IsHovered)
                        penWidth += 2;
                    Pen pen = new Pen(IsHovered
                        ? AppCore.ThemeProvider.ThemeManager().Colors.Chart_IndicatorLineHover
                        : Color.FromArgb(indicatorSeries.LineColors[index]), penWidth);
                    int barPixels = (int)window.BarPixelWidth;
                    int lastBar = window.RightBarIndex;
                    int firstBar = (int)(window.RightBarIndex - window.BarWidth);
                    double barX = window.ContentRectangle.Right - window.BarPixelWidth;
                    for (int bar = lastBar; bar >= firstBar; bar--)
                    {
                        int dataIndex = cashSeries.FindIndex(bar - shift, SearchMode.Exact);
                        double value = line[dataIndex];
                        // Same skip rules as the bar type, plus NaN; skipped bars still shift barX
                        // left.
                        if (dataIndex < firstIndex || value == 0.0 && WindowNumber == 0 || Math.Abs(value) == 2147483647.0 ||
                            value == emptyValue || double.IsNaN(value))
                        {
                            barX -= window.BarPixelWidth;
                            continue;
                        }

                        if (converter != null)
                            value = converter.ToDisplay(value);
                        int valueY = (int)window.ValueScale.ValueToY(value);
                        // The step spans the whole slot from its left edge to the left edge plus
                        // the truncated bar width.
                        gr.DrawLine(pen, (int)barX, valueY, (int)(barX + barPixels), valueY);
                        if (lineType == 10)
                        {
                            // The riser reads the previous bar, bar - shift - 1, and applies the
                            // same empty tests as the current bar, except the NaN test.
                            int prevIndex = cashSeries.FindIndex(bar - shift - 1, SearchMode.Exact);
                            double prevValue = line[prevIndex];
                            if (!(prevIndex < firstIndex || prevValue == 0.0 && WindowNumber == 0 ||
                                  Math.Abs(prevValue) == 2147483647.0 || prevValue == emptyValue))
                            {
                                if (converter != null)
                                    prevValue = converter.ToDisplay(prevValue);
                                int prevY = (int)window.ValueScale.ValueToY(prevValue);
                                // The riser sits on the slot's left edge and joins the previous
                                // level to the current one, which forms a staircase.
                                gr.DrawLine(pen, (int)barX, prevY, (int)barX, valueY);
                            }
                        }

                        barX -= window.BarPixelWidth;
                    }

                    if (indicatorSeries.ShowPlates[index])
                    {
                        AddValuePlate(window, advParamsObj, line, indicatorSeries.LineColors[index]);
                    }
                }
                else
                {
                    // All other line types go to DrawIndicatorLine with high-quality smoothing;
                    // the caller's smoothing mode is restored afterwards so later renderers are
                    // unaffected.
                    SmoothingMode smoothingMode = gr.SmoothingMode;
                    gr.SmoothingMode = SmoothingMode.HighQuality;
                    DrawIndicatorLine(gr, indicatorSeries[index], IsHovered, window, WindowNumber != 0, cashSeries, firstIndex, emptyValue,
                        indicatorSeries.LineWidths[index], indicatorSeries.LineColors[index], lineType,
                        true, indicatorSeries.LineOptions[index], indicatorSeries.BarColors[index],
                        converter);
                    gr.SmoothingMode = smoothingMode;
                    if (indicatorSeries.ShowPlates[index])
                    {
                        AddValuePlate(window, advParamsObj, line, indicatorSeries.LineColors[index]);
                    }
                }
            }

            gr.ResetClip();
        }

        /// <summary>
        /// Paints the indicator's per-bar drawing objects for each visible bar: candle restyles,
        /// text labels, path markers, images, text boxes and level lines. Objects are fetched by
        /// the bar's data index with no shift, and barX starts at the right slot's left edge and
        /// moves one slot left per bar, so each object is anchored to its own bar's slot.
        /// </summary>
        private void DrawIndicatorData(Graphics gr, ChartWindow2 window, CashSeries cashItemSeries, ValueConverter converter, DrawParams advParamsObj)
        {
            IIndicatorData drawings = indicatorSeries.Drawings;
            int lastBar = window.RightBarIndex;
            int firstBar = (int)(window.RightBarIndex - window.BarWidth);
            double halfBar = window.BarPixelWidth / 2.0;
            double barX = window.ContentRectangle.Right - window.BarPixelWidth;
            for (int bar = lastBar; bar >= firstBar; bar--)
            {
                int dataIndex = cashItemSeries.FindIndex(bar, SearchMode.Exact);
                LineStyle candleStyle = drawings.GetCandleStyle(dataIndex);
                List<TextLabel> textRemarkFeatures = drawings.GetTextLabels(dataIndex);
                List<PathMarker> pathRemarkFeatures = drawings.GetPathMarkers(dataIndex);
                List<ImageMarker> bitmapRemarkFeatures = drawings.GetImageMarkers(dataIndex);
                List<TextBoxLabel> textOutlineRemarkFeatures = drawings.GetTextBoxes(dataIndex);
                List<LevelLine> horLineRemarkFeatures = drawings.GetLevelLines(dataIndex);
                if (candleStyle != null)
                {
                    TimeUtils.DepthSeries cashItem = cashItemSeries.Source;
                    // Candle prices are read from the source by bar number, while the style was
                    // looked up by data index.
                    double close = cashItem[bar, PriceType.close];
                    double open = cashItem[bar, PriceType.open];
                    double high = cashItem[bar, PriceType.high];
                    double low = cashItem[bar, PriceType.low];
                    // Up and down candles get the same border pens and body brush, so a restyled
                    // candle keeps one color whatever its direction. These GDI objects are created
                    // per bar and disposed right after DrawCandle.
                    Pen borderPen = new Pen(candleStyle.BorderColor);
                    Pen outlinePen = new Pen(candleStyle.BorderColor);
                    SolidBrush bodyBrush = new SolidBrush(candleStyle.FillColor);
                    candleRenderer.UpOutlinePen = candleRenderer.UpShadowPen = candleRenderer.DownShadowPen = borderPen;
                    candleRenderer.DownOutlinePen = candleRenderer.DojiPen = outlinePen;
                    candleRenderer.UpBodyBrush = candleRenderer.DownBodyBrush = bodyBrush;
                    candleRenderer.UpdateHoverState(window, advParamsObj);
                    candleRenderer.DrawCandle(gr, window, barX, close, open, high, low);
                    borderPen.Dispose();
                    outlinePen.Dispose();
                    bodyBrush.Dispose();
                }

                if (textRemarkFeatures != null)
                {
                    foreach (TextLabel label in textRemarkFeatures)
                    {
                        // The label font is created once, kept across draws and released in
                        // Dispose.
                        if (labelFont == null)
                        {
                            labelFont = new Font("Times New Roman", 12f, FontStyle.Bold);
                        }

                        // The cached brush is replaced only when the label color differs, so runs
                        // of labels in one color reuse a single brush.
                        if (labelBrush != null && label.Color != labelBrush.Color)
                        {
                            labelBrush.Dispose();
                            labelBrush = null;
                        }

                        if (labelBrush == null)
                        {
                            labelBrush = new SolidBrush(label.Color);
                        }
                        if (dataIndex != -1)
                        {
                            double price = label.Price;
                            // Labels at int.MaxValue or above are treated as having no price and
                            // are not drawn.
                            if (dataIndex >= 0 && Math.Abs(price) < 2147483647.0)
                            {
                                if (converter != null)
                                {
                                    price = converter.ToDisplay(price);
                                }
                                string str = label.GetText();
                                SizeF sizeF = gr.MeasureString(str, labelFont);
                                // The text is centred on the bar centre and on the price line.
                                // With text 40 px wide, barX 100 and halfBar 5, textX is 85.
                                float textX = (float)(barX + halfBar - Math.Round(sizeF.Width / 2f));
                                float textY = (float)(window.ValueScale.ValueToY(price) -
                                                           sizeF.Height / 2.0);
                                gr.DrawString(str, labelFont, labelBrush, textX, textY);
                            }
                        }
                    }
                }

                if (pathRemarkFeatures != null)
                {
                    SmoothingMode smoothingMode = gr.SmoothingMode;
                    // Paths use antialiasing; the previous smoothing mode is restored after all
                    // paths on this bar are drawn.
                    gr.SmoothingMode = SmoothingMode.AntiAlias;
                    foreach (PathMarker marker in pathRemarkFeatures)
                    {
                        Pen pen = new Pen(marker.Color, 2f);
                        GraphicsPath graphicsPath = marker.Path;
                        if (graphicsPath != null)
                        {
                            PointF[] points = graphicsPath.PathPoints;
                            double price = marker.Price;
                            if (dataIndex >= 0)
                            {
                                if (converter != null)
                                    price = converter.ToDisplay(price);
                                // Every path point is offset so the path's origin lands at the
                                // slot's left edge and the price's y. The shifted points are
                                // rebuilt into a temporary path with the original point types,
                                // which is disposed after drawing.
                                float offsetX = (float)barX;
                                float offsetY = (float)window.ValueScale.ValueToY(price);
                                for (int index = 0; index < points.Length; index++)
                                {
                                    points[index].X += offsetX;
                                    points[index].Y += offsetY;
                                }

                                using (GraphicsPath shiftedPath = new GraphicsPath(points, graphicsPath.PathTypes))
                                    gr.DrawPath(pen, shiftedPath);
                            }
                        }
                        pen.Dispose();
                    }

                    gr.SmoothingMode = smoothingMode;
                }

                if (bitmapRemarkFeatures != null)
                {
                    foreach (ImageMarker imageMarker in bitmapRemarkFeatures)
                    {
                        if (imageMarker.Image != null)
                        {
                            double price = imageMarker.Price;
                            if (dataIndex >= 0 && Math.Abs(price) < 2147483647.0)
                            {
                                if (converter != null)
                                    price = converter.ToDisplay(price);
                                // The image is centred horizontally on the bar (half its width,
                                // integer-divided) and hangs down from the price line, its top
                                // edge at the price y.
                                float imageX = (float)(barX + halfBar -
                                                     Math.Round((double)(imageMarker.Image
                                                                             .Width / 2)));
                                float imageY = (float)window.ValueScale.ValueToY(price);
                                gr.DrawImage(imageMarker.Image, new PointF(imageX, imageY));
                            }
                        }
                    }
                }

                if (textOutlineRemarkFeatures != null)
                {
                    foreach (TextBoxLabel textOutlineFeature in textOutlineRemarkFeatures)
                    {
                        string str = textOutlineFeature.Text;
                        double price = textOutlineFeature.Price;
                        Font font = textOutlineFeature.Font;
                        Color borderColor = textOutlineFeature.BorderColor;
                        Color bgColor = textOutlineFeature.BackColor;
                        if (dataIndex >= 0)
                        {
                            if (converter != null)
                            {
                                price = converter.ToDisplay(price);
                            }
                            float boxX = (float)barX;
                            float boxY = (float)window.ValueScale.ValueToY(price);
                            SizeF sizeF = gr.MeasureString(str, font);
                            // The box is the measured text size plus 3 pixels in each direction,
                            // and it sits above the price line: its bottom edge is at the price y.
                            int height = (int)sizeF.Height + 3;
                            int width = (int)sizeF.Width + 3;
                            Brush bgBrush = new SolidBrush(bgColor);
                            Rectangle rectangle = new Rectangle((int)boxX, (int)boxY - height, width, height);
                            AppCore.ThemeProvider.DrawTextBox(gr, rectangle, 5, str, bgBrush, borderColor, null, false,
                                new StringFormat(), font, AppCore.TextBoxStyle.RoundedFrame, Point.Empty, 1, 0);
                            bgBrush.Dispose();
                        }
                    }
                }

                if (horLineRemarkFeatures != null)
                {
                    foreach (LevelLine horizontalLineFeature in horLineRemarkFeatures)
                    {
                        if (dataIndex >= 0)
                        {
                            double price = horizontalLineFeature.Price;
                            // NaN prices mark level lines with nothing to draw.
                            if (!double.IsNaN(price))
                            {
                                Pen pen = new Pen(horizontalLineFeature.Color, 2f);
                                if (converter != null)
                                    price = converter.ToDisplay(price);
                                float lineX = (float)barX;
                                float lineY = (float)window.ValueScale.ValueToY(price);
                                // Level lines run from the bar centre to the right edge of the
                                // content area.
                                gr.DrawLine(pen, lineX + (float)halfBar, lineY, (float)window.ContentRectangle.Right, lineY);
                            }
                        }
                    }
                }

                // The slot moves left after each bar whether or not anything was drawn on it.
                barX -= window.BarPixelWidth;
            }
        }

        /// <summary>
        /// A Digits value from 0 to 8 formats plates with that many digits; any other value falls
        /// back to the base formatting.
        /// </summary>
        protected override string FormatPlateText(double value, DrawParams advParamsObj, PriceDisplayMode seriesDataType, PriceScaleRenderer2 scaleRenderer)
        {
            if (indicatorSeries.Digits < 0L || indicatorSeries.Digits > 8L)
                return base.FormatPlateText(value, advParamsObj, seriesDataType, scaleRenderer);
            return ChartModel.ValueFormatter.Format(value, indicatorSeries.Digits);
        }

        /// <summary>
        /// Uses the same visible range, shift lookup and empty tests as Draw, so autoscale covers
        /// what is painted. min and max start at the opposite extremes; when nothing qualifies they
        /// stay there and the result is false.
        /// </summary>
        public override bool FindMinMax(out double min, out double max, ChartWindow2 window)
        {
            min = double.MaxValue;
            max = double.MinValue;
            if (indicatorSeries == null || indicatorSeries.Length == 0 || indicatorSeries[0] == null || !Visible)
                return false;
            CashSeries cashSeries = Series as CashSeries;
            if (cashSeries == null)
                return false;
            int lastBar = window.RightBarIndex;
            int firstBar = (int)(window.RightBarIndex - window.BarWidth);
            bool found = false;
            // The converter is taken from this plot's own series in window 0, so min and max are
            // in the same display units Draw uses.
            ValueConverter converter = WindowNumber == 0 ? cashSeries.Data.Converter : null;
            for (int index = 0; index < indicatorSeries.Length; index++)
            {
                if (indicatorSeries.LineVisible[index])
                {
                    double emptyValue = indicatorSeries.EmptyValues[index];
                    double firstIndex = indicatorSeries.FirstIndex[index];
                    AppCore.ShiftedSeries line = indicatorSeries[index] as AppCore.ShiftedSeries;
                    int shift = line != null ? line.GetShift() : 0;
                    for (int bar = lastBar; bar >= firstBar; bar--)
                    {
                        int dataIndex = cashSeries.FindIndex(bar - shift, SearchMode.Exact);
                        if (dataIndex != -1)
                        {
                            double value = indicatorSeries[index][dataIndex];
                            // Zeros count only in a separate window. In window 0, values 0, 5 and
                            // 12 give min 5 and max 12.
                            if ((value != 0.0 || indicatorSeries.IsSeparateWindow) &&
                                (value != emptyValue && dataIndex >= firstIndex && !double.IsInfinity(value) &&
                                 !double.IsNaN(value) && Math.Abs(value) != 2147483647.0))
                            {
                                if (converter != null)
                                    value = converter.ToDisplay(value);
                                found = true;
                                if (value < min)
                                    min = value;
                                if (value > max)
                                    max = value;
                            }
                        }
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Both the name and the exact series instance must match; winNum may already be set by the
        /// name check even when the instance differs.
        /// </summary>
        public override bool WindowFind(IndicatorSeries sender, string name, ref int winNum)
        {
            if (!WindowFindByName(name, ref winNum))
                return false;
            return indicatorSeries == sender;
        }

        /// <summary>
        /// winNum is written only on a match and is left untouched otherwise.
        /// </summary>
        public override bool WindowFindByName(string name, ref int winNum)
        {
            if (indicatorSeries == null || indicatorSeries.GetName() != name)
                return false;
            winNum = WindowNumber;
            return true;
        }

        internal override PlateBase PlateFactory()
        {
            return new LinePlate(this);
        }

        public override bool NeedRecalc => indicatorSeries.NeedsRecalculation();

        public override bool AllowDublicate => true;

        /// <summary>
        /// Finds where a type-7 bar should end. Lines are paired by index (0 with 1, 2 with 3): for
        /// i = 3 the pair is 2. Outside window 0, and when the pair index is out of range (i = 2
        /// with Length 3), the base is 0. Otherwise the pair's value is used when this line is
        /// above a nonzero pair. A pair holding its empty marker gives base 0. In every other case
        /// the result is false and the bar is skipped, so only the upper line of a pair is drawn
        /// down to the lower one.
        /// </summary>
        private bool TryGetBasePrice(int i, int index, out double price)
        {
            price = 0.0;
            if (WindowNumber != 0)
                return true;
            int pairIndex = i % 2 == 0 ? i + 1 : i - 1;
            if (pairIndex < 0 || pairIndex >= indicatorSeries.Length)
                return true;
            double value = indicatorSeries[i][index];
            double pairValue = indicatorSeries[pairIndex][index];
            if (value > pairValue && pairValue != 0.0)
            {
                price = pairValue;
                return true;
            }
            else if (pairValue == indicatorSeries.EmptyValues[pairIndex])
            {
                price = 0.0;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Fills the band between the edge (x1,y1)-(x0,y0) and the edge (x1,y3)-(x0,y2) at alpha
        /// 128. Whichever edge has the smaller y on screen gets color1 and the other gets color2.
        /// Method 1 paints solid vertical strokes. Any other method paints a vertical gradient in
        /// 4-pixel bands.
        /// </summary>
        public static void DrawGradientFill(Graphics gr, double x0, double x1, double y0, double y1, double y2, double y3,
            Color color1, Color color2, int gradienMethod)
        {
            int step = 4;
            Color c1, c2;
            // The flat shortcut applies when both edges are horizontal in whole pixels, unless x0
            // equals x1 + 1; that single-pixel case goes through the per-column branch.
            if ((int) y0 == (int) y1 && (int) y2 == (int) y3 && (int) x0 != (int) (x1 + 1.0))
            {
                if (gradienMethod == 1)
                {
                    for (int x = (int) x0; x > x1; --x)
                    {
                        int top = (int) y1;
                        int bottom = (int) y3;
                        if (top < bottom)
                        {
                            c1 = color1;
                            c2 = color2;
                        }
                        else
                        {
                            c1 = color2;
                            c2 = color1;
                        }

                        Pen pen = new Pen(Color.FromArgb(128, c1));
                        gr.DrawLine(pen, x, top, x, bottom);
                    }
                }
                else
                {
                    int yStart = (int) y1;
                    int yEnd = (int) y3;
                    if (yStart < yEnd)
                    {
                        c1 = color1;
                        c2 = color2;
                    }
                    else
                    {
                        c1 = color2;
                        c2 = color1;
                    }

                    Pen pen = new Pen(Color.FromArgb(128, c1));
                    int R1 = c1.R;
                    int G1 = c1.G;
                    int B1 = c1.B;
                    byte R2 = c2.R;
                    int G2 = (int) c2.G;
                    int B2 = (int) c2.B;
                    int height = Math.Abs(yStart - yEnd);
                    // Each color channel changes by a fixed amount per pixel row. From R 0 to R
                    // 200 over 40 rows the step is 5, so row 9 gets r 45.
                    double stepR = (R2 - (double) R1) / height;
                    double stepG = (G2 - (double) G1) / height;
                    double stepB = (B2 - (double) B1) / height;
                    int yMin = Math.Min(yStart, yEnd);
                    int xFrom = (int) x0;
                    int xTo = (int) x1 + 1;
                    // Bands start at row 1 and advance by 4 rows, each covering y to y + 3 and
                    // clamped to the far edge. With a height of 10 the bands are rows 1-4, 5-8 and
                    // 9-10 above yMin.
                    for (int index = 1; index < height; index += step)
                    {
                        int y = index + yMin;
                        int r = R1 + (int) (index * stepR);
                        int g = G1 + (int) (index * stepG);
                        int b = B1 + (int) (index * stepB);
                        pen = new Pen(Color.FromArgb(128, r, g, b));
                        int yTo = y + step - 1;
                        if (step == 1)
                            yTo = y + 1;
                        if (yTo > yMin + height)
                            yTo = height + yMin;
                        for (int row = y; row <= yTo; ++row)
                            gr.DrawLine(pen, xFrom, row, xTo, row);
                    }
                }
            }
            else
            {
                for (int x = (int) x0; x > x1; --x)
                {
                    // Each column interpolates both edges linearly between x1 and x0. With x1 100,
                    // x0 110, y1 50 and y0 30, column 105 gives yA = 50 + 5 × (-20) / 10 = 40.
                    int yA = (int) (y1 + (x - x1) * (y0 - y1) / (x0 - x1));
                    int yB = (int) (y3 + (x - x1) * (y2 - y3) / (x0 - x1));
                    if (yA < yB)
                    {
                        c1 = color1;
                        c2 = color2;
                    }
                    else
                    {
                        c1 = color2;
                        c2 = color1;
                    }

                    Pen pen = new Pen(Color.FromArgb(128, c1));
                    if (gradienMethod == 1)
                        gr.DrawLine(pen, x, yA, x, yB);
                    else if (yA == yB)
                    {
                        // When the edges meet at a column, a one-pixel stroke is drawn there
                        // instead of a gradient.
                        gr.DrawLine(pen, x, yA, x + 1, yB);
                    }
                    else
                    {
                        int R1 = c1.R;
                        int G1 = c1.G;
                        int B1 = c1.B;
                        byte R2 = c2.R;
                        int G2 = (int) c2.G;
                        int B2 = (int) c2.B;
                        int height = Math.Abs(yA - yB);
                        double stepR = (R2 - (double) R1) / height;
                        double stepG = (G2 - (double) G1) / height;
                        double stepB = (B2 - (double) B1) / height;
                        int yMin = Math.Min(yA, yB);
                        for (int index = 1; index < height; index += step)
                        {
                            int y = index + yMin;
                            int r = R1 + (int) (index * stepR);
                            int g = G1 + (int) (index * stepG);
                            int b = B1 + (int) (index * stepB);
                            pen = new Pen(Color.FromArgb(128, r, g, b));
                            int yTo = y + step - 1;
                            if (step == 1)
                                yTo = y + 1;
                            if (yTo > yMin + height)
                                yTo = height + yMin;
                            // Inside a column each 4-row band is a single vertical stroke in the
                            // interpolated color.
                            gr.DrawLine(pen, x, y, x, yTo);
                        }
                    }
                }
            }
        }

        public override ArrayList Properties
        {
            get
            {
                // The base list is extended with the indicator's own properties, followed by the
                // window number, background and visibility entries.
                ArrayList ret = base.Properties;

                if (indicatorSeries != null)
                {
                    ret.AddRange(indicatorSeries.Properties);
                }

                DynProperty prop = new DynProperty("property.Win num", WindowNumber, 180, "property.Parameters");
                prop.Minimal = 1;
                // The window number is limited to the range from 1 to the number of registered
                // windows, and its sort index places it after the other parameters.
                prop.Maximal = (double) ChartConstants.ChartRegistry.Windows.Count;
                prop.SortIndex = 100000;
                ret.Add(prop);

                prop = new DynProperty("IsBackground", IsBackground, 4, "property.Parameters");
                // The negative sort index places the background flag first among the parameters.
                prop.SortIndex = -100000;
                ret.Add(prop);

                prop = new DynProperty("indicator.visible", Visible, 4, "property.hidden");
                ret.Add(prop);

                return ret;
            }
        }

        /// <summary>
        /// Applies the window number and background flag, then lets the indicator take its own
        /// properties, then visibility, and finally the base. Any property that is missing leaves
        /// its current value unchanged.
        /// </summary>
        public override void callBack(ArrayList props)
        {
            DynProperty prop = DynProperty.FindProperty(props, "property.Win num");
            if (prop != null)
                WindowNumber = Convert.ToInt32(prop.Value);
            prop = DynProperty.FindProperty(props, "IsBackground");
            if (prop != null)
                IsBackground = (bool) prop.Value;
            if (indicatorSeries != null)
            {
                indicatorSeries.callBack(props);
            }

            prop = DynProperty.FindProperty(props, "indicator.visible");
            if (prop != null && prop.Value != null)
                Visible = (bool) prop.Value;

            base.callBack(props);
        }

        /// <summary>
        /// Serialises every property except the window number, so a saved template does not pin the
        /// indicator to a window. Any exception is logged, and the element is returned with
        /// whatever was appended before the exception.
        /// </summary>
        public virtual XmlElement XmlSettingsTemplate
        {
            get
            {
                XmlElement xmlElement = Localization.XmlHelper.Document.CreateElement("tool");
                try
                {
                    ArrayList properties = Properties;
                    for (int index = 0; index < properties.Count; ++index)
                    {
                        if (properties[index] is DynProperty dynProperty && dynProperty.Name == "property.Win num")
                            continue;
                        xmlElement.AppendChild(Localization.XmlHelper.Document.ImportNode(
                            (properties[index] as DynProperty).ToXml(), true));
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }

                return xmlElement;
            }
            // Rebuilds a DynProperty from each element child named "property" and applies the list
            // through callBack. A null value is ignored, and errors are logged, not thrown.
            set
            {
                try
                {
                    if (value == null)
                        return;
                    ArrayList arrayList = new ArrayList();
                    for (int index = 0; index < value.ChildNodes.Count; ++index)
                    {
                        if (value.ChildNodes[index].NodeType == XmlNodeType.Element &&
                            value.ChildNodes[index].Name == "property")
                            arrayList.Add(new DynProperty(value.ChildNodes[index]));
                    }

                    callBack(arrayList);
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }
            }
        }

        public void SaveSchemeDefault()
        {
            try
            {
                // The template path is the templates folder plus "default.", the indicator's
                // FullName without extension, and the template extension. For "MACD.ind" the name
                // is default.MACD followed by that extension; LoadSchemeMyProperties builds the
                // same name.
                string filename = Path.Combine(
                    Localization.SettingsFile.GetTemplatesFolder(),
                    "default." + Path.GetFileNameWithoutExtension(indicatorSeries.FullName) + "." +
                    Localization.FileExtensions.Template);
                if (!Localization.SettingsFile.Save(XmlSettingsTemplate,
                        filename))
                {
                    Dialogs.MessageBoxHelper.Show(
                        Localization.Localizer.GetString("workspace.errorSavingFile"), "Error",
                        Dialogs.DialogIcon.None,
                        Dialogs.DialogButtons.OK, true, null, null, true);
                }
                else
                {
                    Dialogs.MessageBoxHelper.Show(
                        Localization.Localizer.GetString("panel.settings.saveDefault"),
                        Localization.Localizer.GetString("panel.settings.Information"),
                        Dialogs.DialogIcon.None,
                        Dialogs.DialogButtons.OK, true, null, null, true);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        public void LoadSchemeMyProperties()
        {
            try
            {
                // A missing file or a null root element leaves the current settings in place.
                string filename = Path.Combine(
                    Localization.SettingsFile.GetTemplatesFolder(),
                    "default." + Path.GetFileNameWithoutExtension(indicatorSeries.FullName) + "." +
                    Localization.FileExtensions.Template);
                if (!File.Exists(filename))
                    return;
                XmlElement xmlElement =
                    (XmlElement) Localization.SettingsFile.Load("tool", filename);
                if (xmlElement == null)
                    return;
                XmlSettingsTemplate = xmlElement;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        public virtual ArrayList LoadSchemeDefaultProperties()
        {
            try
            {
                // Exceptions are logged and turned into a null result.
                return indicatorSeries.GetDefaultProperties();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return null;
            }
        }

        public bool TemplateMode
        {
            get => templateMode;
            set => templateMode = value;
        }

        public override void Dispose()
        {
            // The series reference is dropped first; after this, Name returns null and
            // WindowFindByName finds nothing. The cached label brush and font and the candle
            // renderer are released before the base.
            indicatorSeries = null;
            if (labelBrush != null)
                labelBrush.Dispose();
            if (labelFont != null)
                labelFont.Dispose();
            if (candleRenderer != null)
                candleRenderer.Dispose();
            base.Dispose();
        }

        public override void UpdateIndicatorProperties()
        {
            // The series is cast directly to IndicatorSettings, so a series of another type throws
            // here.
            if (indicatorSeries != null)
                ((IndicatorModel.IndicatorSettings) indicatorSeries).Refresh();
        }

        /// <summary>
        /// Null indicators and indicators that are not an IndicatorSeries are ignored. Only the
        /// reference is swapped; no template is reloaded.
        /// </summary>
        public override void ReplaceIndicator(IIndicator indicator)
        {
            if (indicator == null)
            {
                return;
            }

            IndicatorSeries localIndicatorModule = indicator as IndicatorSeries;
            if (localIndicatorModule == null)
                return;
            indicatorSeries = localIndicatorModule;
        }

        /// <summary>
        /// Null when there is no series, for example after Dispose.
        /// </summary>
        public string Name
        {
            get
            {
                return indicatorSeries?.Name;
            }
        }
    }
}
