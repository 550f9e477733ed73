/*
 * Builds a HistoryRangeRequest for the logged-in user's account and the given range, sends it to
 * the vendor through DataCache2, and returns that same request object for the caller to inspect.
 */
using App.Alerts;
using TradeHistory;
using Connections;
using System;

namespace App.Requests
{
    internal class DividendsRequester : IHistoryRequests
    {
       private readonly DataCache2 dataCache;

        public DividendsRequester(DataCache2 baseDataCache)
        {
            this.dataCache = baseDataCache;
        }

        public HistoryRangeRequest GetHistory(DateTime from, DateTime to, long? tradableId)
        {
            // Level is 0 when a tradable id is given and 1 without one; RecordId carries the id or
            // null.
            HistoryRangeRequest getDividendsRequest = new HistoryRangeRequest()
            {
                AccountId = this.dataCache.LoginInfo.CurrentUser.Id,
                StartTime = from,
                EndTime = to,
                Level = tradableId.HasValue ? (byte)0 : (byte)1,
                RecordId = tradableId
            };
            this.dataCache.SendToVendor(getDividendsRequest);
            return getDividendsRequest;
        }
    }
}
