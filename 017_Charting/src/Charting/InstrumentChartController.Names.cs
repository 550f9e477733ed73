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

        /// <summary>The overlay's series renderer (the cross-hair formats the overlay's price with its series).</summary>
        public AdvancedChartRenderer SeriesItem => drawing;

        /// <summary>The overlay's plate in the main window's title area (its legend entry); null while it has none.</summary>
        public OverlayPlate LegendArea => chart?.MainWindow2?.TitleArea?.GetOverlayPlate(this, false);

        /// <summary>
        /// The overlay settings dialog's names: the overlay's look is its series renderer's (bodies,
        /// borders, wicks, doji, histogram, the solid price colour), the high-low colour is the
        /// renderer's line pen (its "barsHiLowColor" setting), the price marker is ShowMarker, a
        /// separate scale is the active overlay's own scale (saved as "SeparateScale"), the drawing
        /// type and the instrument.
        /// </summary>
        public AdvancedChartRenderer Appearance => drawing;
        public com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType GetDrawingType() { return DrawingType; }
        public void SetDrawingType(com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType type) { DrawingType = type; }
        public System.Drawing.Color GetHiLowColor() { return drawing.linePen.Color; }
        public void SetHiLowColor(System.Drawing.Color color) { drawing.linePen.Color = color; }
        public bool ShowPriceMarker { get { return ShowMarker; } set { ShowMarker = value; } }
        public bool GetSeparateScale() { return IsActive; }
        public void SetSeparateScale(bool separate) { IsActive = separate; }
        public void SetOverlayItem(LorbeVik.Cache.Instruments.InstrumentDescription description) { Instrument = description; }

        /// <summary>The overlay's instrument under the chart panel's name (the panel points it at the refreshed cache instrument).</summary>
        public Trading.Orders.IInstrument IndicatorOrDrawing
        {
            get { return InstrumentItem; }
            set { InstrumentItem = value; }
        }
    }
}
