/*
 * Maps pixel x positions to the times in column 0 of PriceMatrix and back, for bars laid out left
 * to right from the plot's left edge, with each bar centred half a bar width in; PixelToTime
 * interpolates between neighbouring bars.
 */
using System;
using System.Drawing;

namespace Charting
{
    public class ForwardBarMapper : SeriesPointsConverter
    {
        public ForwardBarMapper(ChartWindow ww, ILevelSeries series) : base(ww, series) { }

        public override decimal PixelToTime(double x)
        {
            Rectangle c = ChartState2.PlotRectangle;
            // Rounding to 7 places lets a bar centre give an exact index: with X 0, width 10,
            // offset 0 and x 25, d is 2.0, so bar 2's time is returned without interpolation.
            double d = Math.Round((x - c.X) / ChartState2.BarWidth + ChartState2.BarOffset - 0.5, 7);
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

        public override double TimeToPixel(decimal timeX, RenderSettings settings = null)
        {
            Rectangle c = ChartState2.PlotRectangle;
            double d = FindFractionalIndex((double)timeX);
            if (d == -1) { return 0; }
            return c.X + (d - ChartState2.BarOffset + 0.5) * ChartState2.BarWidth;
        }

        public override double BarIndexToPixel(int barIndex)
        {
            Rectangle c = ChartState2.PlotRectangle;
            if (barIndex == -1) { return 0; }
            return c.X + (barIndex - ChartState2.BarOffset + 0.5) * ChartState2.BarWidth;
        }
    }
}
