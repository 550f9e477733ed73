/*
 * Keeps a vertical price ladder for a scalper view: the price of the top row, the best bid and
 * ask, the day values, and a list of rows with flags that maps row index to price.
 * UpdateFromQuotes, CenterOn, ScrollUp and ScrollDown set topCenterPrice. RebuildLadder then walks
 * down from that top through the ask rows, the optional spread rows and the bid rows, attaching
 * aggregated book sizes. It swaps in the new row list and both price/row maps under a lock.
 * GetTickSize gives the step for each price, including variable tick bands, and the pixel helpers
 * convert between pseudo pixels, rows and prices using a fixed row height. EnqueueScrollSteps
 * queues intermediate top prices for gradual autocentering, while Properties and callBack expose
 * and apply the autocenter and spread settings.
 */
namespace Scalper {
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using Calendar;
    using CoreTypes;
    using Localization;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.util;

    internal class ScalperLadder : IThemeable {
        /// <summary>
        /// Raised by ScrollUp and ScrollDown with the new top price, after the field has been set.
        /// </summary>
        public event Action<double> PriceScrolled;

        /// <summary>
        /// Price of the top visible row. RebuildLadder and EnqueueScrollSteps do nothing while it
        /// is NaN; UpdateFromQuotes sets it to 0 when quotes are missing.
        /// </summary>
        internal double topCenterPrice = double.NaN;

        /// <summary>
        /// CenterOn returns without moving while this is 0; UpdateFromQuotes sets it to the
        /// instrument PointSize, or to 0 when there is no trade object.
        /// </summary>
        internal double midTicksize = 0.1d;

        /// <summary>
        /// Last top price put on the autocenter queue by EnqueueScrollSteps.
        /// </summary>
        double lastAutocenter;

        /// <summary>
        /// Rows of the last rebuild, highest price first; RebuildLadder replaces the whole list
        /// inside a lock on it.
        /// </summary>
        internal List<PriceLevel> visibleData = new List<PriceLevel>();

        /// <summary>
        /// Target top prices written by EnqueueScrollSteps; steps are added only while it is empty,
        /// unless a jump of over 200 ticks clears it.
        /// </summary>
        internal readonly ConcurrentQueue<double> autocenterRequests = new ConcurrentQueue<double>();

        internal TradeGraphics tradeGraphics;

        internal Tradelock tradelock;

        internal HoverMode hoverMode = HoverMode.Full;

        internal AutocenterMode autocenterType = AutocenterMode.CENTER;

        internal bool autocenter = true;

        internal bool collapseSpread = true;

        /// <summary>
        /// Backing flag written by the IsTradingAllowed setter and ANDed into its result.
        /// </summary>
        bool authorizedAutocenter;

        double bidPrice;

        double askPrice;

        double dayHigh;

        double dayLow;

        double lastPrice;

        /// <summary>
        /// Largest order size on either side of the book, recomputed on each RebuildLadder.
        /// </summary>
        double maxSize;

        bool noQuotes;

        /// <summary>
        /// When set, RebuildLadder hands a new list of Clone() results to Level2.Aggregate instead
        /// of the book's own list.
        /// </summary>
        internal bool groupLevels;

        /// <summary>
        /// Row index to price, with the reverse map below. Both are replaced together on each
        /// rebuild, and lookups need the exact rounded double stored in a row.
        /// </summary>
        public Dictionary<int, double> priceIndex = new Dictionary<int, double>();

        public Dictionary<double, int> indexPrice = new Dictionary<double, int>();

        /// <summary>
        /// Row height in pseudo pixels, used by every pixel/row conversion and by the visible row
        /// count.
        /// </summary>
        int ticksizeAbove = 19;

        int panelHeight;

        int visibleRowCount;

        /// <summary>
        /// True only when the setter has set the flag, the build is not a demo, the product grants
        /// FUNCTION_TRADING for the lock (checked only when a lock is set), and the trade object is
        /// not an IPortfolio.
        /// </summary>
        public bool IsTradingAllowed {
            get {
                bool result = !Utils.IsDemo();
                if (tradelock != null) {
                    result &= ((DataCacheBusinessObject) tradelock).FDataCache.getProduct().IsAllowed("FUNCTION_TRADING", tradelock);
                }
                if (result && tradeGraphics != null && tradeGraphics is IPortfolio) {
                    result = false;
                }
                return authorizedAutocenter & result;
            }

            set {
                authorizedAutocenter = value;
            }

        }

        public double BidPrice {
            get {
                return bidPrice;
            }
        }

        public double AskPrice {
            get {
                return askPrice;
            }
        }

        public double DayHigh {
            get {
                return dayHigh;
            }
        }

        public double DayLow {
            get {
                return dayLow;
            }
        }

        public double ZeroAmount {
            get {
                return 0;
            }
        }

        public VolumeTagPosition PanelKind {
            get {
                return VolumeTagPosition.Right;
            }
        }

        public double MaxSize {
            get {
                return maxSize;
            }
        }

        /// <summary>
        /// True from the start of UpdateFromQuotes until it reads a bid and an ask that are not
        /// NaN.
        /// </summary>
        public bool HasNoQuotes {
            get {
                return noQuotes;
            }
        }

        /// <summary>
        /// Analyzes the visible data to get some information to draw data on the panel.
        /// </summary>
        public void RebuildLadder() {
            // Nothing is built until a top price exists.
            if (double.IsNaN(topCenterPrice)) {
                return;
            }

            List<PriceLevel> aOrderItems = new List<PriceLevel>();
            // The book is fetched before tradeGraphics is tested; without a book or a trade object
            // the previous rows stay in place.
            MarketPairQuote graphs = ProductLookup.getGraph(tradeGraphics, tradelock);
            if (graphs == null || tradeGraphics == null) {
                return;
            }

            double topPrice = topCenterPrice;
            // Bottom bound of the visible range; it includes the extra rows hidden by a collapsed
            // spread.
            double bottomPrice = ComputeAnchorPrice();

            // calculate the maximum size in the orderbook
            maxSize = 0;

            Level2 askSideLevel = graphs.Asks;
            List<UIOrderItem> askList;
            if (groupLevels) {
                askList = new List<UIOrderItem>();
                foreach (UIOrderItem od in askSideLevel.GetOrders(OrderListKind.ALL)) {
                    askList.Add(od.Clone());
                }
            } else {
                askList = askSideLevel.GetOrders(OrderListKind.ALL);
            }

            // Merges orders by price; the ask loop below walks the result on the assumption that
            // prices rise.
            askList = Level2.Aggregate(askList, AggregationType.PRICE, groupLevels, tradeGraphics, -1d, -1);

            foreach (UIOrderItem orderItem in askList) {
                if (maxSize < orderItem.Entry.Size) {
                    maxSize = orderItem.Entry.Size;
                }
            }

            Level2 bidSideLevel = graphs.Bids;
            List<UIOrderItem> bidList;
            if (groupLevels) {
                bidList = new List<UIOrderItem>();
                foreach (UIOrderItem od in bidSideLevel.GetOrders(OrderListKind.ALL)) {
                    bidList.Add(od.Clone());
                }
            } else {
                bidList = bidSideLevel.GetOrders(OrderListKind.ALL);
            }

            bidList = Level2.Aggregate(bidList, AggregationType.PRICE, groupLevels, tradeGraphics, -1d, -1);

            foreach (UIOrderItem orderItem in bidList) {
                if (maxSize < orderItem.Entry.Size) {
                    maxSize = orderItem.Entry.Size;
                }
            }

            // Best bid comes from the top of the book, then from the last quote, else 0; it is
            // rounded to the point size so it matches row prices exactly.
            if (bidSideLevel.GetCount() > 0) {
                bidPrice = (double) tradeGraphics.RoundPriceToNearestPointSize(bidSideLevel.GetAt(0).Entry.Price);
            } else if (tradeGraphics.LastQuote != null) {
                bidPrice = (double) tradeGraphics.RoundPriceToNearestPointSize(tradeGraphics.LastQuote.Bid);
            } else {
                bidPrice = 0;
            }

            // Best ask is found in the same order as the bid.
            if (askSideLevel.GetCount() > 0) {
                askPrice = (double) tradeGraphics.RoundPriceToNearestPointSize(askSideLevel.GetAt(0).Entry.Price);
            } else if (tradeGraphics.LastQuote != null) {
                askPrice = (double) tradeGraphics.RoundPriceToNearestPointSize(tradeGraphics.LastQuote.Ask);
            } else {
                askPrice = 0;
            }

            dayHigh = tradeGraphics.InstrumentDayInfo.getHigh(tradelock);
            dayLow = tradeGraphics.InstrumentDayInfo.getLow(tradelock);

            lastPrice = tradeGraphics.Level1.getLastPrice(tradelock);

            // A bid equal to the ask would share one row, so the ask is moved one step up through
            // CalculatePrice.
            if (bidPrice == askPrice) {
                askPrice = (double) tradeGraphics.CalculatePrice(askPrice, decimal.One, true);
            }

            // calculate the ask part from the best ask up to the top visible price
            int index = 0;
            int count = askList.Count;
            // Ask rows run upward to the top price from the best ask, or from one tick above the
            // bid when there is no ask, but never start below the bottom bound. Each step passes
            // through decimal, which rounds double sums such as 0.1 + 0.2 to 15 significant digits
            // so they compare equal to book prices.
            for (double priceItem = Math.Max(askPrice == 0d ? bidPrice + GetTickSize(bidPrice, PriceStep.Up) : askPrice, bottomPrice);
                (double) (decimal) priceItem <= topPrice;
                priceItem += GetTickSize(priceItem, PriceStep.Up), priceItem = (double) (decimal) priceItem) {
                priceItem = (double) (decimal) priceItem;
                UIOrderItem item = null;
                if (index < count) {
                    item = askList[index];
                }
                PriceLevel level;
                double quantity = 0;

                // look for other items with the same price, they need to be calculated together.
                while (index < count - 1 && item != null) {
                    if (item.Entry.Price < priceItem) {
                        index++;
                        item = askList[index];
                    } else {
                        // need to memorise the first quantity.
                        if (quantity == 0) {
                            quantity = item.Entry.Size;
                        }

                        UIOrderItem nextItem = askList[index + 1];

                        // the found item has the same price.
                        if (item.Entry.Price == nextItem.Entry.Price) {
                            index++;
                            item = askList[index];
                            quantity += item.Entry.Size;
                        } else if (nextItem.Entry.Price > priceItem) {
                            break;
                        }
                    }
                }

                // there is only one item on the price line or it is the last item
                if (index == count - 1 && quantity == 0) {
                    quantity = item.Entry.Size;
                }

                // Only an order exactly at the row price fills the row and advances index; every
                // other row gets a zero amount.
                if (item != null && item.Entry.Price == priceItem) {
                    index++;
                    level = new PriceLevel() { place = CellHighlight.BUYS, fPrice = item.Entry.Price, fAmount = quantity };

                    if (maxSize < level.fAmount) {
                        maxSize = level.fAmount;
                    }
                } else {
                    level = new PriceLevel() { place = CellHighlight.BUYS, fPrice = priceItem, fAmount = 0 };
                }

                if (level.fPrice == dayHigh) {
                    level.index |= LevelFlag.DAY_HIGH;
                }
                if (level.fPrice == dayLow) {
                    level.index |= LevelFlag.DAY_LOW;
                }
                // ASK_BEST marks the row equal to the best ask, or the lowest ask row when there
                // is no ask.
                if ((aOrderItems.Count == 0 && askPrice == 0d) || askPrice == level.fPrice) {
                    level.index |= LevelFlag.ASK_BEST;
                }
                if (level.fPrice == lastPrice) {
                    level.index |= LevelFlag.LAST;
                }
                if (level.fPrice == tradeGraphics.InstrumentDayInfo.getOpenPrice()) {
                    level.index |= LevelFlag.OPEN;
                }
                if (level.fPrice == tradeGraphics.InstrumentDayInfo.getClosePrice()) {
                    level.index |= LevelFlag.CLOSE;
                }

                aOrderItems.Add(level);
            }

            // here inverse the list to have all proper order in the list
            aOrderItems.Reverse();

            // the spread rows between the best ask and the best bid
            if (!collapseSpread) {
                int i = 0;
                for (double price = Math.Min(topCenterPrice, askPrice - GetTickSize(askPrice, PriceStep.Down));
                    (double) (decimal) price > bidPrice && (price <= topPrice && price >= bottomPrice);
                    price -= GetTickSize(price, PriceStep.Down)) {
                    price = (double) (decimal) price;
                    PriceLevel level = new PriceLevel() { place = CellHighlight.SPAN, fPrice = price };

                    // Spread rows read the day values afresh instead of using the fields set
                    // above.
                    if (level.fPrice == tradeGraphics.InstrumentDayInfo.getHigh(tradelock)) {
                        level.index |= LevelFlag.DAY_HIGH;
                    }
                    if (level.fPrice == tradeGraphics.InstrumentDayInfo.getLow(tradelock)) {
                        level.index |= LevelFlag.DAY_LOW;
                    }
                    if (level.fPrice == tradeGraphics.Level1.getLastPrice(tradelock)) {
                        level.index |= LevelFlag.LAST;
                    }
                    if (level.fPrice == tradeGraphics.InstrumentDayInfo.getOpenPrice()) {
                        level.index |= LevelFlag.OPEN;
                    }
                    if (level.fPrice == tradeGraphics.InstrumentDayInfo.getClosePrice()) {
                        level.index |= LevelFlag.CLOSE;
                    }

                    aOrderItems.Add(level);

                    i++;
                    if (i > 1000) {
                        break;
                    }
                }
            }

            // calculate the bid part
            index = 0;
            count = bidList.Count;

            // the first visible bid row is marked
            bool firstSell = bidPrice <= 0d || topPrice > bidPrice;

            // Bid rows start at the best bid, or at the top if that is lower, and step down to the
            // bottom bound; the list is walked on the assumption that prices fall.
            for (double value = Math.Min(bidPrice, topPrice); (double) (decimal) value >= bottomPrice; value -= GetTickSize(value, PriceStep.Down)) {
                value = (double) (decimal) value;
                UIOrderItem item = null;
                if (index < count) {
                    item = bidList[index];
                }
                PriceLevel level;
                double quantity = 0;

                // Mirror of the ask matching: orders above the row are skipped and equal prices
                // are summed.
                while (index < count - 1 && item != null) {
                    if (item.Entry.Price > value) {
                        index++;
                        item = bidList[index];
                    } else {
                        if (quantity == 0) {
                            quantity = item.Entry.Size;
                        }

                        UIOrderItem nextItem = bidList[index + 1];

                        if (item.Entry.Price == nextItem.Entry.Price) {
                            index++;
                            item = bidList[index];
                            quantity += item.Entry.Size;
                        } else if (nextItem.Entry.Price < value) {
                            break;
                        }
                    }
                }

                // there is only one item on the price line.
                if (index == count - 1 && quantity == 0) {
                    quantity = item.Entry.Size;
                }

                if (item != null && item.Entry.Price == value) {
                    index++;
                    level = new PriceLevel() { place = CellHighlight.SELLS, fPrice = item.Entry.Price, fAmount = quantity };

                    if (maxSize < level.fAmount) {
                        maxSize = level.fAmount;
                    }
                } else {
                    level = new PriceLevel() { place = CellHighlight.SELLS, fPrice = value, fAmount = 0 };
                }

                if (level.fPrice == dayHigh) {
                    level.index |= LevelFlag.DAY_HIGH;
                }
                if (level.fPrice == dayLow) {
                    level.index |= LevelFlag.DAY_LOW;
                }
                if (firstSell) {
                    level.index |= LevelFlag.START;
                }
                if (level.fPrice == lastPrice) {
                    level.index |= LevelFlag.LAST;
                }
                if (level.fPrice == tradeGraphics.InstrumentDayInfo.getOpenPrice()) {
                    level.index |= LevelFlag.OPEN;
                }
                if (level.fPrice == tradeGraphics.InstrumentDayInfo.getClosePrice()) {
                    level.index |= LevelFlag.CLOSE;
                }

                aOrderItems.Add(level);

                // Cleared after the first row so START appears at most once.
                firstSell = false;
            }

            // The maps are filled in locals and then assigned together with the row list; a price
            // appearing twice keeps its last row in index_price.
            Dictionary<int, double> price_index = new Dictionary<int, double>();
            Dictionary<double, int> index_price = new Dictionary<double, int>();

            for (int idx = 0; idx < aOrderItems.Count; idx++) {
                PriceLevel data = aOrderItems[idx];

                // create the two lists to have an association between the price and the index.
                price_index[idx] = data.fPrice;
                index_price[data.fPrice] = idx;
            }

            lock (visibleData) {
                indexPrice = index_price;
                priceIndex = price_index;
                visibleData.Clear();
                visibleData = aOrderItems;
            }
        }

        /// <summary>
        /// Step size at a price. Without a NumberFormat the fixed PointSize is used, or 0.1 when
        /// there is no trade object or PointSize is 0.
        /// </summary>
        public double GetTickSize(double price, PriceStep moveType = PriceStep.None) {
            NumberFormat tInstrument = tradeGraphics as NumberFormat;

            if (tInstrument == null) {
                if (tradeGraphics == null || tradeGraphics.PointSize == 0) {
                    return 0.1;
                }

                return tradeGraphics.PointSize;
            }

            // With variable ticks, the band holding the rounded price gives the size. On a band
            // edge the direction picks the neighbour band: a step up from the right border uses
            // the upper band's size, and a step down from the left border uses the lower band's
            // size.
            decimal normalizedPrice = tInstrument.RoundPriceToNearestPointSize(price);
            VariableTick variableTickInfo = tInstrument.getVariableTick((double) normalizedPrice);

            if ((moveType == PriceStep.Up) &&
                    (variableTickInfo.RightBorder == (double) normalizedPrice)) {
                variableTickInfo = tInstrument.getUpperTick(variableTickInfo);
            }

            if ((moveType == PriceStep.Down) &&
                (variableTickInfo.LeftBorder == (double) normalizedPrice)) {
                variableTickInfo = tInstrument.getLowerTick(variableTickInfo);
            }

            return variableTickInfo.PointSize;
        }

        /// <summary>
        /// Calculates the bottom visible price from the top price and the visible row count.
        /// </summary>
        public double ComputeAnchorPrice() {
            decimal spreadTicks = 0;
            // A collapsed spread draws no rows, so its tick count is added to the rows below the
            // top. The span runs from the ask, or the top if lower, down to the bid, and is zero
            // when the top is below the bid. E.g. 30 visible rows and a 3-tick spread put the
            // bottom 33 ticks below the top.
            if (collapseSpread && bidPrice != 0 && askPrice != 0) {
                double spreadTop = Math.Min(topCenterPrice, askPrice);
                // The hidden spread runs from the ask, or the top when it is lower, down to the bid.
                double spreadBottom = Math.Min(spreadTop, bidPrice);
                spreadTicks = (long) tradeGraphics.CaclulateTicks(spreadTop, (decimal) spreadTop - (decimal) spreadBottom, true);
            }
            return (double) tradeGraphics.CalculatePrice(topCenterPrice, -((decimal) VisibleRowCount + spreadTicks), true);
        }

        /// <summary>
        /// The main function to center the various views.
        /// </summary>
        /// <param name="height">The top most pseudo pixel value.</param>
        /// <param name="centerPrice">The price to be centered on the views.</param>
        public void CenterOn(int height, decimal centerPrice) {
            // Without a tick size, or with a zero center, the top keeps its value.
            if (midTicksize == 0 || centerPrice == decimal.Zero) {
                return;
            }

            topCenterPrice = OffsetPriceFromCenter(height, (double) centerPrice);
        }

        /// <summary>
        /// Center and defines the middle item and its coordinates.
        /// </summary>
        /// <param name="height">The height of the from whereto count the center.</param>
        /// <param name="center">The center from which the counting begins and goes up.</param>
        public double OffsetPriceFromCenter(int height, double center) {
            // A zero row height would divide by zero below, so the top is left as it is.
            if (ticksizeAbove == 0) {
                return topCenterPrice;
            }

            decimal newTop = tradeGraphics.RoundPriceToNearestPointSize(center);

            // Half the height in rows sets how many ticks the top sits above the center. Height
            // 400 with rows of 19 gives 200 / 19 = 10 ticks up, each step sized for its own price.
            for (int i = height / 2 / ticksizeAbove; i > 0; i--) {
                newTop += (decimal) GetTickSize((double) newTop, PriceStep.Up);
            }

            return (double) newTop;
        }

        /// <summary>
        /// Centers towards the bid and ask.
        /// </summary>
        public void UpdateFromQuotes() {
            // No quotes are assumed until a valid bid and ask are read; each early exit zeroes the
            // prices.
            noQuotes = true;
            if (tradeGraphics == null) {
                topCenterPrice = 0;
                midTicksize = 0;
                askPrice = 0;
                bidPrice = 0;
                return;
            }
            midTicksize = tradeGraphics.PointSize;

            if (tradeGraphics.LastQuote == null) {
                topCenterPrice = 0;
                askPrice = 0;
                bidPrice = 0;
                return;
            }

            double bid = tradeGraphics.Level1.getBid(tradelock);
            double ask = tradeGraphics.Level1.getAsk(tradelock);

            if (double.IsNaN(bid) || double.IsNaN(ask)) {
                topCenterPrice = 0;
                askPrice = 0;
                bidPrice = 0;
                return;
            }

            noQuotes = false;
            bid = (double) tradeGraphics.RoundPriceToNearestPointSize(bid);
            ask = (double) tradeGraphics.RoundPriceToNearestPointSize(ask);

            // The top starts at the bid and stays there if CenterOn returns early, e.g. when
            // PointSize is 0.
            topCenterPrice = bid;
            bidPrice = bid;
            askPrice = ask;

            // Centers on the mid price, e.g. bid 100.0 and ask 100.4 give 100.2, with half the
            // panel above it.
            CenterOn(PanelHeight, (decimal)(bidPrice + askPrice) / 2m);
        }

        /// <summary>
        /// Scroll by 1 level at a time. This function will be called by the mouse wheel rotation.
        /// </summary>
        /// <param name="k"></param>
        internal void ScrollDown(int k) {
            if (tradeGraphics == null) {
                return;
            }

            // Moves the top k steps down through CalculatePrice.
            double price = (double) tradeGraphics.CalculatePrice(topCenterPrice, -k, true);
            double nextMoveTop = GetTickSize(topCenterPrice, PriceStep.Down);
            // With a collapsed spread, a top landing above the bid and up to the ask snaps to the
            // bid, so no hidden spread price ends up as the top row.
            if (collapseSpread && bidPrice != 0 && askPrice != 0 && price <= askPrice && price > bidPrice) {
                price = (double) tradeGraphics.RoundPriceToNearestPointSize(bidPrice);
            }
            // The top never goes below one tick size taken at the old top.
            if (price < nextMoveTop) {
                price = nextMoveTop;
            }
            topCenterPrice = price;

            PriceScrolled?.Invoke(price);
        }

        /// <summary>
        /// Scroll by 1 level at a time. This function will be called by the mouse wheel rotation.
        /// </summary>
        /// <param name="k"></param>
        internal void ScrollUp(int k) {
            if (tradeGraphics == null) {
                return;
            }

            // Moves the top k steps up; a landing from the bid up to just below the ask snaps to
            // the ask, the upward twin of the jump in ScrollDown.
            double price = (double) tradeGraphics.CalculatePrice(topCenterPrice, k, true);

            if (collapseSpread && bidPrice != 0 && askPrice != 0 && price < askPrice && price >= bidPrice) {
                price = (double) tradeGraphics.RoundPriceToNearestPointSize(askPrice);
            }

            topCenterPrice = price;

            PriceScrolled?.Invoke(topCenterPrice);
        }

        /// <summary>
        /// Queues the top prices needed to move the view step by step to the configured center.
        /// </summary>
        public void EnqueueScrollSteps() {
            if (double.IsNaN(topCenterPrice)) {
                return;
            }

            if (tradeGraphics == null) {
                return;
            }

            double newCenter;
            // The target center follows the chosen mode; CENTER and any other value use the mid
            // price.
            switch (autocenterType) {
                case AutocenterMode.BID:
                    newCenter = bidPrice;
                    break;
                case AutocenterMode.ASK:
                    newCenter = askPrice;
                    break;
                case AutocenterMode.CENTER:
                default:
                    newCenter = (bidPrice + askPrice) / 2;
                    break;
            }

            newCenter = (double) tradeGraphics.RoundPriceToNearestPointSize(newCenter);

            // The visible range is shrunk by three ticks at each end to form a dead zone; no steps
            // are queued while the target center lies inside it.
            double upperLimit = topCenterPrice;
            double lowerLimit = ComputeAnchorPrice();

            for (int i = 0; i < 3; i++) {
                upperLimit = upperLimit - GetTickSize(upperLimit, PriceStep.Down);
                lowerLimit = lowerLimit + GetTickSize(lowerLimit, PriceStep.Up);
            }

            decimal b = tradeGraphics.RoundPriceToNearestPointSize(topCenterPrice);
            // Target top is the price half a panel above the new center, as CenterOn would set it.
            double y = OffsetPriceFromCenter(PanelHeight, newCenter);

            // The distance from the current top to the target top is counted in ticks. Its size
            // sets the number of loop passes in either direction.
            long maxSteps = Math.Abs((long) tradeGraphics.CaclulateTicks((double) b, b - (decimal) y, true));

            // With a step of one, every tick is queued; the second test in the loops keeps the
            // final step queued if the step is larger.
            int pixelStep = 1;

            // Distances over 200 ticks drop any pending steps and queue the target alone as one
            // jump.
            if (maxSteps > 200) {
                QueueHelper.Clear(autocenterRequests);
                lastAutocenter = y;
                autocenterRequests.Enqueue(lastAutocenter);
            } else {
                // Steps are added only when the queue is empty, so a running scroll finishes
                // first. E.g. top 100.0 and target top 100.5 at tick 0.1, counted as 5 ticks,
                // queue 100.1, 100.2, 100.3, 100.4 and 100.5.
                if (newCenter > upperLimit && autocenterRequests.Count == 0) {
                    for (int i = 0; i < maxSteps; i++) {
                        b = b + (decimal) GetTickSize((double) b, PriceStep.Up);
                        if (i % pixelStep == 0 || i == maxSteps - 1) {
                            lastAutocenter = (double) b;
                            autocenterRequests.Enqueue(lastAutocenter);
                        }
                    }
                } else if (newCenter < lowerLimit && autocenterRequests.Count == 0) {
                    for (int i = 0; i < maxSteps; i++) {
                        b = b - (decimal) GetTickSize((double) b, PriceStep.Down);
                        if (i % pixelStep == 0 || i == maxSteps - 1) {
                            lastAutocenter = (double) b;
                            autocenterRequests.Enqueue(lastAutocenter);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting the height also sets the row count, rounded up so a partly visible last row
        /// counts, e.g. 400 / 19 = 21.05 gives 22 rows.
        /// </summary>
        public int PanelHeight {
            get {
                return panelHeight;
            }
            set {
                panelHeight = value;
                visibleRowCount = (int) Math.Ceiling((double) panelHeight / ticksizeAbove);
            }
        }

        public int VisibleRowCount {
            get {
                return visibleRowCount;
            }
        }

        /// <summary>
        /// Convert a tick into a pixel
        /// </summary>
        /// <param name="top">top most pseudo pixel</param>
        /// <param name="index">index needed to be converted</param>
        /// <returns></returns>
        public int GetRowPixel(int top, int index) {
            // Rows are a fixed 19 pseudo pixels apart, so row 3 with top 10 starts at 67.
            return top + (index * ticksizeAbove);
        }

        public double GetPriceByRow(int index) {
            double ret;
            // A row outside the last rebuild gives 0.
            priceIndex.TryGetValue(index, out ret);
            return ret;
        }

        public int GetRowByPrice(double price) {
            int ret;
            // A price not in the last rebuild gives 0, the same as the first row; GetPixelByPrice
            // tests the lookup itself to tell them apart.
            indexPrice.TryGetValue(price, out ret);
            return ret;
        }

        public int GetPixelByPrice(int top, double price) {
            int result = top;
            int index;
            // An unknown price maps to the top pixel.
            if (indexPrice.TryGetValue(price, out index)) {
                result = GetRowPixel(top, index);
            }
            return result;
        }

        /// <summary>
        /// Convert a pixel into a tick
        /// </summary>
        /// <param name="top">top most pseudo pixel</param>
        /// <param name="pixel">pixel needed to be converted</param>
        /// <returns></returns>
        public int GetRowByPixel(int top, int pixel) {
            // Integer division truncates toward zero: top 10 and pixel 50 give row 2, and pixels
            // up to 18 above the top also give row 0.
            return (pixel - top) / ticksizeAbove;
        }

        /// <summary>
        /// Convert a pixel into a price
        /// </summary>
        /// <param name="top">top most pseudo pixel</param>
        /// <param name="pixel">pixel needed to be converted</param>
        /// <returns></returns>
        public double GetPriceByPixel(int top, int pixel) {
            int pixelTicks = GetRowByPixel(top, pixel);
            // A row that is not mapped gives a price of 0.
            return GetPriceByRow(pixelTicks);
        }

        public ArrayList Properties {
            get {
                ArrayList list = new ArrayList();
                // Separator group shared by all three settings.
                String separatorGroupBaseSettings = "#1#" + Localizer.Localize("property.SeparatorGroup.BaseSettings");

                DynProperty prop = new DynProperty("property.Autocenter", autocenter, 4, "property.appearance");
                prop.Tooltip = Localizer.Localize("property.Autocenter.Tooltip");
                prop.SortIndex = 30;
                // Links the mode setting to this one; the mode combo is enabled only while
                // autocenter is on.
                prop.AssignedProperty.Add("property.AutocenterType");
                prop.SeparatorGroup = separatorGroupBaseSettings;
                list.Add(prop);

                prop = new DynProperty("property.AutocenterType", (int) autocenterType, 185, "property.appearance");
                prop.ValueType = 0;

                List<Utils.ComboItem> items = new List<Utils.ComboItem>();
                // Each combo item carries the enum value as an int, which callBack casts back to
                // AutocenterMode.
                items.Add(new Utils.ComboItem(Localizer.Localize("panel.scalper.autocenterType.center"), (int) AutocenterMode.CENTER));
                items.Add(new Utils.ComboItem(Localizer.Localize("panel.scalper.autocenterType.bid"), (int) AutocenterMode.BID));
                items.Add(new Utils.ComboItem(Localizer.Localize("panel.scalper.autocenterType.ask"), (int) AutocenterMode.ASK));

                prop.ObjectVariants = items.ToArray();
                prop.SortIndex = 35;
                prop.Enabled = autocenter;
                prop.SeparatorGroup = separatorGroupBaseSettings;
                list.Add(prop);

                prop = new DynProperty("Scalper.CollapseSpread", collapseSpread, 4, "property.appearance");
                prop.SortIndex = 40;
                prop.SeparatorGroup = separatorGroupBaseSettings;
                list.Add(prop);
                return list;
            }
        }

        public void callBack(ArrayList properties) {
            // Settings are read back by the keys used in Properties; a missing entry, or one of
            // the wrong type for the first two, leaves the field unchanged.
            DynProperty propAutocenter = DynProperty.FindProperty(properties, "property.Autocenter");
            if (propAutocenter != null && propAutocenter.Value is bool) {
                autocenter = (bool) propAutocenter.Value;
            }

            DynProperty propType = DynProperty.FindProperty(properties, "property.AutocenterType");
            if (propType != null && propType.Value is int) {
                autocenterType = (AutocenterMode) (int) propType.Value;
            }

            DynProperty propertyCollapseSpread = DynProperty.FindProperty(properties, "Scalper.CollapseSpread");
            if (propertyCollapseSpread != null) {
                // This value is unboxed without a type test, so a value that is not a bool throws.
                collapseSpread = ((bool) propertyCollapseSpread.Value);
            }
        }
    }
}
