using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using OrderTypes;
using TradeHistory;
using Trading.Orders;

namespace Charting
{
    /// <summary>
    /// Where a quick-trade click lies against the market: Limit at or above the ask, Between
    /// strictly inside the spread, Stop at or below the bid (or with no quote).
    /// </summary>
    public enum OrderTradeType
    {
        Stop = 0,
        Limit = 1,
        Between = 2,
    }

    /// <summary>
    /// The order a quick-trade click on the chart places: its type (100xx code), its side
    /// (10000 buy / 10001 sell) and whether it may be placed. The left button buys, the right one
    /// sells; above the market a buy is a stop and a sell a limit, below the market a buy is a
    /// limit and a sell a stop, inside the spread both are limits. A second click (drag trading:
    /// the exit of an entry placed by the first) takes the side opposite the first and must lie on
    /// the exit side of the entry's price range.
    /// </summary>
    public class ProcessingResult
    {
        private const int Limit = 10030;
        private const int Stop = 10073;
        private const int StopLimit = 10033;
        private const int Buy = 10000;
        private const int Sell = 10001;

        public bool IsValid;
        public int OrderType;
        public int Side;

        public ProcessingResult(bool isValid, int orderType, int side)
        {
            IsValid = isValid;
            OrderType = orderType;
            Side = side;
        }

        private static bool Allowed(IInstrument instrument, Account account, int orderType)
        {
            if (instrument == null || account == null) return false;
            try
            {
                return OrderValidator.CheckAvailableTypes(new OrderTypeRequest(new List<Account> { account }, instrument, orderType, com.TalnoNor.Trading.util.Utils.DefaultProductType)).Allowed;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static ProcessingResult StopOf(IInstrument instrument, Account account, int side)
        {
            if (Allowed(instrument, account, Stop)) return new ProcessingResult(true, Stop, side);
            if (com.TalnoNor.Trading.util.Utils.IsMwstActive() && Allowed(instrument, account, StopLimit)) return new ProcessingResult(true, StopLimit, side);
            return null;
        }

        private static ProcessingResult LimitOf(IInstrument instrument, Account account, int side)
        {
            return Allowed(instrument, account, Limit) ? new ProcessingResult(true, Limit, side) : null;
        }

        /// <summary>
        /// The order of a click at a price of kind <paramref name="style"/> with a button; null when
        /// the button or place gives no order. After a first click (<paramref name="first"/>) the
        /// result is never null: its IsValid tells whether the exit order may be placed.
        /// </summary>
        public static ProcessingResult GetTooltipAndPricesForStyle(IInstrument instrument, Account account, OrderTradeType style, MouseButtons button, ProcessingResult first)
        {
            if (button != MouseButtons.Left && button != MouseButtons.Right)
                return null;
            int side = button == MouseButtons.Left ? Buy : Sell;
            if (first == null)
            {
                switch (style)
                {
                    case OrderTradeType.Limit: // above the market
                        return side == Buy ? StopOf(instrument, account, side) : LimitOf(instrument, account, side);
                    case OrderTradeType.Stop: // below the market
                        return side == Buy ? LimitOf(instrument, account, side) : StopOf(instrument, account, side);
                    default:
                        return LimitOf(instrument, account, side);
                }
            }
            // The exit leg: opposite side to the entry; a buy entry exits above with a limit or
            // below with a stop, a sell entry the other way round.
            int exitSide = first.Side == Buy ? Sell : Buy;
            if (side != exitSide)
                return new ProcessingResult(false, first.OrderType, side);
            bool above = style == OrderTradeType.Limit;
            bool below = style == OrderTradeType.Stop;
            int type = exitSide == Sell ? (above ? Limit : Stop) : (below ? Limit : Stop);
            bool valid = (above || below) && Allowed(instrument, account, type);
            return new ProcessingResult(valid, type, exitSide);
        }
    }

    /// <summary>The order-type codes as the quick-trade hints test them.</summary>
    public static class AssetOrderType
    {
        public static bool IsLimit(int orderType) => orderType == 10030;
        public static bool IsStop(int orderType) => orderType == 10073 || orderType == 10033;
    }

    /// <summary>One leg of a quick order (the exit of a two-click drag trade).</summary>
    public class OrderLeg
    {
        public int EntryOrderType;
        public int OrderType;
        public int Side;
    }

    /// <summary>
    /// The order a quick-trade click asks the chart panel to place (ChartStyles.TradingContext.QuickTradeConfig):
    /// type, side, prices and the optional exit leg. The panel opens or sends it with its order entry.
    /// </summary>
    public class QuickOrderTicket
    {
        public int? OrderType { get; set; }
        public int? Side { get; set; }
        public double? OrderPrice { get; set; }
        public double? StopPrice { get; set; }
        public OrderLeg Leg { get; set; }
    }

    /// <summary>The question "may these accounts place this order type on this instrument".</summary>
    public class OrderTypeRequest
    {
        public List<Account> Accounts;
        public IInstrument Instrument;
        public int OrderType;
        public ProductType ProductType;

        public OrderTypeRequest(List<Account> accounts, IInstrument instrument, int orderType, ProductType productType)
        {
            Accounts = accounts;
            Instrument = instrument;
            OrderType = orderType;
            ProductType = productType;
        }
    }

    /// <summary>The same question for a trading-supervision check (trailing stops on an SL line).</summary>
    public class TradingSupervisionRequest
    {
        public List<Account> Accounts;
        public IInstrument Instrument;
        public int OrderType;
        public string AccountId;
        public bool InternalTradingControl;

        public TradingSupervisionRequest(List<Account> accounts, IInstrument instrument, int orderType, string accountId)
        {
            Accounts = accounts;
            Instrument = instrument;
            OrderType = orderType;
            AccountId = accountId;
        }
    }

    /// <summary>
    /// The trading-permission checks of the chart's trading lines, answered by 018's
    /// TradeHistory.TradeAllowance (read the result's IsAllowed, or allow/Allowed/IsSuccess).
    /// A missing order or position is never allowed.
    /// </summary>
    public static class OrderValidator
    {
        private static TradeAccessResult Denied() => TradeAccessResult.Create();

        public static TradeAccessResult CheckCancel(ProtectiveOrder order, bool ignoreLockTrading, bool ignoreCheckByAccount, bool ignoreCheckBySymbol)
            => order == null ? Denied() : TradeAllowance.CheckOrderCancel(order, ignoreLockTrading, ignoreCheckByAccount, ignoreCheckBySymbol);

        public static TradeAccessResult CheckModifyPrice(ProtectiveOrder order)
            => order == null ? Denied() : TradeAllowance.CheckOrderModify(order);

        public static TradeAccessResult CheckStopLoss(PositionBase ordOrPos)
            => ordOrPos is Position2 p ? TradeAllowance.CheckSlTpPosition(p) : ordOrPos == null ? Denied() : TradeAllowance.CheckOrderSl(ordOrPos);

        public static TradeAccessResult CheckTakeProfit(PositionBase ordOrPos)
            => ordOrPos is Position2 p ? TradeAllowance.CheckSlTpPosition(p) : ordOrPos == null ? Denied() : TradeAllowance.CheckOrderTp(ordOrPos);

        public static TradeAccessResult CheckChangeToMarket(ProtectiveOrder order)
            => order == null ? Denied() : TradeAllowance.CheckExecuteAtMarket(order);

        public static TradeAccessResult CheckAvailableTypes(OrderTypeRequest request)
            => request == null || request.Instrument == null ? Denied() : TradeAllowance.CheckNewOrder(request.Accounts, request.Instrument, request.OrderType, request.ProductType);

        /// <summary>The order (an SL/TP of an OCO pair) may be changed.</summary>
        public static TradeAccessResult isOCO(ProtectiveOrder order)
            => order == null ? Denied() : TradeAllowance.CheckOrderModify(order);

        public static TradeAccessResult CheckModify(PositionBase ordOrPos)
            => ordOrPos is ProtectiveOrder o ? TradeAllowance.CheckOrderModify(o) : ordOrPos is Position2 p ? TradeAllowance.CheckPositionModify(p) : Denied();

        public static TradeAccessResult CheckSlTpModify(PositionBase ordOrPos)
            => ordOrPos is Position2 p ? TradeAllowance.CheckSlTpPosition(p) : ordOrPos is ProtectiveOrder o ? TradeAllowance.CheckOrderModify(o) : Denied();

        public static TradeAccessResult GetTradingSupervisionPermissions(TradingSupervisionRequest request)
            => request == null || request.Instrument == null ? Denied() : TradeAllowance.CheckNewOrder(request.Accounts, request.Instrument, request.OrderType, com.TalnoNor.Trading.util.Utils.DefaultProductType);

        public static TradeAccessResult ValidateClosePosition(Position2 position, object request, bool ignoreLockTrading)
            => position == null ? Denied() : TradeAllowance.CheckPositionClose(position, ignoreLockTrading);

        /// <summary>
        /// Whether a stop marker built from offsets alone may not be cancelled from the chart for
        /// this instrument and account (no asset class is so restricted in 018): false.
        /// </summary>
        public static bool IsAssetClass(IInstrument instrument, Account account) => false;
    }
}
