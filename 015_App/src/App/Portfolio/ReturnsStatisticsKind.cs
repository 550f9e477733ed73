namespace App.Portfolio
{
    /// <summary>
    /// The returns panel's statistics requests, each sent as the server's statistics kind it reads
    /// as (ReturnsStatisticsRequest.ToServerKind): the portfolio's daily returns, the daily returns it is
    /// compared with (the cash line's), the monthly summary, the assets' monthly returns (the asset rows
    /// are monthly) and their best / worst months.
    /// </summary>
    public enum ReturnsStatisticsKind
    {
        ReturnsWithStat,
        Returns,
        ReturnsStatisticsDetails,
        AssetsReturnsWithStat,
        AssetsReturnReturnStatisticsDetails
    }
}
