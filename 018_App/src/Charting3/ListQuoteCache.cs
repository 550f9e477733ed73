/*
 * Keeps one side of a book as a list in which each quote's MdOrderId is its position. Under a lock
 * on the list, an applied quote removes, moves, replaces or inserts at that index, and
 * out-of-range indexes are dropped. A quote at an existing slot replaces it when the MMID matches
 * and is inserted before it otherwise. GetSortedItems does not sort: it copies the list in
 * position order, renumbers it and caches the copy, and GetPriceSortedItems returns the same list.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;

namespace Charting3 
{
    internal class ListQuoteCache : QuoteCacheBase 
    {
        private readonly List<QuoteItem> ListLlSpreadByPosition = new List<QuoteItem>(); 

        private ListQuoteCache(SpreadItem si, ScaleMode l2Type) : base(si, l2Type) 
        {
        }

        public override int Count => ListLlSpreadByPosition.Count; 

        public static QuoteCacheBase CreateList(SpreadItem si, ScaleMode l2Type) 
        {
            return new ListQuoteCache(si, l2Type); 
        }

        public override void ApplyQuote(Quote2Message quoteMsg)
        {
            lock (ListLlSpreadByPosition)
            {
                // An index equal to Count is let through so a quote can append. For example, with
                // 3 items, index 3 inserts at the end and index 4 is dropped.
                if (quoteMsg.MdOrderId == null || quoteMsg.MdOrderId.Value < 0 || quoteMsg.MdOrderId.Value > ListLlSpreadByPosition.Count)
                    return;

                if (quoteMsg.Closed) 
                {
                    // Removal needs an existing slot, so index Count is rejected here.
                    if (quoteMsg.MdOrderId.Value >= ListLlSpreadByPosition.Count)
                        return;
                    lastRemovedItem = ListLlSpreadByPosition[quoteMsg.MdOrderId.Value];
                    ListLlSpreadByPosition.RemoveAt(quoteMsg.MdOrderId.Value);
                }
                else if (quoteMsg.PreviousMdOrderId != null) 
                {
                    // A move takes the item out at PreviousMdOrderId and inserts the new quote at
                    // MdOrderId, and both indexes must name existing slots. Example: previous 4
                    // and new 1 in a list of 6 shifts the old items 1 to 3 down by one.
                    if (quoteMsg.PreviousMdOrderId.Value < 0 || quoteMsg.PreviousMdOrderId.Value >= ListLlSpreadByPosition.Count
                        || quoteMsg.MdOrderId.Value >= ListLlSpreadByPosition.Count)
                        return;
                    ListLlSpreadByPosition.RemoveAt(quoteMsg.PreviousMdOrderId.Value); 
                    ListLlSpreadByPosition.Insert(quoteMsg.MdOrderId.Value, new QuoteItem(quoteMsg, precision, true)); 
                }
                else if (quoteMsg.MdOrderId.Value < Count) 
                    if (ListLlSpreadByPosition[quoteMsg.MdOrderId.Value].QuoteMessage.MMID == quoteMsg.MMID)
                        ListLlSpreadByPosition[quoteMsg.MdOrderId.Value] = new QuoteItem(quoteMsg, precision, true);
                    else
                        ListLlSpreadByPosition.Insert(quoteMsg.MdOrderId.Value, new QuoteItem(quoteMsg, precision, true)); 
                else 
                    ListLlSpreadByPosition.Insert(quoteMsg.MdOrderId.Value, new QuoteItem(quoteMsg, precision, true)); 
            }
            // Reached only when the lock block did not return early, so a dropped quote leaves
            // both caches as they were.
            legBookPriceCacheIsDirty = legBookCacheIsDirty = true;
        }

        /// <summary>
        /// The copy is taken under the same lock as ApplyQuote, so callers can walk it while quotes
        /// keep arriving.
        /// </summary>
        protected override List<QuoteItem> Items { 
            get { 
                lock (ListLlSpreadByPosition) 
                    return new List<QuoteItem>(ListLlSpreadByPosition); 
            }
        }

        public override List<QuoteItem> GetSortedItems(GridFlags filter = GridFlags.None)
        {
            // The cached copy is reused whenever no quote has arrived since it was built, whatever
            // filter is passed.
            if (sortedCache != null && !legBookCacheIsDirty)
                return sortedCache; 

            var copiedItems = Items; 
            // Writes each item's index in the copy into its message's MdOrderId. The copy shares
            // its item objects with the stored list, so the stored messages get the new ids too.
            for (var i = 0; i < copiedItems.Count; i++)
                copiedItems[i].QuoteMessage.MdOrderId = i; 

            sortedCache = copiedItems; 
            legBookCacheIsDirty = false;
            return copiedItems;
        }

        public override List<QuoteItem> GetPriceSortedItems() => GetSortedItems();
        
        protected override void ClearItems()
        {
            lock(ListLlSpreadByPosition)
                ListLlSpreadByPosition.Clear(); 
        }
    }
    
}
