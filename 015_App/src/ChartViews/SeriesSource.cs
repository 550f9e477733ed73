using System.Collections.Generic;
using ChartData;

namespace ChartViews
{
    /// <summary>
    /// The data of a performance chart view: the list of series the control fills (the axis series
    /// first, then the value series) and the view draws.
    /// </summary>
    public class SeriesSource : ISeriesHolder, IChartDataSource
    {
        private readonly List<ChartDataPoint> series = new List<ChartDataPoint>();

        public List<ChartDataPoint> GetSeries()
        {
            return series;
        }

        public string GetName(int index)
        {
            return index >= 0 && index < series.Count ? series[index].Name : null;
        }

        public int Count
        {
            get { return series.Count > 0 ? series[0].GetXValues().Count : 0; }
        }

        public int Length
        {
            get { return series.Count; }
        }
    }
}
