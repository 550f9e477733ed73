namespace Charting
{
    /// <summary>The history depth the chart panel sets for a period when its date button changes the history's end.</summary>
    public static class WatchListUtils
    {
    }
}
