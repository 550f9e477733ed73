using System;
using System.Collections.Generic;
using System.Linq;
using OrderTypes;
using TradeHistory;
using Trading.Orders;

namespace Charting
{
    /// <summary>
    /// The names the chart's trading tools (order, SL/TP and position lines) call on 018's order model
    /// (OrderTypes.PositionBase, ProtectiveOrder, Position2), pointed at the members those classes have.
    /// Sides are 10000 buy / 10001 sell, order types the 100xx codes (10030 limit, 10031 market,
    /// 10033 stop-limit, 10034 trailing stop, 10073 stop).
    /// </summary>
    public static class OrderNames
    {
        public const int SideBuy = 10000;
        public const int SideSell = 10001;

        extension(PositionBase p)
        {
            public string AccountId => p.GetAccount()?.AccountId;
            /// <summary>The side of the order or position as an OrderSide (the chart's tools name it so).</summary>
            public OrderSide GetOppositeSide() => p.GetSide() == SideSell ? OrderSide.Sell : OrderSide.Buy;
            /// <summary>The stop price of a market order with a stop (0 for others).</summary>
            public double GetMarketStopPrice() => p is ProtectiveOrder o ? o.GetStopPrice() : 0d;
            public bool HasBracketOrders() => p.HasSL || p.HasTP;
            /// <summary>018's orders and positions carry no leverage: null.</summary>
            public double? getLeverage() => null;
            public string TradingCurrency => p.GetInstrument()?.Exp2;
            /// <summary>
            /// The price a closing trade would get now: the bid for a buy, the ask for a sell (the last
            /// quote; the open price when there is none).
            /// </summary>
            public double GetSpreadValueForOpen()
            {
                var q = p.GetInstrument()?.LastQuote;
                if (q == null) return p.GetOpenPrice();
                return p.GetSide() == SideSell ? q.Ask : q.Bid;
            }
        }

        extension(ProtectiveOrder o)
        {
            /// <summary>The order this one is linked to (stop-limit / OCO partner), or null.</summary>
            public PositionBase getLinkedOrder() => !string.IsNullOrEmpty(o.BoundOrderId) ? o.BoundOrder : o.GetLinkedOrders()?.FirstOrDefault();
            public bool isPending() => o.IsProtective ? false : !o.IsActive;
            /// <summary>018's orders carry no leverage: null.</summary>
            
            /// <summary>018's orders carry no out-of-hours flag: null (the tools read null as "not set").</summary>
            public bool? getAllowOvernightTrading() => null;
            public bool? AllowOTHTrading() => null;
        }

        extension(Position2 pos)
        {
        }

        extension(TradeAccessResult r)
        {
            public bool Allowed => r != null && r.IsAllowed;
        }
    }

    /// <summary>The kind of an SL/TP offset: a price, a number of price increments (ticks), a percent.</summary>
    public enum SlTpValueType
    {
        Price = 0,
        PriceIncrement = 1,
        Percent = 2,
    }

    /// <summary>
    /// The stop-loss / take-profit settings of an order or position as the chart's trading tools read
    /// them (PositionBase.SlTpHolder): which legs are set, their prices and their distances from the
    /// order's price. Made from the order model on each read, so it is never stale.
    /// </summary>
    public sealed class OrderSlTp
    {
        private readonly PositionBase owner;

        public OrderSlTp(PositionBase owner)
        {
            this.owner = owner;
        }

        private double BasePrice => owner.GetOpenPrice();
        private ProtectiveOrder Order => owner as ProtectiveOrder;

        public bool IsNoStopLoss() => owner == null || !owner.HasSL;
        public bool IsNoTakeProfit() => owner == null || !owner.HasTP;
        public bool IsNoStopLossLimit() => owner == null || !owner.HasStopLossLimit;
        public bool IsNoTrailingStop() => owner == null || !owner.HasSlTrailingStop;
        /// <summary>The scalper tools' reads: a take profit is set, the stop loss trails, the stop loss is kept as a price.</summary>
        public bool HasTakeProfit() => !IsNoTakeProfit();
        public bool HasStopLoss() => !IsNoStopLoss();
        public bool IsTrailing() => !IsNoTrailingStop();

        /// <summary>The stop-loss sits at the open price.</summary>
        public bool IsSlBreakeven() => owner != null && owner.HasSL && owner.StopLoss == BasePrice;

        /// <summary>The stop-loss price (NaN when none): an order's own level, a position's SL order's price.</summary>
        public double SlPrice => owner != null && owner.HasSL ? (Order != null ? Order.StopLossLevel : ((Position2)owner).GetStopLossOrder().Price) : double.NaN;
        /// <summary>The take-profit price (NaN when none): an order's own level, a position's TP order's price.</summary>
        public double TpPrice => owner != null && owner.HasTP ? (Order != null ? Order.TakeProfitLevel : ((Position2)owner).GetTakeProfitOrder().Price) : double.NaN;
        /// <summary>The stop-limit price of the stop-loss (NaN when none).</summary>
        public double SllPrice => Order != null && owner.HasStopLossLimit ? Order.GetStopLossLimitPrice() : double.NaN;

        /// <summary>
        /// The legs as the order line's drag reads them: with isSlCalcByPriceDistance() true the
        /// "distances" are the legs' prices, moved by as much as the order's price is dragged.
        /// </summary>
        public double SlDistance => double.IsNaN(SlPrice) ? 0d : SlPrice;
        public double TpDistance => double.IsNaN(TpPrice) ? 0d : TpPrice;
        public double SllDistance => double.IsNaN(SllPrice) ? 0d : SllPrice;
        public bool isSlCalcByPriceDistance() => true;
        public bool isTpCalcByPriceDistance() => true;

        /// <summary>The legs as price distances from the order's price (the SL/TP line reads these).</summary>
        public double SlOffset => double.IsNaN(SlPrice) ? 0d : Math.Abs(SlPrice - BasePrice);
        public double TpOffset => double.IsNaN(TpPrice) ? 0d : Math.Abs(TpPrice - BasePrice);

        /// <summary>The trailing offset (a price distance).</summary>
        public double tsPips => Order != null ? Order.GetTrailingOffset() : 0d;

        /// <summary>Whether a leg's offset is unchanged since the tool was placed (never: a tool re-reads its leg).</summary>
        public bool IsStopEqual() => false;
        public bool IsTSEqual() => false;
        public bool IsTPEqual() => false;

        /// <summary>
        /// The settings as a bracket to edit: the model keeps prices, so each set leg is a price
        /// (NaN when unset); a trailing stop is held as its distance.
        /// </summary>
        public static implicit operator HistoryRequests2.OrderTriggerState(OrderSlTp source)
        {
            if (source == null)
                return null;
            var state = new HistoryRequests2.OrderTriggerState
            {
                StopPrice = source.SlPrice,
                LimitPrice = source.SllPrice,
                TrailingPrice = source.TpPrice,
            };
            if (!source.IsNoTrailingStop())
            {
                state.StopTriggerType = App.Alerts.OffsetType.Trailing;
                state.StopPrice = source.tsPips;
            }
            return state;
        }
    }
}
