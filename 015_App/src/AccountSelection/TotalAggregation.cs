namespace AccountSelection
{
    /// <summary>What the total row of a column shows.</summary>
    public enum TotalAggregation
    {
        None,
        Sum,
        Average,
        Count,
        AbsSum
    }
}
