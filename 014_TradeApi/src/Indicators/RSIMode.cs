namespace TradeApi.Indicators
{
    /// <summary>
    /// Averaging of the built-in RSI: 0 sums the gains and losses, any other code smooths them.
    /// </summary>
    public enum RSIMode
    {
        Simple = 0,
        Exponential = 1
    }
}
