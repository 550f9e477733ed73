namespace ap
{
    /// <summary>
    /// New price-limit bands of an instrument (OrderPriceLimits.ApplyPriceUpdate): the upper band in
    /// UpperLimit, the lower in LowerLimit; a null band leaves the stored one as it is.
    /// </summary>
    public class PriceUpdate
    {
        public double? UpperLimit;
        public double? LowerLimit;
    }
}
