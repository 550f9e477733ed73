/*
 * Builds and searches risk plan data by margin type. BuildRiskPlanGroups keeps only items of the
 * requested margin type and wraps each surviving key in a RiskPlanGroup tagged with its super
 * group from the order cache. It then nests each group under a group whose GroupId matches and
 * returns the groups left at the top. FindRiskPlanItem does a linear lookup without building
 * groups.
 */
using com.TalnoNor.Trading.cache;
using System.Collections.Generic;

namespace Trading.Orders
{
    class RiskPlanGrouper
    {
        public static List<RiskPlanGroup> BuildRiskPlanGroups(RiskPlan riskPlan, MarginTypes marginType)
        {
            Dictionary<RiskPlanDataKey, Dictionary<ProductType, RiskPlanItem>> filteredDict = FilterByMarginType(riskPlan, marginType);
            List<RiskPlanGroup> instrGroups = new List<RiskPlanGroup>();

            foreach (var item in filteredDict)
            {
                RiskPlanGroup group = new RiskPlanGroup((int)global::Charting.UserSession.Current.DCache.OrderCache.FindGroup(item.Key.GroupId.Value).SuperGroupId, item.Key, item.Value);
                instrGroups.Add(group);
            }

            // A copy is needed because the loop below walks instrGroups while removing nested
            // groups from the returned list.
            List<RiskPlanGroup> filteredGroups = new List<RiskPlanGroup>(instrGroups);

            foreach (var instrGroupItem in instrGroups)
            {
                // -1 marks a group with no super group, so such a group stays at the top level.
                if (instrGroupItem.SuperGroupId == -1)
                    continue;

                // Several keys may share a GroupId on different routes, and Find picks the first
                // in list order. For groups 5 (super -1), 7 (super 5) and 9 (super 7), 7 goes
                // under 5 and 9 under 7, leaving only 5 in the result.
                RiskPlanGroup parentGroup = instrGroups.Find(instrGroup => instrGroup.GroupId == instrGroupItem.SuperGroupId);

                if (parentGroup != null)
                {
                    parentGroup.AddSubGroup(instrGroupItem);
                    filteredGroups.Remove(instrGroupItem);
                }
            }

            return filteredGroups;
        }

        private static Dictionary<RiskPlanDataKey, Dictionary<ProductType, RiskPlanItem>> FilterByMarginType(RiskPlan riskPlan, MarginTypes marginTypes)
        {
            Dictionary<RiskPlanDataKey, Dictionary<ProductType, RiskPlanItem>> outputDict = new Dictionary<RiskPlanDataKey, Dictionary<ProductType, RiskPlanItem>>();

            foreach (var riskPlanSettingsPair in riskPlan.RiskPlanCache.RiskPlanDataDictionary)
            {
                RiskPlanDataKey key = riskPlanSettingsPair.Key;

                // Dropping keys without a GroupId here lets RiskPlanGroup.GroupId read .Value
                // without throwing.
                if (key.GroupId == null)
                    continue;

                foreach (var productTypePair in riskPlanSettingsPair.Value.Items)
                {
                    ProductType productType = productTypePair.Key;
                    RiskPlanItem item = productTypePair.Value;

                    if (item.CalculateMarginType == null || item.CalculateMarginType.Value != marginTypes)
                        continue;

                    // Only keys with at least one matching item get an entry, so the result holds
                    // no empty inner maps.
                    if (!outputDict.TryGetValue(key, out var dict))
                    {
                        dict = new Dictionary<ProductType, RiskPlanItem>();
                        outputDict.Add(key, dict);
                    }

                    dict.Add(productType, item);
                }
            }

            return outputDict;
        }

        public static RiskPlanItem FindRiskPlanItem(RiskPlan riskPlan, MarginTypes marginTypes, int routeId, int instrumentGroupId, ProductType productType)
        {
            foreach (var riskPlanSettingsPair in riskPlan.RiskPlanCache.RiskPlanDataDictionary)
            {
                RiskPlanDataKey key = riskPlanSettingsPair.Key;

                // The nullable fields use lifted equality, so a key with a null RouteId or GroupId
                // never matches.
                if (key.RouteId != routeId)
                    continue;
                if (key.GroupId != instrumentGroupId)
                    continue;

                foreach (var pair in riskPlanSettingsPair.Value.Items)
                {
                    if (pair.Key != productType)
                        continue;

                    RiskPlanItem item = pair.Value;
                    if (item.CalculateMarginType != marginTypes)
                        continue;

                    return item;
                }
            }

            return null;
        }
    }
}
