namespace Positions
{
    /// <summary>
    /// The chart's time-and-sales settings (Charting.TimeAndSalesGroup) under the hashed names the panel's
    /// LoadInstrumentForSettings reads: the range mode, its date-range value and the marked date range.
    /// </summary>
    public static class TimeSalesChartSettingsNames
    {
        extension(global::Charting.TimeAndSalesGroup settings)
        {
            /// <summary>How the time and sales follows the chart (the group's mode).</summary>
            public global::Charting.TimeAndSalesMode __n45c5851b047162d0a9026e41 => settings.mode;

            /// <summary>The date range marked on the chart (the group's date range sticks).</summary>
            public global::Charting.DateRangeSettings __n5af187980a312557eb51b059 => settings.dateRange;
        }

        extension(global::Charting.TimeAndSalesMode)
        {
            /// <summary>The mode whose marked range the trades are loaded for (PriceRange: the group shows its range sticks in it).</summary>
            public static global::Charting.TimeAndSalesMode DateRange => global::Charting.TimeAndSalesMode.PriceRange;
        }

        extension(global::Charting.DateRangeSettings range)
        {
            /// <summary>The marked range (from &lt;= to) when both sticks are set (TryGetRange).</summary>
            public bool __nb30ec24d30b535f9576205fa(out double from, out double to) => range.TryGetRange(out from, out to);
        }
    }
}
