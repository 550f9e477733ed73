namespace TradeApi.Trading
{
    /// <summary>
    /// The side of a position (the side of the order that opened it), coded as the program codes it.
    /// </summary>
    public enum PositionSide
    {
        Buy = 10000,
        Sell = 10001
    }
}
