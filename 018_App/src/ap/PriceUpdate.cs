namespace ap
{
    /// <summary>
    /// New price-limit bands of an instrument (OrderPriceLimits.ApplyPriceUpdate): the upper band in
    /// baid, the lower in baie; a null band leaves the stored one as it is.
    /// </summary>
    public class PriceUpdate
    {
        public double? baid;
        public double? baie;
    }
}
