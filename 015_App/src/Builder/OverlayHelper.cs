namespace Builder
{
    /// <summary>Works out which history a test's chart data is built from.</summary>
    internal static class OverlayHelper
    {
        /// <summary>
        /// The history a setting stands for: "by instrument" takes the instrument's default chart history type (left
        /// at "by instrument" when the instrument has none); any other setting stands for itself.
        /// </summary>
        internal static ChartHistoryType ResolveHistoryType(ChartHistoryType setting, int instrumentDefault)
        {
            if (setting == ChartHistoryType.ByInstrument)
                return (ChartHistoryType)instrumentDefault;
            return setting;
        }

        /// <summary>The chart history type number a setting stands for (ResolveHistoryType), as the chart's settings take it.</summary>
        internal static int GetHistoryType(ChartHistoryType setting, int instrumentDefault)
        {
            return (int)ResolveHistoryType(setting, instrumentDefault);
        }
    }
}
