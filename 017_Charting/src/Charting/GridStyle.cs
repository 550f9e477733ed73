/*
 * Defines the public enum GridStyle, with five members valued 0 through 4.
 */
namespace Charting
{
    public enum GridStyle
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
        Value4 = 4,
    }
}
