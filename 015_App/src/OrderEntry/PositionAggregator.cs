/*
 * Computes position summaries for an order-entry view: AggregatePositions groups cached orders by
 * route id, runs AccumulateSymbol on a fresh PositionAggregator for each route, and folds the
 * per-route results into this instance's totals. AccumulateSymbol nets long against short quantity
 * and cost, derives average prices, a break-even spread ratio and a market price from quotes or
 * last trades, and counts matching pending orders. Results are read back through the read-only
 * properties after a call. Which side's reference price, quantity and value figures are reported
 * depends on OrderRow.ShowSellSide at call time. A grouping key and three double-buffered controls
 * complete the file.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Forms;
using BrokerModels;
using TerminalCore;

namespace OrderEntry {
    internal partial class PositionAggregator : IDisposable {

        /// <summary>
        /// Side code that marks a long position or buy order; AccumulateSymbol counts every other
        /// side value as short or sell.
        /// </summary>
        private const int LongSide = 10000;

        /// <summary>
        /// Reference price and volatility start as NaN, so an instance that has not aggregated
        /// anything reports no value instead of zero.
        /// </summary>
        public PositionAggregator(SessionSettings sessionSettings, com.TalnoNor.Trading.cache.Account posAccount) {
            pendingOrders = new List<PendingOrder>();
            _accountLogins = new List<String>();
            _referencePrice = Double.NaN;
            _volatilityTotal = Double.NaN;
            settings = sessionSettings;
            Account = posAccount;
        }

        /// <summary>
        /// AggregatePositions uses this overload for its per-route helpers, passing true when more
        /// than one route is present; a later AggregatePositions call on the instance overwrites
        /// the flag.
        /// </summary>
        public PositionAggregator(SessionSettings sessionSettings, com.TalnoNor.Trading.cache.Account posAccount, bool AggregateBySymbol) : this(sessionSettings, posAccount) {
            IsAggregated = AggregateBySymbol;
        }

        private List<String> _accountLogins;
        private Double _netMarketValue;
        private Double _referencePrice;
        /// <summary>
        /// Nullable because it becomes null as soon as any contributing order's reported amount
        /// converts to null, so 0 and null are different results.
        /// </summary>
        private Double? _totalQuantity;
        private Double _buyAmount;
        private Double _averageBuyPrice;
        private Double _sellAmount;
        private Double _averageSellPrice;
        private Double _buyValue;
        private Double _sellValue;
        private Double _buyPositionSize;
        private Double _sellPositionSize;
        private Double _spreadRatio;
        private Double _marketPrice;
        private Double _strikePrice;
        private DateTime _expiryDate;
        private double _volatilityTotal;

        public double NetMarketValue { get { return _netMarketValue; } }
        public double ReferencePrice { get { return _referencePrice; } }
        public Double? TotalQuantity { get { return _totalQuantity; } }
        public double BuyAmount { get { return _buyAmount; } }
        public double AverageBuyPrice { get { return _averageBuyPrice; } }
        public double SellAmount { get { return _sellAmount; } }
        public double AverageSellPrice { get { return _averageSellPrice; } }
        public double BuyValue { get { return _buyValue; } }
        public double SellValue { get { return _sellValue; } }
        public double BuyPositionSize { get { return _buyPositionSize; } }
        public double SellPositionSize { get { return _sellPositionSize; } }
        public double SpreadRatio { get { return _spreadRatio; } }
        public double MarketPrice { get { return _marketPrice; } }
        public double StrikePrice { get { return _strikePrice; } }
        public DateTime ExpiryDate { get { return _expiryDate; } }
        public int GroupCount { get { return _groupCount; } }
        public double VolatilityTotal { get { return _volatilityTotal; } }

        /// <summary>
        /// Groups the orders by route id, aggregates each route separately and combines the
        /// results; with no orders every total stays at its reset value and IsAggregated is false.
        /// </summary>
        public void AggregatePositions(ConcurrentDictionary<String, CachedOrder> positions) {
            // Maps each boxed route id to the list of its orders; null entries in positions are
            // skipped.
            Hashtable list = Hashtable.Synchronized(new Hashtable(10));
            foreach (CachedOrder position in positions.Values) {
                if (position != null) {
                    int routeID = position.GetRouteId();

                    if (list[routeID] == null) {
                        List<CachedOrder> halfList = new List<CachedOrder>();
                        halfList.Add(position);
                        list[routeID] = halfList;
                    }
                    else {
                        ((List<CachedOrder>)list[routeID]).Add(position);
                    }
                }
            }

            // Every figure is reset first so repeated calls do not accumulate; reference price and
            // volatility reset to NaN and stay NaN unless some route supplies a number.
            _netMarketValue = 0;
            _referencePrice = Double.NaN;
            _totalQuantity = 0;
            _strikePrice = 0;
            _buyAmount = 0;
            _averageBuyPrice = 0;
            _sellAmount = 0;
            _averageSellPrice = 0;
            _buyValue = 0;
            _sellValue = 0;
            _buyPositionSize = 0;
            _sellPositionSize = 0;
            _spreadRatio = 0;
            _marketPrice = 0;
            _strikePrice = 0;
            _volatilityTotal = Double.NaN;
            _expiryDate = DateTime.MinValue;

            double tmpBuySumTmp = 0;
            double tmpSellSumTmp = 0;
            double tmpBuySum = 0;
            double tmpSellSum = 0;
            double tmpPLLiveBuy = 0;
            double tmpPLLiveSell = 0;

            int countPos = 0;

            // Number of distinct routes, exposed as GroupCount.
            _groupCount = list.Values.Count;
            // Each route iterates this copy, so changes to pendingOrders during the loop do not
            // reach this pass.
            List<PendingOrder> ordersList = new List<PendingOrder>(pendingOrders);
            foreach (List<CachedOrder> positionitem in list.Values) {
                bool isLockup = false;
                // A fresh aggregator per route keeps account logins and per-route figures separate
                // from this instance.
                PositionAggregator aleTmp = new PositionAggregator(settings, Account, _groupCount > 1);
                aleTmp.AccumulateSymbol(positionitem, ordersList);

                // GetMarketPrice returns -1 when no price is found; such a route still adds its
                // amounts and costs but is left out of market price, reference price, total
                // quantity and the price-weighting sums. A NaN price is not below zero, so it does
                // not mark a lockup.
                if (aleTmp._marketPrice < 0) {
                    isLockup = true;
                }

                _netMarketValue += aleTmp.NetMarketValue;
                _buyAmount += aleTmp.BuyAmount;
                // Summing averages is meaningful only with one route; with more, the sum is
                // replaced by a weighted average after the loop.
                _averageBuyPrice += aleTmp.AverageBuyPrice;
                _sellAmount += aleTmp.SellAmount;
                _averageSellPrice += aleTmp.AverageSellPrice;
                _buyValue += aleTmp._buyValue;
                _sellValue += aleTmp.SellValue;
                _buyPositionSize += aleTmp.BuyPositionSize;
                _sellPositionSize += aleTmp.SellPositionSize;
                _spreadRatio += aleTmp.SpreadRatio;
                // Strike and expiry take the last enumerated route's values, and Hashtable
                // enumeration order is not defined.
                _strikePrice = aleTmp.StrikePrice;
                _expiryDate = aleTmp.ExpiryDate;
                _volatilityTotal = AddIgnoringNaN(_volatilityTotal, aleTmp.VolatilityTotal);

                if (!isLockup) {
                    _marketPrice += aleTmp.MarketPrice;
                    _referencePrice = AddIgnoringNaN(_referencePrice, aleTmp.ReferencePrice);
                    // Once any counted route reports null, the total stays null for the rest of
                    // the loop, because the test requires both values to be non-null.
                    if (aleTmp.TotalQuantity != null && _totalQuantity != null) {
                        _totalQuantity = _totalQuantity + aleTmp.TotalQuantity;
                    }
                    else {
                        _totalQuantity = null;
                    }
                }

                // Cost sums weight each route's average by its amount: 100 at 10 plus 50 at 16
                // gives 1800, which is later divided by 150 to give an average of 12.
                tmpBuySumTmp += aleTmp.AverageBuyPrice * aleTmp.BuyAmount;
                tmpSellSumTmp += aleTmp.AverageSellPrice * aleTmp.SellAmount;

                if (!isLockup) {
                    tmpBuySum += aleTmp.BuyAmount;
                    tmpSellSum += aleTmp.SellAmount;
                    tmpPLLiveBuy += aleTmp.BuyAmount * aleTmp.MarketPrice;
                    tmpPLLiveSell += aleTmp.SellAmount * aleTmp.MarketPrice;
                }

                countPos++;
            }

            // With a single route the summed figures already equal that route's own, so only
            // multi-route results are recomputed.
            if (countPos > 1) {
                _averageBuyPrice = _buyAmount != 0 ? tmpBuySumTmp / _buyAmount : 0;
                _averageSellPrice = _sellAmount != 0 ? tmpSellSumTmp / _sellAmount : 0;
                // Break-even price of the combined net position, net cost over net amount, with -1
                // when the two amounts are equal.
                _spreadRatio = (_buyAmount - _sellAmount) != 0 ? (tmpBuySumTmp - tmpSellSumTmp) / (_buyAmount - _sellAmount) : -1;
                // Market price weighted by each counted route's total amount: buy 100 at 10 and
                // sell 50 at 13 give (1000 + 650) / 150 = 11.
                _marketPrice = (tmpBuySum + tmpSellSum) != 0 ? (tmpPLLiveBuy + tmpPLLiveSell) / (tmpBuySum + tmpSellSum) : 0;
                IsAggregated = true;
            }
            else {
                IsAggregated = false;
            }
        }

        /// <summary>
        /// Expects orders of one instrument: the first order that has an instrument decides which
        /// instrument is used for pending-order matching, market price, strike and expiry. Despite
        /// the names, buyDollarAmount and sellDollarAmount hold long quantity and long cost, and
        /// buyAmount and sellAmount hold short quantity and short cost.
        /// </summary>
        public void AccumulateSymbol(List<CachedOrder> positions, List<PendingOrder> orderList) {
            double buyDollarAmount = 0;
            double buyAmount = 0;
            double sellDollarAmount = 0;
            double sellAmount = 0;
            // Without settings, bond mode is read from the terminal's session settings.
            bool isBond = (settings != null) ? settings.IsBondMode() : TerminalCore.ApplicationContext.TerminalContext().GetSessionSettings().IsBondMode();
            Instrument instrument = null;
            // VWAPs and leg values start as NaN so they remain NaN when no order supplies a value.
            double vwapB = Double.NaN;
            double vwapS = Double.NaN;
            double newTotalBuySumByPos = 0;
            double newTotalSellSumByPos = 0;
            double buyUSDAmountLive = 0;
            double sellUSDAmountLive = 0;
            double iGLeg = Double.NaN;
            double iGLegSell = Double.NaN;
            double? amountblg = 0;
            double? amountblgSell = 0;
            foreach (CachedOrder item in positions) {
                if (item != null && item.GetInstrument() != null) {
                    if (instrument == null) {
                        instrument = item.GetInstrument();
                    }
                    // Per-order VWAPs are added, not averaged; orders without a VWAP contribute
                    // NaN, which AddIgnoringNaN skips.
                    vwapB = AddIgnoringNaN(vwapB, item.HasVwap ? item.GetVwap(false) : Double.NaN);
                    vwapS = AddIgnoringNaN(vwapS, item.HasVwap ? item.GetVwap(true) : Double.NaN);
                    double? newAmountblgByPos = item.ConvertAmount(item.GetReportedAmount(false));

                    // A null conversion makes the running total null for good, since later
                    // additions require a non-null total.
                    if (amountblg != null && newAmountblgByPos != null) {
                        amountblg = amountblg + newAmountblgByPos;
                    }
                    else {
                        amountblg = null;
                    }
                    double? newAmountblgSellByPos = item.ConvertAmount(item.GetReportedAmount(true));
                    if (newAmountblgSellByPos != null && amountblgSell != null) {
                        amountblgSell = amountblgSell + newAmountblgSellByPos;
                    }
                    else{
                        amountblgSell = null;
                    }
                    // A missing total sum counts as zero.
                    double newTotalBuySumByPosTmp = com.TalnoNor.Trading.util.Utils.ValueOrDefault(item.GetTotalSum(false), 0);
                    double newTotalSellSumByPosTmp = com.TalnoNor.Trading.util.Utils.ValueOrDefault(item.GetTotalSum(true), 0);
                    newTotalBuySumByPos += newTotalBuySumByPosTmp;
                    newTotalSellSumByPos += newTotalSellSumByPosTmp;

                    double newIGLegByPos = item.GetLegValue(false);
                    double newIGLegSellByPos = item.GetLegValue(true);
                    iGLeg = AddIgnoringNaN(iGLeg, newIGLegByPos);
                    iGLegSell = AddIgnoringNaN(iGLegSell, newIGLegSellByPos);

                    // Quantity in units, using each order's own lot size: 3 lots of size 100 give
                    // 300; in bond mode the quantity is used as is.
                    double newAmountByPos = item.GetQuantity() * (isBond ? 1 : item.GetInstrument().LotSize);
                    // Long orders add to long quantity and cost and add their total sums to the
                    // live figures; every other side adds to the short figures and subtracts the
                    // sums, so the live figures are net.
                    if (item.GetSide() == LongSide) {
                        buyDollarAmount += newAmountByPos;
                        sellDollarAmount += item.GetAveragePrice() * newAmountByPos;
                        buyUSDAmountLive += newTotalBuySumByPosTmp;
                        sellUSDAmountLive += newTotalSellSumByPosTmp;
                    }
                    else {
                        buyAmount += newAmountByPos;
                        sellAmount += item.GetAveragePrice() * newAmountByPos;
                        buyUSDAmountLive -= newTotalBuySumByPosTmp;
                        sellUSDAmountLive -= newTotalSellSumByPosTmp;
                    }
                }
                // Logins are collected even from orders without an instrument, and this method
                // does not clear the list, so repeated calls on one instance keep earlier logins.
                if (item != null && item.GetAccount() != null && !_accountLogins.Contains(item.GetAccount().AccountLogin)) {
                    _accountLogins.Add(item.GetAccount().AccountLogin);
                }
            }

            double netBuySum = 0;
            double netSellSum = 0;

            // Only pending orders on the same tradable id and route, from an account seen above,
            // are counted; with no instrument none are.
            foreach (PendingOrder order in orderList) {
                if (order.GetTradableId() == (instrument != null ? instrument.TradableId : null)) {
                    if (instrument != null && (order.GetRouteId() == instrument.RouteId) && (order.GetAccount() != null) && _accountLogins.Contains(order.GetAccount().AccountLogin)) {
                        if (order.GetSide() == LongSide) {
                            netBuySum += order.GetQuantity();
                        }
                        else {
                            netSellSum += order.GetQuantity();
                        }
                    }
                }
            }

            // Net quantity, long minus short; converting to decimal first rounds each operand, so
            // quantities that differ only by binary residue, such as 0.1 + 0.2 against 0.3, net to
            // exactly zero and select the -1 spread ratio below.
            _netMarketValue = (double)((decimal)buyDollarAmount - (decimal)buyAmount);
            _averageBuyPrice = buyDollarAmount > 0 ? sellDollarAmount / buyDollarAmount : 0;
            _averageSellPrice = buyAmount > 0 ? sellAmount / buyAmount : 0;
            // Break-even price of the net position, (long cost - short cost) / net quantity: long
            // 100 at 10 and short 40 at 12 give (1000 - 480) / 60 = 8.67. A flat position gives
            // -1, and a negative result, such as -3.33 for short 40 at 30, is clamped to -1.
            _spreadRatio = _netMarketValue != 0 ? (buyDollarAmount * _averageBuyPrice - buyAmount * _averageSellPrice) / _netMarketValue : -1;
            if (_spreadRatio < 0 && _spreadRatio != -1) {
                _spreadRatio = -1;
            }
            // Long and short quantities are passed so GetMarketPrice can choose bid or ask by the
            // sign of the net position.
            _marketPrice = GetMarketPrice(instrument, buyDollarAmount, buyAmount);
            // This and the other IsSellSide choices report the side selected by
            // OrderRow.ShowSellSide when this call runs.
            _referencePrice = IsSellSide ? vwapS : vwapB;
            _totalQuantity = IsSellSide ? amountblgSell : amountblg;
            _buyAmount = buyDollarAmount;
            // _buyAmount and _sellAmount end up holding the long and short quantities.
            _sellAmount = buyAmount;
            // _sellValue is the signed net total sum and _buyValue the gross one, for the selected
            // side.
            _sellValue = IsSellSide ? sellUSDAmountLive : buyUSDAmountLive;
            _buyValue = IsSellSide ? newTotalSellSumByPos : newTotalBuySumByPos;
            // Pending quantities are scaled by the first instrument's lot size, or used as is in
            // bond mode or when there is no instrument.
            _buyPositionSize = netBuySum * (isBond || instrument == null ? 1 : instrument.LotSize);
            _sellPositionSize = netSellSum * (isBond || instrument == null ? 1 : instrument.LotSize);
            _strikePrice = instrument != null && instrument.StrikePrice > 0 ? instrument.StrikePrice : 0;
            // An expiry with a year after 2000 is rebuilt at midnight, dropping any time of day,
            // and passed through the session settings' adjustment; otherwise expiry is
            // DateTime.MinValue.
            _expiryDate = (instrument != null && instrument.ExpDateReal.Year > 2000 && instrument.ExpDateReal.Month > 0 && instrument.ExpDateReal.Day > 0) ? settings.AdjustExpiryDate(new DateTime(instrument.ExpDateReal.Year, instrument.ExpDateReal.Month, instrument.ExpDateReal.Day), instrument.DataCache) : DateTime.MinValue;
            _volatilityTotal = IsSellSide ? iGLegSell : iGLeg;
        }

        /// <summary>
        /// Returns -1 when no usable price is found, which AggregatePositions treats as a lockup
        /// route. Instruments priced by last trade read the latest trade, then the level 1 last
        /// price; others read the latest quote and take bid when net long, ask otherwise.
        /// </summary>
        private double GetMarketPrice(Instrument instrument, double buyAmount, double sellAmount) {
            if (PendingOrder.UsesLastTradePrice(instrument)) {
                if (instrument == null || instrument.DataCache == null) {
                    return -1;
                }

                var val = instrument.DataCache.GetTradeHistory().GetLastTrade(instrument != null ? instrument.InstrumentDescription : null);
                if (val != null) {
                    return val.Price;
                }

                double tmp = instrument.Level1.getLastPrice(Account);
                // A negative last price maps to -1; NaN is returned unchanged.
                return !Double.IsNaN(tmp) && tmp < 0 ? -1 : tmp;
            }

            if (instrument == null) {
                return -1;
            }
            com.TalnoNor.Trading.message.Quote1Message q = instrument.GetLastQuote(com.TalnoNor.Trading.cache.QuoteValid.NotApdate);
			if (q == null) {
                return -1;
            }

            // When a quote side is NaN, the level 1 last price stands in for it.
            double ask = !Double.IsNaN(q.Ask) ? q.AskSpread(instrument) : instrument.Level1.getLastPrice(null);
            double bid = !Double.IsNaN(q.Bid) ? q.BidSpread(instrument) : instrument.Level1.getLastPrice(null);

            // buy - we are short, cover using Ask
            // sell - we are long, sell using Bid
            double srcPrice = buyAmount - sellAmount > 0 ? bid : ask;

            // A zero price falls back to the day's close when that close is not negative;
            // otherwise zero is returned.
            if (srcPrice == 0) {
                double clse = instrument.InstrumentDayInfo.GetClosePrice(Account);
                if (clse >= 0) {
                    srcPrice = clse;
                }
            }

            return srcPrice;
        }

        /// <summary>
        /// Read on each call, so changing OrderRow.ShowSellSide affects only later calls; stored
        /// figures keep the side they were built with.
        /// </summary>
        private bool IsSellSide { get { return OrderRow.ShowSellSide; } }

        /// <summary>
        /// Zero until AggregatePositions assigns the route count.
        /// </summary>
        private Int32 _groupCount;
        
        #region IDisposable Members

        public void Dispose() {
        }

        #endregion

        #region NaN-tolerant addition

        /// <summary>
        /// Treats NaN as zero when the other operand is a number, so the result is NaN only when
        /// both are NaN: NaN + 5 = 5, 3 + NaN = 3. A route or order without a value therefore
        /// leaves the running total intact.
        /// </summary>
        public double AddIgnoringNaN(double totalSum, double arg) {
            if (Double.IsNaN(totalSum) && !Double.IsNaN(arg)) {
                totalSum = 0.0d;
            }
            if (!Double.IsNaN(totalSum) && Double.IsNaN(arg)) {
                arg = 0.0d;
            }
            return totalSum + arg;
        }

        #endregion

        /// <summary>
        /// Used for level 1 last-price and close-price lookups, and passed to each per-route
        /// aggregator.
        /// </summary>
        public com.TalnoNor.Trading.cache.Account Account { get { return _account; } set { _account = value; } }
        private com.TalnoNor.Trading.cache.Account _account;

        /// <summary>
        /// True after AggregatePositions has combined more than one route.
        /// </summary>
        public bool IsAggregated { get { return _isAggregated; } private set { _isAggregated = value; } }
        private bool _isAggregated;
    }

    /// <summary>
    /// Grouping key for a cached order: its symbol, qualified by route unless grouping by symbol,
    /// plus its product type.
    /// </summary>
    public struct AggregationKey {
        public AggregationKey(CachedOrder position, bool aggregateBySymbol) {
            // Symbol ABC gives ABC when grouping by symbol, and ABC$7 on route 7 otherwise.
            Key = position.GetSymbol() + (aggregateBySymbol ? "" : "$" + position.GetRouteId().ToString());
            ProductType = position.ProductType;
        }

        public override string ToString() {
            // Joins key and product type with the <pt> marker, e.g. ABC$7<pt> followed by the
            // product type name.
            return String.Format("{0}<pt>{1}", Key, ProductType.ToString());
        }

        public String Key;
        public com.TalnoNor.Trading.cache.ProductType ProductType;
    }

    /// <summary>
    /// Text box that paints only in WM_PAINT and draws through an off-screen buffer, which reduces
    /// flicker on frequent updates.
    /// </summary>
    public class PaintOptimizedTextBox: com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox {
        public PaintOptimizedTextBox()
            : base() {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            // Applies the changed style bits to the control.
            UpdateStyles();
        }
    }

    /// <summary>
    /// Label with the same flicker-reducing paint styles as the text box.
    /// </summary>
    public class PaintOptimizedLabel: com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel {
        public PaintOptimizedLabel()
            : base() {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();
        }
    }

    /// <summary>
    /// Button with the same flicker-reducing paint styles as the text box.
    /// </summary>
    public class PaintOptimizedButton: com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton {
        public PaintOptimizedButton()
            : base() {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();
        }
    }
}
