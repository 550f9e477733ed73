namespace Charting
{
    /// <summary>
    /// Two value formats.
    /// </summary>
    public enum ValueFormat
    {
        Value0 = 0,
        Value1 = 1,
    }
}
