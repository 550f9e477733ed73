namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// Which price a cross rate is read for (the account's own, a phantom / indicative one, the middle, the
    /// bid or the ask side) and which rate table (the default one, or all of them). The cross-rate cache keeps
    /// one mid table with bid / ask tables beside it: Bid and Ask read those, the others the mid table.
    /// </summary>
    public enum PriceSource2
    {
        Default = 0,
        Account = 1,
        Phantom = 2,
        Middle = 3,
        Bid = 4,
        Ask = 5
    }

    public enum RateMode
    {
        Default = 0,
        All = 1
    }
}
