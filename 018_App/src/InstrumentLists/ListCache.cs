/*
 * Tracks custom lists by the id carried in each incoming message, creating an entry the first time
 * an id is seen and reloading it on every message. Lookups return null for unknown ids, and
 * GetAllLists returns only lists whose Source is OrderState.Filled. RefreshInstrumentListsAsync
 * works apart from the dictionary: it fetches instruments for a message, passes them to the list
 * service, and then removes emptied lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Trading.Orders;
using hr;
using com.TalnoNor.Trading.cache.instruments;
using LorbeVik.Cache.Instruments;
using Funding;

namespace InstrumentLists
{
    internal class ListCache
    {
        private readonly ConcurrentDictionary<int, CustomList> lists = new ConcurrentDictionary<int, CustomList>();

        public ListCache()
        {
        }

        public void Update(CustomListData ilm)
        {
            // TryGetValue skips the factory for known ids. GetOrAdd handles a concurrent first
            // insert, and the winning instance is then loaded from the message even though its
            // constructor also received it.
            if (!lists.TryGetValue(ilm.ayvh, out var value))
            {
                value = lists.GetOrAdd(ilm.ayvh, _ => new CustomList(ilm));
            }
            value.LoadFrom(ilm);
        }

        public void Clear()
        {
            lists.Clear();
        }

        /// <summary>
        /// Returns the current alias for a list.
        /// </summary>
        public string GetAlias(int listId)
        {
            if (!lists.TryGetValue(listId, out var value))
            {
                return null;
            }
            return value.Aliases?.GetCurrentAlias() ?? value.Name;
        }

        public byte[] GetBytes(int listId)
        {
            if (!lists.TryGetValue(listId, out var value))
            {
                return null;
            }
            return value.Image;
        }

        public List<CustomList> GetAllLists()
        {
            List<CustomList> list = new List<CustomList>();
            // Filters a copied snapshot of the values.
            foreach (CustomList item in new List<CustomList>(lists.Values))
            {
                if (item.Source == OrderState.Filled)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        public async Task RefreshInstrumentListsAsync(CustomListData ilm)
        {
            List<InstrumentItem> list = (await hv.AppContext.axjs.ugo.InstrumentService.GetNonFixedInstrumentsByTradableIDsAsync(ilm.ayvm, CancellationToken.None)).SelectMany((KeyValuePair<string, List<GAIB>> pair) => pair.Value).ToList().Select((GAIB instrument) => new InstrumentItem(instrument.InstrumentDescription, null))
                .ToList();
            hv.AppContext.axjs.ListService.wyc(ilm.ayvi, list, ilm.ayvn, ilm.ayvl, false);
            // Removes, by name, every list that has no instruments and whose type is neither
            // Cancelled nor Rejected.
            foreach (string item in hv.AppContext.axjs.ListService.axxj.Where((Favorite f) => f.ListType != OrderState.Cancelled && f.ListType != OrderState.Rejected && !f.Instruments.Any()).Select((Favorite f) => f.Name))
            {
                hv.AppContext.axjs.ListService.axxj.RemoveList(item);
            }
        }
    }
}
