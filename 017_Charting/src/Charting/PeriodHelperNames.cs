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
            public static bool Decompose(int period, ref int basePeriod, ref int barsCount, Charting4.ChartPeriods supportedPeriods)
            {
                return Charting3.PeriodHelper.ResolvePeriod(period, ref basePeriod, ref barsCount, supportedPeriods);
            }
        }
    }
}
