namespace Charting
{
    /// <summary>
    /// Whether a bar is complete or still being built.
    /// </summary>
    public enum RoundMode
    {
        Completed = 0,
        Continue = 1,
    }
}
