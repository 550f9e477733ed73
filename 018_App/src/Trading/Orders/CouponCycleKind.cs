namespace Trading.Orders
{
    /// <summary>
    /// Type of IInstrument.CouponCycle. Members run 0 to 4 in declaration order.
    /// </summary>
    public enum CouponCycleKind
    {
        CouponCycleKindValue0,

        CouponCycleKindValue1,

        CouponCycleKindValue2,

        CouponCycleKindValue3,

        CouponCycleKindValue4
    }
}
