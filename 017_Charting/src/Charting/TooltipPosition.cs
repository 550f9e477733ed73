namespace Charting
{
    /// <summary>
    /// Where the performance crosshair's tooltip stands against its point: above it, or pushed
    /// inside the plot at its right, left or bottom edge, or below the point at the top edge.
    /// </summary>
    public enum TooltipPosition
    {
        Above,
        Right,
        Left,
        Bottom,
        BelowPoint
    }
}
