using com.TalnoNor.Trading.cash;

namespace Charting
{
    public static class ValueConverterCashNames
    {
        /// <summary>A bar's price as the value the window maps (the converter's ToScale).</summary>
        public static double GetConvertedCashValue(this ValueConverter converter, double price)
        {
            return converter.ToScale(price);
        }
    }
}
