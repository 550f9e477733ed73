namespace Charting
{
    /// <summary>
    /// The period of a statistics or session renderer, and the boundary a bar opens (BarInfo
    /// .Separator: none within the day, or the first bar of a day, week, month, year), ordered
    /// from the finest to the coarsest so that a coarser boundary compares greater.
    /// </summary>
    public enum PeriodType
    {
        Intraday = 0,
        Day = 1,
        Week = 2,
        Month = 3,
        Year = 4,
    }
}
