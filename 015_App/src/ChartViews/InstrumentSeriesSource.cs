using System.Collections.Generic;
using ChartData;

namespace ChartViews
{
    /// <summary>The data of the per-instrument trades chart: its axis series first, then the value series.</summary>
    public class InstrumentSeriesSource : IChartDataSource
    {
        private readonly List<InstrumentDataPoint> series = new List<InstrumentDataPoint>();

        public List<InstrumentDataPoint> GetSeries()
        {
            return series;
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
