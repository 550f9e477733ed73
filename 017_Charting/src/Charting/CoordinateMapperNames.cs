using System;

namespace Charting
{
    /// <summary>
    /// Conversions the chart's parts make from those of ICoordinateMapper: a clamped value to y and
    /// a fractional bar position to x and back.
    /// </summary>
    public static class CoordinateMapperNames
    {
        #region value to y

        /// <summary>
        /// The y of a value, kept between the given bottom and top pixels.
        /// </summary>
        public static double PriceToYClamped(this ICoordinateMapper m, double value, int maxY, int minY)
        {
            double y = m.PriceToValue(value);
            if (y > maxY) return maxY;
            if (y < minY) return minY;
            return y;
        }

        #endregion

        #region bar index

        /// <summary>
        /// A fractional bar position to x: between the x of the bar before and the bar after, in
        /// proportion (the settings argument is the time conversion's, unused for bar positions).
        /// </summary>
        public static double barToPixel(this ICoordinateMapper m, decimal position, RenderSettings settings)
        {
            int bar = (int)Math.Floor(position);
            double x = m.BarIndexToPixel(bar);
            decimal fraction = position - bar;
            if (fraction == 0m)
                return x;
            return x + (m.BarIndexToPixel(bar + 1) - x) * (double)fraction;
        }

        /// <summary>
        /// The bar index under an x: the time there mapped to its bar.
        /// </summary>
        public static double pixelToBar(this ICoordinateMapper m, double x) { return m.TimeToBar(m.PixelToTime(x)); }

        #endregion
    }
}
