/*
 * Answers a history request by reading stored binary history first and asking the server only when
 * that is not enough, then shaping the bars to the requested period. LoadHistory holds one lock
 * per tradable, route, instrument and history type. Requests for the same series therefore run one
 * at a time, while different series can run in parallel. The request's period is swapped for a
 * base period while loading and put back in a finally block, and any exception yields an empty
 * list.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Charting;
using ChartHistory;
using ChartServices;
using Charting3;
using com.TalnoNor.Trading.util;
using TradeHistory;
using Trading.History;

using HistoryProvider = Trading.History.HistoryProvider;
namespace HistoryCache
{
    class HistoryLoader
    {
        /// <summary>
        /// This is read once, when the type is first used, and only the exact text "true" turns it
        /// on.
        /// </summary>
        public static bool UseBinaryDatabase { get; private set; } = Localization2.Translate("History.UseBinaryDataBase") == "true";

        private HistoryProvider vendor;
        /// <summary>
        /// Holds one lock object per key; entries are added here and never removed.
        /// </summary>
        private ConcurrentDictionary<string, object> locks = new ConcurrentDictionary<string, object>();

        public HistoryLoader(HistoryProvider vendor)
        {
            this.vendor = vendor;
        }

        public List<BaseInterval> LoadHistory(HistoryRequest historyParams, HistoryRequestHandler loadFromServer, CancellationToken token)
        {
            lock (GetLock(historyParams))
            {
                return LoadHistoryUnlocked(historyParams, loadFromServer, token);
            }
        }

        /// <summary>
        /// This method takes no lock itself; LoadHistory is the locked entry point.
        /// </summary>
        public List<BaseInterval> LoadHistoryUnlocked(HistoryRequest historyParams, HistoryRequestHandler loadFromServer, CancellationToken token)
        {
            int originalPeriod = historyParams.Options.Period;
            try
            {
                int convertedPeriodValue = vendor.ConvertToBasePeriod(historyParams);
                // Server time is read before the end is clamped, and the comparison below uses
                // this earlier value.
                long now = Utils.ServerUtcTime.Ticks;

                BinaryHistoryService serializer = ConnectionManager.TertiaryStore;

                vendor.ClampEndToNow(historyParams);
                vendor.ApplyReloadHistoryId(historyParams, serializer);
                vendor.AlignToPeriod(historyParams);

                bool isDownloadingWholeInterval = false;
                // An end at or past the server's current time marks the request as reaching the
                // present, and that flag is passed to ReloadLastBar.
                if (historyParams.EndTicks >= now)
                {
                    isDownloadingWholeInterval = true;
                }

                ChartLogger.WriteChartLog("Start Extract History FromDB");

                HistoryLoadResult result = serializer.LoadHistoryResult(historyParams);

                ChartLogger.WriteChartLog("End Extract History FromDB");

                // A ready request replaces whatever request list the stored result carried with
                // this request alone.
                if (historyParams.IsReady)
                {
                    result.HistoryParams.Clear();
                    result.HistoryParams.Add(historyParams);
                    historyParams.IsTicksLoaded = true;
                }

                ///проверка на количество баров, для определения, нужно ли загружать историю с сервера
                bool enoughDataForMinCount = historyParams.Limit.HasValue
                    && historyParams.Mode == HistoryRequest.RequestMode.Forward
                    && result.Bars.Count >= historyParams.Limit.Value;

                // Server loading is skipped when the request is already loaded, or when a Forward
                // request with a limit already has at least that many stored bars. For example, a
                // limit of 500 with 520 stored bars skips it, while Backward mode with the same
                // counts still loads.
                if (!historyParams.IsLoaded && !enoughDataForMinCount)
                {
                    vendor.ReloadLastBar(
                        isDownloadingWholeInterval,
                        result,
                        historyParams);

                    ChartLogger.WriteChartLog("Start Load History from server");

                    HistoryProvider.LoadHistoryFromServer(result, historyParams, loadFromServer, token, serializer);

                    ChartLogger.WriteChartLog("End Load History from server");
                }

                vendor.RemoveNonMainSessions(result, historyParams);

                ChartLogger.WriteChartLog("Start MergeIntervals");

                MergeIntervals(historyParams, result, originalPeriod, convertedPeriodValue);

                ChartLogger.WriteChartLog("End MergeIntervals");

                return result.Bars;
            }
            catch
            {
                return new List<BaseInterval>();
            }
            finally
            {
                // This runs on success and on failure, so the caller's request always leaves with
                // its original period.
                historyParams.Options.Period = originalPeriod;
            }
        }

        /// <summary>
        /// The lookup and the insert are one atomic step, so threads racing on a new key all get
        /// the same lock object.
        /// </summary>
        private object GetLock(HistoryRequest rhp)
        {
            var key = GetLockKey(rhp);
            return locks.GetOrAdd(key, k => new object());
        }

        private string GetLockKey(HistoryRequest rhp)
        {
            int insId;
            // The instrument id comes from Description when present, otherwise from the
            // instrument's description. A missing or non-numeric id parses as 0, so all such
            // requests share the 0 part of the key.
            int.TryParse(rhp.Description?.InstrumentId ?? rhp.Instrument?.InstrumentDescription?.InstrumentId, NumberStyles.Integer, CultureInfo.InvariantCulture, out insId);
            return rhp.TradableId + "$" + rhp.RouteId.ToString(CultureInfo.InvariantCulture) + "$" + insId.ToString() + "$" + rhp.Options.HistoryType.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts bars loaded at the base period step into the originally requested period.
        /// </summary>
        private void MergeIntervals(HistoryRequest historyParams, HistoryLoadResult result, int originalPeriod, int step)
        {
            List<BaseInterval> merged = HistoryProcessor.ProcessHistory(result.Bars, step, originalPeriod, historyParams);
            result.Bars = merged;
        }
    }
}
