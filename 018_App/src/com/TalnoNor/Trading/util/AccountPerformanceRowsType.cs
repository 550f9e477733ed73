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
        /// <summary>
        /// A balance operation with its direction: a deposit (left out of the trades-only curve) and a
        /// withdrawal (its commission, if any, counts as a fee). A producer that does not know the
        /// direction files the operation as Total.
        /// </summary>
        CONTRIBUTION_IN,
        CONTRIBUTION_OUT,
        /// <summary>The names the strategy runtime gives the two trade rows.</summary>
        Trading = Closed,
        Fee = Open
    }
}
