namespace Rules
{
    /// <summary>
    /// The ladder's check of a standalone order's new price: a positive price on an instrument (no price bands
    /// come with the instruments here).
    /// </summary>
    public static class PriceRules
    {
        public static bool IsPriceAllowed(global::Trading.Orders.IInstrument instrument, com.TalnoNor.Trading.cache.Account account, int orderType, int side, double price)
        {
            return instrument != null && !double.IsNaN(price) && !double.IsInfinity(price) && price > 0;
        }
    }
}
