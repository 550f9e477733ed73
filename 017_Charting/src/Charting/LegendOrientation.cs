namespace Charting
{
    /// <summary>
    /// How a chart legend lays out its items: stacked (Vertical), in a row (Horizontal), or
    /// anchored at a corner or the right side of its area (LegendLayout places TopLeft and
    /// TopRight; the zero-centred column chart docks it Right).
    /// </summary>
    public enum LegendOrientation
    {
        Vertical,
        Horizontal,
        Right,
        TopLeft,
        TopRight
    }
}
