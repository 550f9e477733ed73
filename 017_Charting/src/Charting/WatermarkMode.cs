namespace Charting
{
    /// <summary>
    /// What the chart's watermark shows: nothing, the symbol, its description, both, or the
    /// symbol with the instrument's logo (the order of the watermark combo).
    /// </summary>
    public enum WatermarkMode
    {
        None = 0,
        Symbol = 1,
        Description = 2,
        SymbolDescription = 3,
        SymbolLogo = 4
    }
}
