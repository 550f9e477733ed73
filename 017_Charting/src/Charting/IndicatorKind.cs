namespace Charting
{
    /// <summary>
    /// The period of a seasonality or session comparison.
    /// </summary>
    public enum IndicatorKind
    {
        Day = 0,
        Week = 1,
        Month = 2,
        Year = 3,
    }
}
