/*
 * Defines the internal enum TooltipMode, with two members valued 0 and 1.
 */
namespace Charting
{
    internal enum TooltipMode
    {
        Value0 = 0,
        Value1 = 1
}
}
