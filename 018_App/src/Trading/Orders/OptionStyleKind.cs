namespace Trading.Orders
{
    /// <summary>
    /// Unset is -1, so Value0 is 0 and default(OptionStyleKind) is Value0, not Unset.
    /// </summary>
    public enum OptionStyleKind
    {
        OptionStyleKindUnset = -1,

        OptionStyleKindValue0,

        OptionStyleKindValue1,

        OptionStyleKindValue2,

        // The styles under the names the margin and profit rules use (TradeDirection there).
        NONNCES = OptionStyleKindValue0,
        European = OptionStyleKindValue1,
        bdce = OptionStyleKindValue1,
        BUT_FULL = OptionStyleKindValue2,
        bdcg = OptionStyleKindValue2
    }
}
