namespace Charting
{
    /// <summary>
    /// A chart window as the chart panel's hot keys and markers read it: the plan it is on (this chart lays all its
    /// windows out on its first plan unless one is put on the second; none is detached), and its time axis (a pixel to the time there).
    /// </summary>
    public partial class ChartWindow
    {
        public bool IsAlternatePlan { get; set; }

        /// <summary>
        /// The room (in pixels) a chart asks to keep right of its last bar (the drawdown chart sets it). Held: this
        /// window's layout keeps its price scale there and does not read it.
        /// </summary>
        public int RightOffset { get; set; }

        /// <summary>This chart's windows stay in the chart (none is taken out into a window of its own).</summary>
        public bool IsDetached => false;

        public ChartTimeAxis TimeAxis => new ChartTimeAxis(this);
    }

    /// <summary>A window's time axis: the time value at a pixel of the window (its points converter's).</summary>
    public sealed class ChartTimeAxis
    {
        private readonly ChartWindow window;

        public ChartTimeAxis(ChartWindow window)
        {
            this.window = window;
        }

        public double PixelToValue(double x) => (double)window.PointsConverter.PixelToTime(x);
    }

    /// <summary>The side of an order a hot key asks the chart to place.</summary>
    public sealed class ChartOrderRequest
    {
        public ChartOrderRequest(OrderSide side)
        {
            Side = side;
        }

        public OrderSide Side { get; }
    }

    public partial class AdvancedChartControl
    {
        /// <summary>Whether the chart is drawn dark (its background colour is a dark one) or light.</summary>
        public ChartTools.ChartTheme ColorScheme => this.BackColor.GetBrightness() < 0.5f ? ChartTools.ChartTheme.DARK : ChartTools.ChartTheme.LIGHT;
    }
}
