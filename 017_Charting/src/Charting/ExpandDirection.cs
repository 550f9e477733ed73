/*
 * Defines the public enum ExpandDirection, with two members valued 0 and 1.
 */
namespace Charting
{
    public enum ExpandDirection
    {
        Value0 = 0,
        Value1 = 1,
    }
}
