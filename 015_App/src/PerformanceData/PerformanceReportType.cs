namespace PerformanceData
{
    /// <summary>
    /// What a performance view reports on: a strategy's run (its script runtime or back-test), or the
    /// trades of the selected accounts (the account performance panel; its exported file is named
    /// after it).
    /// </summary>
    public enum PerformanceReportType
    {
        StrategyPerformance,
        TradePerformance
    }
}
