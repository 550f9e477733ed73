/*
 * Defines the public enum OrderSide, with two members valued 0 and 1.
 */
namespace Charting
{
    public enum OrderSide
    {
        Value0 = 0,
        Value1 = 1,
    }
}
