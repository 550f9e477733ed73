namespace Charting
{
    /// <summary>
    /// The price step of a market profile: the symbol's minimum pip size, or a custom size.
    /// </summary>
    public enum ProfilePipSizeModes
    {
        BySymbol = 0,
        Custom = 1,
    }
}
