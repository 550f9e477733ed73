/*
 * Defines the internal enum ViewMode, with two members valued 0 and 1.
 */
namespace Charting
{
    internal enum ViewMode
    {
        Value0 = 0,
        Value1 = 1,
    }
}
