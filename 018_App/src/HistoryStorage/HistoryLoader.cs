/*
 * Fills the local cache from the server for a request and then returns the bars read back from
 * that cache. Under a per-instance lock it adjusts the request, works out which tick ranges still
 * need loading, and fetches each range in ascending pages of ChartHost.MaxBarsInRequest bars,
 * saving every page to ConnectionManager.SecondaryStore as it arrives. A final save with no bars
 * records the overall range before the cached result is read. ShouldUseLocalHistory tells callers
 * whether this path applies.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Charting3;
using TradeHistory;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;

namespace HistoryStorage
{
    internal class HistoryLoader
    {
        private Trading.History.HistoryProvider historyProvider;
        /// <summary>
        /// Serializes LoadHistory calls on one instance, so two loads never interleave their saves.
        /// </summary>
        object syncRoot = new object();

        public HistoryLoader(Trading.History.HistoryProvider vendor)
        {
            historyProvider = vendor;
        }

        /// <summary>
        /// True only when Utils.IsLocked is false, UseLocalHistory is set, Period is zero or
        /// negative and the chart type is Renco.
        /// </summary>
        public static bool ShouldUseLocalHistory(HistoryRequest historyParams)
        {
            return !Utils.IsLocked && UseLocalHistory && historyParams.Options.Period <= 0 && historyParams.Options.ChartDataType == ChartDataType.Renco;
        }

        /// <summary>
        /// Static switch shared by all callers; setting it to false turns ShouldUseLocalHistory off
        /// everywhere.
        /// </summary>
        public static bool UseLocalHistory = true;

        public List<BaseInterval> LoadHistory(HistoryRequest historyParams, HistoryRequestHandler loadFromServer,
            CancellationToken token)
        {
            historyParams.SetProgressState(HistoryPeriod.UpdatingCCyCachedHistory);

            // Saved so that the finally block can restore Options.Period, whatever the calls below
            // change.
            var period = historyParams.Options.Period;

            lock (syncRoot)
            {
                try
                {
                    HistoryProvider cacheDB = ConnectionManager.SecondaryStore;

                    historyProvider.ClampEndToNow(historyParams);
                    historyProvider.ApplyReloadHistoryId(historyParams, cacheDB);
                    historyProvider.AlignToPeriod(historyParams);

                    var list = cacheDB.GetRequestedIntervals(historyParams);
                    var result = new List<HistoryRequest>();

                    historyParams.SetProgressState(HistoryPeriod.PrepareToUploadHistory);

                    if (historyParams.IsReady)
                    {
                        // Update whole history
                        result.Add(historyParams);
                    }
                    else
                    {
                        // MergeIntervals compares the saved intervals with the requested span;
                        // only its update list is used, and each entry becomes a copy of the
                        // request with its own tick range.
                        HistoryOperations.MergeIntervals(list, historyParams.StartTicks, historyParams.EndTicks, out _, out var updateList);

                        foreach (var update in updateList)
                        {
                            var newHistoryParams = new HistoryRequest(historyParams)
                                { StartTicks = update.FromTicks, EndTicks = update.ToTicks };

                            result.Add(newHistoryParams);
                        }
                    }

                    for (int index = 0; index < result.Count; index++)
                    {
                        // Each range gets a fresh copy with new Options built from the original
                        // period and history type, so changes made per page never touch the
                        // caller's request.
                        var item = new HistoryRequest(new HistoryRequest(result[index])
                        {
                            Options = new TimeFrameInfo(historyParams.Options.Period, historyParams.Options.HistoryType),
                            Priority = historyParams.Priority,
                            AutoUpdate = true
                        });

                        // Each server call is limited to MaxBarsInRequest bars in ascending order, and
                        // the loop continues from the last bar returned.
                        item.Limit = ChartHost.MaxBarsInRequest;
                        item.Mode = HistoryRequest.RequestMode.Ascending;

                        historyParams.SetProgressState(HistoryPeriod.LoadingHistory);

                        do
                        {
                            if (token.IsCancellationRequested)
                                break;

                            // IsRecalculated is cleared before each call, so only
                            // LoadHistoryFromServer can set it, and the loop repeats only when it
                            // does.
                            item.IsRecalculated = false;
                            item.IsHistoryLoaded = true;

                            var loadResult = new HistoryLoadResult { HistoryParams = { item } };

                            Trading.History.HistoryProvider.LoadHistoryFromServer(loadResult, item, loadFromServer, token, ConnectionManager.CacheStore);

                            var bars = loadResult.Bars;
                            var last = bars.Count > 0 ? bars[bars.Count - 1] : null;

                            HistoryRequest touchedRangeHistoryParams = new HistoryRequest(item);

                            // When another page follows, the saved range ends at the last bar's
                            // start, which is where the next page begins.
                            if (item.IsRecalculated)
                                touchedRangeHistoryParams.EndTicks =
                                    bars[bars.Count - 1].LeftTicks;

                            SaveToCache(touchedRangeHistoryParams, bars);

                            // An empty page ends the range without reaching the while test.
                            if (last == null)
                                break;

                            item.StartTicks = last.LeftTicks;

                            // Percent of the original span now covered: with StartTicks 0,
                            // EndTicks 1000 and the next page starting at 250, progress is 100 -
                            // 100*750/1000 = 25.
                            int progress = 100 - (int)((100 * (historyParams.EndTicks - item.StartTicks)) /
                                (historyParams.EndTicks - historyParams.StartTicks));

                            if (progress != 0)
                            {
                                historyParams.SetProgressState(HistoryPeriod.LoadingHistoryProgress, progress);
                            }
                        }
                        while (item.IsRecalculated);
                    }

                    // After all ranges, a copy with IsReady false is saved with no bars, so
                    // ProcessHistoryMessage skips the description and file writes and only passes
                    // the range on to the request store.
                    var requestr = new HistoryRequest(historyParams);

                    requestr.IsReady = false;

                    SaveToCache(requestr, new List<BaseInterval>());

                    historyParams.SetProgressState(HistoryPeriod.Caching);

                    // The cache read gets the original period in DisplayOrder, which
                    // HistoryDbStore.ReadBars reads as its second gap.
                    requestr.Options.DisplayOrder = period;

                    return cacheDB.LoadHistoryResult(requestr).Bars;
                }
                catch (Exception e)
                {
                    return new List<BaseInterval>();
                }
                finally
                {
                    historyParams.Options.Period = period;
                }
            }
        }

        /// <summary>
        /// Wraps the bars and the request in an InsertHistoryMessage and sends it synchronously
        /// through SecondaryStore.ProcessHistoryMessage; that call replaces the message's Bars with
        /// a new list, so the caller's list keeps its contents.
        /// </summary>
        private void SaveToCache(HistoryRequest historyParams, List<BaseInterval> data)
        {
            var dataOfBase = ConnectionManager.SecondaryStore;

            var hpep = new InsertHistoryMessage
            {
                Period = historyParams.Options.Period,
                SourceId = historyParams.Options.HistoryType,
                Bars = data,
                HistoryParams = historyParams
            };

            dataOfBase.ProcessHistoryMessage(hpep, new HistoryLoadResult(), false);
        }
    }
}
