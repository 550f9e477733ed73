namespace Trading.Orders
{
    public partial class CachedInstrument
    {
        /// <summary>
        /// The instrument's prices are amounts of its quote currency (Exp2), so they are written in that asset's format:
        /// every instrument with a quote currency except the percent-quoted ones (bonds), whose prices are percents.
        /// </summary>
        public bool IsCurrencyPriced => !string.IsNullOrEmpty(Exp2) && QuotingType != com.TalnoNor.Trading.cache.QuotingType.Percents;
    }
}
