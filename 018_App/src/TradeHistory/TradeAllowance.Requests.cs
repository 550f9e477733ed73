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

        public static bool IsTifAllowed(int timeInForce, Trading.Orders.IInstrument instrument, int orderType)
        {
            return OrderTypes.OrderTicket.IsTifAllowed(instrument, timeInForce, orderType);
        }
    }
}
