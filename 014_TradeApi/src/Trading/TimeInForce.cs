namespace TradeApi.Trading
{
    /// <summary>
    /// How long an order works, coded as the program's routes code it.
    /// </summary>
    public enum TimeInForce
    {
        GTC = 10008,
        IOC = 10010,
        Day = 10011,
        FOK = 11000,
        GTD = 11003
    }
}
