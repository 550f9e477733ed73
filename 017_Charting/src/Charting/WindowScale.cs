using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The coordinates of an x/y window: x and y values map linearly onto the plot over the x range
    /// the window shows and its value range.
    /// </summary>
    public class WindowScale : ICoordinateMapper
    {
        private readonly ZoomableChartWindow window;

        public WindowScale(ZoomableChartWindow window)
        {
            this.window = window;
        }

        public decimal PixelToTime(double x)
        {
            Rectangle plot = window.ClientRectangle;
            return plot.Width == 0 ? (decimal)window.gcMinFloatX : (decimal)(window.gcMinFloatX + (x - plot.X) * (window.gcMaxFloatX - window.gcMinFloatX) / plot.Width);
        }

        public double PriceToPixel(double y)
        {
            Rectangle plot = window.ClientRectangle;
            return plot.Height == 0 ? window.MinValue : window.MaxValue - (y - plot.Top) * (window.MaxValue - window.MinValue) / plot.Height;
        }

        public double TimeToPixel(decimal timeX, RenderSettings settings = null)
        {
            Rectangle plot = window.ClientRectangle;
            double range = window.gcMaxFloatX - window.gcMinFloatX;
            return range == 0 ? plot.X : plot.X + ((double)timeX - window.gcMinFloatX) * plot.Width / range;
        }

        public double PriceToValue(double priceY)
        {
            Rectangle plot = window.ClientRectangle;
            double range = window.MaxValue - window.MinValue;
            return range == 0 ? plot.Top : plot.Top + (window.MaxValue - priceY) * plot.Height / range;
        }

        public double PriceToPercent(double priceY, int bottom, int top)
        {
            return PriceToValue(priceY);
        }

        public double TimeToBar(decimal timeX)
        {
            return (double)timeX;
        }

        public double BarIndexToPixel(int barIndex)
        {
            return TimeToPixel(barIndex);
        }
    }
}
