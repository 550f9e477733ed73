namespace Scalper
{
    /// <summary>
    /// Which side started a trade of the scalper's tape (ScalperControl.ClassifyTradeSide): the buyer (at or
    /// above the ask), the seller (at or below the bid), or neither (between them); Unknown before any trade.
    /// </summary>
    public enum AggressorSide
    {
        Unknown,
        Buy,
        Sell,
        Mid,
    }
}
