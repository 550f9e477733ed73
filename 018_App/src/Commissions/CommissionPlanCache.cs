/*
 * Caches commission plans by integer id and applies plan messages to them. When dataCache.axrc is
 * false, each message builds a new plan that replaces the cached entry, and no event is raised.
 * Otherwise an existing plan is reinitialised in place, while a new one is stored and linked to
 * each account whose CommisionId matches. PlanUpdated is raised on that branch.
 */
using System.Collections.Concurrent;

namespace Commissions
{
    class CommissionPlanCache
    {
        readonly be.DataCache dataCache;

        /// <summary>
        /// Returns whichever dictionary is current, so a reference taken before ReplacePlans keeps
        /// pointing at the old one.
        /// </summary>
        internal ConcurrentDictionary<int, com.TalnoNor.Trading.cache.Comissions.CommissionPlan> Plans => plans;
        ConcurrentDictionary<int, com.TalnoNor.Trading.cache.Comissions.CommissionPlan> plans = new ConcurrentDictionary<int, com.TalnoNor.Trading.cache.Comissions.CommissionPlan>();

        internal event System.Action<com.TalnoNor.Trading.cache.Comissions.CommissionPlan> PlanUpdated;

        internal CommissionPlanCache(be.DataCache dataCache)
        {
            this.dataCache = dataCache;
        }

        internal void ReplacePlans(ConcurrentDictionary<int, com.TalnoNor.Trading.cache.Comissions.CommissionPlan> plans)
        {
            // Swaps the reference without copying; later lookups and updates use the dictionary
            // passed in.
            this.plans = plans;
        }
        internal com.TalnoNor.Trading.cache.Comissions.CommissionPlan GetPlan(int id)
        {
            com.TalnoNor.Trading.cache.Comissions.CommissionPlan a;

            plans.TryGetValue(id, out a);

            return a;
        }

        internal void ClearPlans()
        {
            plans.Clear();
        }

        internal void ApplyPlanMessage(am.cgg message)
        {
            try
            {
                if (dataCache.axrc == false)
                {
                    com.TalnoNor.Trading.cache.Comissions.CommissionPlan plan = new com.TalnoNor.Trading.cache.Comissions.CommissionPlan(dataCache);

                    plan.InitBy(message);

                    // The old plan object is dropped here, so accounts still holding it keep the
                    // previous settings.
                    plans[message.aios] = plan;
                }
                else
                {
                    if (!plans.TryGetValue(message.aios, out com.TalnoNor.Trading.cache.Comissions.CommissionPlan instance))
                    {
                        instance = new com.TalnoNor.Trading.cache.Comissions.CommissionPlan(dataCache);

                        instance.InitBy(message);

                        plans[message.aios] = instance;

                        // The accounts are copied into an array first, and the loop runs over that
                        // array rather than over the collection itself.
                        com.TalnoNor.Trading.cache.Account[] accounts = new com.TalnoNor.Trading.cache.Account[dataCache.axqk.__n7d8b87179d4989fc7e9905d0().Count];

                        dataCache.axqk.__n7d8b87179d4989fc7e9905d0().CopyTo(accounts, 0);

                        foreach (com.TalnoNor.Trading.cache.Account account in accounts)
                        {
                            if (account.CommisionId == message.aios)
                            {
                                // Only a newly created plan is linked to accounts here; a
                                // reinitialised plan is the same object already linked.
                                account.CommissionPlan = instance;
                            }
                        }
                    }
                    else
                    {
                        instance.InitBy(message);
                    }

                    PlanUpdated?.Invoke(instance);
                }
            }
            catch(System.Exception e)
            {
                com.TalnoNor.Trading.util.Utils.abfs(e);
            }
        }
    }
}
