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
        private readonly List<global::Charting.Series> series = new List<global::Charting.Series>();

        public List<global::Charting.Series> GetSeries()
        {
            return series;
        }
    }
}
