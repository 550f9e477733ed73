namespace Charting
{
    public partial class PriceScaleRenderer2
    {
        /// <summary>The y of a price on this scale (its window's conversion).</summary>
        public double PriceToY(double price)
        {
            return Window.Converter.PriceToY(price);
        }

        /// <summary>The price at a y of this scale (its window's conversion).</summary>
        public double YToPrice(double y)
        {
            return Window.Converter.YToPrice(y);
        }
    }
}
