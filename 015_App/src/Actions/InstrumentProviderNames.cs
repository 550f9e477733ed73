using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorbeVik.Cache.Instruments;
using SymbolOptions;

namespace Actions
{
    /// <summary>
    /// The symbol lookup's instrument source (InstrumentSelector's IInstrumentCache) is the session's instrument
    /// provider (Charting.IInstrumentProvider); these are the selector's questions to it: the instruments of the
    /// lookup's kinds, and whether instruments are searched on the server.
    /// </summary>
    public static class InstrumentProviderNames
    {
        extension(Charting.IInstrumentProvider provider)
        {
            /// <summary>
            /// The instruments of the lookup's kinds: options only beside stocks, portfolio instruments with combo
            /// strategies (as the symbol lookup's picker maps these flags).
            /// </summary>
            public List<Trading.Orders.IInstrument> GetInstrumentDescriptions(InstrumentTypeFlags types)
            {
                SymbolOptions2 kinds = SymbolOptions2.All;
                if (!types.HasFlag(InstrumentTypeFlags.Stock))
                {
                    kinds &= ~SymbolOptions2.Options;
                }
                if (types.HasFlag(InstrumentTypeFlags.COMBO_STRATEGY))
                {
                    kinds |= SymbolOptions2.Portfolio;
                }
                return provider.GetInstrumentsByType(kinds) ?? new List<Trading.Orders.IInstrument>();
            }

            /// <summary>
            /// The instrument list is not fixed: instruments are searched on the server (the cache's remote lookup),
            /// not only in the loaded list.
            /// </summary>
            public bool IsLookupOnlyMode()
            {
                App.DataSource.InstrumentCache cache = provider as App.DataSource.InstrumentCache;
                return cache != null && cache.UseRemoteLookup;
            }

        }
    }
}
