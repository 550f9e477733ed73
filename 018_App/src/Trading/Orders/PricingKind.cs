namespace Trading.Orders
{
    /// <summary>
    /// Backed by byte, so the range is 0 to 255. IInstrument.PricingType wraps it as nullable.
    /// </summary>
    public enum PricingKind : byte
    {
        PricingKindValue0,

        PricingKindValue1,

        /// <summary>
        /// Prices are percents of the face value (bonds).
        /// </summary>
        Percentage = PricingKindValue1
    }
}
