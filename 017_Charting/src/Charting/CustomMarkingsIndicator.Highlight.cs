namespace Charting {
    public partial class CustomMarkingsIndicator {
        /// <summary>The highlight lines of the grid are drawn (follows HighlightWidth).</summary>
        protected internal bool scaleFormat;
    }
}
