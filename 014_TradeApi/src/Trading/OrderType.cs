namespace TradeApi.Trading
{
    /// <summary>
    /// The type of an order, coded as the program's routes and order messages code it.
    /// </summary>
    public enum OrderType
    {
        Limit = 10030,
        Market = 10031,
        TrailingStop = 10034,
        StopLimit = 10072,
        Stop = 10073
    }
}
