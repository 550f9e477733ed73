namespace Trading.Orders {
    public partial class PortfolioInstrument {
        /// <summary>
        /// The portfolio's prices are amounts of its quote currency (Exp2), as a cached instrument's: every portfolio
        /// with a quote currency unless it is percent-quoted.
        /// </summary>
        public bool IsCurrencyPriced => !string.IsNullOrEmpty(Exp2) && QuotingType != com.TalnoNor.Trading.cache.QuotingType.Percents;
    }
}
