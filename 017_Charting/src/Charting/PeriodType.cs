namespace Charting
{
    /// <summary>
    /// The period of a statistics or session renderer.
    /// </summary>
    public enum PeriodType
    {
        Day = 0,
        Week = 1,
        Month = 2,
        Year = 3,
        Intraday = 4,
    }
}
