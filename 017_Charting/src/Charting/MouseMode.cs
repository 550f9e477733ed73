namespace Charting
{
    /// <summary>
    /// What a mouse drag on the chart is doing.
    /// </summary>
    public enum MouseMode
    {
        None = 0,
        NONE = 1,
        ZOOM = 2,
        seMoving = 3,
        seNothing = 4,
        Dragging = 5,
        ChartWindowsMoving = 6,
    }
}
