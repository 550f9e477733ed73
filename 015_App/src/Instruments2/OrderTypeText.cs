namespace Instruments2
{
    /// <summary>
    /// The localized name of an order type code (market, limit, stop ...) under the name the trade and
    /// order rows use: the name OrderTypes.OrderTypeMapper gives the code (the localized property key of
    /// the type); loc picks a language, null the current one.
    /// </summary>
    public static class OrderTypeText
    {
        /// <summary>The name of the type code the order book found for an order; null when it found none (the row then formats its own text).</summary>
        public static string FromOrderTypeEntry(int? orderType) { return orderType.HasValue ? OrderTypes.OrderTypeMapper.GetOrderTypeName(orderType.Value, null) : null; }

        /// <summary>The names of the codes, in their order, in the current language.</summary>
        public static string[] GetNames(int[] orderTypes)
        {
            string[] names = new string[orderTypes.Length];
            for (int i = 0; i < orderTypes.Length; i++)
            {
                names[i] = OrderTypes.OrderTypeMapper.GetOrderTypeName(orderTypes[i], null);
            }
            return names;
        }
    }
}
