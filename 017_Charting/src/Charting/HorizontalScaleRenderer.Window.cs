namespace Charting
{
    public partial class HorizontalScaleRenderer
    {
        /// <summary>The window whose time axis the scale shows and zooms (drag and wheel); null: none is zoomed.</summary>
        public ChartWindow TargetWindow { get; set; }
    }
}
