using System.Collections.Generic;

namespace ChartData
{
    /// <summary>
    /// The axis series of a performance chart view: the x values (Values) and a text for each
    /// (the axis labels, the tooltip times or the trade messages of the points).
    /// </summary>
    public class AxisSeries : Charting.Series
    {
        private readonly List<string> labels = new List<string>();

        public List<string> Labels
        {
            get { return labels; }
        }

        public override void CopyDataFrom(Charting.Series other)
        {
            base.CopyDataFrom(other);
            AxisSeries axis = other as AxisSeries;
            if (axis != null && !ReferenceEquals(axis, this))
            {
                labels.Clear();
                labels.AddRange(axis.labels);
            }
        }
    }
}
