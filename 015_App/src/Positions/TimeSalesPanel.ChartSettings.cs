namespace Positions
{
    /// <summary>
    /// The chart's time-and-sales settings (Charting.TimeAndSalesGroup) under the hashed names the panel's
    /// LoadInstrumentForSettings reads: the range mode, its date-range value and the marked date range.
    /// </summary>
    public static class TimeSalesChartSettingsNames
    {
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
