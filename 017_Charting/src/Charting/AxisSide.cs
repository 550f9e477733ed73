/*
 * Defines the public enum AxisSide, with two members valued 0 and 1.
 */
namespace Charting
{
    public enum AxisSide
    {
        Value0 = 0,
        Value1 = 1
    }
}
