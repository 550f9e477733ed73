using com.TalnoNor.Trading.TradingCentral;
using TradingCentralClient;

namespace App.Panels
{
    /// <summary>
    /// The trading-central panel reaches the report client (TradingCentralClient) under other
    /// names: the data provider as its service (the daily, alerts and candlestick requests, the
    /// ticker as the requests' product), the requests' days and last-only settings and the daily
    /// request's term as get/set pairs, and a daily report's chart (image, term, levels).
    /// </summary>
    public static class TradingCentralNames
    {
        extension(TradingCentralDataProvider service)
        {
            /// <summary>The daily report is the technical analysis request.</summary>
            public TechnicalAnalysisRequest DailyRequest => service.TechnicalAnalysisQuery;

            /// <summary>The instrument's ticker for the reports: the product all three requests ask about.</summary>
            public void SetTicker(string ticker) { service.Product = ticker; }
        }

        extension(TradingCentralRequest request)
        {
            public void SetDays(int days) { request.Days = days; }
            public void SetLastOnly(bool lastOnly) { request.LastOnly = lastOnly; }
        }

        extension(TechnicalAnalysisRequest request)
        {
            public void SetTerm(Term term) { request.Term = term; }
        }

        extension(ChartInfo data)
        {
            public Term Term => data.Horizon;
        }
    }
}
