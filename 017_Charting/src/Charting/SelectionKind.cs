namespace Charting
{
    /// <summary>
    /// Three selection kinds, numbered 0 to 2.
    /// </summary>
    public enum SelectionKind
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2
}
}
