/*
 * Builds and scrolls a price ladder. RebuildLevels reads the market depth for amhn and amho,
 * merges quotes that share a price, and lays out ask rows, optional spread rows and bid rows from
 * topPrice down to ComputeBottomPrice, highest price first. The finished rows and two price/row
 * maps are swapped in under a lock on levels, and the row, pixel and price lookups read those
 * maps. ReloadMarketData, CenterOn, ScrollUp, ScrollDown and EnqueueScrollSteps only move topPrice
 * or queue targets, so RebuildLevels has to run after them before the rows follow. Tick steps come
 * from GetTickSize, and the Properties getter and callBack carry the autocenter and
 * collapse-spread settings.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Instruments2;
using Parties;
using Resources;
using Scalper;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using static com.TalnoNor.Trading.util.Utils;
using NAMB = Trading.Orders.PortfolioInstrument;
using MarketDepth2 = Charting3.SpreadBook;
using DepthSide = Charting3.QuoteCacheBase;
using BookEntry = Charting3.QuoteItem;
using __neabdf29b1cfec3eb5e282ea8 = Charting3.GridFlags;
using __n0ef60236d84b60e2c2ceaad3 = Charting3.AxisSide;

namespace Scalper2
{
    internal partial class ScalperLadder : IPropertyProvider
    {
        /// <summary>
        /// Raised by ScrollUp and ScrollDown with the new top price after topPrice has already been
        /// updated.
        /// </summary>
        public event Action<double> PriceScrolled;

        /// <summary>
        /// Price of the first ladder row; NaN from the constructor until a price is set, which
        /// makes RebuildLevels and EnqueueScrollSteps return early.
        /// </summary>
        private double topPrice;
        private double pointSize;
        private double scrollTargetPrice;
        /// <summary>
        /// Row list in display order; it doubles as the lock object when a rebuild swaps in new
        /// contents.
        /// </summary>
        private List<Level2Item> levels = new List<Level2Item>();
        /// <summary>
        /// Top prices queued by EnqueueScrollSteps in the order they should be applied.
        /// </summary>
        private ConcurrentQueue<double> scrollQueue = new ConcurrentQueue<double>();
        private AutoScrollMode autoScrollMode;
        private AutocenterType autocenterType;
        private bool autocenter;
        private bool collapseSpread;
        private bool enabled;
        private double bestBid;
        private double bestAsk;
        private double dayHigh;
        private double dayLow;
        private double lastPrice;
        private double maxLevelSize;
        private bool waitingForQuotes;
        /// <summary>
        /// When true, depth entries are cloned before aggregation and Aggregate is told so through
        /// its copy argument.
        /// </summary>
        private bool copyDepthEntries;
        /// <summary>
        /// Row index to price and price to row index, both rebuilt from scratch on each
        /// RebuildLevels and replaced as whole objects rather than edited.
        /// </summary>
        private Dictionary<int, double> rowPrices = new Dictionary<int, double>();
        private Dictionary<double, int> priceRows = new Dictionary<double, int>();
        internal int rowHeight;
        private int viewportHeight;
        private int visibleRows;

        public bool IsEnabled
        {
            get
            {
                // Starts from the demo-mode check; if amho is set, the FUNCTION_TRADING rule must
                // also pass, and a missing data cache counts as not allowed.
                bool b = !Utils.IsDemoMode;
                if (amho != null)
                    b &= amho.FDataCache?.Rules.IsAllowed("FUNCTION_TRADING", amho) ?? false;
                // The is-check already rules out null, so any amhn of the NAMB type turns the
                // ladder off whatever the stored flag says.
                if (b && amhn != null && amhn is NAMB)
                    b = false;
                return this.enabled & b;
            }
            set { this.enabled = value; }
        }
        public double BestBid => this.bestBid;
        public double BestAsk => this.bestAsk;
        public double DayHigh => this.dayHigh;
        public double DayLow => this.dayLow;
        public double DefaultPrice => 0;
        public MarkerPosition LayoutMode => MarkerPosition.Right;
        public double MaxLevelSize => this.maxLevelSize;
        public bool IsWaitingForQuotes => this.waitingForQuotes;

        public void RebuildLevels()
        {
            // Nothing can be laid out until topPrice holds a real price.
            if (double.IsNaN(this.topPrice))
                return;
            List<Level2Item> result = new List<Level2Item>();
            MarketDepth2 depth = DepthProvider.GetMarketDepth(amhn, amho);
            if (depth == null || amhn == null)
                return;
            double top = this.topPrice;
            double bottom = this.ComputeBottomPrice();
            // Reset so the largest size is taken again from this build's aggregated asks and bids
            // and from merged row sizes.
            this.maxLevelSize = 0d;

            DepthSide askSide = depth.GetAskBook(amho);
            List<BookEntry> asks;
            if (this.copyDepthEntries)
            {
                asks = new List<BookEntry>();
                // The aliased argument types are passed as their default values here and in both
                // Aggregate calls.
                foreach (BookEntry entry in askSide.GetSortedItems(default(__neabdf29b1cfec3eb5e282ea8)))
                    asks.Add(entry.Clone());
            }
            else
                asks = askSide.GetSortedItems(default(__neabdf29b1cfec3eb5e282ea8));
            asks = DepthSide.Aggregate(asks, default(__n0ef60236d84b60e2c2ceaad3), this.copyDepthEntries, amhn, -1d, -1);
            foreach (BookEntry entry in asks)
            {
                if (this.maxLevelSize < entry.QuoteMessage.Size)
                    this.maxLevelSize = entry.QuoteMessage.Size;
            }

            DepthSide bidSide = depth.GetBidBook(amho);
            List<BookEntry> bids;
            if (this.copyDepthEntries)
            {
                bids = new List<BookEntry>();
                foreach (BookEntry entry in bidSide.GetSortedItems(default(__neabdf29b1cfec3eb5e282ea8)))
                    bids.Add(entry.Clone());
            }
            else
                bids = bidSide.GetSortedItems(default(__neabdf29b1cfec3eb5e282ea8));
            bids = DepthSide.Aggregate(bids, default(__n0ef60236d84b60e2c2ceaad3), this.copyDepthEntries, amhn, -1d, -1);
            foreach (BookEntry entry in bids)
            {
                if (this.maxLevelSize < entry.QuoteMessage.Size)
                    this.maxLevelSize = entry.QuoteMessage.Size;
            }

            // Best prices come from the first entry of each raw book side, rounded to the point
            // size; with an empty side the last quote is used, and with neither the price is 0.
            if (bidSide.Count > 0)
                this.bestBid = (double)amhn.RoundPriceToNearestPointSize(bidSide[0].QuoteMessage.Price);
            else if (amhn.LastQuote != null)
                this.bestBid = (double)amhn.RoundPriceToNearestPointSize(amhn.LastQuote.Bid);
            else
                this.bestBid = 0d;
            if (askSide.Count > 0)
                this.bestAsk = (double)amhn.RoundPriceToNearestPointSize(askSide[0].QuoteMessage.Price);
            else if (amhn.LastQuote != null)
                this.bestAsk = (double)amhn.RoundPriceToNearestPointSize(amhn.LastQuote.Ask);
            else
                this.bestAsk = 0d;
            this.dayHigh = amhn.InstrumentDayInfo.GetHighPrice(amho);
            this.dayLow = amhn.InstrumentDayInfo.GetLowPrice(amho);
            this.lastPrice = amhn.Level1.getLastPrice(amho, true);
            // A zero-width spread would put the best bid and ask on one row, so the ask is moved
            // by CalculatePrice with an offset of one.
            if (this.bestBid == this.bestAsk && this.bestAsk != 0d)
                this.bestAsk = (double)amhn.CalculatePrice(this.bestAsk, decimal.One, true);

            int index = 0;
            int count = asks.Count;
            // Ask rows are built upward from the best ask, or one tick above the bid when there is
            // no ask, but never below bottom, and stop once the price passes top. The decimal
            // round trip keeps at most 15 significant digits, which drops the binary error that
            // repeated additions of the tick leave behind.
            for (double price = Math.Max(this.bestAsk == 0d ? this.bestBid + this.GetTickSize(this.bestBid, PriceDirection.Up) : this.bestAsk, bottom); (double)(decimal)price <= top; price += this.GetTickSize(price, PriceDirection.Up), price = (double)(decimal)price)
            {
                price = (double)(decimal)price;
                BookEntry entry = null;
                if (index < count)
                    entry = asks[index];
                double size = 0d;
                // Walks the ask list, assumed sorted ascending, to the entries matching this price
                // and adds up the sizes of consecutive entries that share it. Example: asks 10.0
                // size 5, 10.0 size 3, 10.1 size 2 at price 10.0 give size 8 and leave index on
                // the second entry; it is then moved to 10.1 for the next row.
                while (index < count - 1 && entry != null)
                {
                    if (entry.QuoteMessage.Price < price)
                    {
                        index++;
                        entry = asks[index];
                    }
                    else if (entry.QuoteMessage.Price > price)
                        break;
                    else
                    {
                        if (size == 0d)
                            size = entry.QuoteMessage.Size;
                        BookEntry next = asks[index + 1];
                        if (entry.QuoteMessage.Price == next.QuoteMessage.Price)
                        {
                            index++;
                            entry = asks[index];
                            size += entry.QuoteMessage.Size;
                        }
                        else if (next.QuoteMessage.Price > price)
                            break;
                    }
                }
                // The loop never examines the last entry's size, so it is taken here; it only
                // lands in a row if that entry's price equals this row's price.
                if (index == count - 1 && size == 0d)
                    size = entry.QuoteMessage.Size;
                Level2Item level;
                // A matched price gets the merged size and moves past the entry; any other price
                // becomes an empty row at the ladder's own price.
                if (entry != null && entry.QuoteMessage.Price == price)
                {
                    index++;
                    level = new Level2Item() { amgv = LevelKind.Ask, amgt = entry.QuoteMessage.Price, amgu = size };
                    if (this.maxLevelSize < level.amgu)
                        this.maxLevelSize = level.amgu;
                }
                else
                    level = new Level2Item() { amgv = LevelKind.Ask, amgt = price, amgu = 0d };
                if (level.amgt == this.dayHigh)
                    level.amgw |= LevelFlags.DayHigh;
                if (level.amgt == this.dayLow)
                    level.amgw |= LevelFlags.DayLow;
                // With no best ask, the first ask row built, the lowest one, takes the BestAsk
                // flag.
                if ((result.Count == 0 && this.bestAsk == 0d) || this.bestAsk == level.amgt)
                    level.amgw |= LevelFlags.BestAsk;
                if (level.amgt == this.lastPrice)
                    level.amgw |= LevelFlags.LastPrice;
                // Open and close are looked up with null rather than amho, unlike the day high and
                // low.
                if (level.amgt == amhn.InstrumentDayInfo.GetOpenPrice(null))
                    level.amgw |= LevelFlags.Open;
                if (level.amgt == amhn.InstrumentDayInfo.GetClose(null))
                    level.amgw |= LevelFlags.Close;
                result.Add(level);
            }
            // Asks were collected lowest first, so reversing puts the highest price in row 0.
            result.Reverse();

            // With the spread shown, every price strictly between bid and ask that lies inside top
            // and bottom gets a Spread row, walking down from one tick below the ask.
            if (!this.collapseSpread)
            {
                int spreadCount = 0;
                for (double price = Math.Min(this.topPrice, this.bestAsk - this.GetTickSize(this.bestAsk, PriceDirection.Down)); (double)(decimal)price > this.bestBid && price <= top && price >= bottom; price -= this.GetTickSize(price, PriceDirection.Down))
                {
                    price = (double)(decimal)price;
                    Level2Item level = new Level2Item() { amgv = LevelKind.Spread, amgt = price };
                    if (level.amgt == amhn.InstrumentDayInfo.GetHighPrice(amho))
                        level.amgw |= LevelFlags.DayHigh;
                    if (level.amgt == amhn.InstrumentDayInfo.GetLowPrice(amho))
                        level.amgw |= LevelFlags.DayLow;
                    if (level.amgt == amhn.Level1.getLastPrice(amho, true))
                        level.amgw |= LevelFlags.LastPrice;
                    if (level.amgt == amhn.InstrumentDayInfo.GetOpenPrice(null))
                        level.amgw |= LevelFlags.Open;
                    if (level.amgt == amhn.InstrumentDayInfo.GetClose(null))
                        level.amgw |= LevelFlags.Close;
                    result.Add(level);
                    spreadCount++;
                    // Caps the spread at 1001 rows so a very wide spread cannot produce an
                    // unbounded list.
                    if (spreadCount > 1000)
                        break;
                }
            }

            index = 0;
            count = bids.Count;
            // Only the first bid row can carry the BestBid flag, and only when there is no
            // positive bid or top lies above it.
            bool firstBid = this.bestBid <= 0d || top > this.bestBid;
            // Bid rows run downward from the best bid, or from top when top is lower, to bottom
            // inclusive, and use the same merge walk as the asks with the price comparisons
            // reversed.
            for (double price = Math.Min(this.bestBid, top); (double)(decimal)price >= bottom; price -= this.GetTickSize(price, PriceDirection.Down))
            {
                price = (double)(decimal)price;
                BookEntry entry = null;
                if (index < count)
                    entry = bids[index];
                double size = 0d;
                while (index < count - 1 && entry != null)
                {
                    if (entry.QuoteMessage.Price > price)
                    {
                        index++;
                        entry = bids[index];
                    }
                    else if (entry.QuoteMessage.Price < price)
                        break;
                    else
                    {
                        if (size == 0d)
                            size = entry.QuoteMessage.Size;
                        BookEntry next = bids[index + 1];
                        if (entry.QuoteMessage.Price == next.QuoteMessage.Price)
                        {
                            index++;
                            entry = bids[index];
                            size += entry.QuoteMessage.Size;
                        }
                        else if (next.QuoteMessage.Price < price)
                            break;
                    }
                }
                if (index == count - 1 && size == 0d)
                    size = entry.QuoteMessage.Size;
                Level2Item level;
                if (entry != null && entry.QuoteMessage.Price == price)
                {
                    index++;
                    level = new Level2Item() { amgv = LevelKind.Bid, amgt = entry.QuoteMessage.Price, amgu = size };
                    if (this.maxLevelSize < level.amgu)
                        this.maxLevelSize = level.amgu;
                }
                else
                    level = new Level2Item() { amgv = LevelKind.Bid, amgt = price, amgu = 0d };
                if (level.amgt == this.dayHigh)
                    level.amgw |= LevelFlags.DayHigh;
                if (level.amgt == this.dayLow)
                    level.amgw |= LevelFlags.DayLow;
                if (firstBid)
                    level.amgw |= LevelFlags.BestBid;
                if (level.amgt == this.lastPrice)
                    level.amgw |= LevelFlags.LastPrice;
                if (level.amgt == amhn.InstrumentDayInfo.GetOpenPrice(null))
                    level.amgw |= LevelFlags.Open;
                if (level.amgt == amhn.InstrumentDayInfo.GetClose(null))
                    level.amgw |= LevelFlags.Close;
                result.Add(level);
                firstBid = false;
            }

            // Maps are built outside the lock so the locked section only swaps references and
            // copies the list. A price that occurs twice keeps the later row in rowsByPrice.
            var pricesByRow = new Dictionary<int, double>();
            var rowsByPrice = new Dictionary<double, int>();
            for (int k = 0; k < result.Count; k++)
            {
                Level2Item level = result[k];
                pricesByRow[k] = level.amgt;
                rowsByPrice[level.amgt] = k;
            }
            // The new maps and level contents are swapped in together under the list's lock.
            // Readers that lock on levels therefore see one build or the other, never a mix.
            lock (this.levels)
            {
                this.priceRows = rowsByPrice;
                this.rowPrices = pricesByRow;
                this.levels.Clear();
                this.levels.AddRange(result);
            }
        }

        /// <summary>
        /// Returns the step size for a move from price in the given direction.
        /// </summary>
        public double GetTickSize(double price, PriceDirection moveType = PriceDirection.None)
        {
            // Instruments without variable ticks use their point size, or 0.1 when there is no
            // instrument or the point size is zero.
            if (!(this.amhn is CachedInstrument formatter))
                return this.amhn == null || this.amhn.PointSize == 0.0 ? 0.1 : this.amhn.PointSize;
            decimal rounded = formatter.RoundPriceToNearestPointSize(price);
            VariableTick variableTick = formatter.FindTick((double)rounded);
            // A price exactly on a tick band's border belongs to both bands, so moving up from the
            // right border uses the next band's step and moving down from the left border uses the
            // previous band's. Example: a band up to 10.0 with step 0.01 followed by one with step
            // 0.05 gives 0.05 when stepping up from 10.0.
            if (moveType == PriceDirection.Up && variableTick.RightBorder == (double)rounded)
                variableTick = formatter.GetNextTick(variableTick);
            if (moveType == PriceDirection.Down && variableTick.LeftBorder == (double)rounded)
                variableTick = formatter.GetPreviousTick(variableTick);
            return variableTick.PointSize;
        }

        /// <summary>
        /// Bottom price is topPrice moved down by CenterRowOffset rows plus, when the spread is
        /// collapsed, the number of ticks it hides. Example: 22 visible rows and a 3-tick spread
        /// put the bottom 25 ticks below the top.
        /// </summary>
        public double ComputeBottomPrice()
        {
            decimal num1 = 0M;
            if (this.collapseSpread && this.bestBid != 0.0 && this.bestAsk != 0.0)
            {
                double num2 = Math.Min(this.topPrice, this.bestAsk);
                // The hidden spread runs from the ask, or the top when it is lower, down to the bid.
                double num3 = Math.Min(num2, this.bestBid);
                // The tick count is truncated to a whole number by the cast to long.
                num1 = (long)amhn.CaclulateTicks(num2, (decimal)num2 - (decimal)num3, true);
            }
            return (double)amhn.CalculatePrice(this.topPrice, -((decimal)this.CenterRowOffset + num1), true);
        }

        public void CenterOn(int height, decimal centerPrice)
        {
            // Skipped when there is no point size or no center price, leaving topPrice as it was.
            if (this.pointSize == 0.0 || centerPrice == 0M)
                return;
            this.topPrice = this.GetAutocenterPrice(height, (double)centerPrice);
        }

        /// <summary>
        /// Returns the top price that puts center in the middle of a viewport of the given height.
        /// </summary>
        public double GetAutocenterPrice(int height, double center)
        {
            if (this.rowHeight == 0)
                return this.topPrice;
            decimal price = amhn.RoundPriceToNearestPointSize(center);
            // Integer division gives the rows above center. Example: height 400 with rowHeight 19
            // is 200 / 19 = 10, so the top is 10 ticks above the rounded center.
            int num = height / 2 / this.rowHeight;
            for (int index = 0; index < num; ++index)
                price += (decimal)this.GetTickSize((double)price, PriceDirection.Up);
            return (double)price;
        }

        public void ReloadMarketData()
        {
            // Stays true unless both a bid and an ask are available.
            this.waitingForQuotes = true;
            if (this.amhn == null)
            {
                // Each early return sets topPrice to 0 rather than NaN, so a following
                // RebuildLevels does not return early.
                this.topPrice = 0.0;
                this.pointSize = 0.0;
                this.bestAsk = this.bestBid = 0.0;
                return;
            }
            this.pointSize = this.amhn.PointSize;
            if (this.amhn.LastQuote == null)
            {
                this.topPrice = 0.0;
                this.bestAsk = this.bestBid = 0.0;
                return;
            }
            double bid = amhn.Level1.getBid(amho);
            double ask = amhn.Level1.getAsk(amho);
            if (double.IsNaN(bid) || double.IsNaN(ask))
            {
                this.topPrice = 0.0;
                this.bestAsk = this.bestBid = 0.0;
                return;
            }
            this.waitingForQuotes = false;
            bid = (double)amhn.RoundPriceToNearestPointSize(bid);
            ask = (double)amhn.RoundPriceToNearestPointSize(ask);
            this.topPrice = bid;
            this.bestBid = bid;
            this.bestAsk = ask;
            // Centers on the bid/ask midpoint, which replaces the bid just stored in topPrice.
            this.CenterOn(this.ViewportHeight, (decimal)(this.bestBid + this.bestAsk) / 2M);
        }

        internal void ScrollDown(int k)
        {
            if (this.amhn == null)
                return;
            // Moves the top k steps down through CalculatePrice.
            double feedExchangeFast = (double)this.amhn.CalculatePrice(this.topPrice, (decimal)-k, true);
            double num1 = this.GetTickSize(this.topPrice, PriceDirection.Down);
            bool flag = this.collapseSpread && this.bestBid != 0.0 && this.bestAsk != 0.0;
            // With the spread collapsed, a top that lands in the hidden range above the bid, up to
            // the ask, snaps to the bid so the hidden prices are skipped.
            if (flag && feedExchangeFast <= this.bestAsk && feedExchangeFast > this.bestBid)
                feedExchangeFast = (double)this.amhn.RoundPriceToNearestPointSize(this.bestBid);
            // The top is not allowed below one tick size.
            if (feedExchangeFast < num1)
                feedExchangeFast = num1;
            this.topPrice = feedExchangeFast;
            // The handler is copied to a local so it is tested for null and invoked as one value.
            Action<double> scrolled = this.PriceScrolled;
            if (scrolled == null)
                return;
            scrolled(feedExchangeFast);
        }

        internal void ScrollUp(int k)
        {
            if (this.amhn == null)
                return;
            double feedExchangeFast = (double)this.amhn.CalculatePrice(this.topPrice, (decimal)k, true);
            bool flag = this.collapseSpread && this.bestBid != 0.0 && this.bestAsk != 0.0;
            // The mirror of ScrollDown: a top landing from the bid up to just below the ask jumps
            // to the ask. There is no upper limit.
            if (flag && feedExchangeFast < this.bestAsk && feedExchangeFast >= this.bestBid)
                feedExchangeFast = (double)this.amhn.RoundPriceToNearestPointSize(this.bestAsk);
            this.topPrice = feedExchangeFast;
            Action<double> scrolled = this.PriceScrolled;
            if (scrolled == null)
                return;
            scrolled(this.topPrice);
        }

        /// <summary>
        /// Queues the top prices needed to bring the chosen center price back into view.
        /// </summary>
        public void EnqueueScrollSteps()
        {
            if (double.IsNaN(this.topPrice))
                return;
            if (this.amhn == null)
                return;
            double num1;
            // A collapsed spread always centers on the ask, whatever autocenterType says.
            AutocenterType type = this.collapseSpread ? AutocenterType.Ask : this.autocenterType;
            switch (type)
            {
                case AutocenterType.Bid:
                    num1 = this.bestBid;
                    break;
                case AutocenterType.Ask:
                    num1 = this.bestAsk;
                    break;
                default:
                    num1 = (this.bestBid + this.bestAsk) / 2.0;
                    break;
            }
            double price = (double)this.amhn.RoundPriceToNearestPointSize(num1);
            double upperBound = this.topPrice;
            double lowerBound = this.ComputeBottomPrice();
            // Bounds sit three ticks inside the top and bottom of the visible range, so a price
            // near either edge already counts as out of view.
            for (int index = 0; index < 3; ++index)
            {
                upperBound -= this.GetTickSize(upperBound, PriceDirection.Down);
                lowerBound += this.GetTickSize(lowerBound, PriceDirection.Up);
            }
            decimal num3 = amhn.RoundPriceToNearestPointSize(this.topPrice);
            double num4 = this.GetAutocenterPrice(this.ViewportHeight, price);
            // num5 is the tick count CaclulateTicks reports between the current top and the top
            // that would center the price.
            long num5 = (long)amhn.CaclulateTicks((double)num3, num3 - (decimal)num4, true);
            int num6 = 1;
            // Gaps over 200 ticks drop any queued steps and queue only the final top, a single
            // jump.
            if (num5 > 200L)
            {
                QueueHelper.Clear<double>(this.scrollQueue);
                this.scrollTargetPrice = num4;
                this.scrollQueue.Enqueue(this.scrollTargetPrice);
                return;
            }
            // New steps are queued only while the queue is empty, so a scroll in progress is not
            // extended. With num6 at 1 every intermediate top is queued, ending with the last one.
            if (price > upperBound && this.scrollQueue.Count == 0)
            {
                for (int n4 = 0; n4 < num5; ++n4)
                {
                    num3 += (decimal)this.GetTickSize((double)num3, PriceDirection.Up);
                    if (n4 % num6 == 0 || n4 == num5 - 1L)
                    {
                        this.scrollTargetPrice = (double)num3;
                        this.scrollQueue.Enqueue(this.scrollTargetPrice);
                    }
                }
                return;
            }
            if (price < lowerBound && this.scrollQueue.Count == 0)
            {
                for (int n4 = 0; n4 < num5; ++n4)
                {
                    num3 -= (decimal)this.GetTickSize((double)num3, PriceDirection.Down);
                    if (n4 % num6 == 0 || n4 == num5 - 1L)
                    {
                        this.scrollTargetPrice = (double)num3;
                        this.scrollQueue.Enqueue(this.scrollTargetPrice);
                    }
                }
            }
        }

        public int ViewportHeight
        {
            get => this.viewportHeight;
            set
            {
                this.viewportHeight = value;
                // Rows needed to cover the viewport, rounded up. Example: 400 / 19 = 21.05 gives
                // 22. This uses the rowHeight current when the height is set.
                this.visibleRows = (int)Math.Ceiling((double)this.viewportHeight / (double)this.rowHeight);
            }
        }

        /// <summary>
        /// Used by ComputeBottomPrice as the row count from the top price to the bottom.
        /// </summary>
        public int CenterRowOffset => this.visibleRows;

        public int RowToPixel(int top, int index)
        {
            return top + index * this.rowHeight;
        }

        /// <summary>
        /// An unknown row gives 0 because TryGetValue leaves the default.
        /// </summary>
        public double GetPriceByRow(int index)
        {
            double num;
            this.rowPrices.TryGetValue(index, out num);
            return num;
        }

        /// <summary>
        /// An unknown price gives 0, the same value as the first row.
        /// </summary>
        public int GetRowByPrice(double price)
        {
            int num;
            this.priceRows.TryGetValue(price, out num);
            return num;
        }

        /// <summary>
        /// A price not on the ladder returns top, the first row's pixel.
        /// </summary>
        public int GetPixelByPrice(int top, double price)
        {
            int pixel = top;
            int row;
            if (this.priceRows.TryGetValue(price, out row))
                pixel = this.RowToPixel(top, row);
            return pixel;
        }

        public int PixelToRow(int top, int pixel)
        {
            // Division truncates toward zero, so a pixel up to one row height above top also maps
            // to row 0.
            return (pixel - top) / this.rowHeight;
        }

        public double GetPriceByPixel(int top, int pixel)
        {
            int row = this.PixelToRow(top, pixel);
            return this.GetPriceByRow(row);
        }

        /// <summary>
        /// Builds new property items on each get from the current settings; the autocenter item
        /// names AutocenterType as dependent, and that item is visible only while autocenter is on.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                string group = "#1#" + Charting.Localization2.Translate("property.SeparatorGroup.BaseSettings");
                return new ArrayList()
                {
                    new PropertyItem("property.Autocenter", (object) this.autocenter, 4, "property.appearance")
                    {
                        Tooltip = Charting.Localization2.Translate("property.Autocenter.Tooltip"),
                        SortIndex = 30,
                        DependentNames = { "property.AutocenterType" },
                        ParentGroup = group
                    },
                    new PropertyItem("property.AutocenterType", (object) (int) this.autocenterType, 185, "property.appearance")
                    {
                        __nc886bc6262302a859163d5fb = 0,
                        ArgAsObject = new List<ComboItem>()
                        {
                            new ComboItem(Charting.Localization2.Translate("panel.scalper.autocenterType.center"), (object) (int) AutocenterType.Center),
                            new ComboItem(Charting.Localization2.Translate("panel.scalper.autocenterType.bid"), (object) (int) AutocenterType.Bid),
                            new ComboItem(Charting.Localization2.Translate("panel.scalper.autocenterType.ask"), (object) (int) AutocenterType.Ask)
                        }.ToArray(),
                        SortIndex = 35,
                        IsVisible = this.autocenter,
                        ParentGroup = group
                    },
                    new PropertyItem("Scalper.CollapseSpread", (object) this.collapseSpread, 4, "property.appearance")
                    {
                        SortIndex = 40,
                        ParentGroup = group
                    }
                };
            }
        }

        /// <summary>
        /// Applies edited properties by name; missing items leave the matching setting unchanged.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            PropertyItem objByName1 = PropertyItem.Find(properties, "property.Autocenter");
            if (objByName1 != null && objByName1.Value is bool)
                this.autocenter = (bool)objByName1.Value;
            PropertyItem objByName2 = PropertyItem.Find(properties, "property.AutocenterType");
            // The combo values are the enum's int values, so the int maps straight back to
            // AutocenterType.
            if (objByName2 != null && objByName2.Value is int)
                this.autocenterType = (AutocenterType)(int)objByName2.Value;
            PropertyItem objByName3 = PropertyItem.Find(properties, "Scalper.CollapseSpread");
            if (objByName3 == null)
                return;
            // Unlike the two items above, this value is cast without a type check and must be a
            // bool.
            this.collapseSpread = (bool)objByName3.Value;
        }

        /// <summary>
        /// Starts with a NaN top price, a 0.1 point size, autocenter and collapsed spread on, and
        /// 19-pixel rows.
        /// </summary>
        public ScalperLadder()
        {
            this.topPrice = double.NaN;
            this.pointSize = 0.1;
            this.autoScrollMode = AutoScrollMode.Auto;
            this.autocenter = true;
            this.collapseSpread = true;
            this.rowHeight = 19;
        }
    }
}
