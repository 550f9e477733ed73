using System.Collections.Generic;

namespace Charting
{
    /// <summary>The window's members under the names the action processor uses.</summary>
    public partial class ChartWindow
    {
        /// <summary>The window's drawing tools.</summary>
        public ChartToolManager ToolsRenderer => toolsRenderer;
        /// <summary>The renderers drawn in the window.</summary>
        public List<ChartIndicatorBase> Objects => Renderers;
        public List<ChartIndicatorBase> ItemList => Renderers;
        /// <summary>The index of the window's last (rightmost) bar.</summary>
        public double Position => LastBar;
        public List<int> ZoomLevels => ZoomSteps;
        public void SetZoomLevel(int zoom) { SetZoomScale(zoom); }
        /// <summary>The width of one bar on the time axis, in pixels.</summary>
        public double fhk => BarSpacing;
        /// <summary>The window's screen-to-data conversion (the angle drawings' name).</summary>
        public ICoordinateMapper chartBlockSelected => Converter;
        /// <summary>The window's screen-to-data conversion (the volume profile drawing's name).</summary>
        public ICoordinateMapper CoordinatesConverter => Converter;
        /// <summary>The window's time conversion under the custom volume profile's name (pixel x to time).</summary>
        public ICoordinateMapper dateComparer => Converter;
        /// <summary>The height of the window's area, in pixels.</summary>
        public int Height => ClientRectangle.Height;
        /// <summary>The area the chart is drawn in.</summary>
        public System.Drawing.Rectangle ChartRectangle => ClientRectangle;
        /// <summary>A data box is shown over the window.</summary>
        public bool showCanvas => System.Linq.Enumerable.Any(System.Linq.Enumerable.OfType<DataBoxWindow>(AllRenderers), b => b.Visible);

        /// <summary>What the window's autoscale takes in besides the bars (the price scale's "fit" options).</summary>
        public AutoscaleChoice AutoscaleOptions { get; } = new AutoscaleChoice();
        /// <summary>The window's indicators as one layer (whether autoscale fits them).</summary>
        public AutoscaleChoice IndicatorsLayer => AutoscaleOptions;
        /// <summary>The window's autoscale choice as the indicator renderers reach it (its _useInAuto: fit the indicators).</summary>
        public AutoscaleChoice ChartControl => AutoscaleOptions;
        /// <summary>The window shows values in the main series' scale presentation (the main window).</summary>
        public bool numbersPresentation => IsMainWindow;
        /// <summary>The window whose values follow the series' price scale (its mode and converters): the main window.</summary>
        public bool RightWindow => IsMainWindow;
        /// <summary>The window's renderers (hashed name; the layout adds to it, the data box looks through it).</summary>
        public List<ChartIndicatorBase> fhu => Renderers;
        /// <summary>The width of the price axis at the window's right edge (hashed name).</summary>
        public int fhg => PriceAxisWidth;
        /// <summary>The width of one bar's column in pixels (the bar statistics table's column width).</summary>
        public float rightBarsWidth => (float)BarSpacing;
        /// <summary>The chart the window belongs to (hashed name of Host).</summary>
        public AdvancedChartControl fih => Host;
        /// <summary>The scale an overlay's prices show on: the window's left price scale.</summary>
        public PriceScaleRenderer2 OverlayPriceScale => LeftPriceScale;
        /// <summary>The area the values are drawn in (the panels' name for PlotRectangle).</summary>
        public System.Drawing.Rectangle GetPanelValuesRectangle() { return PlotRectangle; }
        /// <summary>The window's elements (its renderers: drawn in it and asked for autoscale ranges).</summary>
        public List<ChartIndicatorBase> Elements => Renderers;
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
        /// <summary>Renderers drawn over the chart's picture (PriceRenderers), such as the jump-to-last-bar button.</summary>
        public List<ChartIndicatorBase> TopRenderers => PriceRenderers;
        /// <summary>The window shows an indicator with data (the chart sets it after a load).</summary>
        public bool HasIndicators { get; set; }
        /// <summary>The window shows its elements' tooltips (on unless turned off).</summary>
        public bool ShowTooltips { get; set; } = true;
        /// <summary>The width of the window's border (0 while it shows none).</summary>
        public int borderSize => showBorder && borderPen != null ? (int)System.Math.Ceiling(borderPen.Width) : 0;
        /// <summary>The lowest and highest value the window shows (its vertical scale); the overlays' windows take them over.</summary>
        public double MinVisibleQuoteType => minValue;
        public double MaxVisibleQuoteType => maxValue;
        /// <summary>Pixels per unit of value on the y axis (the line renderers' name for YScale).</summary>
        public double ValueScale => YScale;
        /// <summary>The area the values are plotted in (PlotRectangle).</summary>
        public System.Drawing.Rectangle PlotArea => PlotRectangle;
        public System.Drawing.Rectangle GetPlotBounds() { return PlotRectangle; }
        /// <summary>The renderers docked at the window's edges (scales, side panels).</summary>
        public List<ChartIndicatorBase> DockedElements => dockedElements;
        /// <summary>The renderers drawn in the window (Renderers), under the analysis charts' name.</summary>
        public List<ChartIndicatorBase> Indicators => Renderers;
        /// <summary>The value axis follows the visible values (AutoScale).</summary>
        public bool AutoYScale { get { return AutoScale; } set { AutoScale = value; } }
        /// <summary>The last visible bar to apply once the scrolling in progress ends (null: none waiting).</summary>
        public int? PendingLastVisibleIndex { get; set; }
        /// <summary>The window's first renderer of the type (FindRendererOfType).</summary>
        public T FindIndicator<T>() where T : ChartIndicatorBase { return FindRendererOfType<T>(); }
        public T FindElement<T>() where T : ChartIndicatorBase { return FindRendererOfType<T>(); }
        /// <summary>The window's content of the type (its first element of that type, such as a tool control's content).</summary>
        public T FindContent<T>() where T : ChartIndicatorBase { return FindRendererOfType<T>(); }
        /// <summary>The window's renderer of the type (the bar snap asks it for the series renderer).</summary>
        public T GetControler<T>() where T : ChartIndicatorBase { return FindRendererOfType<T>(); }
        /// <summary>
        /// The level drawings' names (Fibonacci fans and expansion): whether the window's chart has
        /// a main series whose price scale the levels follow, and the chart itself.
        /// </summary>
        public bool ChartActiveObjectsStrict => HasMainSeries;
        public AdvancedChartControl ChartData => Chart;

        /// <summary>
        /// The horizontal label line's names for the main window in the relative (percent) price
        /// scale: its values are then a difference from the scale's reference price. The window
        /// is its own selected main item and diff data, and the settings are the chart's series
        /// settings (the relative converter, the label mode).
        /// </summary>
        public bool hasDifference => IsMainWindow && diffSettings != null && diffSettings.ScaleType == DataMode.Relative;
        public ChartWindow mainItemDiffSelected => this;
        public ChartWindow curMainItemForDiffPosDataSelected => this;
        public CashItemSettings diffSettings => Chart?.ScaleSettings;

        public class AutoscaleChoice
        {
            /// <summary>The indicators drawn in the window are fitted too.</summary>
            public bool FitIndicators { get; set; } = true;
            public bool UseInAutoscale { get { return FitIndicators; } set { FitIndicators = value; } }
            public bool _useInAuto { get { return FitIndicators; } set { FitIndicators = value; } }
        }
    }
}
