/*
 * Moves a screen point onto a nearby bar of the series drawn by the window's
 * AdvancedChartRenderer. The bar under the cursor is tried first, then its right neighbour, then
 * its left neighbour. For each bar, CalculateNeighbour picks the closest of the bar's centre, open
 * and close points by Manhattan distance. Add accepts the move only when it is at most ten pixels
 * on each axis.
 */
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cash;
using System;
// The snap works on the window's series: its renderer (the drawing type), the series and its bars.
using CashItemSeries = Charting.ChartSeries2;
using CashItemList = Charting3.ChartHost;

namespace Charting
{
    public class SnapToCashItemBehavior : SnapBehavior
    {
        /// <summary>
        /// Largest accepted move along each axis, in pixels.
        /// </summary>
        public const int MaxSnapDeltaX = 10;
        public const int MaxSnapDeltaY = 10;

        /// <summary>
        /// Returns true and updates screenX and screenY only when a snap succeeds; on false both
        /// keep their values.
        /// </summary>
        public bool TrySnap(ChartWindow window, ref int screenX, ref int screenY)
        {
            if (window == null)
            {
                return false;
            }
            AdvancedChartRenderer drawing = window.FindRendererOfType<AdvancedChartRenderer>();
            if (drawing == null)
            {
                return false;
            }

            AdvancedChartDrawingType type = drawing.dhv;
            // Drawings of these types are never snapped to.
            if ((type == AdvancedChartDrawingType.Dot)
                    || (type == AdvancedChartDrawingType.DotLine)
                    || (type == AdvancedChartDrawingType.Forest)
                    || (type == AdvancedChartDrawingType.Spiral)
                    || (type == AdvancedChartDrawingType.Solid))
            {
                return false;
            }

            CashItemSeries series = drawing.Series as CashItemSeries;
            if (series == null)
            {
                return false;
            }

            CashItemList cashItemsSeries = series.CashItem;
            ICoordinateMapper pointsConverter = window.PointsConverter;
            if (cashItemsSeries.Count == 0)
            {
                return false;
            }

            // The cursor's time is located among the bars; an index outside the series means there
            // is no bar to snap to.
            decimal timeIndex = pointsConverter.PixelToTime(screenX);
            int barIndex = cashItemsSeries.FindIntervalBE((long)timeIndex);
            if ((barIndex < 0) || (barIndex >= cashItemsSeries.Count))
            {
                return false;
            }

            int dx;
            int dy;

            // The first acceptable candidate wins, so the bar under the cursor is preferred to its
            // neighbours even when a neighbour is closer.
            CalculateNeighbour(window, screenX, screenY, cashItemsSeries, pointsConverter, barIndex, out dx, out dy, series);
            if (Add(ref screenX, ref screenY, dx, dy))
            {
                return true;
            }

            // The right neighbour is tried only when it exists and the bar comes before the
            // bar at the plot's right edge (LastBar; this chart's FirstIndex is the left edge).
            if ((barIndex + 1 < cashItemsSeries.Count) && (barIndex < window.LastBar))
            {
                CalculateNeighbour(window, screenX, screenY, cashItemsSeries, pointsConverter, barIndex + 1, out dx, out dy, series);
                if (Add(ref screenX, ref screenY, dx, dy))
                {
                    return true;
                }
            }

            // The left neighbour is tried only when it is not left of the first visible bar. With
            // LastBar 99 and 49.5 visible bars the threshold is 99 − 50 + 1 = 50, so barIndex must
            // be at least 51.
            if ((barIndex > 0) && (barIndex > window.LastBar - Math.Ceiling(window.VisibleBarCount) + 1))
            {
                CalculateNeighbour(window, screenX, screenY, cashItemsSeries, pointsConverter, barIndex - 1, out dx, out dy, series);
                if (Add(ref screenX, ref screenY, dx, dy))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Both offsets must stay within the limits; otherwise the point is left unchanged.
        /// </summary>
        private static bool Add(ref int screenX, ref int screenY, int dx, int dy)
        {
            if ((Math.Abs(dx) <= MaxSnapDeltaX) && (Math.Abs(dy) <= MaxSnapDeltaY))
            {
                screenX += dx;
                screenY += dy;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Computes the pixel move from the cursor to the closest of three candidate points on one
        /// bar.
        /// </summary>
        private void CalculateNeighbour(ChartWindow window, int screenX, int screenY, CashItemList cashItem, ICoordinateMapper pointsConverter, int barIndex, out int dx, out int dy, CashItemSeries series = null)
        {
            long openTime = cashItem.GetOpenTime(barIndex);
            long closeTime = cashItem.GetCloseTime(barIndex);

            // The open, middle and close times give the bar's left edge, centre and right edge on
            // screen.
            int x1 = (int)pointsConverter.TimeToPixel(openTime);
            int x2 = (int)pointsConverter.TimeToPixel((decimal)(openTime + closeTime) / 2);
            int x3 = (int)pointsConverter.TimeToPixel(closeTime);

            // Without a series, the price type is the enum value 0. A price type outside the three
            // handled cases leaves every y at 0.
            SeriesPriceFormat priceType = (SeriesPriceFormat)((series != null) ? (int)series.RealConFormat.PriceType : 0);

            int yHigh = 0;
            int yOpen = 0;
            int yClose = 0;
            int yLow = 0;

            switch (priceType)
            {
                case SeriesPriceFormat.Main:
                    yHigh = (int)pointsConverter.PriceToValue(cashItem[barIndex, PriceType.High]);
                    yOpen = (int)pointsConverter.PriceToValue(cashItem[barIndex, PriceType.Open]);
                    yClose = (int)pointsConverter.PriceToValue(cashItem[barIndex, PriceType.Close]);
                    yLow = (int)pointsConverter.PriceToValue(cashItem[barIndex, PriceType.Low]);
                    break;

                // Secondary and ThreeLinesBreak both pass the raw prices through the secondary
                // component's ToScale before mapping them to pixels.
                case SeriesPriceFormat.Secondary:
                    if (series != null)
                    {
                        yHigh = (int)pointsConverter.PriceToValue(series.RealConFormat.SecondaryPriceComponent.ToScale(cashItem[barIndex, PriceType.High]));
                        yOpen = (int)pointsConverter.PriceToValue(series.RealConFormat.SecondaryPriceComponent.ToScale(cashItem[barIndex, PriceType.Open]));
                        yClose = (int)pointsConverter.PriceToValue(series.RealConFormat.SecondaryPriceComponent.ToScale(cashItem[barIndex, PriceType.Close]));
                        yLow = (int)pointsConverter.PriceToValue(series.RealConFormat.SecondaryPriceComponent.ToScale(cashItem[barIndex, PriceType.Low]));
                    }
                    break;

                case SeriesPriceFormat.ThreeLinesBreak:
                    if (series != null)
                    {
                        yHigh = (int)pointsConverter.PriceToValue(series.RealConFormat.SecondaryPriceComponent.ToScale(cashItem[barIndex, PriceType.High]));
                        yOpen = (int)pointsConverter.PriceToValue(series.RealConFormat.SecondaryPriceComponent.ToScale(cashItem[barIndex, PriceType.Open]));
                        yClose = (int)pointsConverter.PriceToValue(series.RealConFormat.SecondaryPriceComponent.ToScale(cashItem[barIndex, PriceType.Close]));
                        yLow = (int)pointsConverter.PriceToValue(series.RealConFormat.SecondaryPriceComponent.ToScale(cashItem[barIndex, PriceType.Low]));
                    }
                    break;
            }

            // center of bar
            int dx1 = x2 - screenX;
            // The centre candidate clamps the cursor's y between the high and low pixels. While
            // the cursor lies within the bar's range, only the horizontal move counts.
            int dy1 = Math.Max(Math.Min(screenY, yLow), yHigh) - screenY;
            int d1 = Math.Abs(dx1) + Math.Abs(dy1);

            // open
            int dx2 = Math.Min(Math.Max(screenX, x1), x3) - screenX;
            int dy2 = yOpen - screenY;
            int d2 = Math.Abs(dx2) + Math.Abs(dy2);

            // close
            int dx3 = dx2;
            int dy3 = yClose - screenY;
            int d3 = Math.Abs(dx3) + Math.Abs(dy3);

            // Ties favour the centre, then the open. Example: edges at 100, 105 and 110, cursor
            // (103, 50), high 40, low 60, open 45 and close 55 give d1 = 2, d2 = 5 and d3 = 5, so
            // the cursor moves by (2, 0).
            if ((d1 <= d2) && (d1 <= d3))
            {
                dx = dx1;
                dy = dy1;
            }
            else if ((d2 <= d1) && (d2 <= d3))
            {
                dx = dx2;
                dy = dy2;
            }
            else if ((d3 <= d1) && (d3 <= d2))
            {
                dx = dx3;
                dy = dy3;
            }
            else
            {
                dx = 0;
                dy = 0;
            }
        }
    }
}
