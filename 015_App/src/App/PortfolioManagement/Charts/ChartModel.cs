using System.Collections.Generic;
using ChartData;

namespace App.PortfolioManagement.Charts
{
    /// <summary>
    /// The data a doughnut chart draws: its slices, one named value each (the owner replaces them and then
    /// tells the chart, DoughnutChart.ModelChanged).
    /// </summary>
    public class ChartModel
    {
        private readonly List<ChartDataPoint> series = new List<ChartDataPoint>();

        public List<ChartDataPoint> GetSeries()
        {
            return series;
        }
    }
}
