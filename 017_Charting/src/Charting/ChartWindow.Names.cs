using System.Collections.Generic;

namespace Charting
{
    /// <summary>The window's members under the names the action processor uses.</summary>
    public partial class ChartWindow
    {
        /// <summary>The height of the window's area, in pixels.</summary>
        public int Height => ClientRectangle.Height;
        /// <summary>A data box is shown over the window.</summary>
        public bool showCanvas => System.Linq.Enumerable.Any(System.Linq.Enumerable.OfType<DataBoxWindow>(AllRenderers), b => b.Visible);

        /// <summary>What the window's autoscale takes in besides the bars (the price scale's "fit" options).</summary>
        public AutoscaleChoice AutoscaleOptions { get; } = new AutoscaleChoice();
        /// <summary>The left edge of the window's view.</summary>
        public int ViewLeft => ClientRectangle.Left;

        private bool needsRescale;

        /// <summary>
        /// An element asks the window to fit its values again (e.g. new levels to show); setting it
        /// requests an autoscale on the next redraw, and the element offers its range while it is set.
        /// </summary>
        public bool NeedsRescale
        {
            get { return needsRescale; }
            set
            {
                needsRescale = value;
                if (value)
                    RequestAutoscale();
            }
        }
        /// <summary>The window shows an indicator with data (the chart sets it after a load).</summary>
        public bool HasIndicators { get; set; }
        /// <summary>The window shows its elements' tooltips (on unless turned off).</summary>
        public bool ShowTooltips { get; set; } = true;
        /// <summary>The width of the window's border (0 while it shows none).</summary>
        public int borderSize => showBorder && borderPen != null ? (int)System.Math.Ceiling(borderPen.Width) : 0;
        /// <summary>The lowest and highest value the window shows (its vertical scale); the overlays' windows take them over.</summary>
        public double MinVisibleQuoteType => minValue;
        public double MaxVisibleQuoteType => maxValue;

        /// <summary>
        /// The horizontal label line's names for the main window in the relative (percent) price
        /// scale: its values are then a difference from the scale's reference price. The window
        /// is its own selected main item and diff data, and the settings are the chart's series
        /// settings (the relative converter, the label mode).
        /// </summary>
        public bool hasDifference => IsMainWindow && diffSettings != null && diffSettings.ScaleType == DataMode.Relative;
        public CashItemSettings diffSettings => Chart?.ScaleSettings;

        public class AutoscaleChoice
        {
            /// <summary>The indicators drawn in the window are fitted too.</summary>
            public bool FitIndicators { get; set; } = true;
        }
    }
}
