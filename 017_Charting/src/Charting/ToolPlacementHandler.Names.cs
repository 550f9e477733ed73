namespace Charting
{
    /// <summary>
    /// The cross-hair asks the placement handler for the drawing being placed (it hides itself
    /// while one is drawn).
    /// </summary>
    public partial class ToolPlacementHandler
    {
        /// <summary>
        /// The drawing being placed: the preview of the selected tool while the tool is active,
        /// else null (the preview object outlives the tool, so the tool is tested first).
        /// </summary>
        public ChartDrawing ActiveDrawing => Strategy != null && Strategy.CurrentTool != null ? m_PointDrawerToolProperties : null;
    }
}
