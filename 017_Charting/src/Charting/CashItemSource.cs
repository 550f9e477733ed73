namespace Charting
{
    /// <summary>
    /// Where the chart's bars come from: its own load (as a new chart starts: the field's default), a bar store handed
    /// in from outside, or a strategy's bars.
    /// </summary>
    public enum CashItemSource
    {
        Own = 0,
        Strategy = 1,
        External = 2,
    }
}
