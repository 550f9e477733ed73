namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Which history file a series lives in (Utils.BuildHistoryPath): daily bars, minute bars or trades.
    /// </summary>
    public enum HistoryPeriodMode
    {
        HISTORY_PERIOD_DAY,
        HISTORY_PERIOD_MIN,
        HISTORY_PERIOD_TRADES
    }
}
