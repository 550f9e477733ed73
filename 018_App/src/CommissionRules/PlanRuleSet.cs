/*
 * Holds one plan's commission rules and answers which rule applies to an instrument. Load replaces
 * the whole set from a message: it clears both lookup tables and the fallback, then files each
 * entry by AddRule under an instrument key, a group key or the fallback. FindRule then checks the
 * instrument table first, then the group table, then returns the fallback.
 */
using System.Collections.Concurrent;

namespace CommissionRules
{
    public class PlanRuleSet
    {
        OrderEditing.ctd defaultRule;
        public long PlanId { get; private set; }
        /// <summary>
        /// True only when both tables are empty and a fallback exists whose three fields are all
        /// default; with no fallback at all it is false.
        /// </summary>
        public bool IsEmpty => instrumentRules.Count == 0 && groupRules.Count == 0 && defaultRule != null && defaultRule.bbbc == default && defaultRule?.bbba == default && defaultRule?.bbbb == default;
        public string Version { get; private set; }

        public OrderEditing.ctd FindRule(OrderEditing.Instrument instr)
        {
            if (instr == default)
            {
                return default;
            }

            OrderEditing.ctd data;

            // The instrument match wins, so an instrument listed both by id and by group gets its
            // own rule.
            if (instrumentRules.TryGetValue(instr.InstrumentId, out data))
            {
                return data;
            }
            else if (groupRules.TryGetValue(instr.GroupId, out data))
            {
                return data;
            }

            // This may be null when the message carried no entry without an instrument or group
            // key.
            return defaultRule;
        }

        ConcurrentDictionary<string, OrderEditing.ctd> instrumentRules = new ConcurrentDictionary<string, OrderEditing.ctd>();
        ConcurrentDictionary<int, OrderEditing.ctd> groupRules = new ConcurrentDictionary<int, OrderEditing.ctd>();

        public PlanRuleSet(long id)
        {
            PlanId = id;
        }

        public void Load(ab.buy message)
        {
            Version = message.ayyi;

            instrumentRules.Clear();

            groupRules.Clear();

            defaultRule = null;

            // Entries with the same key overwrite earlier ones, and the last keyless entry becomes
            // the fallback.
            message.ayyj.ForEach(d => AddRule(d));
        }

        void AddRule(OrderEditing.ctd data)
        {
            // A non-empty bbbb takes precedence, so an entry with both bbbb and bbba set is filed
            // only by instrument.
            if (!string.IsNullOrEmpty(data.bbbb))
            {
                instrumentRules[data.bbbb] = data;
            }
            else if (data.bbba.HasValue)
            {
                groupRules[data.bbba.Value] = data;
            }
            else
            {
                defaultRule = data;
            }
        }
    }
}
