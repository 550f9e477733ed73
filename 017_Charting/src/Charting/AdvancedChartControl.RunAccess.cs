namespace Charting
{
    public partial class AdvancedChartControl
    {
        /// <summary>How far the user may work on the chart (the strategy runner makes it read-only while a run streams onto it).</summary>
        public __n769bd89d87ef98146d31cb91.__n5cc6112f3f124048d05d569a __n10ef7b41cdffb62dad588fc6 { get; set; }
    }
}
