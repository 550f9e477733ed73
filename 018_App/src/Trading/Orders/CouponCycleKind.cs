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

        CouponCycleKindValue4,
        // The instrument details panel's names, in the order it lists them: zero coupon, monthly,
        // quarterly, half-yearly, yearly.
        ZERO = CouponCycleKindValue0,
        M1 = CouponCycleKindValue1,
        M3 = CouponCycleKindValue2,
        M6 = CouponCycleKindValue3,
        Y1 = CouponCycleKindValue4
    }
}
