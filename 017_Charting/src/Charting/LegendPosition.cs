/*
 * Defines the public enum LegendPosition, with two members valued 0 and 1.
 */
namespace Charting
{

    public enum LegendPosition
    {
        Value0 = 0,
        Value1 = 1
    }
}
