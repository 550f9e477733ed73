using System;
using System.Collections.Generic;
using System.Linq;
using Data2;

namespace Screens
{
    /// <summary>
    /// Names the instrument types screen calls on the instrument cache: the instruments listed by name (ByName = the
    /// symbol lookup's Alphabetical order, by ShortName as InstrumentDataProvider sorts them).
    /// </summary>
    internal static class TypesManagerScreenNames
    {
        extension(App.DataSource.InstrumentCache cache)
        {
            /// <summary>
            /// Every instrument of the cache but the hardware ones (the screen adds those from GetHardwareInstruments), by symbol (BySymbol, Alphabetical = ByName: ShortName, case ignored), else in
            /// the cache's order.
            /// </summary>
            public List<Trading.Orders.IInstrument> getSortedInstruments(InstrumentSortType sortType)
            {
                IEnumerable<Trading.Orders.IInstrument> instruments = cache.GetAllInstruments().Where(x => x.InstrType != LorbeVik.Cache.Instruments.InstrumentTypeEnum.HARDWARE);
                if (sortType == InstrumentSortType.BySymbol || sortType == InstrumentSortType.Alphabetical)
                {
                    instruments = instruments.OrderBy(x => x.ShortName, StringComparer.OrdinalIgnoreCase);
                }
                return instruments.ToList();
            }
        }

        extension(Charting.UserSession session)
        {
            /// <summary>The session's hardware instruments (the cache's instruments of the HARDWARE type).</summary>
            public HardwareInstruments GetHardwareInstruments()
            {
                return new HardwareInstruments(session.DCache.Instruments);
            }
        }
    }

    /// <summary>The hardware instruments of the session's instrument cache.</summary>
    internal class HardwareInstruments
    {
        private readonly App.DataSource.InstrumentCache cache;

        public HardwareInstruments(App.DataSource.InstrumentCache cache)
        {
            this.cache = cache;
        }

        /// <summary>The hardware instruments as a list (empty when there are none).</summary>
        public List<Trading.Orders.IInstrument> HwsB()
        {
            return cache.GetAllInstruments().Where(x => x.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.HARDWARE).Cast<Trading.Orders.IInstrument>().ToList();
        }
    }
}
