using System.Collections.Generic;

namespace Charting
{
    /// <summary>
    /// The chart object manager (015 Screens/ChartObjectManagerForm) lists the chart's drawings,
    /// indicators and overlays under its own names: a drawing item is a drawing on the chart
    /// (ChartDrawing) whose drawn object is its tool, an indicator item is an indicator renderer,
    /// an overlay item is an overlay (InstrumentChartController) drawn by its series renderer.
    /// </summary>
    public static class ObjectManagerNames
    {
        extension(AdvancedChartControl chart)
        {

            /// <summary>The drawings selected on the main window (being edited).</summary>
            public List<ChartDrawing> GetSelectedItems() { return chart.MainWindow2?.ToolsController?.GetSelectedTools() ?? new List<ChartDrawing>(); }
        }

        extension(ChartDrawing drawing)
        {

            /// <summary>Selects the drawing for editing (as the manager's select-all does).</summary>
            public void Select() { drawing.State.Mode = ChartMode.Editing; }

            public void Deselect() { drawing.State.Deselect(); }
        }

        extension(ChartTools.DrawingTool tool)
        {

        }

        extension(InstrumentChartController overlay)
        {

        }
    }
}
