/*
 * Indexes instruments twice, by instrument id then route id and by route id then instrument id, so
 * one instrument can be found from either key and all instruments of a route can be reached at
 * once. ApplyInstrumentMessage is the entry point for incoming data. It updates an existing
 * instrument in place, or builds a new DataInstrument, stores it in both indexes and raises
 * InstrumentUpdated; in both cases it then asks the parent cache to refresh hide-route visibility.
 * Route messages walk the route index to rewrite the route name and quote route on each stored
 * instrument. ClearInstruments empties both indexes together.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace InstrumentSupport
{
    /// <summary>
    /// Holds a three-state flag: the parameterless constructor leaves Value null, and the other
    /// constructor sets it to true or false.
    /// </summary>
    internal class NullableFlag
    {
        internal bool? Value = null;

        internal NullableFlag()
        {
        }

        internal NullableFlag(bool result)
        {
            Value = result;
        }
    }

    public class InstrumentCache
    {
        public event Action<OrderEditing.Instrument> InstrumentUpdated;

        /// <summary>
        /// The outer key is the instrument id and the inner key is the route id; the same object
        /// sits in instrumentsByRoute under the swapped keys.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<int, OrderEditing.Instrument>> instrumentsById = new ConcurrentDictionary<string, ConcurrentDictionary<int, OrderEditing.Instrument>>();

        private readonly ConcurrentDictionary<int, ConcurrentDictionary<string, OrderEditing.Instrument>> instrumentsByRoute = new ConcurrentDictionary<int, ConcurrentDictionary<string, OrderEditing.Instrument>>();

        private be.DataCache dataCache;

        private App.Trading.Cache.InstrumentCache parent;

        public InstrumentCache(be.DataCache dataCache, App.Trading.Cache.InstrumentCache parent)
        {
            this.dataCache = dataCache;
            this.parent = parent;
        }

        /// <summary>
        /// Writes the instrument into both indexes, creating the inner dictionary when an id or a
        /// route is seen for the first time, and only then raises InstrumentUpdated so handlers can
        /// already find it. A repeated id and route pair replaces the stored instrument.
        /// </summary>
        private void AddInstrument(OrderEditing.Instrument instrument, string instrumentID, int routeId)
        {
            if (!instrumentsById.TryGetValue(instrumentID, out var value))
            {
                instrumentsById[instrumentID] = (value = new ConcurrentDictionary<int, OrderEditing.Instrument>());
            }

            value[routeId] = instrument;
            if (!instrumentsByRoute.TryGetValue(routeId, out var value2))
            {
                instrumentsByRoute[routeId] = (value2 = new ConcurrentDictionary<string, OrderEditing.Instrument>());
            }

            value2[instrumentID] = instrument;
            this.InstrumentUpdated?.Invoke(instrument);
        }

        internal void ApplyInstrumentMessage(com.TalnoNor.Trading.message.InstrumentMessage mess, int routeId)
        {
            string id = mess.Id;
            instrumentsById.TryGetValue(id, out var value);
            // The flag on the message is turned off before either path consumes the message.
            mess.AllowUpdateHideRouteMode = false;
            // An instrument counts as existing only when both its id and this route match; the
            // same id on another route gets its own instrument.
            if (value != null && value.TryGetValue(routeId, out var value2))
            {
                value2.UpdateByMessage(mess);
                parent.UpdateHideRouteVisibility(value2, mess);
            }
            else
            {
                // bbes is set to true only on instruments created here, not on ones updated in
                // place.
                OrderEditing.Instrument created = new OrderEditing.DataInstrument(dataCache.axqd, dataCache, mess, id, routeId)
                {
                    bbes = true
                };
                // Adding raises InstrumentUpdated before hide-route visibility is applied to the
                // new instrument.
                AddInstrument(created, id, routeId);
                parent.UpdateHideRouteVisibility(created, mess);
                value2 = created;
            }

            // Both paths end by taking SourceName from the message name.
            value2.SourceName = mess.Name;
        }

        /// <summary>
        /// No events are raised for the removed instruments.
        /// </summary>
        internal void ClearInstruments()
        {
            instrumentsById.Clear();
            instrumentsByRoute.Clear();
        }

        /// <summary>
        /// Returns null when either the id or the route is unknown.
        /// </summary>
        public OrderEditing.Instrument FindInstrument(string instrId, int routeId)
        {
            if (instrumentsById.TryGetValue(instrId, out var value) && value.TryGetValue(routeId, out var value2))
            {
                return value2;
            }

            return null;
        }

        public OrderEditing.Instrument GetInstrumentByDescription(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription)
        {
            // A null description throws NullReferenceException here.
            return FindInstrument(instrumentDescription.TradableId, instrumentDescription.RouteId);
        }

        /// <summary>
        /// Flattens every route of every id into a new list and drops instruments that have
        /// InvisibleByUpdateHideRouteMode set.
        /// </summary>
        public System.Collections.Generic.List<OrderEditing.Instrument> GetVisibleInstruments()
        {
            return instrumentsById.Values.SelectMany<System.Collections.Concurrent.ConcurrentDictionary<int, OrderEditing.Instrument>, OrderEditing.Instrument>((System.Collections.Concurrent.ConcurrentDictionary<int, OrderEditing.Instrument> x) => x.Values).Where<OrderEditing.Instrument>((OrderEditing.Instrument x) => !x.InvisibleByUpdateHideRouteMode).ToList<OrderEditing.Instrument>();
        }

        /// <summary>
        /// A null underlier gives an empty list. Otherwise a linear scan of the visible instruments
        /// keeps those whose ForwardBaseInstrumentID equals the underlier's InstrumentId.
        /// </summary>
        public System.Collections.Generic.List<OrderEditing.Instrument> GetInstrumentsForUnderlier(OrderEditing.Instrument underlierInstrument)
        {
            var list = new System.Collections.Generic.List<OrderEditing.Instrument>();
            if (underlierInstrument != null)
            {
                foreach (OrderEditing.Instrument item in GetVisibleInstruments())
                {
                    if (item.ForwardBaseInstrumentID == underlierInstrument.InstrumentId)
                    {
                        list.Add(item);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Returns a copy of the route's instruments, so callers iterate a snapshot; an unknown
        /// route gives an empty list.
        /// </summary>
        private System.Collections.Generic.List<OrderEditing.Instrument> GetRouteInstruments(int routeId)
        {
            if (!this.instrumentsByRoute.TryGetValue(routeId, out System.Collections.Concurrent.ConcurrentDictionary<string, OrderEditing.Instrument> dictionary))
            {
                return new System.Collections.Generic.List<OrderEditing.Instrument>();
            }

            return new System.Collections.Generic.List<OrderEditing.Instrument>(dictionary.Values);
        }

        /// <summary>
        /// QuoteRouteId falls back to the route's own id when the route has none. For example,
        /// route 7 with no quote route gives 7, and with quote route 12 it gives 12.
        /// </summary>
        internal void ApplyRouteUpdate(com.TalnoNor.Trading.cache.Route route)
        {
            System.Collections.Generic.List<OrderEditing.Instrument> list = this.GetRouteInstruments(route.RouteId);
            for (int i = 0; i < list.Count; i++)
            {
                OrderEditing.Instrument instrument = list[i];
                if (instrument != null)
                {
                    instrument.RouteName = route.Name;
                    instrument.QuoteRouteId = route.QuoteRouteId ?? route.RouteId;
                }
            }
        }

        /// <summary>
        /// Performs the same per-instrument rewrite as ApplyRouteUpdate.
        /// </summary>
        internal void ApplyRouteRefresh(com.TalnoNor.Trading.cache.Route route)
        {
            System.Collections.Generic.List<OrderEditing.Instrument> list = this.GetRouteInstruments(route.RouteId);
            for (int i = 0; i < list.Count; i++)
            {
                OrderEditing.Instrument instrument = list[i];
                if (instrument != null)
                {
                    instrument.RouteName = route.Name;
                    instrument.QuoteRouteId = route.QuoteRouteId ?? route.RouteId;
                }
            }
        }
    }
}
