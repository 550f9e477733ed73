/*
 * Tracks one hovered bar and one selected bar on a chart series, and draws a highlight for each.
 * Mouse move hit-tests the cursor into hoverBar, and mouse down sets SelectedBar, which raises
 * SelectedBarChanged with that bar's open and close times. The hit test maps the x pixel to a bar
 * index, rejects bars spanning more than maxBarTimeToSelect, and checks y against the bar's
 * vertical bounds, with Renko and Cluster adjustments and a MouseOffset tolerance. Draw paints the
 * selected bar and then the hovered one; wide bars get a filled rectangle with corner brackets,
 * and narrow bars get a triangle above and below.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Charting;
// The chart's selection kinds (Charting.SelectionKind), reached through this name.
using TimeIntervalUtils = global::Charting;
// The window's value/screen conversion the bar hit test measures with.
using ChartScale = global::Charting.ICoordinateMapper;

namespace App.CumulativeCharts
{
    public class BarSelectionRenderer : ChartIndicatorBase
    {
        /// <summary>
        /// Pixel tolerance added above and below a bar's bounds in the hit test; set to 2.5 by the
        /// static constructor.
        /// </summary>
        private static double MouseOffset;

        private RenderSettings settings;
        /// <summary>
        /// -1 means no bar.
        /// </summary>
        private int hoverBar;
        private int selectedBar;
        /// <summary>
        /// Bars whose close time minus open time exceeds this cannot be hovered or selected; the
        /// constructor sets it to one day.
        /// </summary>
        private TimeSpan maxBarTimeToSelect;

        /// <summary>
        /// Null when Series is not a ChartSeries2, and then hit testing and drawing do nothing.
        /// </summary>
        private ChartSeries2 CashSeries
        {
            get { return Series as ChartSeries2; }
        }

        /// <summary>
        /// Ignores -1 and the current value, so a click on empty space keeps the selection, and a
        /// second click on the same bar does not raise the event again.
        /// </summary>
        public int SelectedBar
        {
            get { return selectedBar; }
            set
            {
                if (value == -1 || value == selectedBar)
                    return;

                selectedBar = value;

                UpdateSelectedRange();
            }
        }
        /// <summary>
        /// The bar bounds come back as decimals and are read as DateTime binary values before the
        /// event is raised.
        /// </summary>
        public void UpdateSelectedRange()
        {
            ChartSeries2 selectedCashItemSeries = CashSeries;
            if (selectedCashItemSeries != null)
            {
                decimal Open = 0;
                decimal Close = 0;
                selectedCashItemSeries.GetBarBounds(selectedBar, ref Open, ref Close);
                OnSelectedBarChanged(DateTime.FromBinary((long)Open), DateTime.FromBinary((long)Close));
            }
        }

        public event Action<DateTime, DateTime> SelectedBarChanged;
        private void OnSelectedBarChanged(DateTime leftUTC, DateTime rightUTC)
        {
            if (SelectedBarChanged != null)
                SelectedBarChanged(leftUTC, rightUTC);
        }

        public BarSelectionRenderer(RenderSettings settings)
        {
            this.settings = settings;
            maxBarTimeToSelect = TimeSpan.FromDays(1);
        }
        /// <summary>
        /// Returns -1 when there is no series, the bar spans too long, or y falls outside the bar's
        /// bounds widened by MouseOffset. For example, bounds 100 and 140 accept y from 98 to 142.
        /// A negative index from TimeToBar is returned as it is.
        /// </summary>
        static int GetBarAt(ChartScale pc, ChartSeries2 cashItemSeries, int scrX, int scrY, TimeSpan maxBarTimeToSelect)
        {
            if (cashItemSeries == null)
                return -1;

            int barIdx = (int)pc.TimeToBar(pc.PixelToTime(scrX));
            if (barIdx >= 0)
            {
                decimal Open = 0;
                decimal Close = 0;
                cashItemSeries.GetBarBounds(barIdx, ref Open, ref Close);

                DateTime OpenTime = DateTime.FromBinary((long)Open);
                DateTime CloseTime = DateTime.FromBinary((long)Close);
                if (CloseTime - OpenTime > maxBarTimeToSelect)
                    return -1;

                double highY = -1d;
                double lowY = -1d;
                GetBarVerticalBounds(pc, barIdx, cashItemSeries, out highY, out lowY);

                if (scrY < highY - MouseOffset || scrY > lowY + MouseOffset)
                    barIdx = -1;
            }

            return barIdx;
        }
        /// <summary>
        /// Invalid input gives 0 for both bounds; no matching bar, or a Cluster bar without
        /// clusters, gives -1 for both, which DrawBarSelection treats as nothing to draw. highY
        /// comes from the low price and lowY from the high price.
        /// </summary>
        static void GetBarVerticalBounds(ChartScale pc, int barIdx, ChartSeries2 cashItemSeries, out double highY, out double lowY)
        {
            if (barIdx < 0 || cashItemSeries == null || cashItemSeries.CashItem == null)
            {
                highY = 0d;
                lowY = 0d;
                return;
            }

            BarInfo bar = null;

            int time = cashItemSeries.GetIndex(barIdx, CompareMode.Exact);

            // The loop runs from the end and keeps overwriting, so the match with the lowest index
            // wins.
            for (int i = cashItemSeries.Bars.Count - 1; i >= 0; i--)
                if (cashItemSeries.Bars[i].Time == time)
                    bar = cashItemSeries.Bars[i];

            if (bar == null)
            {
                highY = -1d;
                lowY = -1d;
                return;
            }

            double hChart = bar.High;
            double lChart = bar.Low;

            // For Renko, the low rises by half a box and the high drops by a full box. For
            // example, box 10, low 100 and high 130 become 105 and 120.
            if (cashItemSeries.CashItem.TimeFrame.GetKind() == TimeIntervalUtils.SelectionKind.Renko)
            {
                double idx = cashItemSeries.Settings.BoxSize;
                lChart += idx / 2;
                hChart -= idx;
            }

            highY = (int)pc.PriceToValue(lChart);
            lowY = (int)pc.PriceToValue(hChart);

            if (cashItemSeries.CashItem.TimeFrame.GetKind() == TimeIntervalUtils.SelectionKind.Cluster)
            {
                if (bar.Clusters == null || bar.Clusters.Count == 0)
                {
                    highY = -1d;
                    lowY = -1d;
                    return;
                }
                List<double> keys = new List<double>(bar.Clusters[0].Values.Keys);
                // Half the pixel distance between the open price and one tick above it.
                int halfCandleWidth = (int)Math.Round((float)(pc.PriceToValue(bar.Open) - pc.PriceToValue(bar.Open + cashItemSeries.Settings.TickSize)) / 2);

                if (keys.Count > 0)
                {
                    double max = keys.Max();
                    double min = keys.Min();
                    double newLowY = pc.PriceToValue(max) - halfCandleWidth;
                    double newHighY = pc.PriceToValue(min) + halfCandleWidth + 1;

                    // Each bound moves to the matching extreme cluster price only when that price,
                    // padded by half a tick's pixels, passes the current bound.
                    if (newLowY > highY)
                        highY = (int)pc.PriceToValue(max);
                    if (newHighY < lowY)
                        lowY = (int)pc.PriceToValue(min);
                }
            }
        }

        /// <summary>
        /// While visible and over a scaled object, the hover bar is recomputed and a redraw is
        /// requested on every move; outside such an object, the hover is cleared. The base result
        /// is always returned.
        /// </summary>
        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            if (!Visible)
                return base.ProcessMouseMove(e);

            if (e.CursorInObject == null || e.CursorInObject.Scale == null)
            {
                hoverBar = -1;
                return base.ProcessMouseMove(e);
            }

            hoverBar = GetBarAt(e.CursorInObject.Scale, CashSeries, e.X, e.Y, maxBarTimeToSelect);
            e.NeedRedraw = true;

            return base.ProcessMouseMove(e);
        }
        /// <summary>
        /// Only clicks inside the window's client area can select. A -1 result is dropped by the
        /// SelectedBar setter, and the click still reaches the base class.
        /// </summary>
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            if (!Visible || e.CursorInObject == null || e.CursorInObject.Scale == null || !e.CursorInObject.ClientRectangle.Contains(e.X, e.Y))
                return base.ProcessMouseDown(e);

            SelectedBar = GetBarAt(e.CursorInObject.Scale, CashSeries, e.X, e.Y, maxBarTimeToSelect);
            return base.ProcessMouseDown(e);
        }
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible)
                return;

            gr.SetClip(window.ClientRectangle);

            ChartSeries2 cashItemSeries = CashSeries;
            DrawBarSelection(gr, window, selectedBar, cashItemSeries, settings.SelectedBarPen, settings.SelectedBarBrush, settings.SelectedBarMarkerBrush);

            // The hover highlight is skipped on the selected bar, so that bar is not painted
            // twice.
            if (hoverBar != selectedBar)
                DrawBarSelection(gr, window, hoverBar, cashItemSeries, settings.HoverBarPen, settings.HoverBarBrush, settings.HoverBarMarkerBrush);

            gr.ResetClip();
        }
        /// <summary>
        /// The rectangle starts at the bar's left pixel, spans a candle plus two half widths, and
        /// extends 2 pixels above the upper bound and 3 below the lower one.
        /// </summary>
        void DrawBarSelection(Graphics gr, ChartWindow window, int barIdx, ChartSeries2 cashItemSeries, Pen pen, Brush brush, Brush brushSmall)
        {
            if (barIdx < 0 || cashItemSeries == null)
                return;

            double yHigh = 0;
            double yLow = 0;

            GetBarVerticalBounds(window.Scale, barIdx, cashItemSeries, out yHigh, out yLow);

            if (yHigh < 0 || yLow < 0)
                return;

            int y1 = (int)yHigh;
            int y2 = (int)yLow;

            int candleWidth = 0, halfCandleWidth = 0;
            AdvancedChartRenderer.CalculateBarMetrics(window, out candleWidth, out halfCandleWidth);

            Rectangle HighLowRect = new Rectangle(
                (int)window.Scale.TimeToPixel(barIdx),
                y1 - 2,
                candleWidth + 2 * halfCandleWidth,
                y2 - y1 + 5);

            // Bars wider than 15 pixels get the filled rectangle plus four 5-pixel corner
            // brackets.
            if (window.BarWidth > 15)
            {
                gr.FillRectangle(brush, HighLowRect);

                Point[] pnts = new Point[3];
                pnts[0] = new Point(HighLowRect.Left, HighLowRect.Top + 5);
                pnts[1] = new Point(HighLowRect.Left, HighLowRect.Top);
                pnts[2] = new Point(HighLowRect.Left + 5, HighLowRect.Top);
                gr.DrawLines(pen, pnts);
                pnts[0] = new Point(HighLowRect.Right - 5, HighLowRect.Top);
                pnts[1] = new Point(HighLowRect.Right, HighLowRect.Top);
                pnts[2] = new Point(HighLowRect.Right, HighLowRect.Top + 5);
                gr.DrawLines(pen, pnts);
                pnts[0] = new Point(HighLowRect.Right, HighLowRect.Bottom - 5);
                pnts[1] = new Point(HighLowRect.Right, HighLowRect.Bottom);
                pnts[2] = new Point(HighLowRect.Right - 5, HighLowRect.Bottom);
                gr.DrawLines(pen, pnts);
                pnts[0] = new Point(HighLowRect.Left + 5, HighLowRect.Bottom);
                pnts[1] = new Point(HighLowRect.Left, HighLowRect.Bottom);
                pnts[2] = new Point(HighLowRect.Left, HighLowRect.Bottom - 5);
                gr.DrawLines(pen, pnts);

                return;
            }

            // Narrow bars get two 11-pixel-tall triangles instead, and the previous smoothing mode
            // is restored afterwards. For example, with bounds 100 and 140 the rectangle spans 98
            // to 143; the upper triangle's base is at 84 and its tip at 95, and the lower
            // triangle's tip is at 150 and its base at 161.
            System.Drawing.Drawing2D.SmoothingMode mode = gr.SmoothingMode;

            gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();

            int halfHeight = 11;
            int x = HighLowRect.X + HighLowRect.Width / 2;
            y1 -= 5;
            path.AddLine(x - halfHeight / 2, y1 - halfHeight, x + halfHeight / 2, y1 - halfHeight);
            path.AddLine(x + halfHeight / 2, y1 - halfHeight, x, y1);
            path.AddLine(x, y1, x - halfHeight / 2, y1 - halfHeight);
            path.CloseFigure();

            gr.FillPath(brushSmall, path);
            path.Dispose();

            path = new System.Drawing.Drawing2D.GraphicsPath();
            y1 += 10 + HighLowRect.Height;
            path.AddLine(x - halfHeight / 2, y1 + halfHeight, x + halfHeight / 2, y1 + halfHeight);
            path.AddLine(x + halfHeight / 2, y1 + halfHeight, x, y1);
            path.AddLine(x, y1, x - halfHeight / 2, y1 + halfHeight);
            path.CloseFigure();

            gr.FillPath(brushSmall, path);
            path.Dispose();

            gr.SmoothingMode = mode;
        }

        /// <summary>
        /// Sets the hit-test tolerance shared by all instances.
        /// </summary>
        static BarSelectionRenderer()
        {
            MouseOffset = 2.5;
        }
    }
}
