namespace ChartTools
{
    /// <summary>
    /// Where a drawing's label (billet) is placed: at an edge of the chart, at a point of the
    /// drawing, inside or outside its lines, or turned along a line (ROTATE_MODE_*).
    /// </summary>
    public enum LabelLocation
    {
        Start = 0,
        Left = 1,
        Right = 2,
        LeftEdge = 3,
        RightEdge = 4,
        LeftInside = 5,
        RightInside = 6,
        FixedLeft = 7,
        FixedRight = 8,
        FloatingLeft = 9,
        FloatingRight = 10,
        Anchored = 11,
        tlInTop = 12,
        tlInBottom = 13,
        tlOutTop = 14,
        tlOutBottom = 15,
        ROTATE_MODE_6 = 16,
        ROTATE_MODE_7 = 17,
        ROTATE_MODE_8 = 18,
    }
}
