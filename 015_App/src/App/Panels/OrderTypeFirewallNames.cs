namespace App.Panels
{
    /// <summary>
    /// The chart panel's name of an order type's availability check: the order type may be used for the context's
    /// instrument and account (OrderTypeBase.IsAvailable), which the quantity bar's order buttons need.
    /// </summary>
    public static class OrderTypeFirewallNames
    {
        public static bool FirewallIsAllowed(this global::OrderTypes.OrderTypeBase orderType, global::OrderTypes.OrderDetails context)
        {
            return orderType != null && context != null && orderType.IsAvailable(context);
        }
    }
}
