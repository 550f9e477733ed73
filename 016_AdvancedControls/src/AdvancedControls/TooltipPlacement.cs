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

        // The names ToolTipForm uses for the same sides.
        up = Top,
        down = Bottom,
        left = Left,
        right = Right,
        defaultloc = Auto
    }
}
