namespace App.Pricing
{
    /// <summary>
    /// The option pricing model (OptionPricingModel.Create, VolatilitySmileCalculator.ActiveModel).
    /// Only the Black-Scholes model with a yield (Black-76) exists; BlackScholes is its other name,
    /// which the smile calculator starts with.
    /// </summary>
    public enum PricingModelKind
    {
        YieldBlack76 = 0,
        BlackScholes = YieldBlack76
    }
}
