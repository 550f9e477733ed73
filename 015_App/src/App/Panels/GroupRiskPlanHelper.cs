using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace App.Panels
{
    /// <summary>
    /// The instrument-group parts of an account's risk plan for one margin type, as the account details panel lists
    /// them. The risk plans this terminal receives (RiskPlanMessage: rows of RiskPlanData per instrument / product
    /// type, kept in the plan's RiskPlanCache) carry no instrument-group parts, so there are none: the panel shows no
    /// per-group rows and finds no group item for a row key.
    /// </summary>
    public static class GroupRiskPlanHelper
    {
        private static readonly IReadOnlyList<InstrumentGroupRiskPlan> none = new List<InstrumentGroupRiskPlan>();

        /// <summary>The plan's instrument groups (with their items) for the margin type; empty without a plan.</summary>
        public static IReadOnlyList<InstrumentGroupRiskPlan> GetGroupRiskPlans(RiskPlan riskPlan, MarginTypes marginType)
        {
            return none;
        }

        /// <summary>The plan item of that group, route and product type for the margin type; null when the plan has none.</summary>
        public static RiskPlanItem GetRiskPlanItem(RiskPlan riskPlan, MarginTypes marginType, int routeId, int instrumentGroupId, ProductType productType)
        {
            foreach (InstrumentGroupRiskPlan group in GetGroupRiskPlans(riskPlan, marginType))
            {
                RiskPlanItem item = Find(group, routeId, instrumentGroupId, productType);
                if (item != null)
                {
                    return item;
                }
            }
            return null;
        }

        private static RiskPlanItem Find(InstrumentGroupRiskPlan group, int routeId, int instrumentGroupId, ProductType productType)
        {
            if (group.GetRouteId() == routeId && group.GetInstrumentGroupId() == instrumentGroupId)
            {
                foreach (KeyValuePair<ProductType, RiskPlanItem> item in group.GetRiskPlanItems())
                {
                    if (item.Key == productType)
                    {
                        return item.Value;
                    }
                }
            }
            foreach (InstrumentGroupRiskPlan child in group.GetChildGroups())
            {
                RiskPlanItem item = Find(child, routeId, instrumentGroupId, productType);
                if (item != null)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
