using System.Collections.Generic;

namespace Charting
{
    /// <summary>The series a chart draws (the axis series first, then the value series).</summary>
    public interface ISeriesHolder
    {
        List<Series> GetSeries();

        string GetName(int index);
    }
}
