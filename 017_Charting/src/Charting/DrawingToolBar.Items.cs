using System.Drawing;

namespace Charting
{
    /// <summary>
    /// What the toolbar's items (ToolbarButtonBase) read of the toolbar: the selected drawing,
    /// where a pop-up opens, and the chart with its action processor.
    /// </summary>
    public partial class DrawingToolBar
    {
        /// <summary>The drawing the toolbar edits (the one selected drawing), or null.</summary>
        public ChartDrawing ToolsRenderer => _window;

        /// <summary>Where a pop-up of the given size opens (above the toolbar, or below it at the screen's top).</summary>
        public Point GetLastLocation(Size popupSize) { return GetMenuScreenPosition(popupSize); }

        /// <summary>The chart the toolbar stands on.</summary>
        public AdvancedChartControl m_advancedChart => _chart;

        /// <summary>
        /// The chart's tool manager asks the toolbar, as the chart's mouse processor, whether a
        /// press belongs to it (it is dragged or under the mouse: no tool is selected then) and
        /// whether it holds the mouse (while it is dragged no tool is hovered).
        /// </summary>
        public bool ContainsPoint(Point p) { return IsInteracting(p); }
        public bool locked => _isDraggerCatched;
    }
}
