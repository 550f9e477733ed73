namespace Charting
{
    /// <summary>
    /// The kinds and sides of a chart's axes.
    /// </summary>
    public enum AxisKind
    {
        Price = 0,
        LEFT = 1,
        RIGHT = 2,
        CONCURRENT = 3,
        Volumes = 4,
        Time = 5,
        Value = 6,
        Horizontal = 7,
        All = 8,
        Secondary = 9,
        Vertical = 10,
    }
}
