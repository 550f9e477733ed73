namespace Scalper
{
    /// <summary>
    /// How the scalper gives a stop-loss or take-profit distance when it places or modifies an order
    /// (its pieces call the type OrderSide): the default offset in ticks, ticks as set in the order
    /// entry, points, an absolute price, a trailing stop, or the limit leg of the order itself.
    /// </summary>
    public enum SlTpOffsetType
    {
        Default = 0,
        UsingTicks,
        Ticks,
        Points,
        Price,
        Trailing,
        Limit,
    }
}
