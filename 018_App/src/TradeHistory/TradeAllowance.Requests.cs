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
    }
}
