/*
 * Defines the public enum ResizeEdge, with three members valued 0 through 2.
 */
namespace Charting
{
    public enum ResizeEdge
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
    }
}
