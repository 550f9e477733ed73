/*
 * Declares ICoordinateMapper, whose methods convert among pixels, decimal times, prices, values,
 * bar indices and percents within bottom and top bounds; TimeToPixel's settings argument defaults
 * to null.
 */
namespace Charting
{
    public interface ICoordinateMapper
    {
        decimal PixelToTime(double x);
        double PriceToPixel(double y);
        double TimeToPixel(decimal timeX, RenderSettings settings = null);
        double PriceToValue(double priceY);
        double PriceToPercent(double priceY, int bottom, int top);
        double TimeToBar(decimal timeX);

        double BarIndexToPixel(int barIndex);
    }
}
