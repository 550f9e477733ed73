using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Charting
{
    /// <summary>
    /// Word that the server's history of an instrument (tradable id, quote route), history
    /// (price) type and period was replaced: the charts that show that history load it again.
    /// </summary>
    public class HistoryReloadResponse
    {
        private readonly string tradableId;
        private readonly int routeId;
        private readonly int? priceType;
        private readonly long period;

        public HistoryReloadResponse(string tradableId, int routeId, int? priceType, long period)
        {
            this.tradableId = tradableId;
            this.routeId = routeId;
            this.priceType = priceType;
            this.period = period;
        }

        public string GetTradableId() { return tradableId; }
        public int GetRouteId() { return routeId; }
        public int? GetPriceType() { return priceType; }
        public long GetPeriod() { return period; }
    }

    /// <summary>
    /// The session's listeners for history reloads (the charts register while they are open);
    /// NotifyHistoryReloaded tells them of one.
    /// </summary>
    public static class HistoryReloadNames
    {
        private static readonly ConditionalWeakTable<UserSession, List<Action<HistoryReloadResponse>>> handlers = new ConditionalWeakTable<UserSession, List<Action<HistoryReloadResponse>>>();

        extension(UserSession s)
        {
            public void AddHistoryReloadHandler(Action<HistoryReloadResponse> handler)
            {
                if (handler == null)
                    return;
                List<Action<HistoryReloadResponse>> list = handlers.GetValue(s, x => new List<Action<HistoryReloadResponse>>());
                lock (list)
                    list.Add(handler);
            }

            public void RemoveHistoryReloadHandler(Action<HistoryReloadResponse> handler)
            {
                if (handler == null || !handlers.TryGetValue(s, out List<Action<HistoryReloadResponse>> list))
                    return;
                lock (list)
                    list.Remove(handler);
            }

            public void NotifyHistoryReloaded(HistoryReloadResponse response)
            {
                if (response == null || !handlers.TryGetValue(s, out List<Action<HistoryReloadResponse>> list))
                    return;
                Action<HistoryReloadResponse>[] copy;
                lock (list)
                    copy = list.ToArray();
                foreach (Action<HistoryReloadResponse> handler in copy)
                {
                    try { handler(response); }
                    catch (Exception ex) { com.TalnoNor.Trading.util.Utils.LogException(ex); }
                }
            }
        }
    }
}
