using System.Collections.Generic;
using Charting;

namespace ChartViews
{
    /// <summary>
    /// The data of the instruments' trade-count chart: one named value (Charting.Series)
    /// a slice, and the instruments folded into its "Other" slice with their trade counts.
    /// </summary>
    public class InstrumentCountSource : SeriesCollection
    {
        public List<KeyValuePair<string, int>> OtherInstruments { get; set; } = new List<KeyValuePair<string, int>>();
    }
}
