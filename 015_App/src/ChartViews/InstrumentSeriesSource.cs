using System.Collections.Generic;
using ChartData;

namespace ChartViews
{
    /// <summary>The data of the per-instrument trades chart: its axis series first, then the value series.</summary>
    public class InstrumentSeriesSource
    {
        private readonly List<InstrumentDataPoint> series = new List<InstrumentDataPoint>();

        public List<InstrumentDataPoint> GetSeries()
        {
            return series;
        }
    }
}
