namespace TradingIdeas
{
    /// <summary>
    /// Five states numbered 0 to 4 by declaration order. Inserting one shifts the rest.
    /// </summary>
    public enum RequestState
    {
        RequestStateValue0,

        RequestStateValue1,

        RequestStateValue2,

        RequestStateValue3,

        RequestStateValue4,

        // The price groups of a trading signal (TradingSignal.GetPriceText), in that order.
        Price = RequestStateValue0,
        TakeProfit = RequestStateValue1,
        Stop = RequestStateValue2,
        Quantity = RequestStateValue3,
        Amount = RequestStateValue4
    }
}
