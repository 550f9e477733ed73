using com.TalnoNor.Trading.cache;

namespace Charting
{
    /// <summary>
    /// The funding figures the data box's Funding and Countdown rows show.
    /// The rate is the instrument's funding rate
    /// marked up by the account's funding plan, in percent; in this program neither the level-1
    /// data nor the accounts carry funding data (no message brings a rate, a plan or a settlement
    /// time), so there is no rate (NaN) and no settlement text (null): both rows show "---".
    /// </summary>
    public static class FundingRates
    {
        /// <summary>The account's funding rate for the instrument in percent, NaN when there is none.</summary>
        public static double GetFundingRate(Account account, Trading.Orders.IInstrument instrument)
        {
            return double.NaN;
        }
    }
}
