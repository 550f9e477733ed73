namespace Charting
{
    /// <summary>
    /// Which way dragging on the chart or a scale moves or zooms it. The zoom buttons take Minus,
    /// Plus and Zoom as flags (ZoomButtonsRenderer.Buttons; All is the three).
    /// </summary>
    [System.Flags]
    public enum ChartDragDirection
    {
        None = 0,
        Minus = 1,
        Plus = 2,
        Zoom = 4,
        All = Minus | Plus | Zoom,
        Horizontal = 8,
        Right = 16,
        Left = 32,
    }
}
