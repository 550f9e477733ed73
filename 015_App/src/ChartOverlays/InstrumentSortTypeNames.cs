namespace ChartOverlays
{
    /// <summary>
    /// The overlay lookup's filter name for bonds. The symbol lookup's kinds (SymbolOptions2) have no
    /// bond kind of their own: bonds are among its "other instruments" (not options, forwards,
    /// portfolio or spot FX), so the bond filter lists those.
    /// </summary>
    public static class InstrumentSortTypeNames
    {
        extension(SymbolOptions.SymbolOptions2)
        {
            public static SymbolOptions.SymbolOptions2 Bond => SymbolOptions.SymbolOptions2.Other;
        }
    }
}
