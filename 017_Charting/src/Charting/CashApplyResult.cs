namespace Charting
{
    /// <summary>
    /// The result of giving the chart new bars.
    /// </summary>
    public enum CashApplyResult
    {
        Normal = 0,
    }
}
