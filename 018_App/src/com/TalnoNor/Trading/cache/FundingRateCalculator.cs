namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The funding rate of an instrument for an account (perpetual contracts); no quote or message of this
    /// server carries funding data, so the current rate is 0.
    /// </summary>
    public static class FundingRateCalculator
    {
        public static double GetCurrentFundingRate(Account account, global::Trading.Orders.IInstrument instrument)
        {
            return 0.0;
        }
    }
}
