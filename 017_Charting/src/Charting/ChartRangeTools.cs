using System.Drawing;

namespace Charting
{
    /// <summary>
    /// A range control of the chart as the cross-hair asks it (the period range tool, the compare
    /// range tool, the range toolbar): the cross-hair hides its time label while the control's
    /// renderer is hovered. The chart of this program shows its ranges through its date-range
    /// renderers (CumulativeDateRange) and has none of these three controls, so each stands
    /// empty: its renderer is hovered only when something sets it so.
    /// </summary>
    public class ChartRangeTool
    {
        public ChartRangeRenderer Renderer { get; } = new ChartRangeRenderer();
        public ChartRangeRenderer DateRenderer => Renderer;
    }

    public class ChartRangeRenderer
    {
        public bool IsHovered { get; set; }
    }

    /// <summary>
    /// A magnifying lens over the chart: the cross-hair is not drawn where the lens is. The chart
    /// has one only when one is set (AdvancedChartControl.Magnifier).
    /// </summary>
    public class ChartMagnifier
    {
        public Rectangle Bounds { get; set; }
        public bool Visible { get; set; }

        public bool HitTest(Point point)
        {
            return Visible && Bounds.Contains(point);
        }
    }

    /// <summary>The increment scale's conversion: a price as its difference from the converter's Reference (the base price).</summary>
    public static class ValueConverterNames
    {
        public static double ToIncrement(this ValueConverter converter, double price)
        {
            return price - converter.Reference;
        }
    }
}
