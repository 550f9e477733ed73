/*
 * Defines the public enum DrawingStage, with six members valued 0 through 5.
 */
namespace Charting
{
    public enum DrawingStage
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
        Value4 = 4,
        Value5 = 5,
    }
}
