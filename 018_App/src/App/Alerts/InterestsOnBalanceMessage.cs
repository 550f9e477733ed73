/*
 * Describes an interest-on-balance plan as a list of tiers, each holding a level and a rate, and
 * exposes the same data under asset-based names.
 */
using System.Collections.Generic;

namespace App.Alerts {
    public class InterestsOnBalanceMessage : com.TalnoNor.Trading.message.Message {
        public long PlanId;
        public int Version;
        public string PlanName;
        public string Description;
        public List<InterestTier> Tiers;

        // The names the interest tracker reads: the plan code, and the rate per asset.

        public List<InterestTier> Assets => Tiers;

        /// <summary>
        /// Tiers starts as an empty list, so callers can add tiers at once; Assets returns this
        /// same list, so an addition shows under both names.
        /// </summary>
        public InterestsOnBalanceMessage() {
            this.Code = com.TalnoNor.Trading.message.Message.CODE_SELVIFEN_INTERESTS_ON_BALANCE_PLAN_MESSAGE;
            this.Tiers = new List<InterestTier>();
        }
    }

    public class InterestTier {
        public int Level;
        public double Rate;

        /// <summary>
        /// A tier with Level 3 reports AssetId 3.
        /// </summary>
        public int AssetId => Level;

    }
}
