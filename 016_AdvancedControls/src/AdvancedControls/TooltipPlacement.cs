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

        Auto
    }
}
