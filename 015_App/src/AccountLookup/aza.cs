using System;
using Trading.Orders;

namespace AccountLookup
{
    /// <summary>InstrumentFilter (the symbol lookup's model made for a listing and a filter) under its hashed name.</summary>
    public static class aza
    {
        public static InstrumentDataProvider afab(Data2.InstrumentSortType sortType, Func<IInstrument, bool> filter)
        {
            return InstrumentFilter.Create(sortType, filter);
        }
    }
}
