namespace Charting
{
    /// <summary>
    /// The overlay's window reaches the overlay under these names: the chart that owns it, and
    /// whether its own (left) scale is shown.
    /// </summary>
    public partial class InstrumentChartController
    {
        public AdvancedChartControl Owner => chart;

        /// <summary>The overlay's scale shows while the overlay is active (the chart shows it for the selected overlay).</summary>
        public bool ShowLeftScale => IsActive;

        /// <summary>The overlay's own price scale (its window's overlay scale).</summary>
        public PriceScaleRenderer2 PriceScale => Window?.OverlayPriceScale;
    }
}
