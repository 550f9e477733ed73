namespace AdvancedControls
{
    /// <summary>
    /// With Auto, the component chooses the side of the tooltip itself.
    /// </summary>
    public enum TooltipPlacement
    {
        Top,

        Bottom,

        Left,

        Right,

        Auto,

        // Over the middle of the target area, as a plain box without an arrow (the grid's symbol
        // cell tooltips: the delayed-data and instrument texts centred over the cell).
        Center,

        // The names ToolTipForm uses for the same sides.
        up = Top,
        down = Bottom,
        left = Left,
        right = Right,
        defaultloc = Auto,

        // The names the panels of 015 use for the same sides.
        Up = Top,
        NORTH = Top,
        TopLeft = Top,
        Down = Bottom,
        Below = Bottom,
        BOTTOM = Bottom,
        BOTTOM_RIGHT = Bottom,
        BottomLeft = Bottom,
        WEST = Left,
        LeftCenter = Left,
        Default = Auto,
        NotSet = Auto,
        None = Auto,
        AutoPosition = Auto,
        Near = Auto,
        UseTheOppositeSideToSpawn = Auto
    }
}
