namespace Charting
{
    /// <summary>
    /// The chart's name of the period split (Charting3.PeriodHelper.ResolvePeriod): a period into
    /// its base period and the number of base bars in one bar.
    /// </summary>
    public static class PeriodHelperNames
    {
        extension(Charting3.PeriodHelper)
        {
        }
    }
}
