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
        chart_AnghorToBar = 4,
    }
}
