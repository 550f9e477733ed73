namespace Charting
{
    /// <summary>
    /// The unit of the time scale's separators.
    /// </summary>
    public enum ScaleType
    {
        Trade = 0,
        Month = 1,
        Day = 2,
        Hour = 3,
    }
}
