using System;
using Charting;

namespace ChartElements
{
    /// <summary>
    /// An analysis element of the chart panel: a renderer in the chart's main area with a title, an order among the
    /// panel's elements (Priority) and a selected time range; the range's listeners get its two ends as DateTime
    /// binary values carried as doubles (what the side panels' SetTimeRange / RequestDataRangeFromTicks take).
    /// </summary>
    public class AnalysisElementBase : ChartIndicatorBase, IAnalysisChart
    {
        private Action<double, double> rangeChanged;

        public int Priority { get; set; }

        public string Title { get; set; }

        /// <summary>The title under the analysis interface's name.</summary>
        public string Caption { get { return Title; } set { Title = value; } }

        public AnalysisRange Range { get; } = new AnalysisRange();

        public void SubscribeRangeChanged(Action<double, double> handler)
        {
            rangeChanged += handler;
        }

        public void RemoveRangeChangedHandler(Action<double, double> handler)
        {
            rangeChanged -= handler;
        }

        public DateTime GetRangeStart() => Range.Start;

        public DateTime GetRangeEnd() => Range.End;

        /// <summary>Sets the range and tells the listeners when it is valid.</summary>
        protected void SetRange(DateTime start, DateTime end)
        {
            Range.Start = start;
            Range.End = end;
            if (Range.IsValid)
            {
                rangeChanged?.Invoke(start.ToBinary(), end.ToBinary());
            }
        }

        public override void Dispose()
        {
            rangeChanged = null;
            base.Dispose();
        }
    }
}
