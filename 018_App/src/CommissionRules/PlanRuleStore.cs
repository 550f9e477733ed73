/*
 * Keeps one PlanRuleSet per plan id, building it the first time a message for that id arrives.
 * ApplyMessage reloads the set in place and then notifies RuleSetUpdated. FindRule resolves an
 * instrument through the plan's set.
 */
using System.Collections.Concurrent;

namespace CommissionRules
{
    class PlanRuleStore
    {
        public System.Action<PlanRuleSet> RuleSetUpdated;

        ConcurrentDictionary<long, PlanRuleSet> ruleSets = new ConcurrentDictionary<long, PlanRuleSet>();

        internal PlanRuleSet GetRuleSet(long id)
        {
            ruleSets.TryGetValue(id, out PlanRuleSet plan);

            return plan;
        }
        
        internal void ApplyMessage(ab.buy message)
        {
            // An existing set is reused, so references held elsewhere see the reloaded rules.
            if (!ruleSets.TryGetValue(message.ayyh, out PlanRuleSet plan))
            {
                plan = ruleSets[message.ayyh] = new PlanRuleSet(message.ayyh);
            }

            plan.Load(message);

            RuleSetUpdated?.Invoke(plan);
        }

        public OrderEditing.ctd FindRule(long? planId, OrderEditing.Instrument instr)
        {
            if (instr == default(OrderEditing.Instrument) || planId == default(long?))
            {
                return default;
            }

            PlanRuleSet cashCommission = GetRuleSet(planId.Value);

            // An unknown plan and a set that counts as empty both give null, the same result as a
            // null instrument or plan id.
            if (cashCommission == default || cashCommission.IsEmpty)
            {
                return default;
            }

            return cashCommission.FindRule(instr);
        }

        public void Clear()
        {
            ruleSets.Clear();
        }
    }
}
