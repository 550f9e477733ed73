namespace TradeApi.Trading
{
    /// <summary>
    /// The side of an order, coded as the program's order messages code it.
    /// </summary>
    public enum OrderSide
    {
        Buy = 10000,
        Sell = 10001
    }
}
