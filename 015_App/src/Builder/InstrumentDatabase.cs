using System.Collections.Generic;

namespace Builder
{
    /// <summary>The instruments of the session's instrument cache a back test can be given, in the cache's sort order.</summary>
    internal class InstrumentDatabase
    {
        private readonly App.DataSource.InstrumentCache cache;

        internal InstrumentDatabase(App.DataSource.InstrumentCache cache)
        {
            this.cache = cache;
            Instruments = new List<Trading.Orders.IInstrument>();
        }

        /// <summary>The loaded instruments (empty until LoadInstruments).</summary>
        internal List<Trading.Orders.IInstrument> Instruments { get; private set; }

        /// <summary>Loads the cache's instruments whose name matches the pattern (null or empty: all of them).</summary>
        internal void LoadInstruments(string pattern)
        {
            var list = new List<Trading.Orders.IInstrument>();
            if (cache != null)
            {
                foreach (var instrument in string.IsNullOrEmpty(pattern) ? cache.GetAllInstruments() : cache.FilterInstrumentsByPattern(pattern))
                    list.Add(instrument);
            }
            Instruments = list;
        }
    }
}
