namespace Charting
{
    /// <summary>
    /// Where the chart's bars come from: its own load, a bar store handed in from outside, or a strategy's bars.
    /// </summary>
    public enum CashItemSource
    {
        Strategy = 0,
        Own = 1,
        External = 2,
    }
}
