namespace ChartTools
{
    /// <summary>
    /// Which ends of a line drawing run on as rays to the edge of the chart. The chart's parts use
    /// several names for each of the four modes. ToRight is the screen direction (a ray to the right
    /// edge whichever way the line runs), which ChartDrawing.ClipLineToRectangle tells apart from a
    /// ray onward through the second point (Forward).
    /// </summary>
    public enum RayDirection
    {
        None = 0,
        LeftRay = 1,
        RightRay = 2,
        LeftRightRay = 3,
        ToRight = 4,
        NotShown = None,
        Left = LeftRay,
        RayLeft = LeftRay,
        Backward = LeftRay,
        ToLeft = LeftRay,
        left = LeftRay,
        Right = RightRay,
        RayRight = RightRay,
        Forward = RightRay,
        right = RightRay,
        Ray = RightRay,
        Both = LeftRightRay,
        BOTH = LeftRightRay,
        both = LeftRightRay,
        BothDirections = LeftRightRay,
        TwoRays = LeftRightRay,
        Two = LeftRightRay,
        ObjectStyle3 = LeftRightRay,
    }
}
