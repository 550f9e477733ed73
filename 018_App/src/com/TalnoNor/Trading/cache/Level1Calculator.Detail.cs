namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The quote details' rows of the price protection band and of funding: the band's high / low are the instrument's
    /// order price limits; the quote messages here carry no funding rate or funding schedule, so those rows read N/A
    /// (the rate) and nothing (the next settlement).
    /// </summary>
    public partial class Level1Calculator
    {
        /// <summary>The limit price protection band as "high / low" (the instrument's order price limits); N/A when it has none.</summary>
        public string strLPPHighLow()
        {
            var limits = instrument?.Limits;
            if (limits == null || (!limits.GetUpperLimitPrice().HasValue && !limits.GetLowerLimitPrice().HasValue))
            {
                return NAString;
            }
            return limits.FormatUpperLimit() + " / " + limits.FormatLowerLimit();
        }

        /// <summary>The funding rate with the account's markup, as text: N/A, no quote here carries a funding rate.</summary>
        public string GetSpreadedFundingRateValueString(Account account)
        {
            return NAString;
        }

        /// <summary>The time left to the next funding settlement, as text: null, no funding schedule is known.</summary>
        public string StrNextFundingSettlement => null;

        /// <summary>The next funding settlement time: none is known (no funding schedule comes with the quotes).</summary>
        public System.DateTime? GetNextFundingSettlement() => null;
    }
}
