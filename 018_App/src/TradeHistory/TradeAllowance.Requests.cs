namespace TradeHistory
{
    /// <summary>
    /// The request form of the new-order check.
    /// </summary>
    public partial class TradeAllowance
    {
        public static TradeAccessResult Evaluate(AccountFilter filter)
        {
            return CheckNewOrder(filter.Accounts, filter.Instrument, filter.OrderType, filter.ProductType);
        }

        /// <summary>
        /// Whether the instrument's route takes the time in force for the order type (the order
        /// ticket's TIF check).
        /// </summary>
        public static bool IsOrderTypeAllowed(int timeInForce, Trading.Orders.IInstrument instrument, int orderType)
        {
            return OrderTypes.OrderTicket.IsTifAllowed(instrument, timeInForce, orderType);
        }

        /// <summary>The new-order check of the request without the current session's order-type limits (the order may be placed in any session).</summary>
        public static TradeAccessResult CheckTradePermissionAllSessions(AccountFilter filter)
        {
            return CheckNewOrder(filter.Accounts, filter.Instrument, filter.OrderType, filter.ProductType, CheckSession: false);
        }

        /// <summary>The side of a price-level order button: a buy is placed at the ask, a sell at the bid.</summary>
        public enum TradeOperation
        {
            BuyItem,
            SellItem
        }

        /// <summary>Whether the instrument has the last quote the side's order is priced from (a buy the ask, a sell the bid).</summary>
        public static TradeAccessResult CheckInstrumentTrading(Trading.Orders.IInstrument instrument, TradeOperation operation)
        {
            return CheckLastQuoteSide(instrument, operation == TradeOperation.BuyItem ? QuoteSide.Ask : QuoteSide.Bid);
        }

        /// <summary>The order entry's close and cancel checks: closing at market (else the advanced close, as the positions panel chooses), and cancelling.</summary>
        public static TradeAccessResultSet CanClosePositions(OrderTypes.Position2[] positions, bool atMarket = true)
        {
            return atMarket ? CheckPositionsClose(positions) : CheckPositionsCloseAdvanced(positions);
        }

        /// <summary>The most-traded list's check of an entry's tradable: the account sees one of the instruments of that
        /// tradable (their route and group rules); a tradable its instrument cache does not hold is not hidden.</summary>
        public static bool IsTradableAllowed(long tradableId, com.TalnoNor.Trading.cache.Account account)
        {
            var instruments = account?.DataCache?.Instruments?.GetInstrumentsByTradableId(tradableId.ToString());
            return instruments == null || instruments.Count == 0 || instruments.Exists(instrument => IsAccountInstrumentVisible(account, instrument));
        }

        /// <summary>The orders panel's double-click / modify check of one order (= CheckOrderModify); the flags tell the
        /// check's origin (several orders at once, the buy/sell buttons, a one-click trade) and change nothing in it.</summary>
        public static TradeAccessResult ValidateOrderBook(OrderTypes.ProtectiveOrder order, bool isMultipleValidation, bool isValidationFromBuySell, bool isSimpleTrade)
        {
            return CheckOrderModify(order);
        }
    }
}
