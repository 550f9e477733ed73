namespace Instruments2
{
    /// <summary>
    /// The localized name of an order type code (market, limit, stop ...) under the name the trade and
    /// order rows use: the name OrderTypes.OrderTypeMapper gives the code (the localized property key of
    /// the type); loc picks a language, null the current one.
    /// </summary>
    public static class OrderTypeText
    {
        public static string GetText(int orderType, string loc)
        {
            return OrderTypes.OrderTypeMapper.GetOrderTypeName(orderType, loc);
        }
    }
}
