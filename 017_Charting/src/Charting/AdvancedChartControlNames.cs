namespace Charting
{
    /// <summary>
    /// Names the chart's renderers read on AdvancedChartControl that would hide a type of the same
    /// name inside the class (DrawingTool is also ChartTools' tool type), so they are extension
    /// members rather than members of the class.
    /// </summary>
    public static class AdvancedChartControlNames
    {
        extension(AdvancedChartControl chart)
        {
            /// <summary>The main window's tool placement handler (the drawing being placed).</summary>
            public ToolPlacementHandler DrawingTool => chart.MainWindow2?.FindRendererOfType<ToolPlacementHandler>();
        }

        extension(global::ChartControl chart)
        {
            /// <summary>The price scale settings of the chart (the tool builder converts clicked points with them).</summary>
            public CashItemSettings SeriesSettings => (chart as AdvancedChartControl)?.ScaleSettings;

            /// <summary>
            /// Ends the chart's current action (the tool builder calls it once a tool is complete and
            /// drawing mode is not kept): the chart's plain cancel, as its keyboard cancel does.
            /// </summary>
            public void CancelAction(SnapMode context) { (chart as AdvancedChartControl)?.CancelAction(ChartAction.Default); }

            /// <summary>Flips the cross-hair's cursor tracking (the cross-hair's middle click), as the chart's own TrackCursorInvert.</summary>
            public void TrackCursorInvert() { (chart as AdvancedChartControl)?.TrackCursorInvert(); }
        }
    }
}
