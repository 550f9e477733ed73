namespace Charting
{
    /// <summary>
    /// How a time is matched to a bar: the exact bar, the next one, the nearest, ...
    /// </summary>
    public enum CompareMode
    {
        Exact = 0,
        NextExisting = 1,
        nearest = 2,
        Time = 3,
        Period = 4,
    }
}
