/*
 * Keeps one side of a quote book in a concurrent dictionary keyed by MMID, so a newer quote from
 * an MMID replaces the older one and a closed quote removes it. Each applied quote marks both
 * sorted views dirty. The next GetSortedItems or GetPriceSortedItems call then copies the values,
 * sorts the copy with QuoteItemComparer or PriceComparer, and caches it until another quote
 * arrives.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;

namespace Charting3
{
    internal class ConcurrentQuoteCache: QuoteCacheBase
    {
        /// <summary>
        /// Holds at most one item per MMID, so a later quote for an MMID overwrites the earlier
        /// one.
        /// </summary>
        private ConcurrentDictionary<string, QuoteItem> LlSpreadByMmid = new ConcurrentDictionary<string, QuoteItem>();

        private ConcurrentQuoteCache(SpreadItem si, ScaleMode l2Type) : base(si, l2Type)
        {
        }

        public static ConcurrentQuoteCache CreateConcurrent(SpreadItem si, ScaleMode l2Type) 
        {
            return new ConcurrentQuoteCache(si, l2Type);
        }

        public override int Count => LlSpreadByMmid.Count;

        public override void ApplyQuote(Quote2Message quoteMsg) 
        {
            if (quoteMsg.Closed)
                LlSpreadByMmid.TryRemove(quoteMsg.MMID, out lastRemovedItem);
            else
                LlSpreadByMmid[quoteMsg.MMID] = new QuoteItem(quoteMsg, precision);

            legBookCacheIsDirty = legBookPriceCacheIsDirty = true; 
        }

        public override List<QuoteItem> GetSortedItems(GridFlags filter = GridFlags.None)  
        {
            // The cached list is reused only when no quote was applied since it was built and the
            // same filter is asked for; a different filter forces a new sort.
            if (sortedCache != null && !legBookCacheIsDirty && filter == legBookCacheFilter) 
                return sortedCache;

            var copiedItems = Items;

            // On the Bid side reverse is set, so higher prices come first.
            copiedItems.Sort(new QuoteItemComparer(queueDirection == ScaleMode.Bid, filter));

            legBookCacheFilter = filter; 
            sortedCache = copiedItems;
            legBookCacheIsDirty = false;
            return copiedItems;
        }

        public override List<QuoteItem> GetPriceSortedItems() 
        {
            if (_LegBookPriceCache != null && !legBookPriceCacheIsDirty) 
                return _LegBookPriceCache; 

            var copiedItems = Items;
            copiedItems.Sort(new PriceComparer(queueDirection == ScaleMode.Bid, GridFlags.None)); 

            _LegBookPriceCache = copiedItems;
            legBookPriceCacheIsDirty = false;
            return copiedItems;
        }

        
        /// <summary>
        /// Each read returns a fresh list of the values, so sorting it leaves the dictionary
        /// untouched.
        /// </summary>
        protected override List<QuoteItem> Items =>
            LlSpreadByMmid.Values. 
                ToList(); 

        protected override void ClearItems()
        {
            LlSpreadByMmid.Clear(); 
        }
    }
}
