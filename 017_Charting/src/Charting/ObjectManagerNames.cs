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
            /// <summary>The indicators on the chart (their renderers).</summary>
            public List<AdvancedChartBaseIndicatorRenderer> GetIndicators() { return chart.IndicatorRenderers; }

            /// <summary>The drawings selected on the main window (being edited).</summary>
            public List<ChartDrawing> GetSelectedItems() { return chart.MainWindow2?.ToolsController?.GetSelectedTools() ?? new List<ChartDrawing>(); }
        }

        extension(ChartDrawing drawing)
        {
            /// <summary>The drawn object: the drawing's tool (points, id, chart, global flag).</summary>
            public ChartTools.DrawingTool DrawObject => drawing.Tool;

            /// <summary>Selects the drawing for editing (as the manager's select-all does).</summary>
            public void Select() { drawing.State.Mode = ChartMode.Editing; }

            public void Deselect() { drawing.State.Deselect(); }
        }

        extension(ChartTools.DrawingTool tool)
        {
            /// <summary>A global (synchronized) tool is shown on every chart of the instrument.</summary>
            public bool IsGlobal() { return tool.IsSyncActive; }

            /// <summary>The tool's unique key ("Drawing_n", the key saved in the scheme file).</summary>
            public string GetId() { return tool.DisplayName; }
        }

        extension(InstrumentChartController overlay)
        {
            /// <summary>The overlay's series renderer on the chart (shown or hidden from the manager).</summary>
            public AdvancedChartRenderer Overlay => overlay.Renderer;

            /// <summary>The overlay's instrument (its short name is the manager's label).</summary>
            public Trading.Orders.IInstrument Info => overlay.Symbol;
        }
    }
}
