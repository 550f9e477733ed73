/*
 * Defines the public enum TrendDirection, with two members valued 0 and 1.
 */
namespace Charting
{
    public enum TrendDirection
    {
        Value0 = 0,
        Value1 = 1,
    }
}
