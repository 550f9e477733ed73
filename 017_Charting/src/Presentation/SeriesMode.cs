/*
 * Defines the public enum SeriesMode, with four members valued 0 through 3.
 */
namespace Presentation
{
    public enum SeriesMode
    {
        Value0 = 0,
        Value1 = 1,
		Value2 = 2,
		Value3 = 3,
    }
}
