using System.Drawing;

namespace Charting
{
    /// <summary>The increment scale's conversion: a price as its difference from the converter's Reference (the base price).</summary>
    public static class ValueConverterNames
    {
        public static double ToIncrement(this ValueConverter converter, double price)
        {
            return price - converter.Reference;
        }
    }
}
