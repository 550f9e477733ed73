namespace Charting
{
    /// <summary>
    /// Three series kinds, numbered 0 to 2.
    /// </summary>
    public enum SeriesKind
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
    }
}
