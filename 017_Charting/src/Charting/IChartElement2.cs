namespace Charting
{
    /// <summary>
    /// A renderer that shows data of the chart's account; the chart tells it the account.
    /// </summary>
    public interface IChartElement2
    {
        com.TalnoNor.Trading.cache.Account Account { get; set; }
    }
}
