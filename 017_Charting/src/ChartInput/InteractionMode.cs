namespace ChartInput
{
    /// <summary>How a chart takes the user's input: all of it, or none beyond viewing (a replayed back test).</summary>
    public enum InteractionMode
    {
        Normal,
        ViewOnly,
    }
}
