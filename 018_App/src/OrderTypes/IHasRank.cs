namespace OrderTypes
{
    /// <summary>
    /// A plan entry with a rank (its instrument type); MarkupComparer orders entries by it, a type
    /// before the types linked under it.
    /// </summary>
    public interface IHasRank
    {
        int Rank { get; }
    }
}
