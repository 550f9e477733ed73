/*
 * Defines the public enum ZoomLevel, with three members valued 0 through 2.
 */
namespace Charting
{
    public enum ZoomLevel
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
    }
}
