namespace AccountSelection
{
    /// <summary>
    /// What the basket is recalculated from: the ratio of each order (its unit; the basket's total
    /// follows) or the basket's total (the base; the orders are scaled to it).
    /// </summary>
    public enum RecalcMode
    {
        UnitArg,
        BaseArg
    }
}
