namespace PortfolioCharts
{
    /// <summary>
    /// What the portfolio returns chart shows instead of (or over) its data: the data itself once it
    /// arrived (Ready), a loading note while the panel asks the server, a "no data" note when there is no
    /// account or no answer.
    /// </summary>
    public enum NoDataState
    {
        Ready,
        Loading,
        NoData
    }
}
