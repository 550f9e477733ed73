using System;

namespace ChartElements
{
    /// <summary>
    /// An analysis laid over the chart that selects a time range: its caption and the listeners of its range (the two
    /// ends as DateTime binary values carried as doubles).
    /// </summary>
    public interface IAnalysisChart
    {
        string Caption { get; set; }

        void RemoveRangeChangedHandler(Action<double, double> handler);
    }
}
