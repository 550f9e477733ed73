using System.Collections.Generic;
using com.TalnoNor.Trading.cache.Comissions;

namespace com.TalnoNor.Trading.cache
{
    public partial class Account
    {
        /// <summary>
        /// The account's commission plans that are set (CommissionPlan, CommissionPlan2, CommissionPlan3),
        /// as the instrument details panel lists their fees.
        /// </summary>
        public List<CommissionPlan> CommissionPlansList
        {
            get
            {
                List<CommissionPlan> plans = new List<CommissionPlan>();
                if (CommissionPlan != null)
                    plans.Add(CommissionPlan);
                if (CommissionPlan2 != null)
                    plans.Add(CommissionPlan2);
                if (CommissionPlan3 != null)
                    plans.Add(CommissionPlan3);
                return plans;
            }
        }
    }
}
