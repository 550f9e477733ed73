namespace Scalper2
{
    /// <summary>
    /// What a ladder row is: a bid level (0: the size renderer anchors it to the left), an ask level, a price inside the
    /// spread, the last-price row, or a row being animated.
    /// </summary>
    internal enum LevelKind
    {
        Bid = 0,
        Ask,
        Spread,
        LastPrice,
        Animate
    }
}
