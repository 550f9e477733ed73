using System;

namespace Charting
{
    /// <summary>
    /// The chart's parts convert between screen and data coordinates under many names; each one
    /// here is one of the conversions of ICoordinateMapper: value to y (PriceToValue), y to value
    /// (PriceToPixel), time to x (TimeToPixel), x to time (PixelToTime), time to bar index
    /// (TimeToBar) and bar index to x (BarIndexToPixel).
    /// </summary>
    public static class CoordinateMapperNames
    {
        #region value to y

        public static double ValueToY(this ICoordinateMapper m, double value) { return m.PriceToValue(value); }
        public static double ValueToPixel(this ICoordinateMapper m, double value) { return m.PriceToValue(value); }
        public static double ValueToScreen(this ICoordinateMapper m, double value) { return m.PriceToValue(value); }
        public static double ToScreenY(this ICoordinateMapper m, double value) { return m.PriceToValue(value); }
        public static double GetScreenY(this ICoordinateMapper m, double value) { return m.PriceToValue(value); }
        public static double GetPixelY(this ICoordinateMapper m, double value) { return m.PriceToValue(value); }
        public static double GetY(this ICoordinateMapper m, double value) { return m.PriceToValue(value); }
        public static double CalcY(this ICoordinateMapper m, double value) { return m.PriceToValue(value); }
        public static double DataToScreenY(this ICoordinateMapper m, double value) { return m.PriceToValue(value); }
        public static double PixelFromData(this ICoordinateMapper m, double value) { return m.PriceToValue(value); }
        public static double ToScreen(this ICoordinateMapper m, double value) { return m.PriceToValue(value); }
        public static double ToPixelY(this ICoordinateMapper m, double value) { return m.PriceToValue(value); }
        public static double ConvertYValueToScreenCoordinate(this ICoordinateMapper m, double value) { return m.PriceToValue(value); }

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

        #region y to value

        public static double ScreenToValue(this ICoordinateMapper m, double y) { return m.PriceToPixel(y); }
        public static double YToValue(this ICoordinateMapper m, double y) { return m.PriceToPixel(y); }
        public static double ScreenToWorldY(this ICoordinateMapper m, double y) { return m.PriceToPixel(y); }
        public static double CalcValueY(this ICoordinateMapper m, double y) { return m.PriceToPixel(y); }
        public static double getScreenY(this ICoordinateMapper m, double y) { return m.PriceToPixel(y); }
        public static double UnConvert(this ICoordinateMapper m, double y) { return m.PriceToPixel(y); }

        #endregion

        #region time to x

        public static double GetScreenX(this ICoordinateMapper m, decimal time, RenderSettings settings = null) { return m.TimeToPixel(time, settings); }
        public static double ValueToX(this ICoordinateMapper m, decimal time, RenderSettings settings = null) { return m.TimeToPixel(time, settings); }
        public static double GetX(this ICoordinateMapper m, decimal time, RenderSettings settings = null) { return m.TimeToPixel(time, settings); }
        public static double CalcX(this ICoordinateMapper m, decimal time, RenderSettings settings = null) { return m.TimeToPixel(time, settings); }
        public static double DataToScreenX(this ICoordinateMapper m, decimal time, RenderSettings settings = null) { return m.TimeToPixel(time, settings); }
        public static double GetCoordinate(this ICoordinateMapper m, decimal time, RenderSettings settings = null) { return m.TimeToPixel(time, settings); }
        public static double ConvertXValueToScreenCoordinate(this ICoordinateMapper m, decimal time, RenderSettings settings = null) { return m.TimeToPixel(time, settings); }
        public static double XPositionToPixels(this ICoordinateMapper m, decimal time, RenderSettings settings = null) { return m.TimeToPixel(time, settings); }

        #endregion

        #region x to time

        /// <summary>The time (ticks) at a pixel x; negative outside the time scale.</summary>
        public static decimal GetCursorTick(this ICoordinateMapper m, double x) { return m.PixelToTime(x); }
        public static decimal XToValue(this ICoordinateMapper m, double x) { return m.PixelToTime(x); }
        public static decimal getScreenX(this ICoordinateMapper m, double x) { return m.PixelToTime(x); }
        public static decimal ScreenToWorldX(this ICoordinateMapper m, double x) { return m.PixelToTime(x); }
        public static decimal CalcValueX(this ICoordinateMapper m, double x) { return m.PixelToTime(x); }
        public static decimal ConvertScreenXCoordinateToValue(this ICoordinateMapper m, double x) { return m.PixelToTime(x); }

        #endregion

        #region bar index

        public static double DataFromPixel(this ICoordinateMapper m, decimal time) { return m.TimeToBar(time); }
        public static double ValueToIndex(this ICoordinateMapper m, decimal time) { return m.TimeToBar(time); }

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
