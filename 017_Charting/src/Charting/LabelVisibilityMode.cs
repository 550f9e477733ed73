namespace Charting
{
    /// <summary>
    /// Whether the volume profile writes the volume on its bars, and on which side of the bar.
    /// </summary>
    public enum LabelVisibilityMode
    {
        None = 0,
        Left = 1,
        Right = 2
    }
}
