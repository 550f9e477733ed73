namespace Charting
{
    public partial class PriceScaleRenderer2
    {
        /// <summary>The kind of window the scale belongs to (hashed name; an overlay sets its own).</summary>
        public WindowType doe { get { return windowType; } set { windowType = value; } }

        /// <summary>The y of a price on this scale (its window's conversion).</summary>
        public double PriceToY(double price)
        {
            return Window.Converter.PriceToValue(price);
        }

        /// <summary>The price at a y of this scale (its window's conversion).</summary>
        public double YToPrice(double y)
        {
            return Window.Converter.PriceToPixel(y);
        }
    }
}
