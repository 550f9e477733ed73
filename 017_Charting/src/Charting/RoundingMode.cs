/*
 * Defines the internal enum RoundingMode, with two members valued 0 and 1.
 */
namespace Charting
{
    internal enum RoundingMode
    {
        Value0 = 0,
        Value1 = 1,
    }
}
