/*
 * Requests a dividend range from the provider and wraps the reply. When the returned request is
 * marked last, its SourceMessage is cast to DividendResponseMessage and its dividends become a
 * success result; otherwise Sequence becomes the failure result's error code.
 */
using App.Alerts;
using System;

namespace App.Requests
{
    public class DividendsQuery
    {
        private readonly IHistoryRequests provider;

        public DividendsQuery(IHistoryRequests dividendsDataProvider)
        {
            this.provider = dividendsDataProvider;
        }

        public DividendsResult GetDividends(DateTime from, DateTime to, long? tradableId)
        {
            var response = this.provider.GetHistory(from, to, tradableId);
            if (response.IsLast)
            {
                var chDividendReports = (DividendResponseMessage)(object)response.SourceMessage;
                return new DividendsResult(chDividendReports.Dividends);
            }
            else
            {
                return new DividendsResult(response.Sequence);
            }
        }
    }
}
