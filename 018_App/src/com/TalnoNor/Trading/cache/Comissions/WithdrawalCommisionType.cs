namespace com.TalnoNor.Trading.cache.Comissions
{
    /// <summary>
    /// How a plan charges a withdrawal (the plan message's COMMISSION_TYPE_FOR_WITHDRAWAL level): nothing, a
    /// fixed fee, a percent of the amount, or both.
    /// </summary>
    public enum WithdrawalCommisionType
    {
        None = 0,
        Fix = 1,
        Percent = 2,
        PercentAndFix = 3
    }
}
