namespace Charting
{
    /// <summary>
    /// The widths of the chart's price scales for one paint: all windows use the widest label, so
    /// their scales line up.
    /// </summary>
    public class LayoutInfo
    {
        /// <summary>
        /// Width of the right price scale.
        /// </summary>
        public int PriceScaleWidth;

        /// <summary>
        /// Width of the left price scale.
        /// </summary>
        public int LeftAxisWidth;

        /// <summary>
        /// Both scales are shown; else only the right one (and the left one on sub-windows when
        /// LeftAxisOnSubWindows is set).
        /// </summary>
        public bool BothAxes;
        public bool LeftAxisOnSubWindows;

        public int OverlayScaleWidth;
        public bool ShowOverlayScale;
    }
}
