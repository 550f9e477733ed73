/*
 * Defines the public enum PairMode, with two members valued 0 and 1.
 */
namespace Charting
{
    public enum PairMode
    {
        Value0 = 0,
        Value1 = 1
    }
}
