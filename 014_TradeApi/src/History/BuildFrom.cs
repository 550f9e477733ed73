namespace TradeApi.History
{
    /// <summary>
    /// Price a Kagi, point-and-figure or cluster series is built from.
    /// </summary>
    public enum BuildFrom
    {
        UsingTrades,
        UsingBid,
        UsingAsk
    }
}
