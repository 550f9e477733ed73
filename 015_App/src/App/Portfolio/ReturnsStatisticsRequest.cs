using com.TalnoNor.Trading.message;

namespace App.Portfolio
{
    /// <summary>
    /// A portfolio statistics request of the returns panel: the server's statistics request for one
    /// account and kind, answered like the other requests (the answer's data in Payload; successful when
    /// the reply came without an error text).
    /// </summary>
    public class ReturnsStatisticsRequest : global::Connections.PortfolioStatisticsRequest, Connection.IBrokerResponseCase
    {
        private readonly ReturnsStatisticsKind kind;

        public ReturnsStatisticsRequest(string accountId, ReturnsStatisticsKind kind)
            : base(accountId, ToServerKind(kind))
        {
            this.kind = kind;
        }

        /// <summary>The panel's kind of this request.</summary>
        public new ReturnsStatisticsKind GetStatisticsType()
        {
            return kind;
        }

        /// <summary>
        /// The server's statistics kind for each request: daily portfolio returns, daily cash returns
        /// (the comparison line), the monthly statistics, monthly instrument returns and the monthly
        /// best / worst instrument returns.
        /// </summary>
        public static PortfolioStatisticsType ToServerKind(ReturnsStatisticsKind kind)
        {
            switch (kind)
            {
                case ReturnsStatisticsKind.Returns:
                    return PortfolioStatisticsType.DailyCashReturn;
                case ReturnsStatisticsKind.ReturnsStatisticsDetails:
                    return PortfolioStatisticsType.MonthlyStatistics;
                case ReturnsStatisticsKind.AssetsReturnsWithStat:
                    return PortfolioStatisticsType.MonthlyInstrumentReturn;
                case ReturnsStatisticsKind.AssetsReturnReturnStatisticsDetails:
                    return PortfolioStatisticsType.MonthlyBestWorstInstrumentReturn;
                default:
                    return PortfolioStatisticsType.DailyPortfolioReturn;
            }
        }

        public Message WaitResponse()
        {
            return azpf as Message;
        }

        public bool IsSuccessful()
        {
            return IsLast && string.IsNullOrEmpty(azpe);
        }

        public System.Collections.IEnumerable GetResults()
        {
            object data = Payload ?? azpf;
            if (data == null)
                return new object[0];
            return data as System.Collections.IEnumerable ?? new object[] { data };
        }
    }
}
