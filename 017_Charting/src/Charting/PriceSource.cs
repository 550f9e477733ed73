/*
 * Defines the public enum PriceSource, with three members valued 0 through 2.
 */
namespace Charting
{
    public enum PriceSource
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
    }
}
