namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// How Utils.FormatTimeSpan writes a time span: all its units, the two largest ones at several lengths, or one.
    /// </summary>
    public enum TimePeriodsStringFormat
    {
        SHORT_ALL_PERIODS,
        VERYLONG_TWO_PERIODS,
        LONG_TWO_PERIODS,
        SMALL_TWO_PERIODS,
        TINY_TWO_PERIODS,
        ONE_PERIOD,
        ONE_PERIOD_SMALL_LIMITED
    }
}
