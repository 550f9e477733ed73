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

        /// <summary>The drawing toolbar's names of the two widths.</summary>
        public int rightPriceScaleWidth => PriceScaleWidth;
        public int leftPriceScaleWidth => LeftAxisWidth;

        /// <summary>
        /// Both scales are shown; else only the right one (and the left one on sub-windows when
        /// LeftAxisOnSubWindows is set).
        /// </summary>
        public bool BothAxes;
        public bool LeftAxisOnSubWindows;

        public int OverlayScaleWidth;
        public bool ShowOverlayScale;

        public int PriceAxisWidth { get { return PriceScaleWidth; } set { PriceScaleWidth = value; } }
        public int RightWidth { get { return PriceScaleWidth; } set { PriceScaleWidth = value; } }
        public int RightScaleWidth { get { return PriceScaleWidth; } set { PriceScaleWidth = value; } }
        public int ScaleWidth { get { return PriceScaleWidth; } set { PriceScaleWidth = value; } }
        /// <summary>The bar statistics table's header column: as wide as the price scale it sits over.</summary>
        public int cashFieldWidth => PriceScaleWidth;
        public int LeftPriceScaleWidth { get { return LeftAxisWidth; } set { LeftAxisWidth = value; } }
        public int LeftWidth { get { return LeftAxisWidth; } set { LeftAxisWidth = value; } }
        public int LeftScaleWidth { get { return LeftAxisWidth; } set { LeftAxisWidth = value; } }
    }
}
