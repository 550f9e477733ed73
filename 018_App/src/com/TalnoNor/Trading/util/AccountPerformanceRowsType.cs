namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The kind of a row of a strategy's or an account's statistics (StatisticItem): a position
    /// opened (its fee), a position closed (the trade's result), a balance operation, a balance
    /// snapshot.
    /// </summary>
    public enum AccountPerformanceRowsType
    {
        Open,
        Closed,
        Total,
        Buy,
        /// <summary>The names the strategy runtime gives the two trade rows.</summary>
        Trading = Closed,
        Fee = Open
    }
}
