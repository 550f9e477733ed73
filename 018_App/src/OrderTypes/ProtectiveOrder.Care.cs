namespace OrderTypes
{
    public partial class ProtectiveOrder
    {
        /// <summary>
        /// A stop- or limit-type order: the types the stop-loss check counts as stops (10073, 10072, 10034,
        /// 10033) or the take-profit check as limits (10030, 10071).
        /// </summary>
        /// <summary>A price change sent for the order and not yet confirmed; the order keeps no such state here (null).</summary>
        public double? NewLimitPrice() => null;

        /// <summary>The order sits in an overnight session (no session of this server is one: false).</summary>
        public bool IsOvernightSession() => false;

        /// <summary>The order's P/L at its price in the account's money, as the modify panel preloads it; not priced here (null).</summary>
        public double? GetAmountInCurrency() => null;

        /// <summary>The order's action as the orders table shows it: its side's word (buy / sell).</summary>
        public string GetActionText(bool shortText, bool withType, TradeHistory.SessionSettings settings)
        {
            return Charting.Localization2.Translate("general.trading." + Charting.ActiveTradeManager.GetOrderSideName(Operation));
        }

        /// <summary>The order or position this order is bound to (its BoundOrderId) while the book holds it; null for none.</summary>
        public PositionBase GetParent()
        {
            string id = BoundOrderId;
            if (string.IsNullOrEmpty(id) || id == "-1")
                return null;
            var book = DataCache?.OpenOrdersCache;
            return (PositionBase)book?.FindOrder(id) ?? book?.FindPositionById(id);
        }

        public bool HasParent() => GetParent() != null;

        public override Position2 GetBoundPosition() => GetParent() as Position2;

        /// <summary>The price a trailing stop's distance is measured from: its parent's open price when it is attached, else its own price.</summary>
        public double BasePrice => GetParent()?.GetOpenPrice() ?? Price;

        /// <summary>An SL / TP or bound order attached to a parent order or position.</summary>
        public bool IsAttachedOrder() => !IsIndependent();

        /// <summary>The order only reduces the position (no order message carries the flag: false).</summary>
        public bool GetReduceOnly() => false;

        /// <summary>The order as the SL / TP checks take it (they take the order itself).</summary>
        public PositionBase GetTradeContext() => this;

        /// <summary>The type of a stop leg attached to the order; no order here carries one ("-1").</summary>
        public string getStopOrderType() => "-1";

        /// <summary>The order is working: not filled, cancelled, refused, removed or unplaced.</summary>
        public bool IsActiveOrder()
        {
            var status = Status;
            return status != LorbeVik.Cache.Orders.OrderStatus.STATUS_FILLED && status != LorbeVik.Cache.Orders.OrderStatus.STATUS_CANCELED
                && status != LorbeVik.Cache.Orders.OrderStatus.STATUS_REFUSED && status != LorbeVik.Cache.Orders.OrderStatus.STATUS_REMOVED
                && status != LorbeVik.Cache.Orders.OrderStatus.STATUS_UNPLACED;
        }

        /// <summary>The id of the order's mirror on the other side; no order here has one ("").</summary>
        public string GetMirroredOrderId() => string.Empty;

        /// <summary>The instrument's quote currency (Exp2).</summary>
        public string GetInstrumentCurrencyCode() => Instrument?.Exp2;

        /// <summary>The order is bound to no position or other order.</summary>
        public bool IsIndependent() => string.IsNullOrEmpty(BoundOrderId) || BoundOrderId == "-1";

        public bool IsStopOrLimitOrder() => IsStopOrder() || OrderType == 10033 || OrderType == 10030 || OrderType == 10071;
    }
}
