/*
 * Keeps commission plans keyed by plan id and applies plan messages to them. UpdatePlan branches
 * on cache.axmk: when false it stores a freshly built plan and stops; when true it either builds a
 * plan and links it to matching accounts or reinitialises the existing one, then raises
 * PlansChanged. Plans returns whichever dictionary SetPlans last installed.
 */
using System;
using System.Collections.Concurrent;
using Trading.Orders;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace Codes
{
    internal class CommissionPlanCache
    {
        private hv.DataCache2 cache;

        internal ConcurrentDictionary<int, CommissionPlan> Plans => commissionPlans;

        private ConcurrentDictionary<int, CommissionPlan> commissionPlans = new ConcurrentDictionary<int, CommissionPlan>();

        internal event Action<CommissionPlan> PlansChanged;

        internal CommissionPlanCache(hv.DataCache2 dataCache)
        {
            cache = dataCache;
        }

        /// <summary>
        /// Swaps the dictionary reference, so later reads and updates use the new one.
        /// </summary>
        internal void SetPlans(ConcurrentDictionary<int, CommissionPlan> plans)
        {
            commissionPlans = plans;
        }

        internal CommissionPlan GetPlan(int id)
        {
            // Unknown ids yield null.
            commissionPlans.TryGetValue(id, out var value);
            return value;
        }

        internal void ClearPlans()
        {
            commissionPlans.Clear();
        }

        internal void UpdatePlan(ap.PlanMessage message)
        {
            try
            {
                if (!cache.axmk)
                {
                    CommissionPlan commissionPlan = new CommissionPlan(cache);
                    commissionPlan.InitBy(message);
                    // Overwrites any plan stored under this id; this branch neither links accounts
                    // nor raises PlansChanged.
                    commissionPlans[message.ajur] = commissionPlan;
                }
                else
                {
                    if (!commissionPlans.TryGetValue(message.ajur, out var value))
                    {
                        value = new CommissionPlan(cache);
                        value.InitBy(message);
                        commissionPlans[message.ajur] = value;
                        // The loop runs over an array copy of the accounts; each account whose
                        // first, second or third commission id matches gets the new plan in that
                        // slot.
                        Account[] array = new Account[cache.axlq.__ndc447361cb5b30f2520f5def().Count];
                        cache.axlq.__ndc447361cb5b30f2520f5def().CopyTo(array, 0);
                        Account[] array2 = array;
                        foreach (Account account in array2)
                        {
                            if (account.CommisionId == message.ajur)
                            {
                                account.CommissionPlan = value;
                            }
                            if (account.CommisionId2 == message.ajur)
                            {
                                account.CommissionPlan2 = value;
                            }
                            if (account.CommisionId3 == message.ajur)
                            {
                                account.CommissionPlan3 = value;
                            }
                        }
                    }
                    else
                    {
                        // Reinitialises the stored instance in place, so the dictionary entry is
                        // not replaced.
                        value.InitBy(message);
                    }
                    PlansChanged?.Invoke(value);
                }
            }
            catch (Exception exception)
            {
                // Exceptions go to Utils.abmf without a rethrow, so any steps done before a
                // failure stay applied.
                Utils.abmf(exception);
            }
        }
    }
}
