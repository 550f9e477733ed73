/*
 * Wraps a quote message with its price rounded to the instrument precision and its time in ticks,
 * and defines two orderings for such items. QuoteItemComparer first ranks indicative and priceless
 * quotes, then price (descending when reverse is set), then plain quotes ahead of ScalperOrder
 * entries. After that it optionally uses MdOrderId, then older before newer time, larger before
 * smaller size, and finally MMID. PriceComparer orders by rounded price alone. Both comparers read
 * the cached RoundedPrice and Timestamp, so these must be filled before a sort.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.message;

namespace Charting3
{ 
    public class QuoteItem
    {
        /// <summary>
        /// The quote price, rounded to the instrument precision.
        /// </summary>
        public double RoundedPrice;
        /// <summary>
        /// Quote time in ticks, cached for comparison.
        /// </summary>
        public long Timestamp;
        /// <summary>
        /// A value of -1 means no rounding: RoundPrice then copies the raw price.
        /// </summary>
        private int instrumentPrecision;
        public Quote2Message QuoteMessage;
        private double extraSize;
        private double extraPrice;
        public double ExtraSize
        {
            get { return extraSize; }
            set { extraSize = value; } 
        }
        public double ExtraPrice
        { 
            get { return extraPrice; }
            set { extraPrice = value; }
        }


        /// <summary>
        /// With cacheDataForComparer false, RoundedPrice and Timestamp stay 0 and the caller must
        /// set them, as Aggregate does after copying a message.
        /// </summary>
        public QuoteItem(Quote2Message qMsg, int instrumentPrecision, bool cacheDataForComparer = true)
        {
            QuoteMessage = qMsg;
            this.instrumentPrecision = instrumentPrecision;
            
            if (cacheDataForComparer && QuoteMessage != null) 
            {
                RoundPrice();
                if (QuoteMessage != null)
                    Timestamp = QuoteMessage.cTime.Ticks; 
            }
        }

        public void RoundPrice()
        {
            // Example: price 1.23456 with precision 2 gives 1.23, while precision -1 keeps
            // 1.23456.
            if (QuoteMessage != null)
                RoundedPrice = instrumentPrecision == -1 ? QuoteMessage.Price : Math.Round(QuoteMessage.Price, instrumentPrecision);
        }

        public override string ToString() 
        {
            if (QuoteMessage == null) 
                return base.ToString(); 
            return string.Format("Price: {0}, Size: {1}, MMID: {2}, Time: {3}", 
                QuoteMessage.Price, 
                QuoteMessage.Size,
                QuoteMessage.MMID, 
                QuoteMessage.cTime.ToLongTimeString());
        }

        /// <summary>
        /// The clone gets a new Quote2Message filled by CopyMessageTo, so changing the clone's
        /// message fields does not change this item's message. Its Timestamp is recomputed from the
        /// copied cTime, and RoundedPrice is overwritten with this item's value.
        /// </summary>
        public QuoteItem Clone()
        {
            var tempLlQuoteMsg = new Quote2Message(); 
            QuoteMessage.CopyMessageTo(tempLlQuoteMsg); 
            var clone = new QuoteItem(tempLlQuoteMsg, instrumentPrecision)
            {
                ExtraSize = ExtraSize,
                ExtraPrice = ExtraPrice,
                RoundedPrice = RoundedPrice
            };
            return clone;
        }
        
    }

    public class QuoteItemComparer : IComparer<QuoteItem>
    {
        /// <summary>
        /// Plain quotes get kind 0 and ScalperOrder entries kind 1, so at equal price the plain
        /// quotes sort first.
        /// </summary>
        private const int MarketDepthMsg = 0;
        private const int LegMarketPriceMsg = 1;
        /// <summary>
        /// Prices closer than 1e-9 count as equal, so floating-point noise does not split a level.
        /// </summary>
        private const double EPSILON = 1e-09;

        private bool reverse;
        private GridFlags filter;
        public QuoteItemComparer(bool reverse, GridFlags filter = GridFlags.None) 
        {
            this.reverse = reverse;
            this.filter = filter;
        }

        public int Compare(QuoteItem x, QuoteItem y) 
        {
            var quoteX = x?.QuoteMessage;
            var quoteY = y?.QuoteMessage;
            // The same message object on both sides is the same entry.
            if (quoteX == quoteY && quoteX != null) 
                return 0;
            

            
            double priceX = 0d;
            double sizeX = 0d;
            long timeTickCacheX = 0;
            int msgTypeX = 0;
            string mmidX = null;
            Leve2QuoteType l2QuoteTypeX = Leve2QuoteType.None;

            // A null item, or one with no message that is not a ScalperOrder, keeps the defaults:
            // price 0, size 0, time 0 and a null MMID.
            if (quoteX != null) 
            {
                priceX = x.RoundedPrice;
                sizeX = quoteX.Size;
                timeTickCacheX = x.Timestamp;
                msgTypeX = MarketDepthMsg;
                mmidX = quoteX.MMID;
                l2QuoteTypeX = quoteX.QuoteType;
            }
            else if (x is ScalperOrder)
            {
                // A ScalperOrder takes its price from Info.Price and its time and size from the
                // first bid only. Size is amount times lot size, so amount 3 with lot size 100
                // gives 300.
                msgTypeX = LegMarketPriceMsg;
                var itmPrceX = (ScalperOrder)x;
                priceX = itmPrceX.Info.Price;
                if (itmPrceX.Info.Bids.Count > 0)
                {
                    timeTickCacheX = itmPrceX.Info.Bids[0].CreationTime.Ticks;
                    sizeX = itmPrceX.Info.Bids[0].Amount * itmPrceX.Info.Bids[0].Instrument.LotSize;
                }
            }

            double priceY = 0.0d;
            double sizeY = 0.0d;
            long timeTickCacheY = 0;
            int msgTypeY = 0;
            string mmidY = null;
            Leve2QuoteType l2QuoteTypeY = Leve2QuoteType.None;

            if (quoteY != null)
            {
                priceY = y.RoundedPrice;
                sizeY = quoteY.Size;
                timeTickCacheY = y.Timestamp;
                msgTypeY = MarketDepthMsg;
                mmidY = quoteY.MMID;
                l2QuoteTypeY = quoteY.QuoteType;
            }
            else if (y is ScalperOrder)
            {
                msgTypeY = LegMarketPriceMsg;
                var itmPrceY = (ScalperOrder)y;
                priceY = itmPrceY.Info.Price;
                if (itmPrceY.Info.Bids.Count > 0)
                {
                    timeTickCacheY = itmPrceY.Info.Bids[0].CreationTime.Ticks;
                    sizeY = itmPrceY.Info.Bids[0].Amount * itmPrceY.Info.Bids[0].Instrument.LotSize;
                }
            }


            // When either side has a quote type other than None, equal types compare as equal
            // right away. An Indicative side sorts first and a WithoutPrice side sorts last; any
            // other mix falls through to the price test.
            if (l2QuoteTypeX != Leve2QuoteType.None || l2QuoteTypeY != Leve2QuoteType.None) 
            {
                if (l2QuoteTypeX == l2QuoteTypeY)
                    return 0; 
                if (l2QuoteTypeX == Leve2QuoteType.Indicative)  
                    return -1; 
                if (l2QuoteTypeX == Leve2QuoteType.WithoutPrice) 
                    return 1; 
                if (l2QuoteTypeY == Leve2QuoteType.Indicative) 
                    return 1; 
                if (l2QuoteTypeY == Leve2QuoteType.WithoutPrice) 
                    return -1; 
            }

            
            // Example with reverse set (bid side): 10.5 against 10.4 gives a diff of 0.1, so -1 is
            // returned and 10.5 sorts first.
            double priceDiff = priceX - priceY;
            if (priceDiff <= -EPSILON)
                return reverse ? 1 : -1;
            if (priceDiff >= EPSILON) 
                return reverse ? -1 : 1; 
            
            if (msgTypeX > msgTypeY) 
                return 1; 
            else if (msgTypeX < msgTypeY)
                return -1;

            
            // This step applies only when the flag is set and both messages carry an MdOrderId;
            // the lower id then sorts first.
            if ((filter & GridFlags.NeedExploreRecoveryOrder) == GridFlags.NeedExploreRecoveryOrder)
            {
                if (quoteX != null)
                if (quoteX.MdOrderId != null && quoteY != null)
                if (quoteY.MdOrderId != null)
                {
                    if (quoteX.MdOrderId.Value > quoteY.MdOrderId.Value)
                            return 1;
                    else if (quoteX.MdOrderId.Value < quoteY.MdOrderId.Value)
                        return -1;
                }
            }

            
            // Unless IgnoreTimeDiff is set, the older timestamp sorts first.
            if ((filter & GridFlags.IgnoreTimeDiff) != GridFlags.IgnoreTimeDiff)
            {
                if (timeTickCacheX > timeTickCacheY)
                    return 1;
                else if (timeTickCacheX < timeTickCacheY)
                    return -1;
            }

            
            // Unless IgnoreSizeDiff is set, the larger size sorts first.
            if ((filter & GridFlags.IgnoreSizeDiff) != GridFlags.IgnoreSizeDiff)
            {
                if (sizeX > sizeY)
                    return -1;
                else if (sizeX < sizeY)
                    return 1;
            }

            
            // The last tie-break is an ordinal MMID comparison, in which a null MMID sorts before
            // any string.
            return string.CompareOrdinal(mmidX, mmidY);
        }
    }

    /// <summary>
    /// Orders by rounded price only, and an item without a message counts as price 0. Equal prices
    /// return 0, so List.Sort, which is not stable, may leave such items in any order.
    /// </summary>
    public class PriceComparer : IComparer<QuoteItem>
    {
        private const double EPSILON = 1e-09;

        private readonly bool reverse;
        public PriceComparer(bool reverse, GridFlags filter = GridFlags.None) {
            this.reverse = reverse;
        }

        public int Compare(QuoteItem x, QuoteItem y)
        {
            var quoteX = x?.QuoteMessage;
            var quoteY = y?.QuoteMessage;
            if (quoteX == quoteY && quoteX != null)
                return 0; 

            double priceX = 0d; 
            if (quoteX != null)
                priceX = x.RoundedPrice;

            double priceY = 0d;
            if (quoteY != null)
                priceY = y.RoundedPrice;

            double tempPrice = priceX - priceY;
            if (tempPrice <= -EPSILON) 
                return reverse ? 1 : -1; 
            if (tempPrice >= EPSILON) 
                return reverse ? -1 : 1; 

            return 0; 
        }
    }
}
