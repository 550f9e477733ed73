/*
 * Holds a funding-rate plan's id and name with a cache of per-instrument markups, and turns an
 * instrument's funding rate into a percent adjusted by that markup. ApplyPlanMessage fills the
 * cache from plan messages, and GetFundingRatePercent reads it.
 */
using com.TalnoNor.Trading.cache.FundingRateMarkupPlan;
using Funding;
using com.TalnoNor.Trading.cache;

namespace Trading.Orders
{
    public class FundingRatePlanHandler
    {
        private readonly FundingRatesPlanCache markupCache;

        private long planId;
        public long PlanId
        {
            get { return planId; }
            set { planId = value; }
        }

        private string planName;
        public string PlanName
        {
            get { return planName; }
            set { planName = value; }
        }

        public FundingRatesPlanCache MarkupCache
        {
            get { return this.markupCache; }
        }

        public FundingRatePlanHandler()
        {
            this.markupCache = new FundingRatesPlanCache();
        }

        public void ApplyPlanMessage(global::ap.FundingPlanMessage mess)
        {
            this.PlanId = mess.akbw;

            // A non-empty plan name starts a new plan, so the old markups are cleared; a message
            // without a name adds its entries to the existing cache.
            if (!string.IsNullOrEmpty(mess.akbx))
            {
                this.PlanName = mess.akbx;

                this.markupCache.Clear();
            }
            foreach (var data in mess.akby)
            {
                this.markupCache.AddFundingRateMarkupData(data);
            }
        }

        /// <summary>
        /// The rate is converted to a percent and the markup is applied; e.g. rate 0.0001 gives
        /// 0.01, plus an amount of 0.005 gives 0.015 for SwitchKindValue0, while an amount of 20
        /// for SwitchKindValue1 adds 20% of it, giving 0.012.
        /// </summary>
        public double GetFundingRatePercent(GAIB instrument)
        {
            double rate = instrument.Level1.FundingRateValue;

            MarkupData data = this.markupCache.GetMarkupData(instrument);

            if (data == null)
            {
                return rate * 100;
            }

            double finalFundingRateValue;

            switch (data.Kind)
            {
                case SwitchKind.SwitchKindValue0:
                    finalFundingRateValue = rate * 100 + data.Amount;
                    break;
                case SwitchKind.SwitchKindValue1:
                    finalFundingRateValue = rate * 100 + (data.Amount / 100.0) * rate * 100;
                    break;
                default:
                    finalFundingRateValue = rate * 100;
                    break;
            }

            return finalFundingRateValue;
        }

        public static double GetAccountFundingRate(Account account, GAIB instrument)
        {
            // Returns NaN when the account has no funding-rate plan.
            return account.FundingRatesPlan?.GetFundingRatePercent(instrument) ?? double.NaN;
        }
    }
}
