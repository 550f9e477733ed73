namespace App.Panels
{
    /// <summary>The chart panel's name for the instrument kinds its symbol lookup lists: every kind.</summary>
    public static class SymbolLookupKindNames
    {
        extension(SymbolOptions.SymbolOptions2)
        {
            public static SymbolOptions.SymbolOptions2 Lookup => SymbolOptions.SymbolOptions2.All;
        }
    }
}
