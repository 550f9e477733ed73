using System;
using System.Collections.Generic;

namespace FastTrading
{
    /// <summary>
    /// The client settings' fast-trading amounts: a set per instrument (by its full name) and a default set for the
    /// instruments that have none of their own. No set (null) when neither was set up: the amount box then starts at
    /// the instrument's minimum deal amount.
    /// </summary>
    public class FastTradingAmountSettings
    {
        private readonly Dictionary<string, FastTradingAmountSet> sets = new Dictionary<string, FastTradingAmountSet>(StringComparer.OrdinalIgnoreCase);

        public FastTradingAmountSet DefaultSet { get; set; }

        public void SetInstrumentAmounts(string instrumentName, FastTradingAmountSet set)
        {
            sets[instrumentName] = set;
        }

        public FastTradingAmountSet getClientSettingsInstrumentFastTradingAmountByLiquidity(IInstrument instrument)
        {
            FastTradingAmountSet set;
            string name = instrument != null ? instrument.FullName : null;
            if (name != null && sets.TryGetValue(name, out set))
            {
                return set;
            }
            return DefaultSet;
        }
    }
}
