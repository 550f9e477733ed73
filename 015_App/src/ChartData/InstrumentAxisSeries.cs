using System.Collections.Generic;

namespace ChartData
{
    /// <summary>The axis series of the per-instrument trades chart: x values and their labels.</summary>
    public class InstrumentAxisSeries : InstrumentDataPoint
    {
        private readonly List<string> labels = new List<string>();

        public List<string> Labels
        {
            get { return labels; }
        }

        public override void CopyDataFrom(Charting.Series other)
        {
            base.CopyDataFrom(other);
            InstrumentAxisSeries axis = other as InstrumentAxisSeries;
            if (axis != null && !ReferenceEquals(axis, this))
            {
                labels.Clear();
                labels.AddRange(axis.labels);
            }
        }
    }
}
