/*
 * Defines one side of a quote book with cached sorted views and market-depth queries over them.
 * Create returns a list-backed cache for LabelVisibility.ListCollection and an MMID-keyed
 * concurrent cache for any other value. Subclasses store quotes, set the dirty flags in
 * ApplyQuote, and rebuild sortedCache and _LegBookPriceCache on demand. Reset clears the items and
 * forces a rebuild. Aggregate merges a sorted list into levels, while GetAveragePrice and
 * GetFillPrice walk the sorted view from its first entry to price a quantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace Charting3
{
    public abstract partial class QuoteCacheBase
    {
        /// <summary>
        /// Subclasses set this when a closed quote removes an item.
        /// </summary>
        protected QuoteItem lastRemovedItem;
        /// <summary>
        /// Bid makes the comparers sort prices high to low; other values sort them low to high.
        /// </summary>
        protected ScaleMode queueDirection;

        internal readonly SpreadItem spreadItem;

        /// <summary>The spread this side of the book is built with.</summary>
        public SpreadItem SpreadItem => spreadItem;

        protected List<QuoteItem> sortedCache;
        /// <summary>
        /// Set when a quote is applied or on Reset, and cleared once GetSortedItems rebuilds
        /// sortedCache.
        /// </summary>
        protected bool legBookCacheIsDirty;

        protected List<QuoteItem> _LegBookPriceCache;
        protected bool legBookPriceCacheIsDirty;

        protected int precision;
        /// <summary>
        /// Records the filter sortedCache was built with; the concurrent cache re-sorts when a
        /// different filter is requested.
        /// </summary>
        protected GridFlags legBookCacheFilter;


        public abstract int Count { get; }

        protected abstract List<QuoteItem> Items { get; }

        public abstract List<QuoteItem> GetSortedItems(GridFlags filter = GridFlags.None);

        public abstract List<QuoteItem> GetPriceSortedItems();

        protected abstract void ClearItems();
        public abstract void ApplyQuote(Quote2Message quoteMsg);

        
        public static QuoteCacheBase Create(SpreadItem si, ScaleMode l2Type, LabelVisibility collType)
        {
            switch (collType)
            {
                default:
                    return ConcurrentQuoteCache.CreateConcurrent(si, l2Type);
                case LabelVisibility.ListCollection:
                    return ListQuoteCache.CreateList(si, l2Type);
            }
            
        }

        protected QuoteCacheBase(SpreadItem si, ScaleMode l2Type)
        {
            queueDirection = l2Type;
            spreadItem = si;
            var instr = si?.SpreadInstrument;
            // Becomes -1 when there is no spread or instrument, which QuoteItem treats as no
            // rounding.
            precision = instr?.getPrecision() ?? -1;
        }

        /// <summary>
        /// Walks the items in order. For AggregateSameLevel it folds consecutive entries into one
        /// entry with MMID "-", summed size and the latest timestamp; for Unaggregated it copies
        /// entries one by one. Every output entry is a copy with Source "-", and numberOfLevels
        /// caps the output unless it is -1. Example: prices 10, 10, 9 with sizes 5, 3, 2 give 10 x
        /// 8, then 9 x 2 added after the loop.
        /// </summary>
        public static List<QuoteItem> Aggregate(List<QuoteItem> items, AxisSide AggregateMethod, bool roundPrice = false, IInstrument instrument = null, double maxBidPrice = -1, int numberOfLevels = -1) 
        { 
            // Zero or one item comes back as the same list object, not as a copy.
            if (items.Count <= 1)
                return items;

            var llItems = new List<QuoteItem>();

            var tempRoundPrice = instrument?.getPrecision() ?? -1;

            double tempPrice = items[0].QuoteMessage != null ? items[0].QuoteMessage.Price : Double.NaN;
            double tempSize = 0;
            long tempTime = items[0].Timestamp;
            QuoteItem lastRemovedLlSpreadItem = null;
            if (roundPrice && instrument != null)
            {
                tempPrice = (double)instrument.RoundPriceToNearestPointSize(items[0].QuoteMessage.Price);
                if (tempPrice == maxBidPrice)
                    tempPrice = (double)instrument.CalculatePrice((double)tempPrice, 1, true);
            }

            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (item.QuoteMessage != null)
                {
                    var equalPrice = false;
                    // Indicative and WithoutPrice quotes group by quote type, and other quotes
                    // group by exact raw price against the price of the current group.
                    if (AggregateMethod == AxisSide.AggregateSameLevel && lastRemovedLlSpreadItem != null)
                    {
                        if (lastRemovedLlSpreadItem.QuoteMessage.QuoteType == Leve2QuoteType.Indicative || lastRemovedLlSpreadItem.QuoteMessage.QuoteType == Leve2QuoteType.WithoutPrice)
                            equalPrice = lastRemovedLlSpreadItem.QuoteMessage.QuoteType == item.QuoteMessage.QuoteType;
                        else
                            equalPrice = item.QuoteMessage.Price == tempPrice;
                    }
                    else if (lastRemovedLlSpreadItem == null) 
                        equalPrice = AggregateMethod == AxisSide.AggregateSameLevel && lastRemovedLlSpreadItem == null;

                    if (equalPrice)
                    {
                        tempSize += item.QuoteMessage.Size;
                        
                        if (tempTime < item.Timestamp)
                            tempTime = item.Timestamp;
                    }
                    else
                    {
                        // The previous item, which is the last of the finished group, supplies the
                        // level's message and rounded price; Unaggregated emits the current item
                        // instead.
                        var tempItem = AggregateMethod == AxisSide.Unaggregated ? item : lastRemovedLlSpreadItem;

                        if (tempItem == null) 
                            continue;

                        var llMsg = new Quote2Message();
                        tempItem.QuoteMessage.CopyMessageTo(llMsg);
                        var newLlQuote = new QuoteItem(llMsg, tempRoundPrice, false);

                        newLlQuote.RoundedPrice = tempItem.RoundedPrice;
                        newLlQuote.Timestamp = AggregateMethod == AxisSide.Unaggregated ? item.Timestamp : tempTime;

                        if (AggregateMethod == AxisSide.AggregateSameLevel)
                        {
                            newLlQuote.QuoteMessage.MMID = "-";
                            newLlQuote.QuoteMessage.Size = tempSize;
                        }
                        newLlQuote.QuoteMessage.Source = "-";
						
						// The cap is checked before adding, so at most numberOfLevels entries are
						// returned.
						if (numberOfLevels != -1 && llItems.Count == numberOfLevels)
							return llItems;

                        llItems.Add(newLlQuote);

                        
                        // The current item starts the next group.
                        tempPrice = item.QuoteMessage.Price;
                        tempSize = item.QuoteMessage.Size;
                        tempTime = item.Timestamp;
                    }
                    lastRemovedLlSpreadItem = item;
                }
            }

            // Emits the group still open after the loop unless the last emitted entry already has
            // its price.
            if (llItems.Count == 0 || Utils.ValueOrDefault(tempPrice, 0d) != Utils.ValueOrDefault(llItems[llItems.Count - 1].QuoteMessage.Price, 0d)) 
            {
                if (lastRemovedLlSpreadItem == null) 
                    return llItems;

                if (numberOfLevels != -1 && llItems.Count >= numberOfLevels)
                    return llItems;
                    
                var llMsg = new Quote2Message();
                lastRemovedLlSpreadItem.QuoteMessage.CopyMessageTo(llMsg);
                var newLlQuote = new QuoteItem(llMsg, tempRoundPrice, false);

                newLlQuote.RoundedPrice = lastRemovedLlSpreadItem.RoundedPrice; 
                newLlQuote.Timestamp = tempTime; 

                if (AggregateMethod == AxisSide.AggregateSameLevel) 
                {
                    newLlQuote.QuoteMessage.MMID = "-";
                    newLlQuote.QuoteMessage.Size = tempSize;
                }

                newLlQuote.QuoteMessage.Source = "-";

                llItems.Add(newLlQuote);
            }

            return llItems;
        }

        /// <summary>
        /// Drops sortedCache and marks both views dirty, so _LegBookPriceCache is also rebuilt on
        /// the next request.
        /// </summary>
        public void Reset()
        {
            ClearItems();
            sortedCache = null; 

            legBookCacheIsDirty = legBookPriceCacheIsDirty = true;
        }

        /// <summary>
        /// Indexes into the unfiltered sorted view; an index at or past Count gives null instead of
        /// throwing.
        /// </summary>
        public QuoteItem this[int index]
        {
            get
            {
                var sorted = GetSortedItems(GridFlags.None); 
                
                if (sorted.Count <= index) 
                    return null;

                return sorted[index];
            }
        }

        /// <summary>
        /// A bid-side level passes at or below the limit, and an ask-side level passes at or above
        /// it.
        /// </summary>
        private bool IsSweepPriceOK(QuoteItem bestItem, double limitPrice, bool isBid)
        {
            if (isBid && bestItem.QuoteMessage.Price > limitPrice || (!isBid && bestItem.QuoteMessage.Price < limitPrice))
                return false; 
            
            return true;
        }

        #region API2 Market Depth

        /// <summary>
        /// Computes the size-weighted price of filling quantity from the first sorted level onward.
        /// Example: levels 10 x 5 and 11 x 10 with quantity 8 give (5*10 + 3*11) / 8 = 10.375. If
        /// the book or the limit runs out first, the divisor is only the filled amount.
        /// </summary>
        public double GetAveragePrice(double quantity, decimal? limitPrice = null, bool? isBid = null)
        {
            // Returns 0 for an empty book or for a quantity not above double.Epsilon.
            if (Count == default || quantity <= double.Epsilon)
                return 0; 

            var tmpQty = quantity; 
            double avg = 0;
            var items = GetSortedItems(GridFlags.None); 

            QuoteItem nextLl = null;
            var price = 0.0;
            var checkPrice = false; 
            // Limit checking needs both limitPrice and isBid, and the first level must pass it or
            // the result is 0.
            if (limitPrice != null && isBid != null) 
            {
                price = (double)limitPrice; 
                if (!IsSweepPriceOK(items[0], price, (bool)isBid)) 
                    return 0; 
                else checkPrice = true; 
            }

            for (var i = 0; i < items.Count; i++)
            {
                nextLl = items[i]; 
                if (checkPrice && !IsSweepPriceOK(nextLl, price, (bool)isBid)) 
                    break; 

                var size = nextLl.QuoteMessage.Size;
                if (tmpQty - size > 0)
                {
                    avg += size * nextLl.QuoteMessage.Price;
                    tmpQty -= size;
                }
                else
                {
                    avg += (tmpQty * nextLl.QuoteMessage.Price);
                    tmpQty = 0;
                }

                if (tmpQty <= 0)
                    break;
            }

            return avg / (quantity - tmpQty); 
        }

        
        /// <summary>
        /// Scales quantity by LotSize and walks the sorted levels. With lot size 100 and levels 10
        /// x 100 and 11 x 300, quantity 2.5 gives 250 and returns 10, the price of the last level
        /// it consumes in full. If the quantity uses up the whole book, the last level's price is
        /// returned. An empty book falls back to the instrument's last Ask on the Offer side and
        /// its last Bid on any other side.
        /// </summary>
        public double GetFillPrice(double quantity, IInstrument instrument)
        {

            if (quantity <= double.Epsilon)
                return 0; 

            if (instrument == null) 
                return 0; 

            var items = GetSortedItems(GridFlags.None);
            if (items.Count == 0)
            {
                if (instrument.LastQuote == null)
                    return 0;

                return queueDirection == ScaleMode.Offer ? instrument.LastQuote.Ask : instrument.LastQuote.Bid;
            }

            var remainQty = quantity * instrument.LotSize; 
            double tempPrice = 0;
            var item = items[0]; 
            tempPrice = item.QuoteMessage.Price; 
            // When the first level alone is larger than the quantity, the result is one point size
            // past that price: above it on the Bid side and below it otherwise.
            if (item.QuoteMessage.Size > remainQty)
            {
                // The step is done in decimal, so the result is the decimal sum of price and point
                // size converted back to double.
                var minPriceIncr = (decimal)instrument.PointSize;

                return (double)(queueDirection == ScaleMode.Bid ? (decimal)tempPrice + minPriceIncr : (decimal)tempPrice - minPriceIncr);
            }

            for (var i = 0; i < items.Count; i++)
            {
                item = items[i]; 

                var itemQty = item.QuoteMessage.Size; 
                if (remainQty < itemQty)
                    return tempPrice;

                tempPrice = item.QuoteMessage.Price; 

                if (remainQty > itemQty)
                    remainQty -= itemQty;
                else if (remainQty == itemQty)
                    return tempPrice;
            }

            return tempPrice;
        }

        #endregion

        #region Leg Book Prices

        
        /// <summary>
        /// Returns an unsorted snapshot from Items, and each call builds a new list.
        /// </summary>
        public List<QuoteItem> GetItems()
        {
            return Items; 
        }
        #endregion
    }
}
