/*
 * Maps between screen pixels and a series' X values through bar positions. An X value becomes a
 * fractional point index by linear search, and that index becomes a pixel through the window's
 * FirstIndex and BarWidth. Prices use the window's scale and minimum, read through the ChartWindow
 * members added here.
 */
using System;
using System.Drawing;

namespace Charting
{
    /// <summary>
    /// Converts logical coordinates to physical coordinates.
    /// An X value is mapped to the fractional index of the series point it falls on.
    /// </summary>
    public partial class SeriesPointsConverter : ICoordinateMapper
    {
        /// <summary>
        /// Series whose column 0 holds the X values that FindFractionalIndex searches.
        /// </summary>
        protected ILevelSeries Plot;

        /// <summary>
        /// Walks consecutive point pairs. An exact match returns its index, and a value strictly
        /// between two X values returns the interpolated position: X values 100, 200 and 400 with
        /// value 300 give 1 + 100 / 200 = 1.5. Values outside the series give -1, as does any value
        /// other than the single X of a one-point series.
        /// </summary>
        protected double FindFractionalIndex(double value)
        {
            int count = Plot.Count;
            double closeX = 0;

            for (int i = 0; i < count - 1; i++)
            {
                // Reuses the previous pair's closing X, so each point is read once.
                double openX = (i > 0) ? closeX : Plot.GetValue(i, 0);
                if (value == openX)
                {
                    return i;
                }

                closeX = Plot.GetValue(i + 1, 0);

                if (value == closeX)
                {
                    return i + 1;
                }

                if ((openX < value) && (value < closeX))
                {
                    return i + (value - openX) / (closeX - openX);
                }
            }

            if ((Plot.Count == 1) && (value == Plot.GetValue(0, 0)))
                return 0;

            return -1;
        }

        /// <param name="series">Series whose X values are in ascending order</param>
        public SeriesPointsConverter(ChartWindow ww, ILevelSeries series)
        {
            Window = ww;
            this.Plot = series;
        }

        public decimal PixelToTime(double x) { return ScreenXToTimePoint(x); }

        public virtual decimal ScreenXToTimePoint(double x)
        {
            Rectangle plotBounds = Window.ClientRectangle;
            // Rounding to seven decimals turns floating noise such as 2.99999999 into 3, so an
            // exact bar takes the direct branch.
            double calculatedIndex = Math.Round((x - plotBounds.X) / Window.BarWidth - Window.FirstIndex, 7);
            int index = (int)calculatedIndex;

            // Positions outside the series give 0.
            if ((index < 0) || (index >= Plot.Count))
                return 0;

            // The last bar has no right neighbour, so its own X is returned. Otherwise, with
            // BarWidth 10, FirstIndex 0 and a left edge of 0, pixel 25 gives index 2.5, halfway
            // between the X values of points 2 and 3.
            if ((calculatedIndex == index) || (index == Plot.Count - 1))
                return (decimal)Plot.GetValue(index, 0);

            double a = Plot.GetValue(index, 0);
            double b = Plot.GetValue(index + 1, 0);
            return (decimal)(a + (b - a) * (calculatedIndex - index));
        }


        /// <summary>
        /// Turns a screen y into a price: the pixel distance from the top edge (when IsVerticalUp)
        /// or the bottom edge, divided by Scale2D, plus Min2D. A zero scale gives 0.
        /// </summary>
        public virtual double PriceToPixel(double y)
        {
            if (Window.Scale2D == 0)
                return 0;

            return ((Window.IsVerticalUp ?
                y - Window.ClientRectangle.Top :
                Window.ClientRectangle.Bottom - y)
                / Window.Scale2D + Window.Min2D);
        }

        public virtual double TimeToPixel(decimal timeX, RenderSettings settings = null)
        {
            Rectangle plotBounds = Window.ClientRectangle;
            // An X value that matches no point gives -1 here and maps to pixel 0.
            double x = FindFractionalIndex((double)timeX);

            if (x == -1)
            {
                return 0;
            }

            // Example: index 1.5, FirstIndex 0, BarWidth 10 and a left edge of 5 give 20.
            return (plotBounds.X + (x - Window.FirstIndex) * Window.BarWidth);
        }

        public virtual double PriceToValue(double priceY)
        {
            if (Window.IsVerticalUp)
                return (Window.ClientRectangle.Top + (priceY - Window.Min2D) * Window.Scale2D);

            return (Window.ClientRectangle.Bottom - (priceY - Window.Min2D) * Window.Scale2D);
        }

        /// <summary>
        /// Same mapping as PriceToValue, but measured against caller-supplied top and bottom pixels
        /// instead of the client rectangle.
        /// </summary>
        public double PriceToPercent(double priceY, int bottom, int top)
        {
            if (Window.IsVerticalUp)
                return (top + (priceY - Window.Min2D) * Window.Scale2D);

            return (bottom - (priceY - Window.Min2D) * Window.Scale2D);
        }

        public virtual double TimeToBar(decimal timeX)
        {
            return FindFractionalIndex((double)timeX);
        }

        public virtual double BarIndexToPixel(int barIndex)
        {
            Rectangle plotBounds = Window.ClientRectangle;

            // -1, the not-found index, maps to pixel 0.
            if (barIndex == -1)
            {
                return 0;
            }

            return (plotBounds.X + (barIndex - Window.FirstIndex) * Window.BarWidth);
        }

        #region Fields

        public ChartWindow Window { get; set; }

        #endregion
    }

    /// <summary>The window's price mapping under the names the series mapper uses.</summary>
    public partial class ChartWindow
    {
        /// <summary>Pixels per price unit and the price at the window's bottom edge.</summary>
        public double Scale2D => yScale;
        public double Min2D => minValue;
        /// <summary>Prices grow downward (the scale is inverted).</summary>
        public bool IsVerticalUp => inverted;
    }

    internal static class SeriesPointsConverterEnd
    {
        #region unused

        #endregion
    }
}
