namespace Charting
{
    /// <summary>
    /// Two round modes.
    /// </summary>
    public enum RoundMode
    {
        Value0 = 0,
        Value1 = 1
    }
}
