namespace AccountLookup
{
    /// <summary>The instrument (or instruments) of a symbol lookup made as a picker changed; sender is the lookup.</summary>
    public delegate void InstrumentsChangedHandler(object sender);
}
