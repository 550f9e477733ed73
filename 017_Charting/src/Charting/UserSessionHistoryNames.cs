using System;
using Charting3;
using LorbeVik.Cache.Instruments;

namespace Charting
{
    /// <summary>
    /// The session's history as the seasonality study asks for it: whether the user may have
    /// chart history, and a series of its own for a long history request (not the quote cache's
    /// shared series of the time frame, which the chart itself draws).
    /// </summary>
    public static class UserSessionHistoryNames
    {
        extension(UserSession s)
        {
            /// <summary>
            /// The session's trade history and live trades for the volume tables (the cluster history
            /// provider of its data cache; one over no cache, doing nothing, without a connection).
            /// </summary>
            public ClusterHistoryServices.HistoryProvider GetQuoteFeed()
            {
                return HistoryCollection.Of(s.DCache)?.GetProvider() ?? new ClusterHistoryServices.HistoryProvider(null);
            }

            /// <summary>
            /// A new series of the instrument in the request's time frame with the request's history
            /// loaded (callBack when loaded; subscribe asks for live quotes). The period and data type
            /// the callers pass are the request's time frame's; the request carries them, so they
            /// select nothing more. Null without a request or time frame.
            /// </summary>
            public ChartHost GetCashItem(InstrumentDescription instrument, int periodMinutes, int dataType, EventHandler callBack, bool subscribe, HistoryRequest request)
            {
                TimeFrameInfo timeFrame = request?.Options;
                if (instrument == null || timeFrame == null)
                    return null;
                ChartHost host = ChartHost.CreateCashItem(instrument, timeFrame, s.GetSubscriptionService(), subscribe, true, false);
                host?.Reload(0, callBack, true, request);
                return host;
            }
        }
    }
}
