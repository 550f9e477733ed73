namespace Charting
{
    /// <summary>
    /// Where a drawing's price label sits relative to its line.
    /// </summary>
    public enum LabelAlignment
    {
        FixedBottom = 0,
        FixedTop = 1,
        FloatingTop = 2,
        FloatingBottom = 3,
        tlInTop = 4,
        tlOutTop = 5,
        tlInBottom = 6,
        tlOutBottom = 7,
        // The names the arc drawing uses: fixed at the top or bottom, or fitted along the arc.
        Bottom = FixedBottom,
        Top = FixedTop,
        TopFit = FloatingTop,
        BottomFit = FloatingBottom,
    }
}
