using System.Collections.Generic;
using ChartData;

namespace ChartViews
{
    /// <summary>The series a performance chart view draws, and the name of each.</summary>
    public interface ISeriesHolder
    {
        List<ChartDataPoint> GetSeries();

        string GetName(int index);
    }
}
