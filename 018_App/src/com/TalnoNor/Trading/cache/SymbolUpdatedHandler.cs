namespace com.TalnoNor.Trading.cache
{
    /// <summary>An instrument's data changed (its short name is passed).</summary>
    public delegate void SymbolUpdatedHandler(string symbol);
}
