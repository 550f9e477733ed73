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

        RequestStateValue4
    }
}
