namespace Charting
{
    /// <summary>
    /// The overlay's window reaches the overlay under these names: the chart that owns it, and
    /// whether its own (left) scale is shown.
    /// </summary>
    public partial class InstrumentChartController
    {
        /// <summary>The overlay's own price scale (its window's overlay scale).</summary>
        public PriceScaleRenderer2 PriceScale => Window?.LeftPriceScale;

        /// <summary>The overlay's plate in the main window's title area (its legend entry); null while it has none.</summary>
        public OverlayPlate LegendArea => chart?.MainWindow2?.TitleArea?.GetOverlayPlate(this, false);
        public System.Drawing.Color GetHiLowColor() { return drawing.linePen.Color; }
        public void SetHiLowColor(System.Drawing.Color color) { drawing.linePen.Color = color; }
    }
}
