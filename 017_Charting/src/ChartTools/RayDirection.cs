namespace ChartTools
{
    /// <summary>
    /// Which ends of a line drawing run on as rays to the edge of the chart. The chart's parts use
    /// several names for each of the four modes.
    /// </summary>
    public enum RayDirection
    {
        None = 0,
        LeftRay = 1,
        RightRay = 2,
        LeftRightRay = 3,
        NotShown = None,
        Left = LeftRay,
        RayLeft = LeftRay,
        Backward = LeftRay,
        ToLeft = LeftRay,
        left = LeftRay,
        Right = RightRay,
        RayRight = RightRay,
        Forward = RightRay,
        ToRight = RightRay,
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
