/*
 * Fills a chart's bars with per-bar volume statistics built from tick history. FillInChunks
 * serializes work per cache key through a reference-counted lock table, snaps the request to bar
 * borders and walks backwards from the end in chunks. For each chunk, LoadData fetches ticks from
 * the vendor stream, GetIntradayVolumeInfo groups them into one VolumeStatistics per bar, and
 * UpdateVolumeInfo attaches those to the matching bars before the chart is refreshed. The data
 * passed in must be a ChartHost, because LoadData casts it to one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using com.TalnoNor.Trading.message;
using Charting3;
using Connections;
using TradeHistory;

namespace Trading.History
{
    public static class HistoryFiller
    {
        /// <summary>
        /// Guards only ThreadCounterDictionary. The per-key lock objects it hands out are separate,
        /// so waiting on one key never blocks the table.
        /// </summary>
        private static readonly object objThreadDictionaryLocker = new object();
        /// <summary>
        /// Maps a cache key to its lock and to the number of threads that hold or wait for it; an
        /// entry lives only while that count is above zero.
        /// </summary>
        private static Dictionary<string, LockEntry> ThreadCounterDictionary = new Dictionary<string, LockEntry>();
        /// <summary>
        /// Once more bars than this have been loaded across chunks, FillInChunks stops going
        /// further back.
        /// </summary>
        private const int DATA_COUNT_LIMIT = 40000000;
        
        public static void FillInChunks(VendorConnection2 stream, IBarCollection data, HistoryRequest rhp, CancellationToken token, long maxTickPerRequest)
        {
            try
            {
                if (!rhp.HasRange)
                    return;

                // The key joins the request description with the chart timeframe when data is a
                // ChartHost, so fills with the same key queue on one lock while fills with other
                // keys run in parallel.
                string name = QuoteCache.BuildCacheKey(rhp.Description, data is ChartHost ? ((ChartHost)data).TimeFrame : null, true);

                object lockObj = GetThreadLockObject(name);

                try
                {
                    lock (lockObj)
                    {
                        // rhp itself is widened to whole bars here, so its StartTicks, copied
                        // below, becomes the lower stop for the chunk loop.
                        UpdateHistoryParamsBordersIfNeeded(data, rhp);

                        // Only a ClusterAnalysis timeframe mode supplies its own broker filter;
                        // every other chart uses CashFilter.Default.
                        CashFilter brokerFilter = CashFilter.Default;
                        ChartHost chartHost = data as ChartHost;
                        if (chartHost != null)
                        {
                            ClusterAnalysis clusterAnalysis = chartHost.TimeFrame.Mode as ClusterAnalysis;
                            if (clusterAnalysis != null)
                                brokerFilter = clusterAnalysis.Broker;
                        }

                        VolumeHistoryMode volumeType = data.GetVolumeHistoryMode();

                        HistoryRequest hp = new HistoryRequest(rhp);
                        hp.Options.HistoryType = volumeType == VolumeHistoryMode.Actual ? 4 : 1;
                        hp.Options.Period = 0;
                        hp.Priority = 100000;
                        hp.AutoUpdate = true;

                        hp.StartTicks = rhp.StartTicks;

                        int totalBars = 0;
                        long stopNSec = hp.StartTicks;

                        // Chunks go from newest to oldest. Each one starts maxTickPerRequest
                        // before the current end, is snapped to bars and clamped to stopNSec, and
                        // its start becomes the next end. For example, days 75 to 100 with a
                        // 10-day limit load [90,100], then [80,90], then [75,80], before snapping.
                        while (hp.EndTicks > stopNSec)
                        {
                            hp.StartTicks = hp.EndTicks - maxTickPerRequest;

                            // Snapping rewrites both borders to bar edges and can move StartTicks
                            // before stopNSec, which the next check undoes.
                            UpdateHistoryParamsBordersIfNeeded(data, hp);

                            if (hp.StartTicks < stopNSec)
                                hp.StartTicks = stopNSec;

                            List<VolumeStatistics> volumeCopies = new List<VolumeStatistics>();
                            int _loadedBars;
                            // volumeCopies is a fresh list per chunk, so UpdateVolumeInfo only
                            // sees statistics from this chunk.
                            LoadData(stream, data, hp, volumeCopies, maxTickPerRequest, out _loadedBars, brokerFilter);
                            totalBars += _loadedBars;

                            UpdateVolumeInfo(data, volumeCopies);

                            chartHost?.Refresh();

                            hp.EndTicks = hp.StartTicks;

                            // The loop stops on the bar limit, on cancellation, or when LoadData
                            // reported realtime; in every case the realtime flag is copied back to
                            // rhp for the caller.
                            if (totalBars > DATA_COUNT_LIMIT || token.IsCancellationRequested || hp.IsRealtime)
                            {
                                rhp.IsRealtime = hp.IsRealtime;
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // Runs even when loading throws, so the entry's count always drops and the
                    // entry is removed once no thread uses it.
                    DecrementThreadCounter(name);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Copies arrive ordered from newest bar to oldest, as GetIntradayVolumeInfo builds them.
        /// After a hit, the bar just before it is tried first, and FindIntervalBE is searched only
        /// when that guess's LeftTime does not match the copy's StartTicks. Copies whose bar is not
        /// found are skipped.
        /// </summary>
        private static void UpdateVolumeInfo(IBarCollection data, List<VolumeStatistics> volumeInfoCopies)
        {
            if (volumeInfoCopies.Count == 0)
                return;

            ChartHost chartHost = (ChartHost)data;
            int lastHit = -1;

            for (int i = 0; i < volumeInfoCopies.Count; i++)
            {
                int hit = lastHit;

                if (hit == -1 || data.Count <= hit || data[hit].LeftTime.Ticks != volumeInfoCopies[i].StartTicks)
                    hit = chartHost.FindIntervalBE(volumeInfoCopies[i].StartTicks);

                if (hit < 0)
                    continue;

                data[hit].Info = volumeInfoCopies[i];

                // After a hit on bar 0 this becomes -1, which forces a search for the next copy.
                lastHit = --hit;
            }
        }

        /// <summary>
        /// Splits hp into requests of at most maxAllowedTicks, newest first, fetching each from the
        /// stream and prepending it so that bars end up oldest first. barCount reports every bar
        /// received before filtering. Only bars lying fully inside [StartTicks, EndTicks) go on to
        /// GetIntradayVolumeInfo, which appends to volumeInfoCopies.
        /// </summary>
        private static void LoadData(VendorConnection2 stream, IBarCollection data, HistoryRequest hp, List<VolumeStatistics> volumeInfoCopies, long maxAllowedTicks, out int barCount, CashFilter brokerFilter)
        {
            List<BaseInterval> bars = new List<BaseInterval>();

            HistoryRequest hp2 = new HistoryRequest(hp);
            long border = hp2.StartTicks;
            barCount = 0;
            ChartHost chartHost = (ChartHost)data;

            do
            {
                hp2.StartTicks = hp2.EndTicks - maxAllowedTicks;

                if (hp2.StartTicks < border)
                    hp2.StartTicks = border;

                HistoryRequest rg = new HistoryRequest(hp2);
                // Taking one tick off the end keeps neighbouring chunks, which share a border,
                // from both covering that instant.
                rg.EndTicks--;
                int l = chartHost.FindIntervalBE(rg.StartTicks);
                int r = chartHost.FindIntervalBE(rg.EndTicks);

                // Each chart bar in the range that carries a last quote id causes one ResetCache
                // call.
                for (int i = l; i <= r; i++)
                {
                    BaseInterval bi = chartHost.GetInterval(i);
                    if (bi != null && bi.LastQuoteIdDate != 0L && bi.LastQuoteId.HasValue)
                        chartHost.ResetCache();
                }

                List<BaseInterval> loadedChunk = new List<BaseInterval>();
                List<BaseInterval> received = stream.GetHistory(rg);
                if (received != null)
                    loadedChunk.AddRange(received);

                // When the stream marks the request realtime, the flag goes back to hp and the
                // method returns before filtering, leaving barCount at 0 and adding no volume
                // copies.
                if (rg.IsRealtime)
                {
                    hp.IsRealtime = rg.IsRealtime;
                    return;
                }

                if (loadedChunk.Count > 0)
                {
                    bars.InsertRange(0, loadedChunk);
                }

                // A chunk whose start reached border is the oldest one and ends the loop.
                if (hp2.StartTicks == border)
                    break;

                hp2.EndTicks = hp2.StartTicks;
            } while (true);

            barCount = bars.Count;
            if (bars.Count == 0)
                return;

            DateTime start = new DateTime(hp.StartTicks);
            DateTime end = new DateTime(hp.EndTicks);

            List<int> delete = new List<int>();
            for (int i = 0; i < bars.Count; i++)
            {
                BaseInterval b = bars[i];
                // Bars that begin before StartTicks or end at or after EndTicks are dropped; the
                // indexes are removed from the highest down so that earlier indexes stay valid.
                if (b.LeftTicks >= hp.StartTicks && b.RightTicks < hp.EndTicks)
                    continue;

                delete.Add(i);
            }

            for (int i = delete.Count - 1; i >= 0; i--)
                bars.RemoveAt(delete[i]);

            GetIntradayVolumeInfo(data, bars, volumeInfoCopies, start, end, brokerFilter);
        }

        /// <summary>
        /// Snaps StartTicks to the left edge of the first bar that ends after the start. EndTicks
        /// goes to the right edge of the last bar that begins before the end, or to the next bar's
        /// left edge when the collection includes its right border. For example, five-minute bars
        /// at 10:00, 10:05 and 10:10 turn a request of 10:07 to 10:12 into 10:05 to 10:15. An empty
        /// collection leaves the request unchanged.
        /// </summary>
        private static void UpdateHistoryParamsBordersIfNeeded(IBarCollection data, HistoryRequest historyParams)
        {
            DateTime start = new DateTime(historyParams.StartTicks);
            DateTime end = new DateTime(historyParams.EndTicks);

            int bars = data.Count;
            int i = 0;

            if (data.Count == 0)
                return;

            for (; i < bars; i++)
            {
                if (data[i].RightTime <= start)
                    continue;

                break;
            }

            if (i < bars)
                start = data[i].LeftTime;

            // If the found bar starts after the requested start, as across a gap, the previous
            // bar's left edge is taken instead, or the first bar's when the found bar is the
            // first.
            if (start > historyParams.StartTime)
            {
                if (i > 0)
                    start = data[i - 1].LeftTime;
                else
                    start = data[0].LeftTime;
            }

            int j = bars - 1;
            for (; j >= 0; j--)
            {
                if (data[j].LeftTime >= end)
                    continue;

                break;
            }

            // When every bar begins at or after the end, the first bar's right edge is used.
            if (j >= 0)
                end = data[j].RightTime;
            else
                end = data[0].RightTime;

            if (data.IsIncludeRightBorder && j < bars - 1)
                end = data[j + 1].LeftTime;

            historyParams.StartTicks = start.Ticks;
            historyParams.EndTicks = end.Ticks;
        }

        /// <summary>
        /// Walks ticks from newest to oldest while moving a bar cursor back from the last bar that
        /// starts at or before the newest tick, so each tick lands in the bar containing its start
        /// time. Ticks outside [from, to) are skipped. Consecutive ticks of one bar share a single
        /// VolumeStatistics, so volumeInfoCopies gets one entry per bar, newest bar first. Work
        /// stops at the first tick older than bar 0.
        /// </summary>
        private static void GetIntradayVolumeInfo(IBarCollection data, List<BaseInterval> ticks, List<VolumeStatistics> volumeInfoCopies, DateTime from, DateTime to, CashFilter brokerFilter)
        {
            if (ticks.Count == 0)
                return;

            int currentBarIndex = GetStartBarIndex(data, ticks[ticks.Count - 1].LeftTime);

            if (currentBarIndex == -1)
                return;

            IBarInfo currentSourceBar = data[currentBarIndex];
            VolumeHistoryMode volumeType = data.GetVolumeHistoryMode();

            VolumeStatistics lastProcessedBarCopy = null;
            long lastProcessedBarCopyTicks = 0;

            for (int i = ticks.Count - 1; i >= 0; i--)
            {
                BaseInterval tickToCopy = ticks[i];

                while (tickToCopy.LeftTime < currentSourceBar.LeftTime)
                {
                    if (currentBarIndex == 0)
                        return;

                    currentSourceBar = data[--currentBarIndex];
                }

                if (tickToCopy.LeftTime < from)
                    continue;

                if (tickToCopy.LeftTime >= to)
                    continue;

                long currentSourceBarTicks = currentSourceBar.LeftTime.Ticks;

                BaseInterval sourceInterval = (BaseInterval)currentSourceBar;
                bool hasQuote = sourceInterval.LastQuoteIdDate != 0L && sourceInterval.LastQuoteId.HasValue;

                VolumeStatistics destBarCopy = null;
                
                if (lastProcessedBarCopy != null && currentSourceBarTicks == lastProcessedBarCopyTicks)
                {
                    destBarCopy = lastProcessedBarCopy;
                }
                else
                {
                    destBarCopy = new VolumeStatistics();
                    destBarCopy.StartTicks = currentSourceBarTicks;
                    volumeInfoCopies.Add(destBarCopy);
                }

                // The quote time and id are taken once per bar, from its newest tick, and only
                // when the chart bar itself has a last quote id.
                if (hasQuote && destBarCopy.LastQuoteTime == 0)
                {
                    destBarCopy.LastQuoteTime = tickToCopy.LeftTicks;
                    destBarCopy.LastQuoteId = tickToCopy.LastQuoteId;
                }

                if (volumeType == VolumeHistoryMode.Actual)
                {
                    // In Actual mode the tick's own volume, its Prices[1] and its aggressor flag
                    // are used, with volume 0 for brokers that the filter rejects.
                    double actualVol = brokerFilter.IsAllowed(tickToCopy.Brokers) ? tickToCopy.Volume : 0;

                    destBarCopy.AddTradeAtPrice(tickToCopy.SequenceNumber, tickToCopy.Prices[1], actualVol, (int)tickToCopy.AgressorFlag, 0, null);
                }
                else
                {
                    // Otherwise each tick counts as volume 1 at Prices[0], with its side inferred
                    // from the next older tick: a higher price is Ask, a lower one is Bid, and an
                    // equal price or the oldest tick is None. For example, 10.2 after 10.1 counts
                    // on the Ask side.
                    double currentTickPrice = tickToCopy.Prices[0];
                    Quote3Message.AgressorFlagType value = Quote3Message.AgressorFlagType.None;
                    if (i > 0)
                    {
                        double prevTickPrice = ticks[i - 1].Prices[0];
                        if (currentTickPrice > prevTickPrice)
                            value = Quote3Message.AgressorFlagType.Ask;
                        else if (currentTickPrice < prevTickPrice)
                            value = Quote3Message.AgressorFlagType.Bid;
                    }

                    destBarCopy.AddTradeAtPrice(tickToCopy.SequenceNumber, currentTickPrice, 1, (int)value, 0, null);
                }

                lastProcessedBarCopy = destBarCopy;
                lastProcessedBarCopyTicks = currentSourceBarTicks;
            }
        }

        /// <summary>
        /// Returns the last bar whose LeftTime is at or before rightBorderTime, or -1 when every
        /// bar starts later.
        /// </summary>
        private static int GetStartBarIndex(IBarCollection data, DateTime rightBorderTime)
        {
            for (int i = data.Count - 1; i >= 0; i--)
            {
                if (data[i].LeftTime > rightBorderTime)
                    continue;

                return i;
            }

            return -1;
        }

        /// <summary>
        /// Creates the entry on first use and counts the caller in before returning its lock.
        /// Raising the count inside the table lock keeps a concurrent DecrementThreadCounter from
        /// removing the entry between lookup and use.
        /// </summary>
        private static object GetThreadLockObject(string name)
        {
            lock (objThreadDictionaryLocker)
            {
                if (!ThreadCounterDictionary.TryGetValue(name, out LockEntry counter))
                {
                    counter = new LockEntry();
                    ThreadCounterDictionary.Add(name, counter);
                }

                counter.ThreadCount++;

                return counter.ThreadLockObject;
            }
        }

        /// <summary>
        /// Each call must follow a GetThreadLockObject with the same name; the dictionary indexer
        /// throws for a name that has no entry.
        /// </summary>
        private static void DecrementThreadCounter(string name)
        {
            lock (objThreadDictionaryLocker)
            {
                LockEntry counter = ThreadCounterDictionary[name];
                counter.ThreadCount--;

                if (counter.ThreadCount == 0)
                    ThreadCounterDictionary.Remove(name);
            }
        }

        private sealed class LockEntry
        {
            public int ThreadCount;
            public readonly object ThreadLockObject = new object();
        }
    }
}
