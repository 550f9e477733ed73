/*
 * Keeps commission plans keyed by int plan id and builds or refreshes them from commission plan
 * messages. ApplyPlanMessage is the single entry point for updates, and its behaviour depends on
 * whether the data cache is ready. Once it is ready, the method creates or reinitialises a plan,
 * binds new plans to matching accounts, and then raises PlanUpdated. GetPlan and Plans read the
 * same dictionary that Reset clears and ReplacePlans swaps out.
 */
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Trading.CommissionSettings
{
    /// <summary>
    /// Подписчик на планы комиссий
    /// </summary>
    internal class PlanCache
    {
        private TradeHistory.DataCache2 dataCache;

        /// <summary>
        /// Планы комиссий
        /// </summary>
        internal ConcurrentDictionary<int, CommissionPlan> Plans { get => plans; }
        private ConcurrentDictionary<int, CommissionPlan> plans = new ConcurrentDictionary<int, CommissionPlan>();

        /// <summary>
        /// Событие добавления плана
        /// </summary>
        internal event Action<CommissionPlan> PlanUpdated
        {
            add { planUpdated += value; }
            remove { planUpdated -= value; }
        }
        private Action<CommissionPlan> planUpdated;

    
        internal PlanCache(TradeHistory.DataCache2 dataCache)
        {
            this.dataCache = dataCache;
        }

        internal void ReplacePlans(ConcurrentDictionary<int, CommissionPlan> plans)
        {
            // The dictionary reference is swapped rather than its entries copied, so later updates
            // go into the passed-in dictionary.
            this.plans = plans;
        }

        internal CommissionPlan GetPlan(int id)
        {
            // Returns null when no plan with this id is stored.
            plans.TryGetValue(id, out var plan);

            return plan;
        }

        internal void Reset()
        {
            plans.Clear();
        }

        internal void ApplyPlanMessage(App.Alerts.CommissionPlanMessage message)
        {
            try
            {
                // Before the cache is ready, every message builds a fresh plan that overwrites any
                // stored one, and no accounts are bound and no event is raised.
                if (!dataCache.IsReady)
                {
                    CommissionPlan comissionPlan = new CommissionPlan(dataCache);
                    comissionPlan.InitBy(message);
                    plans[message.planId] = comissionPlan;
                }
                else
                {
                    CommissionPlan comissionPlan;
                    if (!plans.TryGetValue(message.planId, out comissionPlan))
                    {
                        // The plan is put into the dictionary only after InitBy succeeds, so a
                        // failed initialisation leaves nothing in the cache.
                        comissionPlan = new CommissionPlan(dataCache);
                        comissionPlan.InitBy(message);
                        plans[message.planId] = comissionPlan;

                        // ToArray takes a snapshot of the account list before the loop assigns
                        // plans.
                        foreach (var account in dataCache.AccountCache.GetAccounts().ToArray())
                            if (account.CommisionId == message.planId)
                                account.CommissionPlan = comissionPlan;
                    }
                    else
                    {
                        // An existing plan is reinitialised in place, so accounts already holding
                        // it see the new data without being rebound.
                        comissionPlan.InitBy(message);
                    }

                    planUpdated?.Invoke(comissionPlan);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failing message raises no
                // PlanUpdated event.
                Utils.LogException(ex);
            }
        }
    }
}
