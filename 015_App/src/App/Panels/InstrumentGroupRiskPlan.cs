using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace App.Panels
{
    /// <summary>
    /// The part of an account's risk plan that applies to one instrument group on one route (a symbol group, or a
    /// super group holding child groups): its plan items per product type. The account details panel makes one
    /// "max position value per symbol" row per group and product type whose limit is set.
    /// </summary>
    public class InstrumentGroupRiskPlan
    {
        private readonly int routeId;
        private readonly int instrumentGroupId;
        private readonly bool superGroup;
        private readonly Dictionary<ProductType, RiskPlanItem> items;
        private readonly List<InstrumentGroupRiskPlan> childGroups;

        public InstrumentGroupRiskPlan(int routeId, int instrumentGroupId, bool superGroup,
            Dictionary<ProductType, RiskPlanItem> items, List<InstrumentGroupRiskPlan> childGroups)
        {
            this.routeId = routeId;
            this.instrumentGroupId = instrumentGroupId;
            this.superGroup = superGroup;
            this.items = items ?? new Dictionary<ProductType, RiskPlanItem>();
            this.childGroups = childGroups ?? new List<InstrumentGroupRiskPlan>();
        }

        public int GetRouteId() => routeId;

        public int GetInstrumentGroupId() => instrumentGroupId;

        /// <summary>The group holds other groups (its limit is the super group's).</summary>
        public bool IsSuperGroup() => superGroup;

        /// <summary>The plan items of the group by product type.</summary>
        public IEnumerable<KeyValuePair<ProductType, RiskPlanItem>> GetRiskPlanItems() => items;

        /// <summary>The groups a super group holds (empty for a symbol group).</summary>
        public IReadOnlyList<InstrumentGroupRiskPlan> GetChildGroups() => childGroups;
    }
}
