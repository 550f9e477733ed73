/*
 * Holds one plan's amount rules and resolves an instrument to a rule in a fixed order: by
 * instrument id, then by group id, then the default rule. ApplyMessage replaces every rule in one
 * step. Both reads and the rebuild take _sync, so a lookup never sees a half-rebuilt plan.
 */
using System.Collections.Concurrent;
using Trading.Orders;

namespace PlanCaching
{
    public class PlanCache
    {
        /// <summary>
        /// True only when there are no keyed rules and a default exists whose Amount is 0 and whose
        /// OptionalId and Code are null. A plan with no rules at all and no default is therefore
        /// not empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                lock (_sync)
                {
                    return _rules.Count == 0 && _rulesByGroup.Count == 0 && _defaultRule != null
                        && _defaultRule.Amount == 0d && _defaultRule.OptionalId == null && _defaultRule.Code == null;
                }
            }
        }

        public long PlanId { get; private set; }

        public string PlanName { get; private set; }

        /// <summary>
        /// A null instrument gives null. A rule keyed by InstrumentId is used before one keyed by
        /// GroupId. If neither matches, _defaultRule is returned, which may be null.
        /// </summary>
        public AmountEntry ResolveData(GAIB instr)
        {
            if (instr == null)
                return null;

            lock (_sync)
            {
                AmountEntry rule;

                if (_rules.TryGetValue(instr.InstrumentId, out rule))
                    return rule;

                if (_rulesByGroup.TryGetValue(instr.GroupId, out rule))
                    return rule;

                return _defaultRule;
            }
        }

        public PlanCache(long id)
        {
            PlanId = id;
        }

        /// <summary>
        /// Clearing and rebuilding under the lock keeps ResolveData from seeing an empty or partly
        /// filled plan during the update.
        /// </summary>
        public void ApplyMessage(hr.PlanMessage message)
        {
            lock (_sync)
            {
                PlanName = message.ayus;
                _rules.Clear();
                _rulesByGroup.Clear();
                _defaultRule = null;

                message.ayut.ForEach(AddRule);
            }
        }

        /// <summary>
        /// A non-empty Code puts the entry under _rules, otherwise a set OptionalId puts it under
        /// _rulesByGroup, otherwise it becomes the default. For repeated keys or several defaults
        /// the last entry wins. For example, two entries with Code "X" leave only the second.
        /// </summary>
        private void AddRule(AmountEntry data)
        {
            if (!string.IsNullOrEmpty(data.Code))
            {
                _rules[data.Code] = data;
            }
            else if (data.OptionalId != null)
            {
                _rulesByGroup[data.OptionalId.Value] = data;
            }
            else
            {
                _defaultRule = data;
            }
        }

        private readonly ConcurrentDictionary<string, AmountEntry> _rules = new ConcurrentDictionary<string, AmountEntry>();
        private readonly ConcurrentDictionary<int, AmountEntry> _rulesByGroup = new ConcurrentDictionary<int, AmountEntry>();

        private AmountEntry _defaultRule;

        private readonly object _sync = new object();
    }
}
