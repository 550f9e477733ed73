using Charting4;

namespace Builder
{
    /// <summary>
    /// The shown names of the chart periods (1 M, 1 H, 1 D ...) for the backtest settings' instrument lines and period
    /// choices: the program's chart period list (ChartPeriods.DefaultPeriods) and its display names.
    /// </summary>
    internal static class TimeFrameHelper
    {
        public static string PeriodToString(int period)
        {
            return ChartPeriods.DefaultPeriods.GetPeriodDisplayName(period);
        }

        public static string[] GetPeriodStrings()
        {
            return ChartPeriods.DefaultPeriods.DisplayNames;
        }
    }
}
