using System;
using Trading.Orders;

namespace AccountLookup
{
    /// <summary>
    /// Makes the model of a symbol lookup or symbol dialog (the first argument of AdvancedSymbolLookup and of
    /// AdvancedSymbolLookupDropDownForm.SelectInstruments) for the way the instruments are listed and the
    /// instruments it may offer: by symbol, or every kind as the instrument cache gives them; a filter keeps only
    /// the instruments it accepts (null: all).
    /// </summary>
    public static class InstrumentFilter
    {
        public static InstrumentDataProvider Create(Data2.InstrumentSortType sortType, Func<IInstrument, bool> filter)
        {
            InstrumentDataProvider provider = new InstrumentDataProvider();
            provider.SortBySymbol = sortType == Data2.InstrumentSortType.BySymbol;
            if (filter != null)
            {
                provider.ExcludeFilter = instrument => !filter(instrument);
            }
            return provider;
        }
    }
}
