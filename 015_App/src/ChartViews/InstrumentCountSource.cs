using System.Collections.Generic;

namespace ChartViews
{
    /// <summary>
    /// The data of the instruments' trade-count chart: one named value (ChartData.ChartDataPoint)
    /// a slice, and the instruments folded into its "Other" slice with their trade counts.
    /// </summary>
    public class InstrumentCountSource : SeriesSource
    {
        public List<KeyValuePair<string, int>> OtherInstruments { get; set; } = new List<KeyValuePair<string, int>>();
    }
}
