using System.Collections.Generic;

namespace ChartTimeframes
{
    /// <summary>
    /// The time frames a chart offers, as the program's chart period codes (0 ticks, 1 to 525960
    /// minutes).
    /// </summary>
    internal static class TimeframeProvider
    {
        internal static IEnumerable<int> GetTimeframes()
        {
            return Charting.ChartPeriods.GetPeriodCodes();
        }
    }
}
