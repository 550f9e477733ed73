using System.Collections.Generic;
using AccountLookup;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace App.Panels
{
    /// <summary>The names the ladder panel calls on the session, the account list and its symbol lookup.</summary>
    internal static class ScalperPanelNames
    {

        /// <summary>
        /// The "no account" entry the account lookup starts on for an administrator without an account of
        /// his own: no account (the lookup then shows no selection).
        /// </summary>
        public static Account GetNullAccount(this Accounts2.IAccountRepository accounts)
        {
            return null;
        }

        /// <summary>
        /// The lookup offers the given instrument types: they are kept on its provider and the provider's
        /// kind mask is applied again (with the portfolio / analytics restrictions SetInstrumentTypeFilter makes).
        /// </summary>
        public static void SetInstrumentTypeFilter(this AdvancedSymbolLookup lookup, HashSet<InstrumentTypeEnum> types)
        {
            if (lookup.DataProvider == null)
                return;
            lookup.DataProvider.InstrumentTypes = types;
            lookup.SetInstrumentTypeFilter(lookup.DataProvider.InstrumentTypeMask);
        }
    }
}
