/*
 * Declares ILevelSeries, with Count, Length and GetValue by index and level.
 */
namespace Charting
{
    public interface ILevelSeries
    {
        int Count { get; }

        int Length { get; }

        double GetValue(int index, int level);
    }
}
