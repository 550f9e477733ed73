using System;
using System.Collections.Generic;
using Charting3;
using com.TalnoNor.Trading.message;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;

namespace Charting
{
    /// <summary>
    /// The chart's files reach the bar store (Charting3.ChartHost) under other names: a bar's
    /// volume and ticks, its times, the account and brokers it follows, and the overlay's load.
    /// </summary>
    public static class ChartHostNames
    {
        extension(ChartHost c)
        {

            /// <summary>
            /// A bar's volume and tick count as the data box reads them (the tick count as a whole
            /// number); both null when the bar has none.
            /// </summary>
            public void GetVolumeAndTicks(int index, ref double? volume, ref long? ticks)
            {
                double? v;
                c.GetVolumeAndTicks(index, out v, out var t);
                volume = v;
                ticks = t.HasValue ? (long?)(long)t.Value : null;
            }

            #region time frame

            #endregion

            #region bars

            /// <summary>
            /// Level 0 is the bar's open time; any other level its close time.
            /// </summary>
            public long GetTime(int index, int level) { return level == 0 ? c.GetOpenTime(index) : c.GetCloseTime(index); }

            #endregion

            #region price and data type

            #endregion

            #region other stores

            /// <summary>
            /// The account whose sessions the bars follow: a store is not bound to one, so none.
            /// </summary>
            public Account GetAccount() { return null; }

            /// <summary>
            /// The brokers the bars are filtered by (the broker info box): the broker filter of a
            /// cluster time frame, else null (no filter, the box shows nothing).
            /// </summary>
            public CashFilter GetBrokerInfo() { return (c.TimeFrame?.Mode as ClusterAnalysis)?.Broker; }

            #endregion

        }

        extension(ChartHost)
        {
            /// <summary>
            /// An overlay's bar store: the session's series of the instrument in the request's
            /// time frame (live quotes when subscribe), its history loaded for the request.
            /// </summary>
            public static ChartHost Load(InstrumentDescription instrDescr, HistoryRequest request, global::Charting.UserSession session, bool subscribe)
            {
                ChartHost host = ChartHost.GetOrCreate(instrDescr, request.Options, session?.GetSubscriptionService(), subscribe, false, false);
                host?.Reload(0, null, true, request);
                return host;
            }
        }

        extension(global::Charting.UserSession s)
        {
            /// <summary>
            /// The session's quote cache: it subscribes the instruments the charts show and feeds
            /// their bar stores (null without a connection or when the quotes come from elsewhere).
            /// </summary>
            public TradeHistory.QuoteCache GetSubscriptionService() { return s.DCache?.QuoteController as TradeHistory.QuoteCache; }
        }

        extension(TradeHistory.QuoteCache q)
        {

            /// <summary>
            /// The store of the instrument in another time frame (the periods of a volume profile).
            /// </summary>
            public ChartHost GetProfileInfoChunk(InstrumentDescription description, TimeFrameInfo timeFrame) { return ChartHost.GetOrCreate(description, timeFrame, q, true, true, false); }
        }
    }
}
