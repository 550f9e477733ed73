/*
 * Ordered list of subscribe items. It can be built empty, from one item or from an existing list,
 * grown with Add, and read by index, count or enumeration.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorbeVik.Cache.Instruments;
using TradeHistory;

namespace App.Messages
{
    public class SubscriptionList : IEnumerable<SubscribeItem>
    {
        private readonly List<SubscribeItem> items = new List<SubscribeItem>();

        public SubscriptionList()
        {
        }

        public SubscriptionList(SubscribeItem subscribeItem)
        {
            Add(subscribeItem);
        }

        /// <summary>
        /// Keeps the given list itself rather than a copy, so later changes through either
        /// reference show in both. A null list makes Count, Add and enumeration throw.
        /// </summary>
        public SubscriptionList(List<SubscribeItem> subscribeItems)
        {
            items = subscribeItems;
        }

        public SubscribeItem this[int index] => items[index];
        public int Count => items.Count;

        public void Add(InstrumentDescription instrumentDescription, int service, SubscriptionSource source)
        {
            items.Add(new SubscribeItem(instrumentDescription, service, source));
        }

        public void Add(SubscribeItem subscribeItem)
        {
            items.Add(subscribeItem);
        }

        public IEnumerator<SubscribeItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>
        /// Joins the entries with two spaces, for example "A subscribe to 1  B subscribe to 2"; an
        /// empty list gives an empty string.
        /// </summary>
        public override string ToString()
        {
            return string.Join("  ",
                items.Select(x => $"{x.Instrument} subscribe to {x.ServiceId}").ToList());
        }
    }
}
