/*
 * Maps between screen pixels and chart values for one ChartWindow and its series. Bars are laid
 * out right to left from the client rectangle's right edge, each BarWidth pixels wide, with
 * LastBar in the rightmost slot; times pass through the series' TimeToIndex and IndexToTime.
 * Prices use YScale pixels per price unit above MinPrice, measured up from Bottom or, in an
 * inverted window, down from Top. IdentityCoordinateConverter returns its inputs unchanged
 * (TimeToBar gives 0), for callers that already work in raw values.
 */
namespace Charting
{
    public partial class CoordinateConverter : ICoordinateMapper
    {
        public CoordinateConverter(ChartWindow ww, ChartSeries2 series)
        {
            window = ww;
            this.series = series;
        }

        public decimal PixelToTime(double x)
        {
            if (series == null)
                return decimal.Zero;

            var rectangle = window.ClientRectangle;
            // The result is a fractional bar index. Example: X 0, Width 500, BarWidth 10, LastBar
            // 99, x 495 gives 99 - 5/10 + 1 = 99.5, so a point inside a bar's slot maps between
            // indices.
            double lastBarX = window.LastBar - (rectangle.X + rectangle.Width - x) / window.BarWidth + 1;
            return series.IndexToTime(lastBarX);
        }

        public double PriceToPixel(double y)
        {
            // Guards the division below; a window with no price range yet reads every y as 0.
            if (window.YScale == 0)
                return 0;
            // Turns a y pixel into a price. Example: Bottom 400, YScale 2, MinPrice 100, y 300
            // gives (400 - 300) / 2 + 100 = 150; in an inverted window the distance is measured
            // from Top instead.
            return (window.IsInverted ? y - window.ClientRectangle.Top : window.ClientRectangle.Bottom - y) / window.YScale + window.MinPrice;
        }

        public double TimeToPixel(decimal timeX, RenderSettings settings = null)
        {
            if (series == null)
                return 0;

            var barIndex = series.TimeToIndex(timeX, settings);
            var rectangle = window.ClientRectangle;
            // Gives the left edge of the bar's slot. Example: X 0, Width 500, BarWidth 10, LastBar
            // 99, index 99 gives 500 - 1 * 10 = 490.
            return rectangle.X + rectangle.Width - (window.LastBar - barIndex + 1) * window.BarWidth;
        }

        /// <summary>
        /// Inverse of PriceToPixel: price to y pixel. Example: Bottom 400, MinPrice 100, scale 2,
        /// price 150 gives 300. A window without a range yet (scale 0, such as a new indicator pane
        /// in its first frame) puts every price on its bottom edge, inside the window.
        /// </summary>
        public double PriceToValue(double priceY)
        {
            return window.IsInverted
                  ? window.ClientRectangle.Top + (priceY - window.MinPrice) * window.YScale
                  : window.ClientRectangle.Bottom - (priceY - window.MinPrice) * window.YScale;
        }

        public double PriceToPercent(double priceY, int bottom, int top)
        {
            if (window.YScale == 0)
                return 0;

            // Same mapping as PriceToValue, but against the bottom and top passed in instead of
            // the client rectangle, and 0 when the scale is zero.
            return window.IsInverted
                   ? top + (priceY - window.MinPrice) * window.YScale
                   : bottom - (priceY - window.MinPrice) * window.YScale;
        }

        public double TimeToBar(decimal timeX)
        {
            // Passes no RenderSettings, unlike TimeToPixel, which forwards its own.
            return series.TimeToIndex(timeX, null);
        }

        public double BarIndexToPixel(int barIndex)
        {
            var rectangle = window.ClientRectangle;
            return rectangle.X + rectangle.Width - (window.LastBar - barIndex + 1) * window.BarWidth;
        }

        #region Fields

        protected internal ChartWindow window;
        protected internal ChartSeries2 series;

        #endregion
    }

    public class IdentityCoordinateConverter : ICoordinateMapper
    {
        public decimal PixelToTime(double x)
        {
            return (decimal)x;
        }

        public double PriceToPixel(double y)
        {
            return y;
        }

        public double TimeToPixel(decimal timeX, RenderSettings settings = null)
        {
            return (double)timeX;
        }

        public double PriceToValue(double priceY)
        {
            return priceY;
        }

        public double PriceToPercent(double priceY, int bottom, int top)
        {
            return priceY;
        }

        public double TimeToBar(decimal timeX)
        {
            return 0;
        }

        public double BarIndexToPixel(int barIndex)
        {
            return barIndex;
        }
    }
}
