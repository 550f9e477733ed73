namespace Charting
{
    public partial class ChartActionProcessor
    {
        /// <summary>A side panel finished loading: the chart is drawn again with what it added.</summary>
        public void RequestRefresh()
        {
            this.chart?.RequestRedraw();
        }

        /// <summary>The panel's settings were applied: the chart's views are drawn anew with them.</summary>
        public void BringAdvancedChartViewsActive()
        {
            this.chart?.RequestRedraw();
        }
    }
}
