namespace Charting
{
    /// <summary>
    /// Which way dragging on the chart or a scale moves or zooms it.
    /// </summary>
    public enum ChartDragDirection
    {
        None = 0,
        All = 1,
        Minus = 2,
        Plus = 3,
        Zoom = 4,
        Horizontal = 5,
        Right = 6,
        Left = 7,
    }
}
