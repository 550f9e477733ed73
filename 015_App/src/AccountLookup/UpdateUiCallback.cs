using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace AccountLookup
{
    /// <summary>
    /// Called by the symbol lookup's tree filling when it is done: the exchanges found, the instrument
    /// counts by type (all and after the filter), and whether exchanges and types are shown as levels.
    /// </summary>
    public delegate void UpdateUiCallback(List<string> allExchanges, Dictionary<InstrumentTypeEnum, int> counts, Dictionary<InstrumentTypeEnum, int> filteredCounts, bool showExchanges, bool showInstrumentTypes);
}
