using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Charting
{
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
        }
    }
}
