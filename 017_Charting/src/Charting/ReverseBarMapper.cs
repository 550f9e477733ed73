/*
 * Converts between pixel x positions and PriceMatrix times for bars anchored to the plot's right
 * edge, where bar BarOffset lands at Right minus a shift. The shift, (VisibleBarsCount -
 * BarOffset) * BarWidth clamped at zero, moves the bars left when the offset is below the visible
 * count. All three conversions apply the same shift, so they invert one another.
 */
using System;
using System.Drawing;

namespace Charting
{
    public class ReverseBarMapper : SeriesPointsConverter
    {
        public ReverseBarMapper(ChartWindow ww, ILevelSeries series) : base(ww, series) { }

        public override decimal PixelToTime(double x)
        {
            Rectangle c = ChartState2.PlotRectangle;
            // Indices count back from the right edge, which sits at BarOffset unless bars are shifted left. E.g. offset 50,
            // width 10, x 25 px left of Right gives 47.5, halfway between bars 47 and 48.
            double s = (ChartState2.VisibleBarsCount - ChartState2.BarOffset) * ChartState2.BarWidth;
            if (s < 0) { s = 0; }
            // Rounding to 7 places makes exact bar positions compare equal to their index. Between
            // bars the time is linearly interpolated, and the last bar has no right neighbour, so
            // its own time is returned.
            double d = Math.Round(ChartState2.BarOffset - (c.Right - x - s) / ChartState2.BarWidth, 7);
            int e = (int)d;
            if (e < 0 || e >= PriceMatrix.Count)
            {
                return decimal.Zero;
            }
            if (d == e || e == PriceMatrix.Count - 1)
            {
                return (decimal)PriceMatrix.GetValue(e, 0);
            }
            double f = PriceMatrix.GetValue(e, 0);
            double h = PriceMatrix.GetValue(e + 1, 0);
            return (decimal)(f + (h - f) * (d - e));
        }

        public override double TimeToPixel(decimal dataX, RenderSettings settings = null)
        {
            Rectangle c = ChartState2.PlotRectangle;
            double d = FindFractionalIndex((double)dataX);
            if (d == -1) { return 0; }
            double e = (ChartState2.VisibleBarsCount - ChartState2.BarOffset) * ChartState2.BarWidth;
            if (e < 0) { e = 0; }
            return c.Right - (ChartState2.BarOffset - d) * ChartState2.BarWidth - e;
        }

        public override double BarIndexToPixel(int barIndex)
        {
            Rectangle c = ChartState2.PlotRectangle;
            if (barIndex == -1) { return 0; }
            double d = (ChartState2.VisibleBarsCount - ChartState2.BarOffset) * ChartState2.BarWidth;
            if (d < 0) { d = 0; }
            return c.Right - (ChartState2.BarOffset - barIndex) * ChartState2.BarWidth - d;
        }

        /// <summary>
        /// Returns the fractional index itself, so a time between two bars gives a value between
        /// their indices, and a -1 result, which the pixel methods map to 0, is passed through
        /// unchanged.
        /// </summary>
        public override double TimeToBar(decimal timeX)
        {
            return FindFractionalIndex((double)timeX);
        }
    }
}
