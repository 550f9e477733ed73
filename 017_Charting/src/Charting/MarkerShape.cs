namespace Charting
{
    /// <summary>
    /// Three marker shapes, numbered 0 to 2.
    /// </summary>
    public enum MarkerShape
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2
    }
}
