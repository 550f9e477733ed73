/*
 * Defines the public enum BarStyle, with four members valued 0 through 3.
 */
namespace Charting
{
    public enum BarStyle
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3
    }
}
