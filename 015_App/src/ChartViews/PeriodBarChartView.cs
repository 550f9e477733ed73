using System.Collections.Generic;
using ChartData;
using Charting;

namespace ChartViews
{
    /// <summary>The aggregate P/L bars of the performance charts (gross and net per hour, weekday or month).</summary>
    public class PeriodBarChartView : ChartViewBase
    {
        private readonly SeriesCollection source;

        public PeriodBarChartView(SeriesCollection source)
        {
            this.source = source;
        }

        protected override IList<Series> Series
        {
            get { return source.Series; }
        }

        protected override bool DrawBars
        {
            get { return true; }
        }
    }
}
