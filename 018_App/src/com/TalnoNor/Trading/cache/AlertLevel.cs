namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// Which cross rate a conversion reads: the mid (last) rate, or the bid or ask rate (see
    /// CrossRatesCache). A cross-rate message carries one kind.
    /// </summary>
    public enum AlertLevel
    {
        Default = 0,
        LAST = Default,
        None = Default,
        Bid = 1,
        Ask = 2
    }
}
