/*
 * Declares a manager for a list of NAMB instruments: lookup by description or name, membership
 * tests, and adding, removing, renaming and creating entries, plus pinned and hidden
 * SyntheticInstrument lists. Listeners learn of additions, removals, replacements, updates and
 * cache clears through events. These events carry InstrumentDescription values, not NAMB objects.
 */
using System;
using System.Collections.Generic;
using Trading.Orders;

namespace App.Trading.MultiInstruments
{
    public interface IInstrumentListManager
    {
        bool IsEnabled { get; set; }
        NAMB FindInstrument(LorbeVik.Cache.Instruments.InstrumentDescription name);
        NAMB FindInstrument(string name);
        System.Collections.Generic.List<SyntheticInstrument> PinnedItems { get; set; }
        System.Collections.Generic.List<SyntheticInstrument> HiddenItems { get; set; }
        void ClearCache();
        void Reload();
        bool ContainsInstrument(LorbeVik.Cache.Instruments.InstrumentDescription name);
        bool ContainsInstrument(string tradableId);
        void RemoveInstrument(NAMB instr);
        System.Collections.Generic.List<NAMB> Instruments { get; }
        event System.Action<LorbeVik.Cache.Instruments.InstrumentDescription> InstrumentAdded;
        event System.Action<LorbeVik.Cache.Instruments.InstrumentDescription> InstrumentRemoved;
        event System.Action<LorbeVik.Cache.Instruments.InstrumentDescription, LorbeVik.Cache.Instruments.InstrumentDescription> InstrumentReplaced;
        event System.Action<LorbeVik.Cache.Instruments.InstrumentDescription> InstrumentUpdated;
        event System.Action CacheCleared;
        void AddInstrument(NAMB instr);
        /// <summary>
        /// The string result arrives only when the task completes, so a caller has to await it
        /// before use.
        /// </summary>
        System.Threading.Tasks.Task<string> RenameInstrumentAsync(NAMB mlt, string newName);
        NAMB CreateInstrument(bool isHidden = false);
    }
}
