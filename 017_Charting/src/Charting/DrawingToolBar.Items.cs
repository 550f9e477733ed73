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

        /// <summary>The chart the toolbar stands on.</summary>
        public AdvancedChartControl m_advancedChart => _chart;
        public bool locked => _isDraggerCatched;
    }
}
