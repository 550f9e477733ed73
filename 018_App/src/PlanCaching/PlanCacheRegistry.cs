/*
 * Keeps one PlanCache per plan id, creating it on that id's first message and updating it in place
 * on each later one. Lookups return null when the plan is unknown or holds only an empty default.
 */
using System;
using System.Collections.Concurrent;
using Trading.Orders;

namespace PlanCaching
{
    internal class PlanCacheRegistry
    {
        private readonly ConcurrentDictionary<long, PlanCache> _plans = new ConcurrentDictionary<long, PlanCache>();

        /// <summary>
        /// Returns null for an id that has not been seen since creation or since the last Clear.
        /// </summary>
        internal PlanCache GetPlanCache(long id)
        {
            PlanCache plan;

            _plans.TryGetValue(id, out plan);

            return plan;
        }

        internal void UpdateFromMessage(hr.PlanMessage message)
        {
            PlanCache userPlan;

            // The lookup and the insert are one step, so concurrent first messages for
            // one id share the single stored cache.
            userPlan = _plans.GetOrAdd(message.ayur, id => new PlanCache(id));

            // The update happens before listeners are told, so PlanChanged handlers see the new
            // rules.
            userPlan.ApplyMessage(message);

            PlanChanged?.Invoke(userPlan);
        }

        /// <summary>
        /// Returns null for a null instrument, a missing plan id, an unknown plan, or a plan whose
        /// IsEmpty is true.
        /// </summary>
        public AmountEntry GetDataForPlan(long? planId, GAIB instr)
        {
            if (instr == null || !planId.HasValue)
                return null;

            var plan = GetPlanCache(planId.Value);

            if (plan == null || plan.IsEmpty)
                return null;

            return plan.ResolveData(instr);
        }

        /// <summary>
        /// PlanCache objects already handed out stay usable but are no longer reachable by id, and
        /// PlanChanged is not raised.
        /// </summary>
        public void Clear()
        {
            _plans.Clear();
        }

        /// <summary>
        /// A public delegate field, so assigning it with = replaces any earlier handler.
        /// </summary>
        public Action<PlanCache> PlanChanged;
    }
}
