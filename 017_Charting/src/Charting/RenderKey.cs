namespace Charting
{
    /// <summary>
    /// Keys of the per-pass render settings a chart hands its renderers (DrawParams).
    /// </summary>
    public enum RenderKey
    {
        // One switch under the names its readers use: a window's pass starts Normal (ChartWindow),
        // and the series renderer turns it to AnchorToBar once the bars are drawn, so the renderers
        // listed twice (indicator layers, side volume profiles) draw their part below the bars on
        // the first pass and above them on the second, and the drawing tools, listed after the
        // bars, are shown.
        Mode = 0,
        DrawMode = Mode,
        ToolsVisible = Mode,
        Coloring = Mode,
        chart_AnghorToBar = Mode,
    }
}
