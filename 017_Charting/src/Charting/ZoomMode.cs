namespace Charting
{
    /// <summary>
    /// Which zoom steps a chart window uses: the common bar widths, the tick chart's, the
    /// interval chart's (wide enough for the profile text of a bar), or the fixed steps of a
    /// diagram.
    /// </summary>
    public enum ZoomMode
    {
        scsUseCommon = 0,
        scsUseTickChart = 1,
        scsUseIntervalMsChart = 2,
        AdvancedDiagram = 3,
    }
}
