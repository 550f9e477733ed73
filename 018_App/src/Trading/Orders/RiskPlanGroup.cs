/*
 * One node in a tree of risk plan entries. It holds the per-product items for one route-and-group
 * key, the id of its super group, and the child groups that RiskPlanGrouper attaches.
 */
using com.TalnoNor.Trading.cache;
using System.Collections.Generic;

namespace Trading.Orders
{
    class RiskPlanGroup
    {
        private readonly Dictionary<ProductType, RiskPlanItem> items = new Dictionary<ProductType, RiskPlanItem>();
        private readonly List<RiskPlanGroup> subGroups = new List<RiskPlanGroup>();

        private readonly int superGroupId;
        private readonly RiskPlanDataKey riskPlanDataKey;

        public RiskPlanGroup(int superGroupId, RiskPlanDataKey riskPlanDataKey, Dictionary<ProductType, RiskPlanItem> riskPlanItems)
        {
            this.superGroupId = superGroupId;
            this.riskPlanDataKey = riskPlanDataKey;
            // The caller's dictionary replaces the empty one from the field initializer, so Items
            // exposes that same instance.
            items = riskPlanItems;
        }

        public int SuperGroupId
        {
            get { return superGroupId; }
        }

        public int GroupId
        {
            // Throws if the key has no GroupId; RiskPlanGrouper builds groups only from keys that
            // have one.
            get { return riskPlanDataKey.GroupId.Value; }
        }

        public int RouteId
        {
            get { return riskPlanDataKey.RouteId.Value; }
        }

        public bool HasSubGroups
        {
            get { return SubGroups.Count > 0; }
        }

        public IReadOnlyDictionary<ProductType, RiskPlanItem> Items
        {
            get { return items; }
        }

        public IReadOnlyList<RiskPlanGroup> SubGroups
        {
            get { return subGroups; }
        }

        public void AddSubGroup(RiskPlanGroup group)
        {
            subGroups.Add(group);
        }
    }
}
