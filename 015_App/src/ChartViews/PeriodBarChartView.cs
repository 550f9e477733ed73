using System.Collections.Generic;
using ChartData;

namespace ChartViews
{
    /// <summary>The aggregate P/L bars of the performance charts (gross and net per hour, weekday or month).</summary>
    public class PeriodBarChartView : ChartViewBase
    {
        private readonly SeriesSource source;

        public PeriodBarChartView(SeriesSource source)
        {
            this.source = source;
        }

        protected override IList<ChartDataPoint> Series
        {
            get { return source.GetSeries(); }
        }

        protected override bool DrawBars
        {
            get { return true; }
        }
    }
}
