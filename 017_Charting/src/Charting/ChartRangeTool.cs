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
    }
}
