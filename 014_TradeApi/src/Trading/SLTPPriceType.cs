namespace TradeApi.Trading
{
    /// <summary>
    /// How the stop-loss and take-profit of an order are given: as prices, as distances in ticks, or in percent.
    /// </summary>
    public enum SLTPPriceType
    {
        Absolute,
        Ticks,
        Percent
    }
}
