using System.Collections.Generic;

namespace OptimizerChartData
{
    /// <summary>The points the optimizer's results chart draws, in X order; empty when there are no results.</summary>
    public class ChartDataSet
    {
        private List<ChartPoint> points = new List<ChartPoint>();

        public List<ChartPoint> Points
        {
            get { return points; }
            set { points = value ?? new List<ChartPoint>(); }
        }
    }
}
