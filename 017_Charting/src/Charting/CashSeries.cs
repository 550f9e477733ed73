/*
 * Turns a DepthSeries of price intervals into chart bar positions and BarData. It keeps its own
 * mapping because display positions differ from data positions: reserved slots, filled empty bars
 * and breaks are recorded in indexMap, timeMap and segments. The Source setter subscribes to the
 * series' length, reload and quote events, derives the period fields and rebuilds those maps.
 * GetIndex, GetTimeExact, GetBarBounds and the time/index converters then read the maps. BuildBars
 * turns a range of positions into a BarCollection with converted prices, volume areas, time marks
 * and letter profiles, the profiles coming from a second series that LoadSubProfiles creates.
 * Volume loading runs on workers started through ThreadRunner.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Threading;
using AppCore;
using ChartModel;
using HistoryData;
using Localization;
using Side;
using TimeUtils;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace Charting
{
    public partial class CashSeries : PriceSeries, ILevel2Listener
    {
        /// <summary>
        /// The data series this chart reads. Assigning it moves the three event subscriptions from
        /// the old series to the new one, derives barPeriod, ticksPerBar, useTimeAxis and showGaps
        /// from the new interval, and then rebuilds the maps. Assigning null only unsubscribes and
        /// resets unitScale to 1, leaving indexMap, timeMap and segments as they were.
        /// </summary>
        public DepthSeries Source
        {
            get { return currentItem; }
            set
            {
                // Handlers come off the old series before the field changes, so the replaced
                // series can no longer trigger RecalcIndices or move lastTime on this instance.
                if (currentItem != null)
                {
                    currentItem.RemoveChangeLength(OnLengthChanged);
                    currentItem.RemoveReloadFinish(OnReloadFinished);
                    currentItem.RemoveNewQuoteAction(OnNewQuote);
                }
                currentItem = value;
                if (currentItem != null)
                {
                    currentItem.AddChangeLength(OnLengthChanged);
                    currentItem.AddReloadFinish(OnReloadFinished);
                    currentItem.AddNewQuoteAction(OnNewQuote);
                }

                if (currentItem != null)
                {
                    // barPeriod is the tick length of one bar of the source interval.
                    // ToBarIndexSmooth divides by it, and RecalcIndicesUtc adds it to each open
                    // time to get the close.
                    barPeriod = DepthInterval.GetDeltaTimeTicks(currentItem.GetIntervalInMinutes());
                    ticksPerBar = GetTicksPerBar(currentItem);
                    // useTimeAxis is true when the period is zero, when the data is not bars, or
                    // when the interval is a multiple of 2011. In those cases TimeToBarIndex and
                    // BarIndexToTime interpolate inside each bar's own open/close span instead of
                    // going through segments.
                    useTimeAxis = barPeriod == 0 || currentItem.DataType != ChartDataType.Bar || currentItem.GetIntervalInMinutes() % 2011 == 0;
                    // showGaps can only be true on the segment-based axis, and only for intervals
                    // of at least 1440 that are not multiples of 10093. For example, 1440 gives
                    // true, while 60 or 10093 give false.
                    showGaps = !useTimeAxis && currentItem.GetIntervalInMinutes() >= 1440 && currentItem.GetIntervalInMinutes() % 10093 != 0;
                    // Must run after the fields above are set, because RecalcIndices reads
                    // showGaps and barPeriod while it decides where segments start and break.
                    RecalcIndices();
                }

                // unitScale is the tick length of one interval, or 1 for tick data and for no
                // source. For example, a 5-minute interval gives 5 * 60 * Utils.TicksInSecond.
                if (currentItem == null || currentItem.GetIntervalInMinutes() == 0)
                    unitScale = 1.0;
                else
                    unitScale = value.GetIntervalInMinutes() * 60 * Utils.TicksInSecond;
            }
        }

        /// <summary>
        /// Counts display positions, not data bars. Reserved slots and filler empty bars are
        /// included, and data bars outside the visible borders are not.
        /// </summary>
        public override int Count
        {
            get { return indexMap.Count; }
        }

        /// <summary>
        /// PriceLimit and MainType are copied from the source at the end of a BuildBars run with a
        /// non-null source, so they stay null until such a run finishes.
        /// </summary>
        public double? PriceLimit { get; protected set; }
        public MainTypes? MainType { get; protected set; }

        /// <summary>
        /// Raised at the end of ReloadVolumeWorker, so handlers run on the worker started by
        /// StartVolumeReload rather than on the caller's thread.
        /// </summary>
        public event Action VolumeReloadFinished;

        /// <summary>
        /// Every collection and scale field is set before Source is assigned, because the Source
        /// setter calls RecalcIndices, which reads settings, fromTime, toTime, customRange and the
        /// maps it replaces.
        /// </summary>
        public CashSeries(DepthSeries newCashItem, DateTime from, DateTime to,
            IChartSettings settings, RangeKind customRange,
            bool loadVolumeData = true,
            Object token = null,
            bool forceReload = false)
        {
            unitScale = 1;
            indexMap = new List<int>();
            timeMap = new List<long>();
            barPeriod = 1;
            ticksPerBar = 1;
            segments = new List<IndexEntry>();
            profileCache = new BarCollection();
            this.settings = settings;
            fromTime = from;
            toTime = to;
            this.customRange = customRange;
            // Assigned only after settings, the time range and customRange are in place; assigning
            // it subscribes to the series and builds the maps.
            Source = newCashItem;

            // Only a boxed CancellationToken is kept. Any other object leaves cancelToken
            // unchanged, and ReloadVolume then passes that value on to the worker.
            if (token != null && token is CancellationToken)
                cancelToken = (CancellationToken) token;

            // Creates the sub-profile series only for file selections, and starts its loading
            // worker when loadVolumeData is true.
            RequestVolumeLoad(loadVolumeData);

            // Cached so that BuildBars can check per-bar overrides on every position without
            // casting again.
            if (this is OverrideSeries)
            {
                extendedSelf = (this as OverrideSeries);
            }
        }

        #region Area Loading

        /// <summary>
        /// Stops both background loaders and clears their references. Clearing reloadWorker also
        /// makes IsVolumeReloading report false.
        /// </summary>
        public void AbortWorkers()
        {
            if (reloadWorker != null)
            {
                reloadWorker.Abort();
                reloadWorker = null;
            }

            if (volumeWorker != null)
            {
                volumeWorker.Abort();
                volumeWorker = null;
            }
        }

        /// <summary>
        /// Only file selections get a sub-profile series. With reload false the series is created
        /// and registered, but no loading worker is started.
        /// </summary>
        public void RequestVolumeLoad(bool reload = true)
        {
            if (currentItem != null && currentItem.Selection != null && currentItem.Selection.GetKind() == SelectionKind.File)
            {
                LoadSubProfiles(currentItem, reload);
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds every mapping field from scratch. It walks all source intervals, keeps those
        /// inside the visible borders, and records for each display position a data index, a filler
        /// marker or a reserved marker, along with segment entries where runs start or break. The
        /// results are built in local lists and assigned together at the end, so an exception
        /// partway through leaves the previous maps in use.
        /// </summary>
        public virtual void RecalcIndices()
        {
            try
            {
                // Quote-history sources are mapped by RecalcIndicesUtc instead, which makes no
                // filler or reserved positions.
                if (currentItem is QuoteHistoryChart)
                {
                    RecalcIndicesUtc();
                    return;
                }

                var tindices = new List<int>();
                var tbarspositions = new List<long>();
                // Slot 0 of timeMap is a placeholder. Filler positions are stored in indexMap as
                // the negated timeMap index, which is then at least -1 and never equals data index
                // 0. For example, the first filler makes the list count 2 and is stored as -1,
                // which GetTimeExact turns back into timeMap[1].
                tbarspositions.Add(0);
                var tgaps = new List<IndexEntry>();
                long barsGapLeft = 0;
                long barsGapRight = 0;

                // bs is the largest gap, in missing bars, that is filled with empty positions;
                // larger gaps become breaks. For a 60-minute interval GetGapFillLimit gives 24, so
                // a 5-bar hole is filled and a 30-bar hole breaks.
                int bs = GetGapFillLimit(currentItem);

                // Start from the requested range. Utils.GetArrayVisibleBorders may then adjust
                // both borders for this symbol and series, and it receives true as its last
                // argument only for a Limited range.
                long currentLeftVisibleBorder = fromTime.Ticks, currentRightVisibleBorder = toTime.Ticks;
                var interval = currentItem.GetInterval(0);
                // The length of the first interval is used as the step between filler positions.
                // With an empty source it is 0, so every filler in a gap would get the previous
                // close time.
                var intervalTicks = interval != null ? interval.CloseTime - interval.OpenTime : 0;
                Utils.GetArrayVisibleBorders(ref currentLeftVisibleBorder, ref currentRightVisibleBorder,
                    currentItem.GetSymbol(), currentItem, null, false, customRange == RangeKind.Limited);
                IndexEntry gap = null;
                int barslen = 0;

                // Reserved bars are empty slots placed before the first data bar. They are marked
                // with -123456789 in indexMap and owned by a leading ReservedIndexEntry, whose
                // start time is set after the loop once the first real open time is known.
                ReservedIndexEntry vacancy = null;
                if (reservedBars > 0)
                {
                    tgaps.Add(vacancy = new ReservedIndexEntry());
                    for (int i = 0; i < reservedBars; i++)
                    {
                        tindices.Add(-123456789);
                    }

                    barslen += reservedBars;
                }

                // With empty bars shown, short gaps are filled with filler positions that have
                // their own times. Otherwise each gap only adds a break entry.
                if (settings.ShowEmptyBars)
                {
                    DepthInterval lastInterval = null;
                    var intervals = currentItem.GetIntervalBars();
                    for (int i = 0; i < intervals.Count; i++)
                    {
                        DepthInterval interval1 = intervals[i];
                        if (interval1.OpenTime >= currentLeftVisibleBorder)
                        {
                            // A bar is kept when its open is not past the right border. The border
                            // itself counts as inside for tick data (interval 0) and outside
                            // otherwise. A range that is not Limited keeps every bar after the
                            // left border.
                            if (!(currentItem.Selection.GetIntervalInMinutes() == 0
                                    ? interval1.OpenTime > currentRightVisibleBorder
                                    : interval1.OpenTime >= currentRightVisibleBorder) ||
                                customRange != RangeKind.Limited)
                            {
                                // 0 serves as "not yet set", so barsGapLeft ends up as the open
                                // time of the first kept bar.
                                if (barsGapLeft == 0)
                                {
                                    barsGapLeft = interval1.OpenTime;
                                }

                                barsGapRight = interval1.CloseTime;
                                // A gap means the previous bar closed before this one opened. dGT
                                // is the number of missing bars between them, as DeltaBars
                                // computes it for the source interval.
                                if (lastInterval != null && lastInterval.CloseTime < interval1.OpenTime) //gaps
                                {
                                    int dGT = lastInterval.DeltaBars(interval1.LeftTime, 0,
                                        currentItem.GetIntervalInMinutes());

                                    var gapLogic = true;
                                    if (dGT < bs || !gapLogic)
                                    {
                                        // Short gap: a segment starts at the first filler position
                                        // but carries this bar's open time. Then dGT fillers are
                                        // appended, stepping from the previous close. For example,
                                        // a close at 10:00, 15-minute intervals and dGT of 3 give
                                        // fillers at 10:00, 10:15 and 10:30.
                                        if (dGT > 0)
                                        {
                                            gap = new IndexEntry(barslen, interval1.OpenTime);
                                            tgaps.Add(gap);
                                            for (int d = 0; d < dGT; d++)
                                            {
                                                long positionTime = lastInterval.CloseTime + d*
                                                                    intervalTicks;
                                                tbarspositions.Add(positionTime);
                                                tindices.Add((tbarspositions.Count - 1)*-1);
                                                barslen++;
                                            }

                                            // Clearing gap makes the real bar below start its own
                                            // segment after the fillers.
                                            gap = null;
                                        }
                                        else if (showGaps)
                                        {
                                            gap = new IndexEntry(barslen - 1, lastInterval.CloseTime);
                                            gap.IsBreak = true;
                                            tgaps.Add(gap);
                                            gap = null;
                                        }
                                    }
                                    else
                                    {
                                        // A gap of bs bars or more is not filled. A break entry is
                                        // placed at this bar's position with the previous close
                                        // time.
                                        gap = new IndexEntry(barslen, lastInterval.CloseTime);
                                        gap.IsBreak = true;
                                        tgaps.Add(gap);
                                        gap = null;
                                    }
                                }
                                else if (showGaps && lastInterval != null && lastInterval.CloseTime > interval1.OpenTime)
                                {
                                    gap = null;
                                }
                                else if (currentItem.Selection.GetIntervalInMinutes()%525960 == 0 || currentItem.Selection.GetIntervalInMinutes()%43200 == 0)
                                {
                                    gap = null;
                                }

                                if (gap == null)
                                {
                                    gap = new IndexEntry(barslen, interval1.OpenTime);
                                    tgaps.Add(gap);
                                }

                                // A real position stores the source index i, which GetIndex
                                // returns and GetValue reads through.
                                tindices.Add(i);
                                barslen++;
                                lastInterval = interval1;
                            }
                        }
                    }
                }
                else
                {
                    // Without empty bars, a hole before a bar adds a break at the last position
                    // already mapped (barslen - 1), carrying the previous close time. Tick data
                    // (barPeriod 0) never adds such a break.
                    DepthInterval lastInterval = null;
                    var intervals = currentItem.GetIntervalBars();
                    for (int i = 0; i < intervals.Count; i++)
                    {
                        DepthInterval interval1 = intervals[i];
                        if (interval1.OpenTime >= currentLeftVisibleBorder)
                        {
                            if (!(currentItem.Selection.GetIntervalInMinutes() == 0
                                    ? interval1.OpenTime > currentRightVisibleBorder
                                    : interval1.OpenTime >= currentRightVisibleBorder) ||
                                customRange != RangeKind.Limited)
                            {
                                if (barsGapLeft == 0)
                                {
                                    barsGapLeft = interval1.OpenTime;
                                }

                                barsGapRight = interval1.CloseTime;
                                if ((lastInterval != null) && (lastInterval.CloseTime < interval1.OpenTime) &&
                                    barPeriod != 0)
                                {
                                    gap = new IndexEntry(barslen - 1, lastInterval.CloseTime);
                                    gap.IsBreak = true;
                                    tgaps.Add(gap);
                                    gap = null;
                                }
                                else if (showGaps && lastInterval != null && lastInterval.CloseTime > interval1.OpenTime)
                                {
                                    gap = null;
                                }
                                else if (currentItem.Selection.GetIntervalInMinutes()%525960 == 0 || currentItem.Selection.GetIntervalInMinutes()%43200 == 0)
                                {
                                    gap = null;
                                }

                                if (gap == null)
                                {
                                    gap = new IndexEntry(barslen, interval1.OpenTime);
                                    tgaps.Add(gap);
                                }

                                tindices.Add(i);
                                barslen++;
                                lastInterval = interval1;
                            }
                        }
                    }
                }

                // With reserved bars, the reserved segment and firstTime move back by
                // ReservedTicks from the first real open. For example, 3 reserved bars of one
                // minute and a first open of 10:00 give 9:57.
                if (vacancy != null)
                {
                    long diff = barsGapLeft - ReservedTicks;

                    barsGapLeft = tgaps[0].StartTime = diff;
                }

                // The four maps and both time bounds are replaced together, so readers see either
                // the old mapping or the new one.
                indexMap = tindices;
                timeMap = tbarspositions;
                firstTime = barsGapLeft;
                lastTime = barsGapRight;
                segments = tgaps;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds only the newest source bar, working on the existing lists in place; OnLengthChanged
        /// uses it when a large series grows by one. New segment entries come only from the gap
        /// branches, so a bar contiguous with the previous one extends the last segment. firstTime
        /// is left unchanged.
        /// </summary>
        public virtual void RecalcIndicesSmart()
        {
            try
            {
                if (currentItem is QuoteHistoryChart)
                {
                    RecalcIndicesUtc();
                    return;
                }

                // These are the field lists themselves, not copies, so every Add below changes the
                // live maps directly.
                var tindices = indexMap;
                var tbarspositions = timeMap;

                var tgaps = segments;
                long barsGapLeft = 0;
                int bs = GetGapFillLimit(currentItem);

                long cVB = fromTime.Ticks, currentRightVisibleBorder = toTime.Ticks;
                Utils.GetArrayVisibleBorders(ref cVB, ref currentRightVisibleBorder,
                    currentItem.GetSymbol(), currentItem, null, false, customRange == RangeKind.Limited);
                var interval = currentItem.GetInterval(0);
                var intervalTicks = interval != null ? interval.CloseTime - interval.OpenTime : 0;
                IndexEntry gap = null;
                int barslen = 0;

                // Continues numbering from the position after the last mapped bar.
                barslen = tindices.Count;

                // chaIndex is the source index of the bar just appended, and lastInterval is that
                // bar.
                int chaIndex = currentItem.Count - 1;
                DepthInterval lastInterval = currentItem.GetIntervalBars()[currentItem.Count - 1];
                // The previous bar is the last real bar already in indexMap, so a hole before the
                // newly appended bar is found.
                var lastGap = tindices.Count > 0 && tindices[tindices.Count - 1] >= 0
                    ? currentItem.GetIntervalBars()[tindices[tindices.Count - 1]]
                    : null;

                if (settings.ShowEmptyBars)
                {
                    // If the new bar falls outside the visible borders (same rule as
                    // RecalcIndices), nothing is appended and lastTime keeps its value.
                    if (lastInterval.OpenTime < cVB ||
                        ((currentItem.Selection.GetIntervalInMinutes() == 0
                             ? lastInterval.OpenTime > currentRightVisibleBorder
                             : lastInterval.OpenTime >= currentRightVisibleBorder) && customRange == RangeKind.Limited))
                    {
                        return;
                    }

                    // Despite its name, this holds the new bar's close time, which becomes
                    // lastTime at the end.
                    barsGapLeft = lastInterval.CloseTime;

                    // Same gap handling as the full rebuild, measured against the last real bar
                    // already mapped rather than against the previous source index.
                    if (lastGap != null && lastGap.CloseTime < lastInterval.OpenTime) //gaps
                    {
                        int dGT = lastGap.DeltaBars(lastInterval.LeftTime, 0, currentItem.GetIntervalInMinutes());
                        var gapLogic = true;
                        if (dGT < bs || !gapLogic)
                        {
                            if (dGT > 0)
                            {
                                gap = new IndexEntry(barslen, lastInterval.OpenTime);
                                tgaps.Add(gap);
                                for (int d = 0; d < dGT; d++)
                                {
                                    long positionTime = lastGap.CloseTime + d*
                                                        intervalTicks;
                                    tbarspositions.Add(positionTime);
                                    tindices.Add((tbarspositions.Count - 1)*-1);
                                    barslen++;
                                }

                                gap = null;
                            }
                            else if (showGaps)
                            {
                                gap = new IndexEntry(barslen - 1, lastGap.CloseTime);
                                gap.IsBreak = true;
                                tgaps.Add(gap);
                                gap = null;
                            }
                        }
                        else
                        {
                            gap = new IndexEntry(barslen, lastGap.CloseTime);
                            gap.IsBreak = true;
                            tgaps.Add(gap);
                            gap = null;
                        }
                    }
                    else if (showGaps && lastGap != null && lastGap.CloseTime > lastInterval.OpenTime)
                    {
                        gap = null;
                    }
                    else if (currentItem.Selection.GetIntervalInMinutes()%525960 == 0 || currentItem.Selection.GetIntervalInMinutes()%43200 == 0)
                    {
                        gap = null;
                    }

                    // Appended after any fillers, so the new real bar takes the last position.
                    tindices.Add(chaIndex);
                }
                else
                {
                    if (lastInterval.OpenTime < cVB ||
                        ((currentItem.Selection.GetIntervalInMinutes() == 0
                             ? lastInterval.OpenTime > currentRightVisibleBorder
                             : lastInterval.OpenTime >= currentRightVisibleBorder) && customRange == RangeKind.Limited))
                    {
                        return;
                    }

                    barsGapLeft = lastInterval.CloseTime;
                    if ((lastGap != null) && (lastGap.CloseTime < lastInterval.OpenTime) && barPeriod != 0)
                    {
                        gap = new IndexEntry(barslen - 1, lastGap.CloseTime);
                        gap.IsBreak = true;
                        tgaps.Add(gap);
                        gap = null;
                    }
                    else if (showGaps && lastGap != null && lastGap.CloseTime > lastInterval.OpenTime)
                    {
                        gap = null;
                    }
                    else if (currentItem.Selection.GetIntervalInMinutes()%525960 == 0 || currentItem.Selection.GetIntervalInMinutes()%43200 == 0)
                    {
                        gap = null;
                    }

                    tindices.Add(chaIndex);
                }

                // Positions past the end are extrapolated from lastTime, so it is moved to the
                // close of the appended bar.
                lastTime = barsGapLeft;
            }
            catch
            {
            }
        }

        private DepthInterval LastGap()
        {
            var intervals = currentItem.GetIntervalBars();
            var intervalsLen = intervals.Count;
            if (intervalsLen == 0)
                return null;

            var cVB = fromTime.Ticks;
            var currentRightVisibleBorder = toTime.Ticks;
            for (int i = intervalsLen - 1; i >= 0; i--)
            {
                var interval1 = intervals[i];
                if (interval1.OpenTime >= cVB)
                {
                    if (!(currentItem.Selection.GetIntervalInMinutes() == 0
                            ? interval1.OpenTime > currentRightVisibleBorder
                            : interval1.OpenTime >= currentRightVisibleBorder) ||
                        customRange != RangeKind.Limited)
                    {
                        return interval1;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Maps quote-history sources. The borders are the UTC forms of fromTime and toTime, the
        /// source is searched for the index range, and each close is taken as open plus barPeriod.
        /// No filler or reserved positions are made, so timeMap stays empty and reservedBars has no
        /// effect here.
        /// </summary>
        public void RecalcIndicesUtc()
        {
            try
            {
                var tindices = new List<int>();
                var tgaps = new List<IndexEntry>();

                long barsGapLeft = 0;
                long barsGapRight = 0;
                IndexEntry gap = null;
                int barslen = 0;

                var tbarspositions = new List<long>();

                var cVB = fromTime.ToUniversalTime().Ticks;
                var currentRightVisibleBorder = toTime.ToUniversalTime().Ticks;
                AggregationOptions ins = null;
                if (currentItem != null)
                {
                    if (currentItem.Owner.GetDataCache() != null)
                    {
                        ins =
                            ((Level2Instrument)
                                ServiceLocator.GetTerminal().MarketWatch.GetInstrumentList()).
                            FindInstrument(currentItem.GetSymbol());
                    }

                    if (ins == null)
                    {
                        ins =
                            ((Level2Instrument)
                                ServiceLocator.GetTerminal().MarketWatch.GetInstrumentList()).
                            FindInstrument(currentItem.GetSymbol());
                    }
                }

                Utils.GetArrayVisibleBorders(ref cVB, ref currentRightVisibleBorder,
                    currentItem.GetSymbol(), currentItem, null, false, false);
                long lastOpen = 0,
                    lastClose = 0;

                // A negative search result clamps the start to 0 and the end to the last source
                // index, so the loop covers the whole series and the open-time test below does the
                // filtering.
                int i0 = currentItem.Search(cVB);
                if (i0 < 0)
                    i0 = 0;

                int i1 = currentItem.Search(currentRightVisibleBorder);
                if (i1 < 0)
                    i1 = currentItem.Count - 1;
                for (int i = i0; i <= i1; i++)
                {
                    // Level 0 of the source is the bar open time in ticks, the same level GetValue
                    // treats as time.
                    long open = (long) currentItem[i, 0];
                    long close = open + barPeriod;
                    // Opens are kept in the half-open range from the left border up to, but not
                    // including, the right border.
                    if (open >= cVB && open < currentRightVisibleBorder)
                    {
                        if (barsGapLeft == 0)
                        {
                            barsGapLeft = open;
                        }

                        barsGapRight = close;
                        // A later bar opening after the previous close adds a break on the
                        // previous position. With barPeriod 0 the close equals the open, but the
                        // test also requires a nonzero period, so no break is added.
                        if ((lastOpen != 0) && (lastClose < open) && barPeriod != 0)
                        {
                            gap = new IndexEntry(barslen - 1, lastClose);
                            gap.IsBreak = true;
                            tgaps.Add(gap);
                            gap = null;
                        }
                        else if (showGaps && lastClose != 0 && lastClose > open)
                        {
                            gap = null;
                        }

                        // As in RecalcIndices, gap is reset only at a break or an overlap, so
                        // contiguous bars share one segment.
                        if (gap == null)
                        {
                            gap = new IndexEntry(barslen, open);
                            tgaps.Add(gap);
                        }

                        tindices.Add(i);
                        barslen++;
                        lastOpen = open;
                        lastClose = close;
                    }
                }

                indexMap = tindices;
                timeMap = tbarspositions;
                firstTime = barsGapLeft;
                lastTime = barsGapRight;
                segments = tgaps;
            }
            catch
            {
            }
        }

        #region Methods

        /// <summary>
        /// Levels 0 and 7 are open and close times and come from GetTimeExact. Other levels are
        /// read from the mapped source index and converted through the active converter. The
        /// exception is level 5, which GetVolume reads as raw volume and which is returned
        /// unconverted. Filler, reserved and out-of-range positions give NaN.
        /// </summary>
        public override double GetValue(int index, int level)
        {
            double ret = double.NaN;
            if (currentItem == null)
                return ret;
            if (level == 0 || level == 7)
            {
                ret = GetTimeExact(index, level);
            }
            else
            {
                index = GetIndex(index);
                if (index < 0)
                {
                    ret = double.NaN;
                }
                else
                {
                    ret = currentItem[index, level];
                    if (level != 5)
                    {
                        // Only the Normal and Scientific display modes convert; any other mode
                        // returns the raw source value.
                        switch (settings.PriceDisplay)
                        {
                            case PriceDisplayMode.Normal:
                                ret = settings.PrimaryConverter.ConvPriceCore(ret);
                                break;
                            case PriceDisplayMode.Scientific:
                                ret = settings.SecondaryConverter.ConvPriceCore(ret);
                                break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Resolves a position to a time in four cases. A negative position gives 0. A reserved
        /// slot is extrapolated back from FirstBarTime. A filler reads timeMap. A real bar asks the
        /// source. Positions past the end are extrapolated forward from the last mapped bar by
        /// whole periods.
        /// </summary>
        public override long GetTimeExact(int index, int level) //0..BarOpenTime 7..BarCloseTime
        {
            long ret = 0;
            if (currentItem == null)
                return ret;
            int indicesCount = indexMap.Count;

            if (index < 0)
            {
                ret = 0;
            }
            else if ((index >= 0) && (index < indicesCount))
            {
                var oldindex = index;
                index = GetIndex(index);
                // Reserved slot: with 3 reserved bars, slot 1 and ticksPerBar of 60 s, the open is
                // FirstBarTime - 120 s and the close (any level other than 0) is FirstBarTime - 60
                // s.
                if (index == -123456789)
                {
                    if (level == 0)
                        return (FirstBarTime + ((oldindex - reservedBars)*ticksPerBar));
                    return FirstBarTime + ((oldindex - reservedBars + 1)*ticksPerBar);
                }
                // A filler marker is the negated timeMap index. An index beyond timeMap gives 0
                // rather than throwing.
                if (index < 0)
                {
                    index *= -1;
                    if (index >= timeMap.Count)
                        return 0;
                    return timeMap[index];
                }

                var y = currentItem;
                ret = y.GetTimeExact(index, level);
            }
            else
            {
                // For example, with 100 positions, position 102 returns the last mapped bar's time
                // plus GetTicksForPeriod(3).
                int index1 = GetIndex(indicesCount - 1);
                ret = currentItem.GetTimeExact(index1, level) + GetTicksForPeriod(index - indicesCount + 1);
            }

            return ret;
        }

        /// <summary>
        /// Exact returns the raw indexMap entry, which can be negative (filler) or -123456789
        /// (reserved). Any other mode moves forward to the next real data index and returns -1 if
        /// none follows. For example, with indexMap [-123456789, -123456789, 0, 1], GetIndex(0,
        /// NextValid) returns 0.
        /// </summary>
        public int GetIndex(int index, SearchMode getIndexType = SearchMode.Exact)
        {
            if (getIndexType == SearchMode.Exact)
            {
                if (index < 0 || index >= indexMap.Count)
                {
                    return -1;
                }

                return indexMap[index];
            }

            if (index < 0 || index >= indexMap.Count)
            {
                return -1;
            }

            int ret = indexMap[index];

            if (ret < 0)
            {
                while (ret < 0)
                {
                    index++;
                    if (index >= indexMap.Count)
                    {
                        return -1;
                    }

                    ret = indexMap[index];
                }

                return ret;
            }

            return ret;
        }

        /// <summary>
        /// How many missing bars a gap may have and still be filled. Examples: 5 minutes gives 288,
        /// 60 gives 24, 1440 gives 30, and 43200 or more gives 12. Tick or negative intervals give
        /// 0, so every gap there becomes a break.
        /// </summary>
        private static int GetGapFillLimit(DepthSeries FCashItem)
        {
            if (FCashItem == null)
                return 0;
            int interval = FCashItem.GetIntervalInMinutes();
            if (interval > 0)
            {
                if (interval < 1440) return 1440/interval;
                if (interval < 43200) return 43200/interval;
                return 12;
            }

            return 0;
        }

        /// <summary>
        /// Builds BarData for positions from max(0, start) through end, inclusive. Positions past
        /// the mapped range become empty bars with extrapolated times, and reserved slots produce
        /// no bar at all. The collection replaces profileCache only if some non-empty bar moved its
        /// price range. Disposal during the loop returns early without touching the cache.
        /// </summary>
        public void BuildBars(int start, int end, AggregationOptions ins)
        {
            try
            {
                int dye_IntervalInMinutes = currentItem != null ? currentItem.Period : 1;
                ChartDataType dye_ChartDataType = currentItem != null ? currentItem.DataType : ChartDataType.Bar;

                // For tick intervals one IntervalInfo instance is created here and passed to
                // FillVolumeInfo for every bar in the range.
                var quoteOnly = dye_IntervalInMinutes == 0 ? new IntervalInfo() : null;
                var bars = new BarCollection();

                bool weekFirstTime = false,
                    monthFirstTime = false,
                    yearFirstTime = false;

                var serverTimeZone = ServiceLocator.GetTerminal().GetSettings().GetServerTimeZone();
                var serverTimeZoneCode = ServiceLocator.GetTerminal().GetSettings().GetServerTimeZoneCode();
                var timeZonedDataCache = ServiceLocator.GetTerminal().MarketWatch.DCache;
                // Seeded from the bar before start, so the first bar's day, week, month and year
                // marks are compared with a real predecessor rather than with nothing.
                DateTime previousOpenTime = Utils.ToServerTime(
                    GetTimeExact(start > 0 ? start - 1 : start, 0),
                    timeZonedDataCache, serverTimeZoneCode, serverTimeZone);

                // Must run before any GetValue call below, because it sets the Scaling used by
                // both price converters.
                UpdateScalingBase(start, ins);
                int startIndexBar = Math.Max(0, start);
                // Cursor into the sub-profile series. BuildProfile advances it by ref, so each bar
                // continues scanning where the previous bar stopped.
                int currentLeadingSessionIndex = FindSubProfileIndex(startIndexBar);

                bool isSessionStarted = false;
                bool isEveningTradingSession = false;
                var priceChangeSensitivity = TimeSpan.Zero;
                var eveningPriceChangeSensitivity = TimeSpan.Zero;

                for (int index = startIndexBar; index <= end; index++)
                {
                    if (disposed)
                    {
                        return;
                    }

                    var bar = new BarData();
                    // For positions past the mapped range this time is replaced further down with
                    // an extrapolated value.
                    bar.Time = GetTimeExact(index, 0);
                    if (index < 0)
                        bar.IsEmpty = true;

                    int ind = GetIndex(index);
                    if (ind >= 0 && !(ins is Equity) && currentItem != null && currentItem[ind, 1] < 0 && currentItem[ind, 3] < 0 &&
                        currentItem[ind, 4] < 0)
                    {
                        double bidClose = currentItem[ind, 2];
                    }

                    // Reserved slots are skipped entirely. The returned collection can therefore
                    // hold fewer bars than end - start + 1 when the range covers reserved slots.
                    if (ind != -123456789)
                    {
                        if (ind < 0)
                        {
                            bar.IsEmpty = true;
                        }

                        // An override marked empty blanks the bar even though it has data behind
                        // it.
                        if (extendedSelf != null && extendedSelf.Overrides.ContainsKey(ind) && extendedSelf.Overrides[ind].IsEmpty)
                        {
                            bar.IsEmpty = true;
                        }

                        bar.DataIndex = ind;
                        if (ind >= 0 && currentItem != null)
                        {
                            if (!(currentItem is QuoteHistoryChart))
                            {
                                var interval = currentItem.GetInterval(ind);
                                if (interval != null)
                                {
                                    if (isSessionStarted)
                                    {
                                        TimeSpan begTime = interval.LeftTime.TimeOfDay;
                                        bar.IsMainSession =
                                            !isEveningTradingSession &&
                                            (begTime >= priceChangeSensitivity && begTime <= eveningPriceChangeSensitivity)
                                            ||
                                            (isEveningTradingSession &&
                                             (begTime >= priceChangeSensitivity ||
                                              begTime <= eveningPriceChangeSensitivity));
                                    }
                                    else
                                    {
                                        // Whether the bar belongs to a main session follows the
                                        // interval's trading type.
                                        bar.IsMainSession = TradingSession.IsMainType(interval.TradingType);
                                    }

                                    bar.HasPriceGap = interval.HasPriceGap;
                                    bar.OpenTime = interval.OpenTime;
                                    bar.CloseTime = interval.CloseTime;
                                }
                            }
                            else if (isSessionStarted)
                            {
                                TimeSpan begTime = new DateTime(bar.Time).TimeOfDay;
                                bar.IsMainSession = !isEveningTradingSession &&
                                          (begTime >= priceChangeSensitivity && begTime <= eveningPriceChangeSensitivity)
                                          ||
                                          (isEveningTradingSession && (begTime >= priceChangeSensitivity ||
                                                                       begTime <= eveningPriceChangeSensitivity));
                            }
                        }

                        // GetIndex returns -1 for positions past indexMap, so such bars are empty.
                        if (index < 0 || ind == -1) //correction 
                        {
                            bar.IsEmpty = true;
                        }


                        if (index < 0)
                        {
                            bar.Time = firstTime + index*ticksPerBar;
                        }
                        else if (index >= indexMap.Count)
                        {
                            bar.Time = lastTime + (index - indexMap.Count)*ticksPerBar;
                        }

                        // Tick bar data carries only open and close, so High and Low are not set
                        // here and the min/max below fall back to open and close.
                        if (dye_IntervalInMinutes == 0 && dye_ChartDataType == ChartDataType.Bar)
                        {
                            bar.Open = GetValue(index, 1);
                            bar.Close = GetValue(index, 2);
                            bar.Volume = GetVolume(index);
                            if (settings.BarVolumeMode == VolumeMode.BuySellVolume)
                            {
                                bar.BuyVolume = GetVolumeForMode(GetIndex(index), VolumeMode.BaseBuyVolume);
                                bar.SellVolume = GetVolumeForMode(GetIndex(index), VolumeMode.BaseSellVolume);
                            }

                            if (settings.ShowVolumeProfile)
                            {
                                FillVolumeInfo(quoteOnly, index);
                                FillVolumeAreas(ins, quoteOnly, bar);
                            }
                        }
                        else
                        {
                            bar.Open = GetValue(index, 1);
                            bar.High = GetValue(index, 3);
                            bar.Low = GetValue(index, 4);
                            bar.Close = GetValue(index, 2);
                            bar.Volume = GetVolume(index);
                            if (settings != null && settings.BarVolumeMode == VolumeMode.BuySellVolume)
                            {
                                int dataIndex = GetIndex(index);
                                bar.BuyVolume = GetVolumeForMode(dataIndex, VolumeMode.BaseBuyVolume);
                                bar.SellVolume = GetVolumeForMode(dataIndex, VolumeMode.BaseSellVolume);
                            }

                            if (settings != null && settings.ShowVolumeProfile)
                            {
                                // GetVolumeInfo returns the interval's own Info, or null for
                                // non-real positions, in which case FillVolumeAreas leaves the bar
                                // without areas.
                                quoteOnly = GetVolumeInfo(index);
                                FillVolumeAreas(ins, quoteOnly, bar);
                            }
                        }

                        // Profiles are built only for file selections, the same condition under
                        // which LoadSubProfiles creates loadedItem.
                        if (currentItem != null && currentItem.Selection != null &&
                            currentItem.Selection.GetKind() == SelectionKind.File)
                        {
                            bar.Profile = BuildProfile(bar, index, ref currentLeadingSessionIndex, ins, settings);
                        }

                        // A bar without a positive time keeps its default LocalTime. Day and Month
                        // are forced to 1 so later calendar comparisons have values.
                        bool barTimesAreValid = (bar.Time > 0);

                        if (barTimesAreValid)
                        {
                            bar.LocalTime = Utils.ToServerTime(bar.Time, timeZonedDataCache,
                                serverTimeZoneCode, serverTimeZone);
                            bar.Minute = bar.LocalTime.Minute;
                            bar.Day = bar.LocalTime.Day;
                            bar.Hour = bar.LocalTime.Hour;
                            bar.Month = bar.LocalTime.Month;
                        }
                        else
                        {
                            bar.Day = 1;
                            bar.Month = 1;
                        }

                        double min = bar.Low;
                        double max = bar.High;
                        if (dye_IntervalInMinutes == 0)
                        {
                            min = Math.Min(bar.Open, bar.Close);
                            max = Math.Max(bar.Open, bar.Close);
                        }


                        // Marks the bar as day high or low when its extremes exactly equal the
                        // instrument's day extremes after the same price conversion. Only
                        // non-empty bars at or after the server day start are marked.
                        if (ins != null && ins.CurrentTradingSession != null && currentItem != null)
                        {
                            double maxDayPrice = ins.InstrumentDayInfo.MaxDayPriceRaw(settings.PriceSource, currentItem.PriceKind);
                            double minDayPrice = ins.InstrumentDayInfo.MinDayPriceRaw(settings.PriceSource, currentItem.PriceKind);

                            switch (settings.PriceDisplay)
                            {
                                case PriceDisplayMode.Normal:
                                    maxDayPrice = settings.PrimaryConverter.ConvPriceCore(maxDayPrice);
                                    minDayPrice = settings.PrimaryConverter.ConvPriceCore(minDayPrice);
                                    break;
                                case PriceDisplayMode.Scientific:
                                    maxDayPrice = settings.SecondaryConverter.ConvPriceCore(maxDayPrice);
                                    minDayPrice = settings.SecondaryConverter.ConvPriceCore(minDayPrice);
                                    break;
                            }

                            double serverDayBeginTime = ins.CurrentTradingSession.ServerBeginDayDate.Ticks;
                            if (!bar.IsEmpty && bar.Time >= serverDayBeginTime)
                            {
                                if (min == minDayPrice)
                                {
                                    bar.IsDayLow = true;
                                }

                                if (max == maxDayPrice)
                                {
                                    bar.IsDayHigh = true;
                                }
                            }
                        }


                        // A zero minimum is accepted only when the source is not loading and the
                        // bar has a valid time, so a zero from a bar still loading does not drag
                        // the range down to 0.
                        if (!bar.IsEmpty && min < bars.MinPrice)
                        {
                            if (min != 0)
                            {
                                bars.MinPrice = min;
                            }
                            else if (currentItem != null && !currentItem.Loading & barTimesAreValid)
                            {
                                bars.MinPrice = min;
                            }
                        }

                        if (!bar.IsEmpty && max > bars.MaxPrice)
                        {
                            bars.MaxPrice = max;
                        }

                        bool newSessionStart = bar.HasPriceGap;

                        bool isQuote = ((dye_IntervalInMinutes%2011) == 0);

                        // A new session here means the local calendar day changed from the
                        // previous bar.
                        newSessionStart = !(previousOpenTime.Day == bar.Day); //Every day
                        // Day marks appear only for intervals up to 240 or multiples of 2011.
                        if (dye_IntervalInMinutes <= 240 || isQuote)
                        {
                            if (dye_IntervalInMinutes != 1)
                                newSessionStart =
                                    !(previousOpenTime.Day == bar.Day);

                            if (newSessionStart)
                            {
                                bar.TimeMark = TimeMarkType.Day;
                            }
                        }

                        //Every Week
                        if (dye_IntervalInMinutes < 1440 || isQuote ||
                            dye_IntervalInMinutes == 1440 && settings.WeekLinesOnDaily)
                        {
                            // Weeks are numbered with the current culture's calendar, starting on
                            // Monday. The flag stays set until a bar that also starts a new day,
                            // so the Week mark falls on a day boundary.
                            if (!(System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(
                                previousOpenTime, System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Monday) ==
                                  System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(
                                      bar.LocalTime, System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Monday)))
                            {
                                weekFirstTime = true;
                            }

                            if (weekFirstTime && newSessionStart)
                            {
                                weekFirstTime = false;
                                bar.TimeMark = TimeMarkType.Week;
                            }
                        }

                        // Months latch the same way. Because the Year check runs last, it
                        // overrides a Day, Week or Month mark set on the same bar.
                        if (dye_IntervalInMinutes < 43200)
                        {
                            if (!(previousOpenTime.Month == bar.Month))
                            {
                                monthFirstTime = true;
                            }

                            if (monthFirstTime && newSessionStart)
                            {
                                monthFirstTime = false;
                                bar.TimeMark = TimeMarkType.Month;
                            }
                        }

                        if (dye_IntervalInMinutes < 525960)
                        {
                            if (!(previousOpenTime.Year == bar.LocalTime.Year))
                            {
                                yearFirstTime = true;
                            }

                            // The Year mark does not wait for a new session; it is set on the
                            // first bar whose local year differs from the previous bar.
                            if (yearFirstTime)
                            {
                                yearFirstTime = false;
                                bar.TimeMark = TimeMarkType.Year;
                            }
                        }

                        // Compared against the next bar, and therefore in local server time, as
                        // are all the marks above.
                        previousOpenTime = bar.LocalTime;

                        bars.Add(bar);
                    }
                }

                if (currentItem != null)
                {
                    PriceLimit = currentItem.GetPriceLimit();
                    MainType = currentItem.GetMainType();
                }

                // Min and max start at double.MaxValue and double.MinValue. A range with no
                // non-empty price keeps the previous cache.
                if (bars.MinPrice != double.MaxValue && bars.MaxPrice != double.MinValue)
                    profileCache = bars;
            }
            catch
            {
            }
        }

        /// <summary>
        /// disposed is set first so that BuildBars loops and sub-profile workers see it. Providers
        /// are unregistered before Source is cleared, because GetDataProvider reaches the cache
        /// through currentItem.
        /// </summary>
        public override void Dispose()
        {
            disposed = true;
            var inf = GetDataProvider();
            if (inf != null)
            {
                inf.UnregisterProvider(this, currentItem);
                if (loadedItem != null)
                {
                    inf.UnregisterProvider(this, loadedItem);
                }
            }

            loadedItem = null;
            Source = null;
            settings = null;
            base.Dispose();
        }

        /// <summary>
        /// Detaches the event handlers but keeps currentItem, so the maps can still be read but no
        /// longer follow the series.
        /// </summary>
        public void Unsubscribe()
        {
            if (currentItem != null)
            {
                currentItem.RemoveChangeLength(OnLengthChanged);
                currentItem.RemoveReloadFinish(OnReloadFinished);
                currentItem.RemoveNewQuoteAction(OnNewQuote);
            }
        }

        /// <summary>
        /// Converts a count of periods into ticks. A negative period means that many seconds each:
        /// period -5 with count 3 gives 15 s. A zero period, or one that is a multiple of 10093,
        /// counts single seconds. Any other period is minutes: period 15 with count 2 gives 30
        /// minutes.
        /// </summary>
        public static long GetTicksForPeriod(int period, int count)
        {
            if (period < 0)
                return count*-period*TimeSpan.TicksPerSecond;

            if (period == 0 || period%10093 == 0)
                return count*TimeSpan.TicksPerSecond;

            return count*period*TimeSpan.TicksPerMinute;
        }

        private long GetTicksForPeriod(int count)
        {
            return GetTicksForPeriod(currentItem.Period, count);
        }

        /// <summary>
        /// Returns a position's open and close as decimal ticks, using the same case split as
        /// GetTimeExact. A reserved slot spans one ticksPerBar. A filler spans one period from its
        /// timeMap time. Positions past the end are extrapolated from the last mapped bar's open. A
        /// negative position or no source gives 0 for both.
        /// </summary>
        public void GetBarBounds(int index, ref decimal lt, ref decimal rt)
        {
            int indicesCount = indexMap.Count;
            if (index < 0 || currentItem == null)
            {
                lt = 0;
                rt = 0;
                return;
            }
            int iindex;
            if (index >= 0 && index < indicesCount)
            {
                iindex = index;
                index = GetIndex(index);
                if (index == -123456789)
                {
                    lt = (decimal) (FirstBarTime + ((iindex - reservedBars)*ticksPerBar));
                    rt = lt + ticksPerBar;
                    return;
                }

                if (index < 0)
                {
                    lt = (decimal) (timeMap[index*-1]);
                    rt = lt + GetTicksForPeriod(1);
                    return;
                }


                var y = currentItem;
                lt = y.GetOpenTime(index);
                rt = y.GetCloseTime(index);
            }
            else
            {
                int index1 = GetIndex(indicesCount - 1);
                lt = (decimal) currentItem.GetOpenTime(index1) + GetTicksForPeriod(index - indicesCount + 1);
                rt = lt + GetTicksForPeriod(1);
            }
        }

        /// <summary>
        /// Binary search over display positions by left bound. It narrows to two neighbours le and
        /// r and then returns le when the time is inside le or between the two, r when it is inside
        /// r, and -1 after r's close. An empty series ends with r = -1 and returns -1.
        /// </summary>
        public int FindIndexByTime(decimal time)
        {
            int r = Count - 1, le = 0, mid = 0;
            decimal lmid, rmid;
            lmid = 0;
            rmid = 0;

            // The loop keeps time at or after le's open and before r's open, so each step halves
            // the span between them.
            while (r - le > 1)
            {
                mid = le + (r - le)/2;
                GetBarBounds(mid, ref lmid, ref rmid);
                if (time >= lmid) le = mid;
                else r = mid;
            }

            if (r - le == 0)
            {
                GetBarBounds(le, ref lmid, ref rmid);
                if (time >= lmid && time < rmid) return le;

                if (le > 0)
                    return le - 1;
                return -1;
            }
            if (r - le == 1)
            {
                GetBarBounds(le, ref lmid, ref rmid);
                decimal lmid1 = 0, rmid1 = 0;
                GetBarBounds(r, ref lmid1, ref rmid1);
                if (time >= lmid && time < rmid) return le; // В первом интервале
                if (time >= lmid1 && time < rmid1) return r; // во втором интервале
                if (time > lmid && time < lmid1) return le; // между интервалами
                if(currentItem != null && currentItem.GetIntervalInMinutes() < 0 && r == currentItem.Count - 1)
                    return r;
                if (time > rmid)
                    return -1; // после второго интервала
                if (le > 0) return le - 1; // до первого


                return (int)((time - GetTimeExact(0, 0)) / (decimal)unitScale);
            }
            return -1;
        }

        /// <summary>
        /// Maps a time to a fractional position using segments. It finds the last segment starting
        /// at or before the time. A break segment returns its position, or with SnapToGaps the
        /// larger of the two bracketing positions. A normal segment interpolates: a segment at
        /// position 10 starting 10:00 with a 5-minute barPeriod maps 10:12:30 to 12.5.
        /// </summary>
        public double ToBarIndexSmooth(double time, FormatOptions settings = null)
        {
            if (segments.Count == 0)
                return 0;

            int le = 0, r = segments.Count - 1, mid;
            while (r - le > 1)
            {
                mid = le + (r - le)/2;
                long gapLeftTime = segments[mid].StartTime;
                if (time >= gapLeftTime)
                    le = mid;
                else
                    r = mid;
            }

            IndexEntry sg = null;
            // With a single segment le and r are both 0. A time before the first segment start
            // still resolves to segments[0] and gives a negative offset.
            if (r == le)
            {
                sg = segments[r];
            }
            else if (r - le == 1)
            {
                IndexEntry tt = segments[r];

                sg = tt.StartTime <= time ? tt : segments[le];
            }

            if (sg.IsBreak)
                if (settings != null && settings.SnapToGaps)
                    return Math.Max(segments[r].BarIndex, segments[le].BarIndex);
                else
                    return sg.BarIndex;
            // When reached from TimeToBarIndex, barPeriod is nonzero, because a zero period sets
            // useTimeAxis and that path never gets here.
            return sg.BarIndex + (time - sg.StartTime)/barPeriod;
        }

        /// <summary>
        /// Tick intervals (zero or negative) and multiples of 2011 use one second per bar; other
        /// intervals use the interval's tick length.
        /// </summary>
        private static long GetTicksPerBar(DepthSeries cashItem)
        {
            int interval = cashItem.GetIntervalInMinutes();
            if (interval <= 0)
                return TimeSpan.TicksPerSecond;
            if (interval%2011 == 0)
                return TimeSpan.TicksPerSecond;
            return DepthInterval.GetDeltaTimeTicks(cashItem.GetIntervalInMinutes());
        }

        /// <summary>
        /// Converts a time to a fractional position. Before firstTime it extrapolates by
        /// ticksPerBar, so 90 s before with one-minute bars gives -1.5. Past lastTime it counts on
        /// from Count, or Count - 1 for tick periods. Otherwise it interpolates between adjacent
        /// opens for tick bars, inside the bar for a time axis, and through segments in all other
        /// cases.
        /// </summary>
        public double TimeToBarIndex(decimal time, FormatOptions settings = null)
        {
            if (time < firstTime)
                return (double) ((time - firstTime)/ticksPerBar);
            // For negative periods a time exactly equal to lastTime falls through to the search
            // below instead of extrapolating.
            if ((time >= lastTime) && (currentItem.Period >= 0 || time > lastTime))
                return (double) ((currentItem != null && currentItem.Period == 0 ? Count - 1 : Count) + (time - lastTime)/ticksPerBar);
            if (currentItem.Period == 0 && currentItem.DataType == ChartDataType.Bar)
            {
                int i = FindIndexByTime(time);
                long tLeft = GetTimeExact(i, 0);
                long tRight = GetTimeExact(i + 1, 0);
                // Equal neighbour times would divide by zero, so the integer position is returned
                // instead.
                if (tRight == tLeft)
                    return i;


                var deltaX = time - tLeft;
                return (double) (i + deltaX / (tRight - tLeft));
            }

            if (useTimeAxis)
            {
                int i = FindIndexByTime(time);
                long tLeft = GetTimeExact(i, 0);
                long tRight = GetTimeExact(i, 7);
                var deltaX = time - tLeft;
                if (tRight == tLeft)
                    return i;

                return (double) (i + deltaX / (tRight - tLeft));
            }

            return ToBarIndexSmooth((double) time, settings);
        }

        /// <summary>
        /// The inverse of TimeToBarIndex. Outside the mapped range it extrapolates by ticksPerBar
        /// from firstTime or lastTime. Inside it adds the fractional part times the bar width:
        /// position 12.5 with an open of 10:10 and a 5-minute width gives 10:12:30.
        /// </summary>
        public decimal BarIndexToTime(double barIndex)
        {
            long delta = ticksPerBar;
            int count = currentItem != null && currentItem.Period == 0 ? Count - 1 : Count;
            if (barIndex < 0)
                return firstTime + (decimal) (barIndex*delta);
            if (barIndex >= count)
                return (decimal) (barIndex - count)*
                                  delta + lastTime;
            int index = (int) barIndex;
            long tLeft = GetTimeExact(index, 0);
            // Tick data takes its width from the next position's open, and a time axis from the
            // bar's own close. Otherwise the width stays ticksPerBar.
            if (currentItem.Period == 0)
            {
                delta = GetTimeExact((index + 1), 0) - tLeft;
            }
            else if (useTimeAxis)
            {
                delta = GetTimeExact(index, 7) - tLeft;
            }

            return tLeft + (decimal) ((barIndex - index)*delta);
        }

        /// <summary>
        /// Creates an independent series on the same source and range with cloned settings.
        /// Reserved bars and the cancellation token are not carried over, and the clone subscribes
        /// to the source on its own and requests a volume load.
        /// </summary>
        public CashSeries Clone()
        {
            return new CashSeries(Source, fromTime, toTime, settings.Clone(), customRange, true, null, false);
        }

        private void OnReloadFinished(Object sender, EventArgs e)
        {
            RecalcIndices();
        }

        /// <summary>
        /// Adds incrementally only when exactly one bar was appended to a series of more than 10000
        /// bars. For example, 20000 to 20001 appends, while 500 to 501, or any jump of several
        /// bars, rebuilds fully.
        /// </summary>
        private void OnLengthChanged(DepthSeries cashItem, int oldLength, int newLength)
        {
            if (newLength == oldLength + 1 &&
                cashItem.Count > 10000)
            {
                RecalcIndicesSmart();
            }
            else
            {
                RecalcIndices();
            }
        }

        /// <summary>
        /// On a time axis the live bar's close (level 7) becomes lastTime, so positions past the
        /// end extrapolate from the updating bar.
        /// </summary>
        private void OnNewQuote(DepthSeries cashItem, QuoteMessage quote)
        {
            if (useTimeAxis && cashItem.Count > 0)
            {
                lastTime = (long) cashItem[cashItem.Count - 1, 7];
            }
        }

        /// <summary>
        /// Picks the base price that both converters scale against, taken from level 1, the value
        /// BuildBars uses as the bar open. Prev uses the next valid data bar after startIndexBar,
        /// FirstVisible uses the first valid one, and FirstTimeBid uses the day's first quote bid.
        /// Otherwise the base is 0.
        /// </summary>
        private void UpdateScalingBase(int startIndexBar, AggregationOptions ins)
        {
            if (settings == null)
                return;
            double volumedVar = 0;

            int firstDataIndex = GetIndex(0, SearchMode.NextValid);
            switch (settings.ScalingBase)
            {
                case PriceScalingFormat.PriceScalingFormatPrev:
                    if (startIndexBar >= 0)
                    {
                        // startIndexBar is reused to hold the found data index; a -1 result leaves
                        // the base at 0.
                        if ((startIndexBar = GetIndex(startIndexBar + 1, SearchMode.NextValid)) >= 0)
                            volumedVar = currentItem[startIndexBar, 1];
                    }
                    else if (firstDataIndex != -1)
                        volumedVar = currentItem[firstDataIndex, 1];
                    break;
                case PriceScalingFormat.PriceScalingFormatFirstVisible:
                    if (firstDataIndex != -1)
                        volumedVar = currentItem[firstDataIndex, 1];
                    break;
                case PriceScalingFormat.PriceScalingFormatFirstTimeBid:
                    if (ins != null)
                        volumedVar = DayStatistics.FirstQuoteBidOrDefault(ins);
                    break;
            }

            settings.SecondaryConverter.Scaling = settings.PrimaryConverter.Scaling = volumedVar;
        }

        /// <summary>
        /// Follows the owner, its cache and the cache's quotes, returning null if any link is
        /// missing.
        /// </summary>
        private DataProvider GetDataProvider()
        {
            if (currentItem == null || currentItem.Owner == null)
            {
                return null;
            }

            var cache = currentItem.Owner.GetDataCache();
            if (cache == null || cache.GetQuotes() == null)
            {
                return null;
            }

            return cache.GetQuotes().GetDataProvider();
        }

        public void ReloadVolume(bool forceReload)
        {
            StartVolumeReload(cancelToken, forceReload);
        }

        /// <summary>
        /// Does nothing for series that IntervalInfo does not support. Otherwise it registers this
        /// model with the provider, aborts any previous reload and starts a new worker. Token and
        /// flag travel as an object array that ReloadVolumeWorker unpacks in the same order.
        /// </summary>
        private void StartVolumeReload(CancellationToken token, bool forceReload = false)
        {
            if (!IntervalInfo.IsSupported(currentItem, false))
                return;

            var inf = GetDataProvider();
            if (inf != null)
            {
                inf.RegisterModel(this, currentItem);
            }

            try
            {
                if (reloadWorker != null)
                {
                    reloadWorker.Abort();
                }
            }
            catch
            {
            }

            reloadWorker = ThreadRunner.Start(ReloadVolumeWorker,
                new Object[] {token, forceReload});
        }

        /// <summary>
        /// Reflects only the volume reload worker, not the sub-profile worker kept in volumeWorker.
        /// </summary>
        public bool IsVolumeReloading
        {
            get { return (reloadWorker != null); }
        }

        /// <summary>
        /// With the volume profile shown it requests data from the first bar's open up to now;
        /// otherwise only the chart range. An argument that is not an array falls back to a default
        /// token and no forced reload.
        /// </summary>
        private void ReloadVolumeWorker(Object obj)
        {
            CancellationToken token = new CancellationToken();
            bool forceReload = false;
            if (obj is object[])
            {
                token = (CancellationToken) ((object[]) obj)[0];
                forceReload = (bool) (((object[]) obj)[1]);
            }

            var inf = GetDataProvider();
            if (inf != null)
            {
                if (settings.ShowVolumeProfile)
                {
                    inf.RequestManualDataArrayAsync(currentItem, currentItem.GetOpenTime(0), Utils.GetCurrentTime().Ticks, token,
                        forceReload);
                }
                else
                {
                    inf.RequestManualDataArrayAsync(currentItem, fromTime.Ticks, toTime.Ticks, token, forceReload);
                }
            }

            // Cleared before the event is raised, so handlers already see IsVolumeReloading as
            // false.
            reloadWorker = null;
            VolumeReloadFinished?.Invoke();
        }

        /// <summary>
        /// When interval volume is off, globally or in these settings, this returns the raw level-5
        /// value, which is NaN for non-real positions. Otherwise it returns the mode-based volume
        /// from the interval Info, and 0 for non-real positions.
        /// </summary>
        public double GetVolume(int index)
        {
            if (!IChartSettings.IntervalVolumeEnabled || !settings.UseIntervalVolume)
                return GetValue(index, 5);
            if ((index = GetIndex(index)) < 0)
                return 0;
            return GetVolumeByMode(index);
        }

        public IntervalInfo GetVolumeInfo(int index)
        {
            if (currentItem == null)
                return null;

            if ((index = GetIndex(index)) < 0)
                return null;
            return GetVolumeInfoAt(currentItem, index);
        }

        /// <summary>
        /// Tick selections give null unless PriceKind is 4. The interval's own Info object is
        /// returned, so callers share it with the series.
        /// </summary>
        public IntervalInfo GetVolumeInfoAt(DepthSeries ci, int index)
        {
            var ival = ci.GetInterval(index);
            if (ival == null || (ci.Selection.GetIntervalInMinutes() == 0 && ci.Selection.PriceKind != 4))
                return null;

            var intervalInfoForInterval = ival.Info;

            return intervalInfoForInterval;
        }

        /// <summary>
        /// Merges the mapped interval into info, which must be non-null whenever the position maps
        /// to real data.
        /// </summary>
        public void FillVolumeInfo(IntervalInfo info, int index)
        {
            if (currentItem == null)
                return;
            if ((index = GetIndex(index)) < 0)
                return;

            var interval = currentItem.GetInterval(index);
            info.UpdateWith(interval);
        }

        /// <summary>
        /// formattedVolume returns the number that was formatted. With lot handling on and history
        /// not kept in lots, the volume is first divided by LotSize: 500 with a lot size of 100 is
        /// shown as 5.
        /// </summary>
        private static string FormatVolume(AggregationOptions instrument, double volume, out double formattedVolume, ProductType productType)
        {
            formattedVolume = volume;
            if (instrument == null)
                return Utils.FormatVolume(volume, string.Empty);

            if (!ServiceLocator.GetTerminal().GetSettings().HandleFuturesVolumeInLots() ||
                instrument.VolumeHistoryMode == VolumeMode2.Lots)
            return Utils.FormatVolume(volume, ((InstrumentData)instrument).DataCache.GetLotVolumeInfo(instrument, volume, false, productType));

            formattedVolume = volume = volume/instrument.LotSize;
            return Utils.FormatVolume(volume, ((InstrumentData)instrument).DataCache.GetLotVolumeInfo(instrument, volume, true, productType));
        }

        internal static string FormatVolume(double value, VolumeMode mode, AggregationOptions instrument)
        {
            double formattedVolume;
            return FormatVolume(value, out formattedVolume, mode, instrument);
        }

        /// <summary>
        /// Base volume modes go through instrument-aware formatting, derived modes are rounded to
        /// two decimals, VolumeDelta is printed as is, and any other mode gives an empty string.
        /// </summary>
        internal static string FormatVolume(double value, out double formattedVolume, VolumeMode mode, AggregationOptions instrument)
        {
            formattedVolume = value;
            switch (mode)
            {
                case VolumeMode.AbsVolume:
                case VolumeMode.BarVolume:
                case VolumeMode.BaseBuyVolume:
                case VolumeMode.BaseSellVolume:
                case VolumeMode.QTRoundTurnVolume:
                case VolumeMode.QTTurnVolume:
                case VolumeMode.QTVolume:
                case VolumeMode.TradeVolume:
                case VolumeMode.BuySellVolume:
                    return FormatVolume(instrument, value, out formattedVolume, Utils.BaseProductType);

                case VolumeMode.AtLastPriceDelta:
                case VolumeMode.UpVolume:
                case VolumeMode.DownVolume:
                case VolumeMode.InsideVolume:
                case VolumeMode.TickVolume:
                case VolumeMode.AtBidDelta:
                case VolumeMode.RoundTurnVolume:
                case VolumeMode.TurnVolume:
                    return Math.Round(value, 2).ToString();
                case VolumeMode.VolumeDelta:
                    return value.ToString();
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reads one figure for a price level. The turn modes are computed by the bar's info
        /// relative to that level, and unlisted modes give 0.
        /// </summary>
        private static double GetLevelVolume(IntervalInfo info, IntervalInfo level, VolumeMode mode)
        {
            switch (mode)
            {
                case VolumeMode.BarVolume:
                    return level.BarVolume;
                case VolumeMode.BaseBuyVolume:
                    return level.BuyVolume;
                case VolumeMode.BaseSellVolume:
                    return level.SellVolume;
                case VolumeMode.AbsVolume:
                    return level.GetVolume();
                case VolumeMode.RoundTurnVolume:
                    return info.RoundTurn(level);
                case VolumeMode.TurnVolume:
                    return info.Turn(level);
                case VolumeMode.TradeVolume:
                    return level.TradeVolume;
                case VolumeMode.AtLastPriceDelta:
                    return level.GetDeltaAtLast();
                case VolumeMode.VolumeDelta:
                    return level.DeltaVolume;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Groups the bar's price levels into buckets of the effective step and records each
        /// bucket's volume for the mode, as text and as a number. It also finds the extreme buckets
        /// and, for peak-volume buy/sell display, the prevalence sets. Returns null when there are
        /// no levels or when mixed signs are hidden.
        /// </summary>
        private BarData.VolumeArea BuildVolumeArea(IntervalInfo info, VolumeMode mode, AggregationOptions instrument)
        {
            if (info == null || info.PriceLevels == null)
                return null;

            var len = info.PriceLevels.Count;
            if (len == 0)
                return null;

            var res = new Dictionary<double, string>(len);
            var isRes = new Dictionary<double, double>(len);
            double volumeMinValue = Double.MaxValue,
                volumeMaxValue = Double.MinValue;

            double priceStep;
            if (settings.VolumeStepMode == BarsVolumeFilterVariant.InstrumentPips && instrument != null)
                priceStep = (double) instrument.PipsSize;
            else
                priceStep = settings.VolumeStep;

            // A step below the minimum is raised. Without an instrument it becomes the minimum
            // itself. With one, whole pips are added: a step of 0, a minimum of 0.05 and 0.01 pips
            // give 5 steps, so the step becomes 0.05.
            if (priceStep < settings.MinVolumeStep)
            {
                if (instrument == null)
                {
                    priceStep = (double) settings.MinVolumeStep;
                }
                else
                {
                    int steps = (int) ((decimal) settings.MinVolumeStep / instrument.PipsSize);
                    priceStep += (double) (instrument.PipsSize * steps);
                }
            }

            // Written back into the shared settings, where other readers of settings can see the
            // step actually used.
            settings.EffectiveVolumeStep = priceStep;

            Dictionary<double, IntervalInfo> intervalInfoLevels;
            // GetLevels reads info.PriceLevels under a lock on that collection, so it does not run
            // while other code holding the same lock changes it.
            lock (info.PriceLevels)
            {
                intervalInfoLevels = IntervalInfo.GetLevels(info, priceStep, IntervalInfo.RoundMode.Floor, null);
            }

            if (intervalInfoLevels.Count == 0)
                return null;
            foreach (var level in intervalInfoLevels)
            {
                var priceThreshold = level.Key;
                var volume = GetLevelVolume(info, level.Value, mode);

                res[priceThreshold] = FormatVolume(volume, mode, instrument);
                isRes[priceThreshold] = volume;

                volumeMinValue = Math.Min(volumeMinValue, volume);
                volumeMaxValue = Math.Max(volumeMaxValue, volume);
            }

            double maxAbs = Math.Max(Math.Abs(volumeMaxValue), Math.Abs(volumeMinValue));

            var volumeValueLowerThanTradableVolume = false;
            // Applies only when this mode is among the displayed modes. The sum of all bucket
            // volumes is compared with the resolved minimal visible volume to set the flag.
            if (settings.HideSmallVolumes)
            {
                var fullVolumeModes = settings.VolumeSettings.GetVolumeModes() ?? new List<VolumeMode> {settings.VolumeSettings.GetMainVolumeMode()};
                foreach (var fomode in fullVolumeModes)
                {
                    if (mode == fomode)
                    {
                        var visibleAreaSum = isRes.Values.Sum();
                        if (!IsVolumeVisible(instrument, visibleAreaSum))
                            volumeValueLowerThanTradableVolume = true;
                    }
                }
            }

            // Math.Sign(0) is 0, so buckets ranging from 0 to 5 count as mixed too and hide the
            // area.
            if (mode == VolumeMode.AbsVolume || mode == VolumeMode.AtLastPriceDelta ||
                mode == VolumeMode.TurnVolume)
            {
                if (settings.HideMixedSigns)
                {
                    if (Math.Sign(volumeMinValue) != Math.Sign(volumeMaxValue))
                        return null;
                }
            }

            // Every bucket whose absolute volume equals the largest absolute value is kept, so
            // ties all count. All-zero areas get an empty set.
            var maxVolumeKeys = maxAbs > 0
                ? new HashSet<double>(isRes.Where(x => Math.Abs(x.Value) == maxAbs).Select(x => x.Key))
                : new HashSet<double>();

            var volumeSettings = settings.VolumeSettings;
            // Peak display of buy or sell walks the buckets upward for buy and downward for sell.
            // It tracks the buckets with the highest buy-plus-sell total and compares each
            // bucket's volume with the opposite side in the bucket visited just before.
            if (volumeSettings.GetMainVolumeMode() == VolumeMode.PeakVolume)
            {
                if (mode == VolumeMode.BaseBuyVolume || mode == VolumeMode.BaseSellVolume)
                {
                    double maxTotalVolume = 0;
                    HashSet<double> maxTotalVolumeKeys = new HashSet<double>();
                    HashSet<double> buyPrevalence = new HashSet<double>();
                    HashSet<double> sellPrevalence = new HashSet<double>();
                    HashSet<double> reversePrevalence = new HashSet<double>();

                    IOrderedEnumerable<KeyValuePair<double, double>> isResOrder = mode != VolumeMode.BaseSellVolume
                        ? isRes.OrderBy(kvp => kvp.Key)
                        : isRes.OrderByDescending(kvp => kvp.Key);

                    double? previousPrice = null;
                    foreach (var pl in isResOrder)
                    {
                        var currentPrice = pl.Key;
                        double currentvolumeValue = mode == VolumeMode.BaseBuyVolume
                            ? pl.Value
                            : GetLevelVolume(info, intervalInfoLevels[pl.Key], VolumeMode.BaseBuyVolume);
                        double currentSellVolumeValue = mode == VolumeMode.BaseSellVolume
                            ? pl.Value
                            : GetLevelVolume(info, intervalInfoLevels[pl.Key], VolumeMode.BaseSellVolume);

                        double currentTotalVolume = currentvolumeValue + currentSellVolumeValue;
                        // Starting from 0 means an all-zero area leaves the total set empty; equal
                        // totals all join the set.
                        if (currentTotalVolume > maxTotalVolume)
                        {
                            maxTotalVolumeKeys.Clear();
                            maxTotalVolume = currentTotalVolume;
                            maxTotalVolumeKeys.Add(currentPrice);
                        }
                        else if (currentTotalVolume == maxTotalVolume)
                        {
                            maxTotalVolumeKeys.Add(currentPrice);
                        }

                        if (previousPrice != null)
                        {
                            if (mode == VolumeMode.BaseBuyVolume)
                            {
                                double previousSellVolumeValue = GetLevelVolume(info, intervalInfoLevels[(double) previousPrice],
                                    VolumeMode.BaseSellVolume);
                                // Both volumes must be positive. The difference is a percentage of
                                // the smaller one: buy 300 against sell 100 gives 200 percent, so
                                // the bucket counts as buy prevalence if MinPrevalencePercentage
                                // is at most 200 and one side reaches MinMeaninglessVolume.
                                double prevalence = Math.Min(currentvolumeValue, previousSellVolumeValue);
                                if (prevalence > 0)
                                {
                                    double persent = Math.Abs(currentvolumeValue - previousSellVolumeValue)/
                                                     prevalence*100;

                                    if ((currentvolumeValue >= volumeSettings.MinMeaninglessVolume ||
                                         previousSellVolumeValue >= volumeSettings.MinMeaninglessVolume)
                                        && currentvolumeValue != previousSellVolumeValue
                                        && persent >= volumeSettings.MinPrevalencePercentage)
                                    {
                                        if (currentvolumeValue > previousSellVolumeValue)
                                        {
                                            buyPrevalence.Add(currentPrice);
                                        }
                                        else
                                        {
                                            reversePrevalence.Add(currentPrice);
                                        }
                                    }
                                }
                            }
                            else if (mode == VolumeMode.BaseSellVolume)
                            {
                                double previousBuyVolumeValue = GetLevelVolume(info, intervalInfoLevels[(double) previousPrice],
                                    VolumeMode.BaseBuyVolume);
                                double prevalence = Math.Min(previousBuyVolumeValue, currentSellVolumeValue);

                                if (prevalence > 0)
                                {
                                    double persent = Math.Abs(previousBuyVolumeValue - currentSellVolumeValue)/
                                                     prevalence*100;

                                    if ((previousBuyVolumeValue >= volumeSettings.MinMeaninglessVolume ||
                                         currentSellVolumeValue >= volumeSettings.MinMeaninglessVolume)
                                        && previousBuyVolumeValue != currentSellVolumeValue &&
                                        persent >= volumeSettings.MinPrevalencePercentage)
                                    {
                                        if (previousBuyVolumeValue < currentSellVolumeValue)
                                        {
                                            sellPrevalence.Add(currentPrice);
                                        }
                                        else
                                        {
                                            reversePrevalence.Add(currentPrice);
                                        }
                                    }
                                }
                            }
                        }

                        previousPrice = pl.Key;
                    }

                    return new BarData.VolumeArea(isRes, res, maxVolumeKeys, volumeMinValue,
                        volumeMaxValue, volumeValueLowerThanTradableVolume, maxTotalVolumeKeys,
                        sellPrevalence, buyPrevalence, reversePrevalence);
                }
            }

            return new BarData.VolumeArea(isRes, res, maxVolumeKeys, volumeMinValue, volumeMaxValue,
                volumeValueLowerThanTradableVolume);
        }

        /// <summary>
        /// The delta, bar and absolute areas are built on every call and attached to each displayed
        /// area as context. A displayed mode that matches one of them reuses that area rather than
        /// building it again. Areas that come back null are not added.
        /// </summary>
        private void FillVolumeAreas(AggregationOptions ins, IntervalInfo info, BarData cs)
        {
            if (info == null)
                return;

            cs.VolumeAreas = new List<BarData.VolumeArea>();
            var volumeDelta = BuildVolumeArea(info, VolumeMode.VolumeDelta, ins);
            var volumeBase = BuildVolumeArea(info, VolumeMode.BarVolume, ins);
            var volumeUp = BuildVolumeArea(info, VolumeMode.AbsVolume, ins);

            // With no explicit mode list, only the main volume mode is shown.
            var volumeModes = settings.VolumeSettings.GetVolumeModes() ?? new List<VolumeMode> {settings.VolumeSettings.GetMainVolumeMode()};
            foreach (var volumeMode in volumeModes)
            {
                BarData.VolumeArea areaVolume = null;

                switch (volumeMode)
                {
                    case VolumeMode.BarVolume:
                        areaVolume = volumeBase;
                        break;
                    case VolumeMode.AbsVolume:
                        areaVolume = volumeUp;
                        break;
                    default:
                       if (volumeMode == VolumeMode.VolumeDelta)
                            areaVolume = volumeDelta;
                        else
                            areaVolume = BuildVolumeArea(info, volumeMode, ins);
                        break;
                }
                if (areaVolume != null)
                {
                    areaVolume.QuotesDelta = volumeDelta;
                    areaVolume.QuotesBuy = volumeBase;
                    areaVolume.QuotesUp = volumeUp;

                    cs.VolumeAreas.Add(areaVolume);
                }
            }
        }

        /// <summary>
        /// Compares the summed volume with the minimal visible volume resolved for the instrument,
        /// using the comparison chosen in settings.
        /// </summary>
        private bool IsVolumeVisible(AggregationOptions instrument, double sum)
        {
            ComparingSymbols ComparingSymbol = settings.ComparingSymbol;
            double VolumedVar = RectangleHelper.GetResolvedMinimalVisibleVolume(instrument, settings.MinimalVolumeKey, false);

            return Utils.CompareVolumes(sum, VolumedVar, ComparingSymbol, -1);
        }

        public double GetVolumeByMode(int index)
        {
            return GetVolumeForMode(index, settings.BarVolumeMode);
        }

        /// <summary>
        /// Returns 0 when the interval or its Info is missing. Up, Down and Inside are measured
        /// against settings.ReferencePrice, and BuySell adds both sides.
        /// </summary>
        public double GetVolumeForMode(int index, VolumeMode volumeMode)
        {
            if (currentItem == null)
                return 0;

            var interval = currentItem.GetInterval(index);
            if (interval == null || interval.Info == null)
                return 0;

            var intervalInfoForInterval = interval.Info;

            switch (volumeMode)
            {
                case VolumeMode.AbsVolume:
                    return intervalInfoForInterval.GetVolume();
                case VolumeMode.BarVolume:
                    return intervalInfoForInterval.BarVolume;
                case VolumeMode.BaseBuyVolume:
                    return intervalInfoForInterval.BuyVolume;
                case VolumeMode.BaseSellVolume:
                    return intervalInfoForInterval.SellVolume;
                case VolumeMode.QTRoundTurnVolume:
                    return intervalInfoForInterval.GetQTRoundTurnVolume();
                case VolumeMode.QTTurnVolume:
                    return intervalInfoForInterval.GetQTTurnVolume();
                case VolumeMode.QTVolume:
                    return intervalInfoForInterval.GetQTVolume();
                case VolumeMode.UpVolume:
                    return intervalInfoForInterval.AbovePriceVolume(settings.ReferencePrice);
                case VolumeMode.DownVolume:
                    return intervalInfoForInterval.BelowPriceVolume(settings.ReferencePrice);
                case VolumeMode.InsideVolume:
                    return intervalInfoForInterval.InPriceVolume(settings.ReferencePrice);
                case VolumeMode.BuySellVolume:
                    return intervalInfoForInterval.BuyVolume + intervalInfoForInterval.SellVolume;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Builds a letter profile for one bar. It advances subProfileIndex to the first sub-bar of
        /// loadedItem opening at or after the bar's open. Every sub-bar up to the bar's close then
        /// adds its letter to each price cell from its low to its high. Open, close, point of
        /// control, value area, single prints and shading are then derived from those rows.
        /// </summary>
        private BarData.ProfileData BuildProfile(BarData cs, int index, ref int subProfileIndex, AggregationOptions ins, IChartSettings settings)
        {
            if (loadedItem == null || currentItem == null)
                return null;

            if (ins == null)
                return null;

            if (loadedItem.Count == 0)
                return null;

            // Per-bar level info is fetched only for shading modes that read it.
            IntervalInfo intervalInfoForBar = NeedsBarInfo(settings) ? GetVolumeInfo(index) : null;

            int indexInData = GetIndex(index);
            long intervalOpenTime = currentItem.GetOpenTime(indexInData);
            long intervalCloseTime = currentItem.GetCloseTime(indexInData);

            // A point size below the profile minimum is rounded up to a whole multiple of itself.
            // A point size of 0.25 with a minimum of 0.6 gives ceil(2.4) = 3, so 0.75.
            double pointSize = ins.PointSize;
            if (settings != null && ins.PointSize < settings.ProfileMinStep)
            {
                pointSize =
                    (double)
                    ((decimal) Math.Ceiling(settings.ProfileMinStep/pointSize)*
                     (decimal) pointSize);
            }

            // Cells are advanced in decimal and converted back, so each key is a decimal sum
            // rather than an accumulated double sum.
            decimal pointSize1 = (decimal) pointSize;
            int costInPoints = 0; //Count of prices

            // Skip subprofiles until we get into our cs time
            long gSO = loadedItem.GetOpenTime(subProfileIndex);
            // An open time of -1 means the sub-profile series has no bar there, so the bar gets no
            // profile.
            while (gSO < intervalOpenTime)
            {
                if (gSO == -1)
                {
                    return null;
                }

                gSO = loadedItem.GetOpenTime(++subProfileIndex);
            }

            double low = Utils.ValueOrDefault(cs.Low, 0);
            low = IntervalInfo.RoundPrice(low, pointSize, IntervalInfo.RoundMode.Floor, null);
            double high = Utils.ValueOrDefault(cs.High, 0);
            high = IntervalInfo.RoundPrice(high, pointSize, IntervalInfo.RoundMode.Floor, null);

            Dictionary<double, List<int>> directions = null;
            var profilePercentMode = settings.ProfileShading;
            var calculateDirections = settings.CalculateDirections;
            if (calculateDirections)
                directions = new Dictionary<double, List<int>>();

            var profile = new Dictionary<double, StringBuilder>();

            int barIndex = 0;

            // For a negative source period over a tick sub-series, sub-bars opening exactly at the
            // close are included, and at most -Period of them are used: a period of -100 allows
            // 100.
            bool b9 = currentItem.Period < 0 && loadedItem.Period == 0;

            while (b9 ? gSO <= intervalCloseTime && barIndex < -currentItem.Period : gSO < intervalCloseTime)
            {
                double currentSubProfileHigh = IntervalInfo.RoundPrice(loadedItem[subProfileIndex, PriceType.ptHigh], pointSize,
                    IntervalInfo.RoundMode.Floor, null);
                // A zero high ends the profile at that sub-bar.
                if (currentSubProfileHigh == 0)
                {
                    break;
                }

                // Letters follow sub-bar order within this bar and start again from 'A' for each
                // bar.
                char currentRowIndex = GetProfileLetter(barIndex);

                double currentSubProfileLow = IntervalInfo.RoundPrice(loadedItem[subProfileIndex, PriceType.ptLow], pointSize,
                    IntervalInfo.RoundMode.Floor, null);

                double currentSubProfileOpen = calculateDirections
                    ? IntervalInfo.RoundPrice(loadedItem[subProfileIndex, PriceType.ptOpen], pointSize, IntervalInfo.RoundMode.Floor, null)
                    : 0;
                double currentSubProfileCloase = calculateDirections
                    ? IntervalInfo.RoundPrice(loadedItem[subProfileIndex, PriceType.ptClose], pointSize,
                        IntervalInfo.RoundMode.Floor, null)
                    : 0;

                IntervalInfo intervalInfoForSubProfile = calculateDirections
                    ? GetVolumeInfoAt(loadedItem, subProfileIndex)
                    : null;

                for (double priceCell = currentSubProfileLow;
                    priceCell <= currentSubProfileHigh;
                    priceCell = (double) ((decimal) priceCell + pointSize1))
                {
                    StringBuilder p;
                    List<int> direction = null;
                    if (!profile.TryGetValue(priceCell, out p))
                        profile[priceCell] = p = new StringBuilder(1);

                    if (calculateDirections && !directions.TryGetValue(priceCell, out direction))
                        directions[priceCell] = direction = new List<int>();

                    p.Append(currentRowIndex);
                    costInPoints++;

                    // Each letter gets a shading value. Delta and volume are divided by LotSize *
                    // LotStep and truncated, and direction is the sign of close minus open. These
                    // values are rescaled after the loop.
                    if (calculateDirections)
                    {
                        int k = 0;
                        switch (profilePercentMode)
                        {
                            case IChartSettings.ProfileShadingMode.SubProfileDelta:
                                k = intervalInfoForSubProfile != null
                                    ? (int)
                                      ((decimal) intervalInfoForSubProfile.GetVolume()/
                                       ((decimal) ins.LotSize*ins.LotStep))
                                    : 0;
                                break;
                            case IChartSettings.ProfileShadingMode.SubProfileDirection:
                                k = Math.Sign(currentSubProfileCloase - currentSubProfileOpen);
                                break;
                            case IChartSettings.ProfileShadingMode.SubProfileVolume:
                                k = intervalInfoForSubProfile != null
                                    ? (int)
                                      ((decimal) intervalInfoForSubProfile.BarVolume/
                                       ((decimal) ins.LotSize*ins.LotStep))
                                    : 0;
                                break;
                        }

                        direction.Add(k);
                    }
                }

                barIndex++;
                gSO = loadedItem.GetOpenTime(++subProfileIndex);
            }

            // No cells means no profile at all.
            if (profile.Count == 0) return null;

            var type = new BarData.ProfileData();
            type.Shading = directions;

            // The loop advanced subProfileIndex once per sub-bar, so subtracting barIndex reaches
            // the first sub-bar of this bar; the one before subProfileIndex is the last.
            double firstPriceValue = IntervalInfo.RoundPrice(loadedItem[subProfileIndex - barIndex, PriceType.ptOpen], pointSize,
                IntervalInfo.RoundMode.Floor, null);
            double lastPriceValue = IntervalInfo.RoundPrice(loadedItem[subProfileIndex - 1, PriceType.ptClose], pointSize,
                IntervalInfo.RoundMode.Floor, null);
            MarkOpenClose(firstPriceValue, lastPriceValue, profile);

            double maxVolumePriceKey = 0;

            // The point of control is the row with the most letters; ties go to the row nearest
            // the bar's middle price.
            if (settings.PocDisplay != IChartSettings.PocDisplayMode.Off || settings.PocRange != POCRangeDisplay.Off)
            {
                maxVolumePriceKey = FindPocPrice(IntervalInfo.RoundPrice(((cs.High + cs.Low)/2), pointSize, IntervalInfo.RoundMode.Floor, null),
                    profile);
                type.PocPrice = maxVolumePriceKey;
            }

            // The value area grows outward from the point of control two cells at a time, toward
            // the side with more letters. It stops before the count would exceed PocRangePercent
            // of all letters: with 200 letters and 70 percent, the limit is 140.
            if (settings.PocRange != POCRangeDisplay.Off)
            {
                double ceilingPriceValue = maxVolumePriceKey;
                double floorPriceValue = maxVolumePriceKey;

                double profileMaxCount = costInPoints*settings.PocRangePercent/100d;

                int count = profile[maxVolumePriceKey].Length;
                while (true)
                {
                    double b11 = (double) ((decimal) ceilingPriceValue + pointSize1);
                    double b12 = (double) ((decimal) ceilingPriceValue + 2*pointSize1);
                    double b21 = (double) ((decimal) floorPriceValue - pointSize1);
                    double b22 = (double) ((decimal) floorPriceValue - 2*pointSize1);

                    int left = 0;
                    StringBuilder sb;
                    // When only the first of the two cells exists, the boundary moves by that one
                    // cell.
                    if (profile.TryGetValue(b11, out sb))
                    {
                        left += sb.Length;
                        if (profile.TryGetValue(b12, out sb))
                            left += sb.Length;
                        else
                            b12 = b11;
                    }

                    int right = 0;
                    if (profile.TryGetValue(b21, out sb))
                    {
                        right += sb.Length;
                        if (profile.TryGetValue(b22, out sb))
                            right += sb.Length;
                        else
                            b22 = b21;
                    }

                    if (left == 0 && right == 0)
                        break;

                    bool goLeft = true;
                    if (left < right)
                        goLeft = false;
                    else if (left == right)
                    {
                        // On a tie, cells further out are compared at distance 3, then 4 and so on
                        // until one side is larger or both are empty. Both empty keeps the upward
                        // direction.
                        for (int m = 3;; m++)
                        {
                            double b1 = (double) ((decimal) ceilingPriceValue + m*pointSize1);
                            double b2 = (double) ((decimal) floorPriceValue - m*pointSize1);

                            int maxValue1 = 0;
                            if (profile.TryGetValue(b1, out sb))
                                maxValue1 = sb.Length;

                            int maxValue2 = 0;
                            if (profile.TryGetValue(b2, out sb))
                                maxValue2 = sb.Length;

                            if (maxValue1 > maxValue2)
                            {
                                goLeft = true;
                                break;
                            }

                            if (maxValue1 < maxValue2)
                            {
                                goLeft = false;
                                break;
                            }

                            if (maxValue1 == 0 && maxValue2 == 0)
                                break;
                        }
                    }

                    if (goLeft)
                    {
                        // Growth stops as soon as the chosen side would overflow, even if the
                        // other side would still fit.
                        if (count + left > profileMaxCount)
                            break;
                        count += left;
                        ceilingPriceValue = b12;
                    }
                    else
                    {
                        if (count + right > profileMaxCount)
                            break;
                        count += right;
                        floorPriceValue = b22;
                    }
                }

                type.ValueAreaHigh = ceilingPriceValue;
                type.ValueAreaLow = floorPriceValue;
            }

            // A single print is a cell with exactly one letter directly after a cell with more
            // than one. The walk follows the bar's direction, upward when it closed above its
            // open, and a missing cell resets the predecessor count.
            if (settings.FindSinglePrints)
            {
                var singleVolumePriceValues = new List<double>();
                int Prev = 0;
                int MaxPrev = 0;

                if (cs.Open < cs.Close)
                {
                    for (double priceCell = low; priceCell <= high; priceCell = (double) ((decimal) priceCell + pointSize1))
                    {
                        StringBuilder sb;
                        if (!profile.TryGetValue(priceCell, out sb))
                        {
                            Prev = 0;
                            continue;
                        }

                        int count = sb.Length;
                        if (count == 1 && Prev > 1)
                        {
                            singleVolumePriceValues.Add(priceCell);
                            MaxPrev = 1;
                        }
                        else if (count > MaxPrev)
                            MaxPrev = count;
                        Prev = count;
                    }
                }
                else
                {
                    for (double priceCell = high; priceCell >= low; priceCell = (double) ((decimal) priceCell - pointSize1))
                    {
                        StringBuilder sb;
                        if (!profile.TryGetValue(priceCell, out sb))
                        {
                            Prev = 0;
                            continue;
                        }

                        int count = sb.Length;
                        if (count == 1 && Prev > 1)
                        {
                            singleVolumePriceValues.Add(priceCell);
                            MaxPrev = 1;
                        }
                        else if (count > MaxPrev)
                            MaxPrev = count;
                        Prev = count;
                    }
                }

                // MaxPrev restarts at 1 after each single print, so below 2 at the end means no
                // cell with two or more letters followed the last one, and that one is dropped.
                if (MaxPrev < 2 && singleVolumePriceValues.Count > 0)
                    singleVolumePriceValues.RemoveAt(singleVolumePriceValues.Count - 1);

                type.SinglePrints = singleVolumePriceValues;
            }

            if (settings.PocDisplay != IChartSettings.PocDisplayMode.Off)
            {
                if (settings.PocDisplay == IChartSettings.PocDisplayMode.DrawMarker)
                {
                    // The marker adds a character to the row, so the shading list gets its last
                    // value repeated to stay the same length as the row.
                    profile[maxVolumePriceKey].Append('>');
                    if (calculateDirections)
                    {
                        List<int> cMaxList = directions[maxVolumePriceKey];
                        if (cMaxList.Count > 0) cMaxList.Add(cMaxList[cMaxList.Count - 1]);
                    }
                }
            }

            Dictionary<double, IntervalInfo> level = null;
            if (intervalInfoForBar != null && intervalInfoForBar.PriceLevels != null)
                level = IntervalInfo.GetLevels(intervalInfoForBar, pointSize, IntervalInfo.RoundMode.Floor, null);

            // This replaces the per-letter shading set earlier for the bar-level modes, while the
            // sub-profile modes rescale it in place.
            switch (profilePercentMode)
            {
                case IChartSettings.ProfileShadingMode.VolumeSign:
                    type.Shading = intervalInfoForBar != null ? Math.Sign(intervalInfoForBar.GetVolume()) : 0;
                    break;
                case IChartSettings.ProfileShadingMode.BarDirection:
                    type.Shading = Math.Sign(cs.Close - cs.Open);
                    break;
                case IChartSettings.ProfileShadingMode.LevelDelta:
                {
                    // Each cell gets the sign of its level volume. Cells without a level take the
                    // last known sign, and cells below the first level take that first sign.
                    if (intervalInfoForBar != null && intervalInfoForBar.PriceLevels != null)
                    {
                        var levelsQTValues = new Dictionary<double, int>();
                        int? pQTVolume = null;
                        double volumeFpos = 0;
                        int? qTVolume = null;
                        for (double pos = low; pos <= high; pos = (double) ((decimal) pos + pointSize1))
                        {
                            IntervalInfo level0;
                            if (level != null && level.TryGetValue(pos, out level0) && level0 != null)
                            {
                                qTVolume = Math.Sign(level0.GetVolume());
                                levelsQTValues[pos] = qTVolume.Value;
                                if (pQTVolume == null)
                                {
                                    pQTVolume = qTVolume;
                                    volumeFpos = pos;
                                }
                            }
                            else if (qTVolume != null)
                                levelsQTValues[pos] = qTVolume.Value;
                        }

                        if (pQTVolume != null)
                        {
                            for (double pos = low; pos < volumeFpos; pos = (double) ((decimal) pos + pointSize1))
                                levelsQTValues[pos] = (int) pQTVolume;
                        }

                        type.Shading = levelsQTValues;
                    }

                    break;
                }
                case IChartSettings.ProfileShadingMode.LevelIntensity:
                {
                    if (intervalInfoForBar != null && intervalInfoForBar.PriceLevels != null)
                    {
                        // Enumerable.Max throws on an empty sequence. If no level price is a
                        // profile row, the exception reaches the catch in BuildBars and the run
                        // ends there.
                        double maxQTValue = Enumerable.Max(level.Where(x => profile.ContainsKey(x.Key)),
                            x => x.Value.BarVolume);
                        var levelsQTValues = new Dictionary<double, int>();
                        int? pQTVolume = null;
                        double volumeFpos = 0;
                        int? qTVolume = null;
                        for (double pos = low; pos <= high; pos = (double) ((decimal) pos + pointSize1))
                        {
                            IntervalInfo level0;
                            if (level != null && level.TryGetValue(pos, out level0) && level0 != null)
                            {
                                // Scales into 100 to 255: a maximum of 1000 and a level of 250
                                // give 155 * 250 / 1000 = 38, plus 100, so 138. A zero maximum
                                // gives 255.
                                qTVolume = maxQTValue != 0 ? (int) (155*level0.BarVolume/maxQTValue) + 100 : 255;
                                levelsQTValues[pos] = qTVolume.Value;
                                if (pQTVolume == null)
                                {
                                    pQTVolume = qTVolume;
                                    volumeFpos = pos;
                                }
                            }
                            else if (qTVolume != null)
                                levelsQTValues[pos] = qTVolume.Value;
                        }

                        if (pQTVolume != null)
                        {
                            for (double pos = low; pos < volumeFpos; pos = (double) ((decimal) pos + pointSize1))
                                levelsQTValues[pos] = (int) pQTVolume;
                        }

                        type.Shading = levelsQTValues;
                    }

                    break;
                }
                case IChartSettings.ProfileShadingMode.SubProfileVolume:
                {
                    // Integer rescale into 100 to 255 against the largest value: with a maximum of
                    // 40, a value of 10 gives 155 * 10 / 40 = 38, plus 100, so 138.
                    int MaxPercentPrice = Enumerable.Max(directions, x => Enumerable.Max(x.Value));
                    foreach (var s1 in directions.Values)
                    {
                        for (int j = 0; j < s1.Count; j++)
                        {
                            s1[j] = MaxPercentPrice != 0
                                ? 155*s1[j]/
                                  MaxPercentPrice + 100
                                : 255;
                        }
                    }

                    break;
                }
                case IChartSettings.ProfileShadingMode.SubProfileDelta:
                {
                    // Signed rescale against the largest magnitude: with a maximum of 40, -10
                    // gives -38 - 100 = -138, and 0 stays 0.
                    int MaxPercentPrice = Math.Abs(Enumerable.Max(directions, x => Enumerable.Max(x.Value, y => Math.Abs(y))));
                    foreach (var s1 in directions.Values)
                    {
                        for (int j = 0; j < s1.Count; j++)
                        {
                            s1[j] = MaxPercentPrice != 0
                                ? 155*s1[j]/
                                  MaxPercentPrice + Math.Sign(s1[j])*100
                                : 255;
                        }
                    }

                    break;
                }
            }

            // The row builders become plain strings keyed by price.
            type.Rows = new Dictionary<double, string>(profile.Count);
            foreach (var l in profile)
            {
                type.Rows[l.Key] = l.Value.ToString();
            }

            return type;
        }

        /// <summary>
        /// Finds where sub-profile scanning starts for a position: the time of that position is
        /// searched in loadedItem, and a negative result falls back to 0.
        /// </summary>
        private int FindSubProfileIndex(int index)
        {
            if (currentItem == null)
                return 0;
            if (loadedItem == null)
                return 0;

            var tindinatTime = (long) GetValue(index, 0);
            var sessionIndex = loadedItem.Search(tindinatTime);
            return sessionIndex < 0 ? 0 : sessionIndex;
        }

        /// <summary>
        /// The letters cycle every 52 sub-bars: 0 gives 'A', 25 'Z', 26 'a', 51 'z' and 52 'A'
        /// again.
        /// </summary>
        public static char GetProfileLetter(int index)
        {
            index = index%52;
            if (index < 26)
                return (char) (65 + index);
            return (char) (97 + index - 26);
        }

        /// <summary>
        /// The first letter of the open row becomes '@' and the last letter of the close row
        /// becomes '#'; one row can get both. Every row has at least one letter, so both edits have
        /// a character to replace.
        /// </summary>
        private static void MarkOpenClose(double openPrice, double closePrice,
            Dictionary<double, StringBuilder> profile)
        {
            StringBuilder l;
            if (profile.TryGetValue(openPrice, out l))
            {
                l.Remove(0, 1).Insert(0, '@');
            }

            if (profile.TryGetValue(closePrice, out l))
            {
                l.Remove(l.Length - 1, 1).Append('#');
            }
        }

        /// <summary>
        /// An empty profile returns 0. Only a strictly closer distance replaces an earlier tie.
        /// </summary>
        private static double FindPocPrice(double middlePrice, Dictionary<double, StringBuilder> profile)
        {
            int currentMax = 0;
            double currentMaxPrice = 0;

            foreach (var rowKey in profile)
            {
                double price = rowKey.Key;
                int count = rowKey.Value.Length;
                if (count > currentMax)
                {
                    currentMax = count;
                    currentMaxPrice = price;
                }
                else if (count == currentMax)
                {
                    // Choose point in profile with less distance from middle pint.
                    if (Math.Abs(price - middlePrice) < Math.Abs(currentMaxPrice - middlePrice))
                        currentMaxPrice = price;
                }
            }

            return currentMaxPrice;
        }

        /// <summary>
        /// Creates the sub-profile series for the source symbol at the selection's native interval,
        /// or at 10093 when there is no marker. The previous series is unregistered first, and the
        /// new one is registered only when sub-profile shading needs volume. Any previous worker is
        /// aborted, and a new one starts only when reload is true.
        /// </summary>
        private void LoadSubProfiles(DepthSeries cashItem, bool reload = true)
        {
            if (cashItem == null)
                return;

            int sessionPrecision = 10093;

            if (cashItem != null && cashItem.Selection != null)
            {
                var interval = cashItem.Selection.NativeIntervalMarker as IntervalMarker;
                if (interval != null)
                {
                    sessionPrecision = ChartSelection.GetIntervalLengthInMinutes(interval.IntervalType, interval.IntervalLength);
                }
            }

            var oldcashdata = cashItem.Selection.WithInterval(sessionPrecision);
            if (loadedItem != null)
            {
                var oldInf = GetDataProvider();
                if (oldInf != null)
                {
                    oldInf.UnregisterProvider(this, loadedItem);
                }
            }
            loadedItem = cashItem.Owner.CreateBarSeries(cashItem.GetSymbol(), oldcashdata);
            if (!disposed && NeedsSubProfileVolume(settings))
            {
                var inf = GetDataProvider();
                if (inf != null)
                {
                    inf.RegisterModel(this, loadedItem);
                }
            }

            try
            {
                if (volumeWorker != null)
                {
                    volumeWorker.Abort();
                }
            }
            catch
            {
            }

            if (reload)
            {
                volumeWorker = ThreadRunner.Start(SubProfilesWorker);
            }
        }

        /// <summary>
        /// Reloads the sub-profile series from the source's first open time and, if shading needs
        /// it, requests volume up to now. volumeWorker is cleared in finally, so it is cleared on
        /// every exit, including early returns.
        /// </summary>
        private void SubProfilesWorker(object data)
        {
            try
            {
                if (loadedItem == null)
                    return;
                long root = currentItem.GetOpenTime(0);
                // A negative first open time ends the worker without loading anything.
                if (root < 0)
                    return;

                // When both fields refer to the same series, the source is not reloaded from here.
                if (currentItem != loadedItem)
                {
                    loadedItem.ReloadMe(root);
                }

                if (!disposed && NeedsSubProfileVolume(settings))
                {
                    var inf = GetDataProvider();
                    inf?.RequestManualDataArrayAsync(loadedItem, root, Utils.GetCurrentTime().Ticks, null, false);
                }
            }
            finally
            {
                volumeWorker = null;
            }
        }

        /// <summary>
        /// These three shading modes read the bar's own level info; the other modes do not.
        /// </summary>
        private static bool NeedsBarInfo(IChartSettings settings)
        {
            IChartSettings.ProfileShadingMode profilePercentMode = settings.ProfileShading;
            return profilePercentMode == IChartSettings.ProfileShadingMode.LevelDelta ||
                   profilePercentMode == IChartSettings.ProfileShadingMode.VolumeSign ||
                   profilePercentMode == IChartSettings.ProfileShadingMode.LevelIntensity;
        }

        /// <summary>
        /// Only the two sub-profile shading modes need volume loaded for the sub-profile series.
        /// </summary>
        private static bool NeedsSubProfileVolume(IChartSettings settings)
        {
            IChartSettings.ProfileShadingMode profilePercentMode = settings.ProfileShading;
            return profilePercentMode == IChartSettings.ProfileShadingMode.SubProfileDelta ||
                   profilePercentMode == IChartSettings.ProfileShadingMode.SubProfileVolume;
        }

        void ILevel2Listener.newQuote(QuoteMessage message)
        {
        }

        /// <summary>
        /// For example, 3 reserved bars of 60 s give 180 s.
        /// </summary>
        public long ReservedTicks => reservedBars*ticksPerBar;

        /// <summary>
        /// With reserved bars, segments[0] is the reserved entry, whose start was moved back, so
        /// the first real bar's time is the start of the next segment. Reserved slot k then opens
        /// at FirstBarTime + (k - reservedBars) * ticksPerBar.
        /// </summary>
        public long FirstBarTime
        {
            get { return reservedBars > 0 && segments[0] is ReservedIndexEntry && segments.Count > 1 ? segments[1].StartTime : firstTime; }
        }

        /// <summary>
        /// Changing the reserved count rebuilds every map, since reserved slots shift all later
        /// positions.
        /// </summary>
        public void ReserveBars(int count, bool clearPrev = true)
        {
            reservedBars = count;
            RecalcIndices();
        }

        #endregion
    }
}
