namespace Charting
{
    public partial class AdvancedChartControl
    {
        /// <summary>How far the user may work on the chart (the strategy runner makes it read-only while a run streams onto it).</summary>
        public ChartAccessMode AccessMode { get; set; }
    }
}
