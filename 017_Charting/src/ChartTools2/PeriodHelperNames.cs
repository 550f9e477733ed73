namespace ChartTools2
{
    /// <summary>
    /// The position drawing checks a chart period under the name GetPeriodRange: the period split
    /// into its base period (0 for a tick period) and the number of base bars in one bar
    /// (Charting3.PeriodHelper.ResolvePeriod with the default periods).
    /// </summary>
    public static class PeriodHelperNames
    {
        extension(Charting3.PeriodHelper)
        {
            public static bool GetPeriodRange(int period, ref int basePeriod, ref int barsCount)
            {
                return Charting3.PeriodHelper.ResolvePeriod(period, ref basePeriod, ref barsCount, null);
            }
        }
    }
}
