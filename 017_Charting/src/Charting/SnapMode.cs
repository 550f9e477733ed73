namespace Charting
{
    /// <summary>
    /// Three snap modes, numbered 0 to 2.
    /// </summary>
    public enum SnapMode
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
    }
}
