/*
 * Defines the public enum ToolbarItem, with ten members valued 0 through 9, in declaration order.
 */
namespace Charting
{
    public enum ToolbarItem
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
        Value4 = 4,
        Value5 = 5,
        Value6 = 6,
        Value7 = 7,
        Value8 = 8,
        Value9 = 9,
    }
}
