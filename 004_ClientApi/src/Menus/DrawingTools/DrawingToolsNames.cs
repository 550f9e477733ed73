namespace Menus.DrawingTools
{
    /// <summary>The chart panel's drawing tools: its drawing toolbar (ToolBarPanel).</summary>
    internal static class DrawingToolsNames
    {
        internal static OrderEntry2.DrawingToolbar GetDrawingToolsPanel(this ChartPanel panel)
        {
            return panel.ToolBarPanel;
        }
    }
}
