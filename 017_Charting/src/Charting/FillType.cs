/*
 * Defines the public enum FillType, with two members valued 0 and 1.
 */
namespace Charting
{
    public enum FillType
    {
        Value0 = 0,
        Value1 = 1,
    }
}
