namespace Positions
{
    /// <summary>
    /// The chart's time-and-sales settings the panel loads its history for (LoadInstrumentForSettings): the
    /// range mode and the date range marked on the chart. (017 Charting.TimeAndSalesGroup holds the same two
    /// - its mode and dateRange - but does not compile: its TimeAndSalesMode is declared nowhere.)
    /// </summary>
    public class __na862ef9919f5b4e090fc93be
    {
        /// <summary>How the time and sales follows the chart: one series, or the trades of the marked date range.</summary>
        public __n1aee3bbaf8a7a907dee17e66 __n45c5851b047162d0a9026e41 { get; set; }

        /// <summary>The date range marked on the chart (its two sticks).</summary>
        public global::Charting.DateRangeSettings __n5af187980a312557eb51b059 { get; set; } = new global::Charting.DateRangeSettings();
    }

    /// <summary>The time and sales' range mode in the chart's settings.</summary>
    public enum __n1aee3bbaf8a7a907dee17e66
    {
        Single,
        DateRange
    }

    public static class DateRangeSettingsNames
    {
        extension(global::Charting.DateRangeSettings range)
        {
            /// <summary>The marked range (from &lt;= to) when both sticks are set (TryGetRange).</summary>
            public bool __nb30ec24d30b535f9576205fa(out double from, out double to) => range.TryGetRange(out from, out to);
        }
    }
}
