using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache.instruments;

namespace OrderEntry2
{
    /// <summary>
    /// The provider of the symbols to store in the selected list (the watchlist hands in its rows; VirtSaveList
    /// reads it) and the save of the selected list under the name the watchlist calls.
    /// </summary>
    public partial class SymbolBasketOrderList
    {
        private Func<List<InstrumentItem>> aiax;

        public Func<List<InstrumentItem>> GetSelectedSymbols
        {
            get { return aiax; }
            set { aiax = value; }
        }

        public void FlushSelected()
        {
            VirtSaveList();
        }
    }
}
