namespace Connections
{
    /// <summary>
    /// The portfolio panels' names for the statistics request: its kind, its answer's data (Payload: the
    /// amounts, percents or summary the server sent) and whether the answer came (IsLast, the reply sequence
    /// completed, as the metrics calculator reads it).
    /// </summary>
    public partial class PortfolioStatisticsRequest : IBrokerResponseCase
    {

        public bool responseOkay() => IsLast;

   }
}
