namespace Charting
{
    /// <summary>
    /// Keys of the per-pass render settings a chart hands its renderers (DrawParams).
    /// </summary>
    public enum RenderKey
    {
        Mode = 0,
        DrawMode = 1,
        ToolsVisible = 2,
        Coloring = 3,
        // The series renderer marks its pass as anchored to the bars under this name; the
        // drawing tools read the same switch as ToolsVisible.
        chart_AnghorToBar = ToolsVisible,
    }
}
