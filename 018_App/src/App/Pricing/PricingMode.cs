namespace App.Pricing
{
    /// <summary>
    /// Which input of the option P/L scenario lines (QuoteSnapshot) is shared by every line:
    /// in Date mode all lines take the days from QuoteSnapshot.Price and each its own volatility
    /// shift from Values; in Volatility mode the other way round; Standard shares neither.
    /// </summary>
    public enum PricingMode
    {
        Standard = 0,
        Date = 1,
        Volatility = 2
    }
}
