namespace Charting
{
    /// <summary>
    /// Screen pixels to a window's units: x to the data position (time or bar), y to the value.
    /// </summary>
    public class ScaleConverter
    {
        private readonly ChartWindow window;

        public ScaleConverter(ChartWindow window)
        {
            this.window = window;
        }

        public double RelationshipPixelsUnitsX(int x)
        {
            ICoordinateMapper converter = window.Converter;
            return converter == null ? 0 : (double)converter.PixelToTime(x);
        }

        public double RelationshipPixelsUnitsY(int y)
        {
            ICoordinateMapper converter = window.Converter;
            return converter == null ? 0 : converter.PriceToPixel(y);
        }
    }
}
