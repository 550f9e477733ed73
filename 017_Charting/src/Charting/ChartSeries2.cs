/*
 * Maps a bar store (CashItem) onto a chart series and builds what the chart draws from it. It
 * lists the display bars over the store's intervals between dateFrom and dateTo, converts between
 * fractional bar index and time in ticks, and builds BarInfo records with prices, volumes, period
 * separators, volume clusters and letter profiles. Assigning CashItem subscribes to the store's
 * events, derives tick sizes and flags, and runs RecalcIndices. That fills barsIndices,
 * intervalsIndices and Profiles, which GetIndex, GetTimeExact, GetBarBounds, FindIndexAt,
 * TimeToIndex, IndexToTime and BuildBarInfos then read. Volume history and profile intervals load
 * on pool threads held in VolumeData_thread and ReloadIntervalInfoThread; StopWorkers aborts both.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using CashItem = Charting3.ChartHost;
using ConversionOptions = global::Charting.RenderSettings;
using BarItem = Charting3.BaseInterval;
using ChartSelection = Charting3.TimeFrameInfo;
using DepthLevelListChangedHandler = Charting3.HistoryBackupedModified;
using ProfileSettings = Charting3.ClusterAnalysis;
using BidAskSelectModeInProfile = Charting.RelativeCalcType;
using CustomTimeFrame = Charting3.ProfileAnalysis;

namespace Charting
{
    public partial class ChartSeries2 : ChartSeries, IQuoteListener
    {
        /// <summary>
        /// Swapping the store moves the three event subscriptions from the old store to the new
        /// one, so the series listens to at most one store. With a non-null store it then derives
        /// the tick sizes and flags that the index maps depend on and rebuilds the maps. Assigning
        /// null, as Dispose does, only unsubscribes and resets maxSupportedIntervalsPerBar to 1.0,
        /// leaving the old maps in place.
        /// </summary>
        public CashItem CashItem
        {
            get
            {
                return this.CashItem_self;
            }
            set
            {
                if (this.CashItem_self != null)
                {
                    this.CashItem_self.backupedModified -= new DepthLevelListChangedHandler(this.CashItemOnNewItemCreated);
                    this.CashItem_self.HistoryLoaded -= new EventHandler(this.CashItemOnNewDataLoaded);
                    this.CashItem_self.QuoteReceived -= new Action<CashItem, QuoteMessage>(this.CashItemOnNewQuoteInLastInterval);
                }
                this.CashItem_self = value;
                if (this.CashItem_self != null)
                {
                    this.CashItem_self.backupedModified += new DepthLevelListChangedHandler(this.CashItemOnNewItemCreated);
                    this.CashItem_self.HistoryLoaded += new EventHandler(this.CashItemOnNewDataLoaded);
                    this.CashItem_self.QuoteReceived += new Action<CashItem, QuoteMessage>(this.CashItemOnNewQuoteInLastInterval);
                }
                if (this.CashItem_self != null)
                {
                    // IntervalSizeInTicks is the per-interval width that GetIndexForValue divides
                    // elapsed time by. BarSizeInTicks is the step used for prefix bars and for
                    // extrapolating times before the first or after the last bar.
                    this.IntervalSizeInTicks = BarItem.GetIntervalInTicks(this.CashItem_self.Period);
                    this.BarSizeInTicks = GetBarSizeInTicks(this.CashItem_self);
                    // When this flag is set, TimeToIndex and IndexToTime use each bar's own open
                    // and close times from the store rather than a fixed step. It is set when the
                    // period gives no fixed interval size, when the data type is not Default, or
                    // when the period is a multiple of 2011. A period of 0 always qualifies, since
                    // 0 is a multiple of 2011.
                    this.useBarsIntervalFromServer = this.IntervalSizeInTicks == 0L || this.CashItem_self.ChartDataType != ChartDataType.Default || this.CashItem_self.Period % 2011 == 0;
                    // Set only when fixed sizes are in use, the period is at least 1440 and it is
                    // not a multiple of 10093. In the index rebuilds it makes an interval that
                    // overlaps its predecessor start a new ChartBar run, and it makes zero-bar
                    // gaps leave a gap marker.
                    this.isMonthBasedInterval = !this.useBarsIntervalFromServer && this.CashItem_self.Period >= 1440 && this.CashItem_self.Period % 10093 != 0;
                    // The maps are rebuilt here because the sizes and flags above change how
                    // RecalcIndices splits runs and treats gaps.
                    this.RecalcIndices();
                }
                if (this.CashItem_self == null || this.CashItem_self.Period == 0)
                {
                    this.maxSupportedIntervalsPerBar = 1.0;
                    return;
                }
                // Period × 60 × Utils.ticksPerSecond. FindIndexAt divides by this only in its last
                // fallback, when a time falls before the first bars.
                this.maxSupportedIntervalsPerBar = value.Period * 60 * Utils.ticksPerSecond;
            }
        }
        /// <summary>
        /// Counts display bars, not store intervals: prefix slots and filled gap bars are included,
        /// so it can differ from the store's own count.
        /// </summary>
        public override int Count
        {
            get
            {
                return this.barsIndices.Count;
            }
        }
        /// <summary>
        /// The lists and sizes get defaults, and Settings and the date range are stored, before
        /// CashItem is assigned. The setter runs RecalcIndices, which reads all of them.
        /// </summary>
        public ChartSeries2(CashItem newCashItem, DateTime from, DateTime to, CashItemSettings settings, RangeKind customRange, bool loadVolumeData = true, object token = null, bool forceReload = false)
        {
            this.maxSupportedIntervalsPerBar = 1.0;
            this.barsIndices = new List<int>();
            this.intervalsIndices = new List<long>();
            this.IntervalSizeInTicks = 1L;
            this.BarSizeInTicks = 1L;
            this.Profiles = new List<ChartBar>();
            this.ProfileData = new BarInfoList();
            Settings = settings;
            dateFrom = @from;
            dateTo = to;
            dateCustomRange = customRange;
            this.CashItem = newCashItem;
            // The token arrives untyped and is kept only when it is a boxed CancellationToken;
            // ReloadVolumeData later passes it to the volume loader.
            if (token != null && token is CancellationToken)
            {
                this._tradingCancellationToken = (CancellationToken)token;
            }
            // loadVolumeData is passed as ReloadIfNeeded's reload flag. For a volume-profile time
            // frame it decides whether the profile interval reload thread starts; the profile
            // store itself is fetched either way.
            ReloadIfNeeded(loadVolumeData);
            // forecastChartDrawer is non-null only when this instance is an ExtraDataSeries;
            // BuildBarInfos then checks its ForecastBars for empty bars.
            if (this is ExtraDataSeries)
            {
                this.forecastChartDrawer = this as ExtraDataSeries;
            }
        }
        /// <summary>
        /// Aborts the volume-load and profile-reload pool threads if they are running and clears
        /// both fields so IsVolumeLoading reports false.
        /// </summary>
        public void StopWorkers()
        {
            if (this.VolumeData_thread != null)
            {
                this.VolumeData_thread.Abort();
                this.VolumeData_thread = null;
            }
            if (this.ReloadIntervalInfoThread != null)
            {
                this.ReloadIntervalInfoThread.Abort();
                this.ReloadIntervalInfoThread = null;
            }
        }
        /// <summary>
        /// Profile sub-intervals only exist for the VolumeProfile time frame kind; for every other
        /// kind, and when no store or time frame is set, nothing is loaded.
        /// </summary>
        public void ReloadIfNeeded(bool reload = true)
        {
            if (CashItem_self != null && CashItem_self.TimeFrame != null && CashItem_self.TimeFrame.GetKind() == SelectionKind.VolumeProfile)
            {
                UpdateProfileInfo(CashItem_self, reload);
            }
        }
        /// <summary>
        /// Rebuilds barsIndices, intervalsIndices, Profiles, BarsMinTime and BarsTime from scratch
        /// into local lists and assigns the fields only at the end, so an exception part way
        /// through leaves the previous maps. Each barsIndices entry is one of three things: the
        /// store index of a real interval, -123456789 for a prefix slot, or the negated position in
        /// intervalsIndices of a filled gap bar. Profiles holds one ChartBar per run of contiguous
        /// intervals, built from the run's first bar number and start tick, plus gap markers.
        /// </summary>
        public virtual void RecalcIndices()
        {
            try
            {
                // Forecast stores are mapped by the UTC variant, which needs no session or
                // gap-filling logic.
                if (this.CashItem_self is ForecastCashItem)
                {
                    this.RecalcIndicesUtc();
                    return;
                }
                List<int> list = new List<int>();
                List<long> list2 = new List<long>();
                // Position 0 of intervalsIndices is a placeholder, so the first filler bar gets
                // position 1 and is coded as -1. Without it that bar would be coded as -0, which
                // equals 0 and collides with store index 0.
                list2.Add(0L);
                List<ChartBar> list3 = new List<ChartBar>();
                // num collects the start tick of the first taken interval and num2 the end tick of
                // the last; they become BarsMinTime and BarsTime.
                long num = 0L;
                long num2 = 0L;
                // A gap that needs fewer bars than this count is filled with synthetic bars; a
                // longer gap becomes a single gap marker. A count of 0, as for a non-positive
                // period, sends every gap to the marker branch.
                int intervalsPerBarCount = GetIntervalsPerBarCount(this.CashItem_self);
                long num3 = dateFrom.Ticks;
                long num4 = dateTo.Ticks;
                // The range is passed by reference so the call can adjust its bounds before the
                // intervals are filtered.
                Utils.CorrectChartDataPeriod(ref num3, ref num4, this.CashItem_self.InstrumentDescription, this.CashItem_self, null, false, this.dateCustomRange == RangeKind.Custom);
                BarItem chartInterval = this.CashItem_self.GetInterval(0);
                // The width of the store's first interval is the step between filler bars. With no
                // interval it is 0, and every filler bar then starts at the previous interval's
                // end.
                long num5 = (chartInterval != null) ? (chartInterval.RightTicks - chartInterval.LeftTicks) : 0L;
                ChartBar profileRange = null;
                int num6 = 0;
                Account account = CashItem_self.GetAccount();
                IInstrument instrument = CashItem_self.GetInstrument();
                bool isCFD = instrument != null && instrument.IsCfd;
                PrefixBar prefixBar = null;
                // With prefix bars, a PrefixBar becomes the first ChartBar and that many
                // -123456789 slots precede the real bars. num6, the running display bar number,
                // starts after them.
                if (sessInfoOffsetInBars > 0)
                {
                    list3.Add(prefixBar = new PrefixBar());
                    for (int k = 0; k < sessInfoOffsetInBars; k++)
                    {
                        list.Add(-123456789);
                    }
                    num6 += sessInfoOffsetInBars;
                }
                // This branch fills short gaps with synthetic bars; the else branch only marks
                // gaps.
                if (Settings.UseGapsInProfileMode)
                {
                    BarItem lastInterval = null;
                    List<BarItem> intervalsInfoList = CashItem_self.b;
                    for (int j = 0; j < intervalsInfoList.Count; j++)
                    {
                        BarItem cachedInt = intervalsInfoList[j];
                        // An interval is taken when it starts at or after the corrected range
                        // start and, for a Custom range only, before the corrected end. The end is
                        // inclusive when the time frame period is 0. For other range kinds the end
                        // is not checked at all.
                        if (cachedInt.LeftTicks >= num3)
                        {
                            if (!((CashItem_self.TimeFrame.Period == 0) ? (cachedInt.LeftTicks > num4) : (cachedInt.LeftTicks >= num4)) || this.dateCustomRange != RangeKind.Custom)
                            {
                                // The first taken interval's start is recorded only while num is
                                // still 0.
                                if (num == 0L)
                                {
                                    num = cachedInt.LeftTicks;
                                }
                                num2 = cachedInt.RightTicks;
                                // A gap exists when the previous taken interval ends strictly
                                // before this one starts; touching intervals continue the same
                                // run.
                                if (lastInterval != null && lastInterval.RightTicks < cachedInt.LeftTicks)
                                {
                                    int numNeededBarsInBetween = lastInterval.GetNumNeededBarsInBetween(cachedInt.LeftTime, 0, CashItem_self.Period, account, instrument, isCFD);
                                    bool flag2 = true;
                                    // Example: with Period 60, intervalsPerBarCount is 1440/60 =
                                    // 24, so a gap needing 3 bars is filled. Three start ticks are
                                    // added, at the previous end, one step later and two steps
                                    // later, coded -1, -2 and -3 if they are the first fillers. A
                                    // gap needing 24 or more bars gets one IsGap ChartBar numbered
                                    // at the next bar.
                                    if ((numNeededBarsInBetween < intervalsPerBarCount) || !flag2)
                                    {
                                        if (numNeededBarsInBetween > 0)
                                        {
                                            profileRange = new ChartBar(num6, cachedInt.LeftTicks);
                                            list3.Add(profileRange);
                                            for (int l = 0; l < numNeededBarsInBetween; l++)
                                            {
                                                long num7 = lastInterval.RightTicks + l * num5;
                                                list2.Add(num7);
                                                list.Add((list2.Count - 1) * -1);
                                                num6++;
                                            }
                                            // Clearing profileRange makes the real interval after
                                            // the fillers open a fresh ChartBar below, so its
                                            // index is not computed from the fillers' run.
                                            profileRange = null;
                                        }
                                        else if (isMonthBasedInterval)
                                        {
                                            // A zero-bar gap adds a marker only for month-based
                                            // intervals, numbered at the previous bar and placed
                                            // at that bar's end tick.
                                            profileRange = new ChartBar(num6 - 1, lastInterval.RightTicks);
                                            profileRange.IsGap = true;
                                            list3.Add(profileRange);
                                            profileRange = null;
                                        }
                                    }
                                    else
                                    {
                                        // GetIndexForValue returns the ToIndex of any IsGap
                                        // ChartBar it lands in, so times inside a long gap snap to
                                        // one bar position instead of being interpolated.
                                        profileRange = new ChartBar(num6, lastInterval.RightTicks);
                                        profileRange.IsGap = true;
                                        list3.Add(profileRange);
                                        profileRange = null;
                                    }
                                }
                                else if (isMonthBasedInterval && lastInterval != null && lastInterval.RightTicks > cachedInt.LeftTicks)
                                {
                                    // For month-based intervals, an interval that starts before
                                    // its predecessor ends begins a new run.
                                    profileRange = null;
                                }
                                else if (CashItem_self.TimeFrame.Period % 525960 == 0 || CashItem_self.TimeFrame.Period % 43200 == 0)
                                {
                                    // Periods that are multiples of 525960 or 43200 start a new
                                    // ChartBar at every interval, so each bar is located by its
                                    // own start tick.
                                    profileRange = null;
                                }
                                // A run continues while profileRange is non-null; only a run
                                // break, or the first interval, creates a ChartBar here.
                                if (profileRange == null)
                                {
                                    profileRange = new ChartBar(num6, cachedInt.LeftTicks);
                                    list3.Add(profileRange);
                                }
                                // Real bars store their position j in the store list; filler bars
                                // above store negative codes.
                                list.Add(j);
                                num6++;
                                lastInterval = cachedInt;
                            }
                        }
                    }
                }
                else
                {
                    // Without gap filling, every gap adds an IsGap ChartBar numbered at the
                    // previous bar, provided the interval size is not 0. intervalsIndices then
                    // holds only its placeholder.
                    BarItem lastInterval = null;
                    List<BarItem> allIntervalsInfoList = CashItem_self.b;
                    for (int i = 0; i < allIntervalsInfoList.Count; i++)
                    {
                        BarItem cachedInt = allIntervalsInfoList[i];
                        if (cachedInt.LeftTicks >= num3)
                        {
                            if (!((CashItem_self.TimeFrame.Period == 0) ? (cachedInt.LeftTicks > num4) : (cachedInt.LeftTicks >= num4)) || this.dateCustomRange != RangeKind.Custom)
                            {
                                if (num == 0L)
                                {
                                    num = cachedInt.LeftTicks;
                                }
                                num2 = cachedInt.RightTicks;
                                if (lastInterval != null && lastInterval.RightTicks < cachedInt.LeftTicks && this.IntervalSizeInTicks != 0L)
                                {
                                    profileRange = new ChartBar(num6 - 1, lastInterval.RightTicks);
                                    profileRange.IsGap = true;
                                    list3.Add(profileRange);
                                    profileRange = null;
                                }
                                else if (isMonthBasedInterval && lastInterval != null && lastInterval.RightTicks > cachedInt.LeftTicks)
                                {
                                    profileRange = null;
                                }
                                else if (CashItem_self.TimeFrame.Period % 525960 == 0 || CashItem_self.TimeFrame.Period % 43200 == 0)
                                {
                                    profileRange = null;
                                }
                                if (profileRange == null)
                                {
                                    profileRange = new ChartBar(num6, cachedInt.LeftTicks);
                                    list3.Add(profileRange);
                                }
                                list.Add(i);
                                num6++;
                                lastInterval = cachedInt;
                            }
                        }
                    }
                }
                // With prefix slots, the first ChartBar and BarsMinTime move back by PrefixTicks
                // from the first real interval. Example: 3 prefix bars of one minute each move
                // them back by 1,800,000,000 ticks. FirstBarTime still reports the real first bar
                // through Profiles[1].
                if (prefixBar != null)
                {
                    long num8 = num - PrefixTicks;
                    num = list3[0].FromInterval = num8;
                }
                // The maps are published only after a full pass.
                this.barsIndices = list;
                this.intervalsIndices = list2;
                this.BarsMinTime = num;
                this.BarsTime = num2;
                this.Profiles = list3;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Extends the current maps in place with only the store's last interval instead of
        /// rebuilding. CashItemOnNewItemCreated uses it when exactly one interval was appended to a
        /// store of more than 10000. It applies the same range filter and gap rules as
        /// RecalcIndices, comparing against the interval IntervalInfoQuery returns, and updates
        /// only BarsTime, not BarsMinTime.
        /// </summary>
        public virtual void RecalcIndicesSmart()
        {
            try
            {
                if (this.CashItem_self is ForecastCashItem)
                {
                    this.RecalcIndicesUtc();
                    return;
                }
                // These are the live field lists, so every Add below changes the published maps
                // directly.
                List<int> list = barsIndices;
                List<long> list2 = intervalsIndices;
                List<ChartBar> list3 = Profiles;
                long num = 0L;
                int intervalsPerBarCount = GetIntervalsPerBarCount(this.CashItem_self);
                long num2 = dateFrom.Ticks;
                long num3 = dateTo.Ticks;
                Utils.CorrectChartDataPeriod(ref num2, ref num3, this.CashItem_self.InstrumentDescription, this.CashItem_self, null, false, this.dateCustomRange == RangeKind.Custom);
                BarItem chartInterval = this.CashItem_self.GetInterval(0);
                long num4 = (chartInterval != null) ? (chartInterval.RightTicks - chartInterval.LeftTicks) : 0L;
                ChartBar profileRange = null;
                int num5 = 0;
                Account account = CashItem_self.GetAccount();
                IInstrument instrument = CashItem_self.GetInstrument();
                bool isCFD = instrument != null && instrument.IsCfd;
                // New ChartBars continue numbering one past the last existing ChartBar's ToIndex.
                if (Profiles.Count > 0)
                {
                    num5 = Profiles[Profiles.Count - 1].ToIndex + 1;
                }
                // The appended interval's store index is the store count minus one; that is the
                // value appended to barsIndices at the end of either branch.
                int count = this.CashItem_self.Count - 1;
                // An empty store makes this index throw, and the catch below then leaves the maps
                // unchanged.
                BarItem cachedInt = this.CashItem_self.b[this.CashItem_self.Count - 1];
                BarItem intervalInfo = IntervalInfoQuery();
                if (Settings.UseGapsInProfileMode)
                {
                    // The same filter as the full rebuild: && binds tighter than ||, so the end
                    // check only applies to Custom ranges. An appended interval outside the range
                    // changes nothing.
                    if (cachedInt.LeftTicks < num2 || ((CashItem_self.TimeFrame.Period == 0) ? (cachedInt.LeftTicks > num3) : (cachedInt.LeftTicks >= num3)) && this.dateCustomRange == RangeKind.Custom)
                    {
                        return;
                    }
                    // num becomes BarsTime, so extrapolation past the last bar starts at the
                    // appended interval's end.
                    num = cachedInt.RightTicks;
                    if (intervalInfo != null && intervalInfo.RightTicks < cachedInt.LeftTicks)
                    {
                        int numNeededBarsInBetween = intervalInfo.GetNumNeededBarsInBetween(cachedInt.LeftTime, 0, CashItem_self.Period, account, instrument, isCFD);
                        bool flag2 = true;
                        if ((numNeededBarsInBetween < intervalsPerBarCount) || !flag2)
                        {
                            if (numNeededBarsInBetween > 0)
                            {
                                profileRange = new ChartBar(num5, cachedInt.LeftTicks);
                                list3.Add(profileRange);
                                for (int i = 0; i < numNeededBarsInBetween; i++)
                                {
                                    long num6 = intervalInfo.RightTicks + i * num4;
                                    list2.Add(num6);
                                    list.Add((list2.Count - 1) * -1);
                                    num5++;
                                }
                                profileRange = null;
                            }
                            else if (this.isMonthBasedInterval)
                            {
                                profileRange = new ChartBar(num5 - 1, intervalInfo.RightTicks);
                                profileRange.IsGap = true;
                                list3.Add(profileRange);
                                profileRange = null;
                            }
                        }
                        else
                        {
                            profileRange = new ChartBar(num5, intervalInfo.RightTicks);
                            profileRange.IsGap = true;
                            list3.Add(profileRange);
                            profileRange = null;
                        }
                    }
                    else if (isMonthBasedInterval && intervalInfo != null && intervalInfo.RightTicks > cachedInt.LeftTicks)
                    {
                        profileRange = null;
                    }
                    else if (CashItem_self.TimeFrame.Period % 525960 == 0 || CashItem_self.TimeFrame.Period % 43200 == 0)
                    {
                        profileRange = null;
                    }
                    // A real bar is appended even if no ChartBar was added for it;
                    // GetIndexForValue then reaches it through the last run's ToIndex plus elapsed
                    // time.
                    list.Add(count);
                }
                else
                {
                    if (cachedInt.LeftTicks < num2 || ((CashItem_self.TimeFrame.Period == 0) ? (cachedInt.LeftTicks > num3) : (cachedInt.LeftTicks >= num3)) && this.dateCustomRange == RangeKind.Custom)
                    {
                        return;
                    }
                    num = cachedInt.RightTicks;
                    if (intervalInfo != null && intervalInfo.RightTicks < cachedInt.LeftTicks && IntervalSizeInTicks != 0L)
                    {
                        profileRange = new ChartBar(num5 - 1, intervalInfo.RightTicks);
                        profileRange.IsGap = true;
                        list3.Add(profileRange);
                        profileRange = null;
                    }
                    else if (isMonthBasedInterval && intervalInfo != null && intervalInfo.RightTicks > cachedInt.LeftTicks)
                    {
                        profileRange = null;
                    }
                    else if (CashItem_self.TimeFrame.Period % 525960 == 0 || CashItem_self.TimeFrame.Period % 43200 == 0)
                    {
                        profileRange = null;
                    }
                    list.Add(count);
                }
                // BarsMinTime is left untouched because appending at the end cannot change the
                // first bar.
                BarsTime = num;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Scans the store from the end and returns the last interval that passes the same range
        /// filter as RecalcIndices, but using the raw dateFrom and dateTo ticks rather than the
        /// corrected range. Returns null for an empty store or when nothing is in range.
        /// </summary>
        private BarItem IntervalInfoQuery()
        {
            List<BarItem> intervalList = this.CashItem_self.b;
            int count = intervalList.Count;
            if (count == 0)
            {
                return null;
            }
            long ticks = dateFrom.Ticks;
            long ticks2 = dateTo.Ticks;
            for (int i = count - 1; i >= 0; i--)
            {
                BarItem intervalInfo = intervalList[i];
                if (intervalInfo.LeftTicks >= ticks)
                {
                    if (!((CashItem_self.TimeFrame.Period == 0) ? (intervalInfo.LeftTicks > ticks2) : (intervalInfo.LeftTicks >= ticks2)) || this.dateCustomRange != RangeKind.Custom)
                    {
                        return intervalInfo;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Rebuilds the maps for forecast stores using UTC range bounds and the value at level 0 of
        /// each interval as its start tick. Each bar's end is its start plus IntervalSizeInTicks.
        /// Gaps get IsGap ChartBars but no filler bars, so intervalsIndices is left empty, without
        /// the placeholder.
        /// </summary>
        public void RecalcIndicesUtc()
        {
            try
            {
                List<int> list = new List<int>();
                List<ChartBar> list2 = new List<ChartBar>();
                long num = 0L;
                long num2 = 0L;
                ChartBar profileRange = null;
                int num3 = 0;
                List<long> intervalsIndices = new List<long>();
                long ticks = this.dateFrom.ToUniversalTime().Ticks;
                long ticks2 = this.dateTo.ToUniversalTime().Ticks;
                IInstrument instrument = null;
                if (this.CashItem_self != null)
                {
                    if (this.CashItem_self.Quotes.GetVendorCatalog() != null)
                    {
                        instrument = UserSession.Current.GetInstrumentCache().FindInstrument(this.CashItem_self.InstrumentDescription);
                    }
                    if (instrument == null)
                    {
                        instrument = UserSession.Current.GetInstrumentCache().FindInstrument(this.CashItem_self.InstrumentDescription);
                    }
                }
                Utils.CorrectChartDataPeriod(ref ticks, ref ticks2, this.CashItem_self?.InstrumentDescription, this.CashItem_self, null, false, false);
                long item = 0L;
                long num4 = 0L;
                if (this.CashItem_self != null)
                {
                    // FindIntervalBE narrows the scan to the stretch of the store covering the
                    // range. A negative result widens it to the store's first or last interval,
                    // and the tick test inside the loop still filters.
                    int num5 = this.CashItem_self.FindIntervalBE(ticks);
                    if (num5 < 0)
                    {
                        num5 = 0;
                    }
                    int num6 = this.CashItem_self.FindIntervalBE(ticks2);
                    if (num6 < 0)
                    {
                        num6 = this.CashItem_self.Count - 1;
                    }
                    for (int i = num5; i <= num6; i++)
                    {
                        // The range test is half-open: a bar starting exactly at the end tick is
                        // excluded, regardless of range kind.
                        long num7 = (long)this.CashItem_self[i, 0];
                        long num8 = num7 + this.IntervalSizeInTicks;
                        if (num7 >= ticks && num7 < ticks2)
                        {
                            if (num == 0L)
                            {
                                num = num7;
                            }
                            num2 = num8;
                            // item records that a previous bar exists and num4 holds its end. A
                            // strictly later start opens a gap marker numbered at the previous
                            // bar.
                            if (item != 0L && num4 < num7 && IntervalSizeInTicks != 0L)
                            {
                                profileRange = new ChartBar(num3 - 1, num4);
                                profileRange.IsGap = true;
                                list2.Add(profileRange);
                                profileRange = null;
                            }
                            else if (isMonthBasedInterval && num4 != 0L && num4 > num7)
                            {
                                // For month-based intervals, a bar starting before the previous
                                // one ends begins a new run; otherwise runs continue.
                                profileRange = null;
                            }
                            if (profileRange == null)
                            {
                                profileRange = new ChartBar(num3, num7);
                                list2.Add(profileRange);
                            }
                            list.Add(i);
                            num3++;
                            item = num7;
                            num4 = num8;
                        }
                    }
                }
                // The empty gap list replaces any filler positions from an earlier non-UTC
                // rebuild.
                this.barsIndices = list;
                this.intervalsIndices = intervalsIndices;
                this.BarsMinTime = num;
                this.BarsTime = num2;
                this.Profiles = list2;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Levels 0 and 7 are times and go through GetTimeExact, so they also work for prefix,
        /// filler and past-the-end bars. Other levels map the display index to a store index and
        /// read the store; prefix, filler and out-of-range bars give NaN.
        /// </summary>
        public override double GetValue(int index, int level)
        {
            double value = double.NaN;
            if (CashItem_self == null)
            {
                return value;
            }
            // IndexToTime treats level 7 as a bar's end time when the store's own bounds are used.
            if (level == 0 || level == 7)
            {
                value = GetTimeExact(index, level);
            }
            else
            {
                index = GetIndex(index);
                if (index < 0)
                {
                    value = double.NaN;
                }
                else
                {
                    value = CashItem_self[index, level];
                    // Level 5 is left unscaled because it carries volume: GetVolumeValue reads it,
                    // while BuildBarInfos reads levels 1 to 4 as open, close, high and low. Those
                    // price levels are converted to the relative or log scale, whose reference
                    // UpdateSpecificSettingsForMode sets before a BuildBarInfos pass.
                    if (level != 5)
                    {
                        switch (Settings.ScaleType)
                        {
                            case DataMode.RelativeToSelectedPrice:
                                value = Settings.RelativeScale.ToScale(value);
                                break;
                            case DataMode.RelativeToMiddlePrice:
                                value = Settings.LogScale.ToScale(value);
                                break;
                        }
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// Returns the tick time of display bar index. Prefix slots are spaced BarSizeInTicks
        /// apart, back from FirstBarTime. Filler bars return their stored start for every level.
        /// Real bars ask the store. Indices past the end add whole steps to the last bar's time. A
        /// negative index, or no store, gives 0.
        /// </summary>
        public override long GetTimeExact(int index, int level)
        {
            long time = 0L;
            if (CashItem_self == null)
            {
                return time;
            }
            int count = barsIndices.Count;
            // Negative indices return 0 here, but BuildBarInfos, IndexToTime and TimeToIndex
            // compute times before the first bar from BarsMinTime themselves.
            if (index < 0)
            {
                time = 0L;
            }
            else if (index >= 0 && index < count)
            {
                int barIndex = index;
                index = GetIndex(index);
                // Example: with 2 prefix slots and one-minute bars, display bar 0 has level 0 =
                // FirstBarTime − 2 minutes. Any other level gives FirstBarTime − 1 minute, the
                // slot's end.
                if (index == -123456789)
                {
                    if (level == 0)
                    {
                        return FirstBarTime + (barIndex - sessInfoOffsetInBars) * BarSizeInTicks;
                    }
                    return FirstBarTime + (barIndex - sessInfoOffsetInBars + 1) * BarSizeInTicks;
                }
                // A negative code is the negated position in intervalsIndices. The bounds check
                // guards codes that do not match the current gap list, for instance after
                // RecalcIndicesUtc left that list empty.
                if (index < 0)
                {
                    index *= -1;
                    if (index >= intervalsIndices.Count)
                    {
                        return 0L;
                    }
                    return intervalsIndices[index];
                }
                time = CashItem_self.GetTime(index, level);
            }
            else
            {
                // Example: Period 5, 100 bars, index 102: GetStepTicks(3) = 3 × 5 × 600,000,000 =
                // 9,000,000,000 ticks, i.e. 15 minutes, added to the last bar's time.
                int lastIndex = GetIndex(count - 1);
                time = CashItem_self.GetTime(lastIndex, level) + GetStepTicks(index - count + 1);
            }
            return time;
        }
        /// <summary>
        /// Exact returns the raw barsIndices entry, which may be a negative prefix or filler code,
        /// or -1 when index is out of range. Any other mode skips forward past negative entries to
        /// the next real store index and returns -1 if none remains. Because -1 is also the first
        /// filler's code, callers that must tell them apart check the range before calling.
        /// </summary>
        public int GetIndex(int index, CompareMode getIndexType = CompareMode.Exact)
        {
            if (getIndexType == CompareMode.Exact)
            {
                if (index < 0 || index >= barsIndices.Count)
                {
                    return -1;
                }
                return barsIndices[index];
            }
            if (index < 0 || index >= barsIndices.Count)
            {
                return -1;
            }
            int sourceIndex = barsIndices[index];
            if (sourceIndex < 0)
            {
                while (sourceIndex < 0)
                {
                    index++;
                    if (index >= barsIndices.Count)
                    {
                        return -1;
                    }
                    sourceIndex = barsIndices[index];
                }
                return sourceIndex;
            }
            return sourceIndex;
        }
        /// <summary>
        /// Example: Period 15 gives 1440/15 = 96; Period 10080 gives 43200/10080 = 4; any period of
        /// 43200 or more gives 12. A null store or a non-positive period gives 0.
        /// </summary>
        private static int GetIntervalsPerBarCount(CashItem cashItem)
        {
            if (cashItem == null)
            {
                return 0;
            }
            int timeFrame = cashItem.Period;
            if (timeFrame > 0)
            {
                if (timeFrame < 1440)
                {
                    return 1440 / timeFrame;
                }
                if (timeFrame < 43200)
                {
                    return 43200 / timeFrame;
                }
                return 12;
            }
            return 0;
        }
        /// <summary>
        /// Builds BarInfo records for display bars start to end and publishes them as ProfileData.
        /// The list is published only when some non-empty bar moved MinPrice off double.MaxValue
        /// and MaxPrice off double.MinValue; otherwise the previous ProfileData stays. Prefix slots
        /// produce no record, so the list can be shorter than the range. A Disposed check before
        /// each bar ends the pass without publishing, and any exception discards it.
        /// </summary>
        public void BuildBarInfos(int start, int end, IInstrument ins)
        {
            try
            {
                // With no store the period defaults to 1 and the data type to Default, so bars are
                // built as ordinary OHLC bars.
                int period = CashItem_self != null ? CashItem_self.Period : 1;
                ChartDataType dataType = CashItem_self != null ? CashItem_self.ChartDataType : ChartDataType.Default;
                // For tick data (period 0), one VolumeStatistics object is passed to
                // FillVolumeInfo for every bar of the pass. Other periods read each bar's own
                // statistics through GetVolumeInfo.
                Charting3.VolumeStatistics volumeInfo = period == 0 ? new Charting3.VolumeStatistics() : null;
                BarInfoList barInfos = new BarInfoList();
                bool weekChanged = false;
                bool yearChanged = false;
                bool monthChanged = false;
                TimeZoneInfo timeZone = AppContext.Instance.GetSettings().GetTimeZone();
                string timeZoneName = AppContext.Instance.GetSettings().GetTimeZoneName();
                TradeHistory.DataCache2 dataCache = UserSession.Current.DCache;
                CashItemSettings settings = Settings;
                // prevTime starts at the bar before start, so the first bar in the range can still
                // get a separator relative to its predecessor.
                DateTime prevTime = Utils.ToDisplayTime(GetTimeExact(start > 0 ? start - 1 : start, 0), dataCache, timeZoneName, timeZone);
                // The reference price for the relative and log scales must be set before GetValue
                // scales any prices for this pass.
                UpdateSpecificSettingsForMode(start, ins);
                int firstIndex = Math.Max(0, start);
                // The starting position in ProfileInfoList is passed by ref to
                // UpdateAdvancedVPData, so each bar resumes the sub-interval scan where the
                // previous bar stopped.
                int subProfileIndex = GetProfileIndexByHasProfileInfo(firstIndex);
                for (int barIndex = firstIndex; barIndex <= end; barIndex++)
                {
                    // Dispose sets this flag, so a pass running on another thread stops at the
                    // next bar.
                    if (Disposed)
                    {
                        return;
                    }
                    BarInfo barInfo = new BarInfo();
                    barInfo.Time = GetTimeExact(barIndex, 0);
                    if (barIndex < 0)
                    {
                        barInfo.IsEmpty = true;
                    }
                    int sourceIndex = GetIndex(barIndex);
                    // Only prefix slots are skipped; filler bars and past-the-end bars still
                    // produce empty records that carry a time.
                    if (sourceIndex != -123456789)
                    {
                        if (sourceIndex < 0)
                        {
                            barInfo.IsEmpty = true;
                        }
                        // A forecast series can mark its own bars empty through ForecastBars,
                        // keyed by store index.
                        if (forecastChartDrawer != null && forecastChartDrawer.ForecastBars.ContainsKey(sourceIndex) && forecastChartDrawer.ForecastBars[sourceIndex].IsEmpty)
                        {
                            barInfo.IsEmpty = true;
                        }
                        barInfo.SourceIndex = sourceIndex;
                        // Real, non-forecast bars copy session flags and their open and close
                        // ticks from the store interval.
                        if (sourceIndex >= 0 && CashItem_self != null)
                        {
                            if (!(CashItem_self is ForecastCashItem))
                            {
                                BarItem interval = CashItem_self.GetInterval(sourceIndex);
                                if (interval != null)
                                {
                                    barInfo.IsMainSession = SessionPeriod.IsMainType(interval.Session);
                                    barInfo.IsSessionStart = interval.IsSessionStart;
                                    barInfo.OpenTime = interval.LeftTicks;
                                    barInfo.CloseTime = interval.RightTicks;
                                }
                            }
                        }
                        if (barIndex < 0 || sourceIndex == -1)
                        {
                            barInfo.IsEmpty = true;
                        }
                        if (barIndex < 0)
                        {
                            barInfo.Time = BarsMinTime + barIndex * BarSizeInTicks;
                        }
                        else if (barIndex >= barsIndices.Count)
                        {
                            // Past-the-end bars are timed from BarsTime in BarSizeInTicks steps;
                            // GetIndex gives -1 for them, so they are marked empty above.
                            barInfo.Time = BarsTime + (barIndex - barsIndices.Count) * BarSizeInTicks;
                        }
                        // Default tick data has only open and close. High and Low are left unset
                        // here and replaced by the open/close extremes further down.
                        if (period == 0 && dataType == ChartDataType.Default)
                        {
                            barInfo.Open = GetValue(barIndex, 1);
                            barInfo.Close = GetValue(barIndex, 2);
                            barInfo.Volume = GetVolumeValue(barIndex);
                            if (settings != null && settings.VolumeMode == VolumeMode.BuySell)
                            {
                                barInfo.AskVolume = GetVolumeOfMode(barIndex, VolumeMode.BuyVolume);
                                barInfo.BidVolume = GetVolumeOfMode(barIndex, VolumeMode.SellVolume);
                            }
                            if (settings != null && settings.IsProfileLoadMode)
                            {
                                FillVolumeInfo(volumeInfo, barIndex);
                                this.UpdateCashItemProfileData(ins, volumeInfo, barInfo);
                            }
                        }
                        else
                        {
                            // Volume goes through GetVolumeValue so that the limited-loading
                            // setting can switch it to the volume mode's figure.
                            barInfo.Open = GetValue(barIndex, 1);
                            barInfo.High = GetValue(barIndex, 3);
                            barInfo.Low = GetValue(barIndex, 4);
                            barInfo.Close = GetValue(barIndex, 2);
                            barInfo.Volume = GetVolumeValue(barIndex);
                            if (settings != null && settings.VolumeMode == VolumeMode.BuySell)
                            {
                                int volumeIndex = GetIndex(barIndex);
                                barInfo.AskVolume = GetVolumeOfMode(volumeIndex, VolumeMode.BuyVolume);
                                barInfo.BidVolume = GetVolumeOfMode(volumeIndex, VolumeMode.SellVolume);
                            }
                            if (settings != null && settings.IsProfileLoadMode)
                            {
                                // Each bar's statistics are read from its own store interval; bars
                                // with no real interval give null and get no clusters.
                                volumeInfo = GetVolumeInfo(barIndex);
                                this.UpdateCashItemProfileData(ins, volumeInfo, barInfo);
                            }
                        }
                        // Only volume-profile series build a letter profile per bar;
                        // UpdateAdvancedVPData advances subProfileIndex.
                        if (CashItem_self != null && CashItem_self.TimeFrame != null && CashItem_self.TimeFrame.GetKind() == SelectionKind.VolumeProfile)
                        {
                            barInfo.Profile = UpdateAdvancedVPData(barInfo, barIndex, ref subProfileIndex, ins, settings);
                        }
                        // A time of 0 or less, for example an unresolved filler time, leaves
                        // DisplayTime at its default and forces Day and Month to 1.
                        bool hasTime = barInfo.Time > 0L;
                        if (hasTime)
                        {
                            barInfo.DisplayTime = Utils.ToDisplayTime(barInfo.Time, dataCache, timeZoneName, timeZone);
                            barInfo.Minute = barInfo.DisplayTime.Minute;
                            barInfo.Day = barInfo.DisplayTime.Day;
                            barInfo.Hour = barInfo.DisplayTime.Hour;
                            barInfo.Month = barInfo.DisplayTime.Month;
                            if (ins != null)
                            {
                                barInfo.TradingDay = TradingDayCalculator.GetTradingDay(new DateTime(barInfo.Time), ins, period);
                            }
                            else
                            {
                                barInfo.TradingDay = barInfo.DisplayTime;
                            }
                        }
                        else
                        {
                            barInfo.Day = 1;
                            barInfo.Month = 1;
                        }
                        double low = barInfo.Low;
                        double high = barInfo.High;
                        // Tick bars have no high or low, so the day-extreme test and the price
                        // range use the larger and smaller of open and close.
                        if (period == 0)
                        {
                            low = Math.Min(barInfo.Open, barInfo.Close);
                            high = Math.Max(barInfo.Open, barInfo.Close);
                        }
                        // The instrument's day high and low are scaled the same way as the bar
                        // values, so the exact equality tests below compare like with like. Only
                        // non-empty bars from the session start onward can be flagged.
                        if (ins != null && ins.Session.CurrentSessionPeriod != null && CashItem_self != null && settings != null)
                        {
                            double dayHigh = ins.InstrumentDayInfo.GetHighPrice(null);
                            double dayLow = ins.InstrumentDayInfo.GetLowPrice(null);
                            switch (settings.ScaleType)
                            {
                                case DataMode.RelativeToSelectedPrice:
                                    dayHigh = settings.RelativeScale.ToScale(dayHigh);
                                    dayLow = settings.RelativeScale.ToScale(dayLow);
                                    break;
                                case DataMode.RelativeToMiddlePrice:
                                    dayHigh = settings.LogScale.ToScale(dayHigh);
                                    dayLow = settings.LogScale.ToScale(dayLow);
                                    break;
                            }
                            double sessionStart = ins.Session.SessionStartTimeInUtc.Ticks;
                            if (!barInfo.IsEmpty && barInfo.Time >= sessionStart)
                            {
                                if (low == dayLow)
                                {
                                    barInfo.IsDayLow = true;
                                }
                                if (high == dayHigh)
                                {
                                    barInfo.IsDayHigh = true;
                                }
                            }
                        }
                        // A low of exactly 0 lowers MinPrice only when the store has finished
                        // loading and the bar has a time.
                        if (!barInfo.IsEmpty && low < barInfos.MinPrice)
                        {
                            if (low != 0d)
                            {
                                barInfos.MinPrice = low;
                            }
                            else if ((CashItem_self != null && !CashItem_self.Loading) & hasTime)
                            {
                                barInfos.MinPrice = low;
                            }
                        }
                        if (!barInfo.IsEmpty && high > barInfos.MaxPrice)
                        {
                            barInfos.MaxPrice = high;
                        }
                        // Separators are tested from finest to coarsest and each later test
                        // overwrites the earlier one, so Year beats Month, Month beats Week and
                        // Week beats Day.
                        bool isCustomPeriod = period % 2011 == 0;
                        bool dayChanged = !(prevTime.Day == barInfo.Day);
                        // Day separators appear for periods up to 1440 or multiples of 2011,
                        // whenever the display day differs from the previous bar's.
                        if (period <= 1440 | isCustomPeriod)
                        {
                            if (period != 1)
                            {
                                dayChanged = !(prevTime.Day == barInfo.Day);
                            }
                            if (dayChanged)
                            {
                                barInfo.Separator = PeriodType.Day;
                            }
                        }
                        // Weeks start on Monday and the first week of the year begins on the
                        // year's first day. A week change is latched in weekChanged and only
                        // placed on a bar that also changes day, so a change seen mid-day waits
                        // for the next day change. Example: Sunday 23:00 then Monday 00:00 gives a
                        // Week separator.
                        if (period < 1440 | isCustomPeriod || period == 1440 && settings != null && settings.ShowWeekSeparators)
                        {
                            if (CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(prevTime, CalendarWeekRule.FirstDay, DayOfWeek.Monday) != CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(barInfo.DisplayTime, CalendarWeekRule.FirstDay, DayOfWeek.Monday))
                            {
                                weekChanged = true;
                            }
                            if (weekChanged & dayChanged)
                            {
                                weekChanged = false;
                                barInfo.Separator = PeriodType.Week;
                            }
                        }
                        // The month flag works like the week flag: it is latched and placed only
                        // on a bar that also changes day, for periods below 43200.
                        if (period < 43200)
                        {
                            if (prevTime.Month != barInfo.Month)
                            {
                                monthChanged = true;
                            }
                            if (monthChanged & dayChanged)
                            {
                                monthChanged = false;
                                barInfo.Separator = PeriodType.Month;
                            }
                        }
                        // Year separators need no day change and apply to any period below 525960;
                        // a bar on 1 January therefore shows Year, not Month.
                        if (period < 525960)
                        {
                            if (prevTime.Year != barInfo.DisplayTime.Year)
                            {
                                yearChanged = true;
                            }
                            if (yearChanged)
                            {
                                yearChanged = false;
                                barInfo.Separator = PeriodType.Year;
                            }
                        }
                        // prevTime advances only for records that were built, so a prefix slot
                        // does not reset separator detection.
                        prevTime = barInfo.DisplayTime;
                        barInfos.Add(barInfo);
                    }
                }
                // The price range moves off double.MaxValue and double.MinValue only when some
                // non-empty bar set it; without that the old list is kept.
                if (barInfos.MinPrice != double.MaxValue && barInfos.MaxPrice != double.MinValue)
                {
                    ProfileData = barInfos;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Disposed is set first so a running BuildBarInfos or ReloadProfileIntervalInfo sees it.
        /// The cash manager is fetched before CashItem is cleared because GetICashManagerCallback
        /// needs the store's quotes.
        /// </summary>
        public override void Dispose()
        {
            Disposed = true;
            CashManager manager = GetICashManagerCallback();
            if (manager != null)
            {
                manager.UnregistryCallbacks(this, CashItem_self);
                if (ProfileInfoList != null)
                {
                    manager.UnregistryCallbacks(this, ProfileInfoList);
                }
            }
            ProfileInfoList = null;
            // Assigning null through the property removes the three store event subscriptions.
            CashItem = null;
            Settings = null;
            base.Dispose();
        }
        /// <summary>
        /// Unsubscribes from the store's events but keeps the store, so the current maps can still
        /// be read; they no longer update on new data.
        /// </summary>
        public void DetachCashItem()
        {
            if (CashItem_self != null)
            {
                CashItem_self.backupedModified -= new DepthLevelListChangedHandler(this.CashItemOnNewItemCreated);
                CashItem_self.HistoryLoaded -= new EventHandler(this.CashItemOnNewDataLoaded);
                CashItem_self.QuoteReceived -= new Action<CashItem, QuoteMessage>(this.CashItemOnNewQuoteInLastInterval);
            }
        }
        /// <summary>
        /// Converts a count of bar steps into ticks. A negative period is a count of seconds, so −5
        /// with count 2 gives 2 × 5 × 10,000,000 = 100,000,000 ticks. A period of 0 or a multiple
        /// of 10093 steps one second per bar. A positive period is minutes, so 15 with count 2
        /// gives 18,000,000,000 ticks.
        /// </summary>
        public static long GetStepTicksFor(int period, int count)
        {
            if (period < 0)
            {
                return count * -period * 10000000L;
            }
            if (period == 0 || period % 10093 == 0)
            {
                return count * 10000000L;
            }
            return count * period * 600000000L;
        }
        private long GetStepTicks(int count)
        {
            return GetStepTicksFor(CashItem_self.Period, count);
        }
        /// <summary>
        /// Returns a display bar's start and end in ticks, following the same cases as
        /// GetTimeExact. Prefix slots span BarSizeInTicks. Filler bars span one step from their
        /// stored start. Real bars use the store's open and close times. Indices past the end are
        /// extrapolated one step wide. A negative index, or no store, gives 0 and 0.
        /// </summary>
        public void GetBarBounds(int index, ref decimal lt, ref decimal rt)
        {
            int count = barsIndices.Count;
            if (index < 0 || CashItem_self == null)
            {
                lt = 0m;
                rt = 0m;
                return;
            }
            if (index >= 0 && index < count)
            {
                int barIndex = index;
                index = GetIndex(index);
                // Prefix slots are laid out back from FirstBarTime, one BarSizeInTicks each.
                if (index == -123456789)
                {
                    lt = FirstBarTime + (barIndex - sessInfoOffsetInBars) * BarSizeInTicks;
                    rt = lt + BarSizeInTicks;
                    return;
                }
                // Filler bars have no close time of their own, so their width is one step of the
                // store's period.
                if (index < 0)
                {
                    lt = intervalsIndices[index * -1];
                    rt = lt + GetStepTicks(1);
                    return;
                }
                lt = CashItem_self.GetOpenTime(index);
                rt = CashItem_self.GetCloseTime(index);
                return;
            }
            // Past the end, the bar's start is the last bar's open time plus whole steps, and its
            // end is one more step.
            int lastIndex = GetIndex(count - 1);
            lt = (decimal)CashItem_self.GetOpenTime(lastIndex) + GetStepTicks(index - count + 1);
            rt = lt + GetStepTicks(1);
        }
        /// <summary>
        /// Binary-searches display bars by start time for the bar containing time. A time in a gap
        /// between two bars maps to the earlier bar. Example: bars [10,20), [20,30), [40,50) and
        /// time 35: the search stops with low=1, high=2; 35 is in neither bar but lies between
        /// their starts, so 1 is returned.
        /// </summary>
        public int FindIndexAt(decimal time)
        {
            int high = Count - 1;
            int low = 0;
            decimal lowLeft = 0m;
            decimal lowRight = 0m;
            // The loop keeps low at a bar whose start is at or before time and high at a later
            // bar, until they are adjacent.
            while (high - low > 1)
            {
                int middle = low + (high - low) / 2;
                GetBarBounds(middle, ref lowLeft, ref lowRight);
                if (!(time < lowLeft))
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }
            // Reached only with a single bar. A time outside it returns the previous bar, or -1 at
            // bar 0.
            if (high - low == 0)
            {
                GetBarBounds(low, ref lowLeft, ref lowRight);
                if (!(time < lowLeft) && time < lowRight)
                {
                    return low;
                }
                if (low > 0)
                {
                    return low - 1;
                }
                return -1;
            }
            // The low and high containment tests come first; a time between the two starts then
            // belongs to low.
            if (high - low == 1)
            {
                GetBarBounds(low, ref lowLeft, ref lowRight);
                decimal highLeft = 0m;
                decimal highRight = 0m;
                GetBarBounds(high, ref highLeft, ref highRight);
                if (!(time < lowLeft) && time < lowRight)
                {
                    return low;
                }
                if (!(time < highLeft) && time < highRight)
                {
                    return high;
                }
                if (time > lowLeft && time < highLeft)
                {
                    return low;
                }
                // For negative (seconds-based) periods, a time at or beyond the last bar's start
                // is given to high when high equals the store's last index.
                if (CashItem_self != null && CashItem_self.Period < 0 && high == CashItem_self.Count - 1)
                {
                    return high;
                }
                // Past low's end and not inside or before high, the time is treated as outside the
                // series.
                if (time > lowRight)
                {
                    return -1;
                }
                // What remains is a time before low's start: the previous bar is returned.
                if (low > 0)
                {
                    return low - 1;
                }
                // Before the first bar, the index is extrapolated from bar 0's time using
                // maxSupportedIntervalsPerBar as the tick width per bar.
                return (int)((time - GetTimeExact(0, 0)) / (decimal)maxSupportedIntervalsPerBar);
            }
            return -1;
        }
        /// <summary>
        /// Converts a time into a fractional index through the ChartBar runs. It binary-searches
        /// Profiles by FromInterval for the last ChartBar starting at or before time, then adds the
        /// elapsed ticks divided by IntervalSizeInTicks to that run's ToIndex. Example: a run with
        /// ToIndex 40 and five-minute intervals, and a time 12.5 minutes after its start, gives
        /// 42.5. Empty Profiles gives 0.
        /// </summary>
        public double GetIndexForValue(double time, ConversionOptions settings = null)
        {
            if (Profiles.Count == 0)
            {
                return 0d;
            }
            int low = 0;
            int high = Profiles.Count - 1;
            ChartBar found;
            // Profiles must be ordered by FromInterval, which the rebuilds ensure by adding
            // ChartBars in interval order.
            while (high - low > 1)
            {
                int middle = low + (high - low) / 2;
                long middleTime = Profiles[middle].FromInterval;
                if (!(time < middleTime))
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }
            found = null;
            if (high == low)
            {
                found = Profiles[high];
            }
            else if (high - low == 1)
            {
                ChartBar upper = Profiles[high];
                // Of two adjacent candidates the later one wins when it has already started;
                // otherwise the earlier one is used, even when time lies before it.
                found = upper.FromInterval <= time ? upper : Profiles[low];
            }
            if (found == null)
            {
                throw new NullReferenceException(string.Format("{0}:{1} :: from:{2} :: to:{3}", CashItem_self.InstrumentDescription.InstrumentName, CashItem_self.InstrumentDescription.RouteName, low, high));
            }
            // Inside a gap the index does not interpolate. SnapToNextBar picks the larger ToIndex
            // of the two bracketing ChartBars.
            if (found.IsGap)
            {
                if (settings != null && settings.SnapToNextBar)
                {
                    return Math.Max(Profiles[high].ToIndex, Profiles[low].ToIndex);
                }
                return found.ToIndex;
            }
            return found.ToIndex + (time - found.FromInterval) / IntervalSizeInTicks;
        }
        /// <summary>
        /// Non-positive periods and multiples of 2011 use one second (10,000,000 ticks) as the bar
        /// step; all other periods use the store's interval size for the period.
        /// </summary>
        private static long GetBarSizeInTicks(CashItem cashItem)
        {
            int timeFrame = cashItem.Period;
            if (timeFrame <= 0)
            {
                return 10000000L;
            }
            if (timeFrame % 2011 == 0)
            {
                return 10000000L;
            }
            return BarItem.GetIntervalInTicks(cashItem.Period);
        }
        /// <summary>
        /// Converts a time to a fractional bar index, choosing the method by data kind. Before
        /// BarsMinTime and after BarsTime it extrapolates in BarSizeInTicks steps. Default tick
        /// data and server-bounded bars interpolate inside the bar FindIndexAt finds. Everything
        /// else goes through the ChartBar runs in GetIndexForValue.
        /// </summary>
        public double TimeToIndex(decimal time, ConversionOptions settings = null)
        {
            // Example: one-minute bars and a time 90 seconds before BarsMinTime give −1.5.
            if (time < BarsMinTime)
            {
                return (double)((time - BarsMinTime) / BarSizeInTicks);
            }
            // For period 0 the extrapolation starts at Count−1, the same base IndexToTime uses. A
            // negative period exactly at BarsTime falls through to the search so that it lands on
            // the last bar.
            if (CashItem_self != null && time >= BarsTime)
            {
                if (CashItem_self.Period >= 0 || time > BarsTime)
                {
                    return (double)((CashItem_self.Period == 0 ? Count - 1 : Count) + (time - BarsTime) / BarSizeInTicks);
                }
            }
            // Tick data has no fixed width: the fraction is the offset from this bar's time over
            // the distance to the next bar's time. Equal times return the whole index.
            if (CashItem_self != null && CashItem_self.Period == 0 && CashItem_self.ChartDataType == ChartDataType.Default)
            {
                int index = FindIndexAt(time);
                long from = GetTimeExact(index, 0);
                long to = GetTimeExact(index + 1, 0);
                if (to == from)
                {
                    return index;
                }
                decimal offset = time - from;
                return (double)(index + offset / (to - from));
            }
            // Example: bar 12 opens at T and its level-7 time is T + 60 s; a time of T + 15 s
            // gives 12.25.
            if (useBarsIntervalFromServer)
            {
                int index = FindIndexAt(time);
                long open = GetTimeExact(index, 0);
                long close = GetTimeExact(index, 7);
                decimal offset = time - open;
                if (close == open)
                {
                    return index;
                }
                return (double)(index + offset / (close - open));
            }
            return GetIndexForValue((double)time, settings);
        }
        /// <summary>
        /// Inverse of TimeToIndex for display. A negative index counts back from BarsMinTime and an
        /// index past the end counts on from BarsTime, both in BarSizeInTicks steps. Inside the
        /// series the whole part picks the bar's time, and the fraction scales a step chosen like
        /// TimeToIndex's width.
        /// </summary>
        public decimal IndexToTime(double barIndex)
        {
            long step = BarSizeInTicks;
            // For period 0 the last bar counts as the end, matching TimeToIndex's Count−1 base, so
            // indices from Count−1 on extrapolate from BarsTime.
            int count = CashItem_self != null && CashItem_self.Period == 0 ? Count - 1 : Count;
            if (barIndex < 0d)
            {
                return BarsMinTime + (decimal)(barIndex * step);
            }
            if (barIndex >= count)
            {
                return (decimal)(barIndex - count) * step + BarsTime;
            }
            // Example: index 12.25 with a fixed one-minute step gives bar 12's time plus
            // 150,000,000 ticks.
            int index = (int)barIndex;
            long time = GetTimeExact(index, 0);
            // Tick bars use the distance to the next bar and server-bounded bars their own close;
            // otherwise BarSizeInTicks stays the step.
            if (CashItem_self.Period == 0)
            {
                step = GetTimeExact(index + 1, 0) - time;
            }
            else if (useBarsIntervalFromServer)
            {
                step = GetTimeExact(index, 7) - time;
            }
            return time + (decimal)((barIndex - index) * step);
        }
        /// <summary>
        /// The copy shares the store and subscribes to it separately, uses cloned settings and the
        /// same range, and starts with no prefix bars and no cancellation token; Offset has to be
        /// set on it again.
        /// </summary>
        public ChartSeries2 Clone()
        {
            return new ChartSeries2(CashItem, dateFrom, dateTo, Settings.Clone(), dateCustomRange, true, null, false);
        }
        /// <summary>
        /// A finished history load can change any part of the store, so the maps are rebuilt in
        /// full.
        /// </summary>
        private void CashItemOnNewDataLoaded(object sender, EventArgs e)
        {
            this.RecalcIndices();
        }
        /// <summary>
        /// Example: 12000 intervals growing to 12001 takes the in-place extension; 12000 growing to
        /// 12003, or any growth of a store of 10000 or fewer, rebuilds in full.
        /// </summary>
        private void CashItemOnNewItemCreated(CashItem cashItem, int oldLength, int newLength)
        {
            if (newLength == oldLength + 1 && cashItem.Count > 10000)
            {
                this.RecalcIndicesSmart();
                return;
            }
            this.RecalcIndices();
        }
        /// <summary>
        /// When bars use the store's own bounds, BarsTime follows the last interval's level-7 value
        /// as quotes arrive, so extrapolation past the end starts at the live bar's current end.
        /// </summary>
        private void CashItemOnNewQuoteInLastInterval(CashItem cashItem, QuoteMessage quoteMessage)
        {
            if (useBarsIntervalFromServer && cashItem.Count > 0)
            {
                BarsTime = (long)cashItem[cashItem.Count - 1, 7];
            }
        }
        /// <summary>
        /// Sets the shared reference price of the relative and log scales before a BuildBarInfos
        /// pass, chosen by RelativeCalculation. ByLeftBar takes level 1 of the first real bar at or
        /// after start+1; ByFirstBar takes level 1 of barsIndices[0]; ByTradePrice takes the
        /// instrument's last trade price. Any other mode, or a missing bar or instrument, leaves
        /// the reference at 0. Level 1 is what BuildBarInfos reads as the open.
        /// </summary>
        private void UpdateSpecificSettingsForMode(int startIndexBar, IInstrument ins)
        {
            if (Settings == null)
            {
                return;
            }
            double value = 0.0;
            // beginIndex is the first barsIndices entry as stored, which may be a prefix or filler
            // code rather than a store index.
            int beginIndex = (barsIndices.Count > 0) ? barsIndices[0] : -1;
            BidAskSelectModeInProfile bidAskSelectModeInProfile = Settings.RelativeCalculation;
            switch (bidAskSelectModeInProfile)
            {
                // NextExisting skips prefix and filler codes, so the reference comes from a real
                // bar.
                case BidAskSelectModeInProfile.ByLeftBar:
                    if (startIndexBar >= 0)
                    {
                        startIndexBar = this.GetIndex(startIndexBar + 1, CompareMode.NextExisting);
                        if (startIndexBar >= 0)
                        {
                            value = this.CashItem_self[startIndexBar, 1];
                        }
                    }
                    else if (beginIndex != -1)
                    {
                        value = this.CashItem_self[beginIndex, 1];
                    }
                    break;
                case BidAskSelectModeInProfile.ByFirstBar:
                    if (beginIndex != -1)
                    {
                        value = this.CashItem_self[beginIndex, 1];
                    }
                    break;
                case BidAskSelectModeInProfile.ByTradePrice:
                    if (ins != null)
                    {
                        value = InstrumentPriceHelper.GetLastTradePrice(ins);
                    }
                    break;
            }
            // Both scales get the same reference, so switching ScaleType between passes needs no
            // recalculation.
            Settings.LogScale.Reference = Settings.RelativeScale.Reference = value;
        }
        /// <summary>
        /// Looks up the cash manager for the vendor catalog of the store's quotes. It returns null
        /// when there is no store, no quotes or no catalog; callers then skip callback registration
        /// and loading.
        /// </summary>
        private CashManager GetICashManagerCallback()
        {
            if (CashItem_self == null || CashItem_self.Quotes == null)
            {
                return null;
            }
            TradeHistory.DataCache2 dataCache = CashItem_self.Quotes.GetVendorCatalog();
            if (dataCache == null)
            {
                return null;
            }
            return CashManager.Of(dataCache);
        }
        /// <summary>
        /// Raised by the pool-thread worker after its load call returns and VolumeData_thread has
        /// been cleared.
        /// </summary>
        public event Action VolumeReloadFinished;

        /// <summary>
        /// Uses the cancellation token captured at construction.
        /// </summary>
        public void ReloadVolumeData(bool forceReload)
        {
            UpdateCashItemVolumeData(this._tradingCancellationToken, forceReload);
        }

        /// <summary>
        /// ReloadVolumeData under the name the chart's action processor calls (TradesLoader).
        /// </summary>
        public void Request(bool forceReload)
        {
            ReloadVolumeData(forceReload);
        }

        /// <summary>
        /// Starts a fresh volume-history load for the store. Stores that
        /// VolumeStatistics.IsValidForAggregation rejects are skipped. Callbacks are registered
        /// with the cash manager first, any previous load thread is aborted, and a new worker is
        /// started with the token and flag packed into an object array.
        /// </summary>
        private void UpdateCashItemVolumeData(CancellationToken token, bool forceReload = false)
        {
            if (!Charting3.VolumeStatistics.IsValidForAggregation(CashItem_self, false))
            {
                return;
            }
            CashManager manager = this.GetICashManagerCallback();
            if (manager != null)
            {
                manager.RegistryCallbacks(this, CashItem_self);
            }
            try
            {
                // Abort failures are swallowed so a stale or finished thread cannot stop the new
                // load from starting.
                if (VolumeData_thread != null)
                {
                    VolumeData_thread.Abort();
                }
            }
            catch
            {
            }
            VolumeData_thread = AppHost.ThreadPoolHost.Run(new WaitCallback(UpdateCashItemVolumeData), new object[]
                {
                    token,
                    forceReload
                });
        }

        public bool IsVolumeLoading
        {
            get
            {
                // A volume thread that ends before its starter stores it stays in the field.
                return VolumeData_thread != null && VolumeData_thread.IsAlive;
            }
        }

        /// <summary>
        /// Worker run by the pool; it unpacks the token and flag only when it receives the expected
        /// object array and otherwise uses defaults.
        /// </summary>
        private void UpdateCashItemVolumeData(object obj)
        {
            CancellationToken token = default(CancellationToken);
            bool forceReload = false;
            if (obj is object[])
            {
                token = (CancellationToken)((object[])obj)[0];
                forceReload = (bool)((object[])obj)[1];
            }
            CashManager manager = this.GetICashManagerCallback();
            if (manager != null)
            {
                // In profile-load mode volume is loaded from the store's first open time to the
                // current server time, so profiles cover all loaded bars; otherwise only the
                // chart's date range is loaded.
                if (Settings.IsProfileLoadMode)
                {
                    manager.LoadVolumeHistoryPeriod(CashItem_self, Settings.ArchiveInterval, CashItem_self.GetOpenTime(0), Utils.ServerUtcTime.Ticks, token, forceReload);
                }
                else
                {
                    manager.LoadVolumeHistoryPeriod(CashItem_self, Settings.ArchiveInterval, dateFrom.Ticks, dateTo.Ticks, token, forceReload);
                }
            }
            // The field is cleared before VolumeReloadFinished fires.
            VolumeData_thread = null;

            VolumeReloadFinished?.Invoke();
        }
        /// <summary>
        /// Returns the bar's volume for display index index. Unless both volume-limiting settings
        /// are on, it reads level 5 through GetValue. Otherwise it maps to the store index and
        /// returns the figure for Settings.VolumeMode. Prefix, filler and out-of-range bars give 0.
        /// </summary>
        public double GetVolumeValue(int index)
        {
            if (!CashItemSettings.VolumeDotsWhenVolumeLoadingLimited || !Settings.ItemBarVolumeLoadingLimited)
            {
                return GetValue(index, 5);
            }
            index = this.GetIndex(index);
            if (index < 0)
            {
                return 0.0;
            }
            return GetVolumeByMode(index);
        }
        /// <summary>
        /// Maps a display index to a store index first; non-real bars give null.
        /// </summary>
        public Charting3.VolumeStatistics GetVolumeInfo(int index)
        {
            if (this.CashItem_self == null)
            {
                return null;
            }
            index = this.GetIndex(index);
            if (index < 0)
            {
                return null;
            }
            return GetVolumeInfoAt(this.CashItem_self, index);
        }
        /// <summary>
        /// Takes a store index, not a display index. It gives null when the store has no interval
        /// there, or when the time frame period is 0 and HistoryType is not 4.
        /// </summary>
        public Charting3.VolumeStatistics GetVolumeInfoAt(CashItem ci, int index)
        {
            BarItem chartInterval = ci.GetInterval(index);
            if (chartInterval == null || (ci.TimeFrame.Period == 0 && ci.TimeFrame.HistoryType != 4))
            {
                return null;
            }
            return chartInterval.Info;
        }
        /// <summary>
        /// Merges the real bar's interval into info through UpdateLevels; BuildBarInfos passes one
        /// shared object for every tick bar.
        /// </summary>
        public void FillVolumeInfo(Charting3.VolumeStatistics info, int index)
        {
            if (this.CashItem_self == null)
            {
                return;
            }
            index = this.GetIndex(index);
            if (index < 0)
            {
                return;
            }
            BarItem chartInterval = CashItem_self.GetInterval(index);
            info.UpdateLevels(chartInterval);
        }
        /// <summary>
        /// Formats a volume and returns the number that was shown through formattedVolume.
        /// </summary>
        private static string FormatInstrumentVolume(IInstrument instrument, double volume, out double formattedVolume, ProductType productType)
        {
            formattedVolume = volume;
            if (instrument == null)
            {
                return Utils.FormatVolume(volume, string.Empty, null);
            }
            // When quantities are not shown in lots, or the instrument's history is tick counts,
            // the raw value is formatted with its unit.
            if (!AppContext.Instance.GetSettings().IsQuantityInLots || instrument.VolumeHistoryMode == Charting3.VolumeHistoryMode.TickCount)
            {
                return Utils.FormatVolume(volume, AccountMetrics.GetVolumeUnit(instrument, volume, false, productType), null);
            }
            // In lot mode the value is divided by LotSize: 2500 with LotSize 1000 becomes 2.5
            // lots.
            formattedVolume = volume = volume / instrument.LotSize;
            return Utils.FormatVolume(volume, AccountMetrics.GetVolumeUnit(instrument, volume, true, productType), null);
        }
        internal static string FormatVolume(double value, VolumeMode mode, IInstrument instrument)
        {
            double formattedVolume;
            return FormatVolumeWithValue(value, out formattedVolume, mode, instrument);
        }
        /// <summary>
        /// Formats a volume figure for its mode. Absolute volume modes get instrument units and lot
        /// conversion. Ratio and percent modes are rounded to two decimals in the current culture.
        /// Trades prints the raw number. Any other mode gives an empty string with formattedVolume
        /// equal to the input.
        /// </summary>
        internal static string FormatVolumeWithValue(double value, out double formattedVolume, VolumeMode mode, IInstrument instrument)
        {
            formattedVolume = value;
            switch (mode)
            {
                case VolumeMode.Delta:
                case VolumeMode.TotalVolume:
                case VolumeMode.BuyVolume:
                case VolumeMode.SellVolume:
                case VolumeMode.MaxTickVolume:
                case VolumeMode.MaxAskVolume:
                case VolumeMode.MaxBidVolume:
                case VolumeMode.TradeValue:
                case VolumeMode.BuySell:
                    return FormatInstrumentVolume(instrument, value, out formattedVolume, Utils.DefaultProductType);
                case VolumeMode.DeltaPercent:
                case VolumeMode.VolumeAtPrice:
                case VolumeMode.AskVolumeAtPrice:
                case VolumeMode.BidVolumeAtPrice:
                case VolumeMode.VolumeRatio:
                case VolumeMode.DeltaRatio:
                case VolumeMode.LevelVolumePercent:
                case VolumeMode.LevelDeltaPercent:
                    return Math.Round(value, 2).ToString();
                case VolumeMode.Trades:
                    return value.ToString();
                default:
                    return "";
            }
        }
        /// <summary>
        /// Reads one mode's figure for one profile row. The two Level…Percent modes are computed
        /// against the whole profile info; any mode not listed gives 0.
        /// </summary>
        private static double ProfileHasVolumeModeValueAtCurrentLevel(Charting3.VolumeStatistics info, Charting3.VolumeStatistics level, VolumeMode mode)
        {
            switch (mode)
            {
                case VolumeMode.TotalVolume:
                    return level.TotalVolume;
                case VolumeMode.BuyVolume:
                    return level.BuyVolume;
                case VolumeMode.SellVolume:
                    return level.SellVolume;
                case VolumeMode.Delta:
                    return level.Delta;
                case VolumeMode.LevelVolumePercent:
                    return info.PercentOfVolume(level);
                case VolumeMode.LevelDeltaPercent:
                    return info.DeltaPercentOfSameSign(level);
                case VolumeMode.TradeValue:
                    return level.TradeValue;
                case VolumeMode.DeltaPercent:
                    return level.DeltaPercent;
                case VolumeMode.Trades:
                    return level.TradeCount;
            }
            return 0.0d;
        }
        /// <summary>
        /// Buckets a bar's volume levels into rows of profilePipSize and computes each row's value
        /// for mode, its formatted text, and the minimum, maximum and largest-magnitude rows.
        /// Returns null when there is no profile, instrument or row. Delta-type modes also return
        /// null when GradientVerticalVolumesWithoutZeroCross is set and the values cross zero. As a
        /// side effect it writes the row size into Settings.LastCalculatedProfilePipSize.
        /// </summary>
        private BarInfo.PriceCluster ProfileHasMinMaxValues(Charting3.VolumeStatistics profile, VolumeMode mode, IInstrument instrument)
        {
            if (((profile != null) ? profile.Levels : null) == null || instrument == null)
            {
                return null;
            }
            int count = profile.Levels.Count;
            if (count == 0)
            {
                return null;
            }
            Dictionary<double, string> dictionary = new Dictionary<double, string>(count);
            Dictionary<double, double> dictionary2 = new Dictionary<double, double>(count);
            double num = double.MaxValue;
            double num2 = double.MinValue;
            Dictionary<double, Charting3.VolumeStatistics> dictionary3;
            double profilePipSize;
            if (Settings.ProfilePipSizeMode == ProfilePipSizeModes.BySymbol)
            {
                profilePipSize = (double)instrument.MinimumPipsSize(false);
            }
            else
            {
                profilePipSize = Settings.CustomPipSize;
            }
            // When the configured row height is larger, the instrument's pip size times the number
            // of whole pips in ClusterRowPriceHeight is added to the row size.
            if (profilePipSize < Settings.ClusterRowPriceHeight)
            {
                int multiply = (int)((decimal)Settings.ClusterRowPriceHeight / instrument.MinimumPipsSize(false));
                profilePipSize += (double)(instrument.MinimumPipsSize(false) * multiply);
            }
            Settings.LastCalculatedProfilePipSize = profilePipSize;
            // BuildProfile reads profile.Levels while holding a lock on that list.
            lock (profile.Levels)
            {
                dictionary3 = global::Charting3.VolumeStatistics.BuildProfile(profile, profilePipSize, Charting3.VolumeStatistics.RoundingMode.Nearest, null);
            }
            if (dictionary3.Count == 0)
            {
                return null;
            }
            // num and num2 start at double.MaxValue and double.MinValue, so after this loop they
            // hold the smallest and largest row values.
            foreach (KeyValuePair<double, Charting3.VolumeStatistics> keyValuePair in dictionary3)
            {
                double key = keyValuePair.Key;
                double num3 = ProfileHasVolumeModeValueAtCurrentLevel(profile, keyValuePair.Value, mode);
                dictionary[key] = FormatVolume(num3, mode, instrument);
                dictionary2[key] = num3;
                num = Math.Min(num, num3);
                num2 = Math.Max(num2, num3);
            }

            // Rows whose absolute value equals the largest magnitude form maxPriceLevels. When
            // every row is 0 the set stays empty, so no row is highlighted.
            double maxAbs = Math.Max(Math.Abs(num2), Math.Abs(num));
            bool showProfileCaption = false;
            // The caption flag is set when mode is one of the displayed data types and
            // CompareProfileCaptionValueWithSettings returns false for the sum of all row values.
            if (Settings.ShowSummaryVolumeInProfile)
            {
                IList<VolumeMode> list = Settings.VolumeOptions.AdditionalDataTypes;
                if (list == null)
                {
                    list = new List<VolumeMode>();
                    list.Add(Settings.VolumeOptions.MainDataType);
                }
                foreach (VolumeMode volumeMode in list)
                {
                    if (mode == volumeMode)
                    {
                        double sum = dictionary2.Values.Sum();
                        if (!this.CompareProfileCaptionValueWithSettings(instrument, sum))
                        {
                            showProfileCaption = true;
                        }
                    }
                }
            }
            // Math.Sign differing between min and max means the delta values change sign across
            // rows, which disables the cluster under that setting.
            if (mode == VolumeMode.Delta || mode == VolumeMode.DeltaPercent || mode == VolumeMode.LevelDeltaPercent)
            {
                if (Settings.GradientVerticalVolumesWithoutZeroCross && Math.Sign(num) != Math.Sign(num2))
                {
                    return null;
                }
            }
            HashSet<double> maxPriceLevels = (maxAbs > 0d) ? new HashSet<double>(from x in dictionary2
                                                                                 where Math.Abs(x.Value) == maxAbs
                                                                                 select x.Key) : new HashSet<double>();
            ProfileSettings ps = Settings.VolumeOptions;
            // Imbalance compares diagonally neighbouring rows. Buy rows are walked upward, so each
            // row's ask meets the bid one row below; sell rows are walked downward, so each row's
            // bid meets the ask one row above.
            if (ps.MainDataType == VolumeMode.VolumeImbalance)
            {
                if (mode == VolumeMode.BuyVolume || mode == VolumeMode.SellVolume)
                {
                    double num4 = 0d;
                    HashSet<double> maxBothPriceLevels = new HashSet<double>();
                    HashSet<double> greenPriceLevels = new HashSet<double>();
                    HashSet<double> redPriceLevels = new HashSet<double>();
                    HashSet<double> nonePriceLevels = new HashSet<double>();
                    IOrderedEnumerable<KeyValuePair<double, double>> orderAscending;
                    if (mode != VolumeMode.SellVolume)
                    {
                        orderAscending = from kvp in dictionary2
                                         orderby kvp.Key ascending
                                         select kvp;
                    }
                    else
                    {
                        orderAscending = from kvp in dictionary2
                                         orderby kvp.Key descending
                                         select kvp;
                    }
                    // The first row in walk order has no neighbour, so it can only join
                    // maxBothPriceLevels.
                    double? prevKeyPriceLevel = null;
                    foreach (KeyValuePair<double, double> kvp in orderAscending)
                    {
                        double keyPriceLevel = kvp.Key;
                        double askVolume = (mode == VolumeMode.BuyVolume) ? kvp.Value : ProfileHasVolumeModeValueAtCurrentLevel(profile, dictionary3[kvp.Key], VolumeMode.BuyVolume);
                        double bidVolume = (mode == VolumeMode.SellVolume) ? kvp.Value : ProfileHasVolumeModeValueAtCurrentLevel(profile, dictionary3[kvp.Key], VolumeMode.SellVolume);
                        double sum = askVolume + bidVolume;

                        // Rows with the largest ask + bid sum are collected, with ties kept.
                        // Because the running maximum starts at 0, rows that all sum to 0 are all
                        // collected.
                        if (sum > num4)
                        {
                            maxBothPriceLevels.Clear();
                            num4 = sum;
                            maxBothPriceLevels.Add(keyPriceLevel);
                        }
                        else if (sum == num4)
                        {
                            maxBothPriceLevels.Add(keyPriceLevel);
                        }

                        if (prevKeyPriceLevel.HasValue)
                        {
                            switch (mode)
                            {
                                // Example: ask 300 at a row and bid 100 one row below give a
                                // smaller side of 100 and a difference of 200%. If either side
                                // reaches the small-volume filter and 200 meets the percentage
                                // filter, the row is green because ask is larger. A larger bid
                                // puts the row in nonePriceLevels.
                                case VolumeMode.BuyVolume:
                                    {
                                        double prevBidVolume = ProfileHasVolumeModeValueAtCurrentLevel(profile, dictionary3[prevKeyPriceLevel.Value], VolumeMode.SellVolume);
                                        double touchesRatio = Math.Min(askVolume, prevBidVolume);
                                        if (touchesRatio > 0.0)
                                        {
                                            double diff = Math.Abs(askVolume - prevBidVolume) / touchesRatio * 100.0;
                                            if (askVolume >= ps.BothSmallVolumeInProfileHighLightFilter || prevBidVolume >= ps.BothSmallVolumeInProfileHighLightFilter)
                                            {
                                                if (askVolume != prevBidVolume && diff >= ps.BothDifferenceInPerSentsInProfileHighLightFilter)
                                                {
                                                    if (askVolume > prevBidVolume)
                                                    {
                                                        greenPriceLevels.Add(keyPriceLevel);
                                                    }
                                                    else
                                                    {
                                                        nonePriceLevels.Add(keyPriceLevel);
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    }
                                // The mirror case: a bid larger than the ask one row above marks
                                // the row red, otherwise none; equal volumes or a zero side mark
                                // nothing.
                                case VolumeMode.SellVolume:
                                    {
                                        double prevAskVolume = ProfileHasVolumeModeValueAtCurrentLevel(profile, dictionary3[prevKeyPriceLevel.Value], VolumeMode.BuyVolume);
                                        double touchesRatio = Math.Min(prevAskVolume, bidVolume);
                                        if (touchesRatio > 0.0)
                                        {
                                            double diff = Math.Abs(prevAskVolume - bidVolume) / touchesRatio * 100.0;
                                            if (prevAskVolume >= ps.BothSmallVolumeInProfileHighLightFilter || bidVolume >= ps.BothSmallVolumeInProfileHighLightFilter)
                                            {
                                                if (prevAskVolume != bidVolume && diff >= ps.BothDifferenceInPerSentsInProfileHighLightFilter)
                                                {
                                                    if (prevAskVolume < bidVolume)
                                                    {
                                                        redPriceLevels.Add(keyPriceLevel);
                                                    }
                                                    else
                                                    {
                                                        nonePriceLevels.Add(keyPriceLevel);
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    }
                            }
                        }
                        prevKeyPriceLevel = kvp.Key;
                    }

                    // Only imbalance with buy or sell mode returns the extended cluster with the
                    // highlight sets.
                    return new BarInfo.PriceCluster(dictionary2, dictionary, maxPriceLevels, num, num2, showProfileCaption, maxBothPriceLevels, redPriceLevels, greenPriceLevels, nonePriceLevels);
                }
            }
            return new BarInfo.PriceCluster(dictionary2, dictionary, maxPriceLevels, num, num2, showProfileCaption);
        }
        /// <summary>
        /// Replaces cs.Clusters with one cluster per displayed data type (AdditionalDataTypes, or
        /// MainDataType alone when that list is null). Null info leaves the previous clusters.
        /// </summary>
        private void UpdateCashItemProfileData(IInstrument ins, Charting3.VolumeStatistics info, BarInfo cs)
        {
            if (info == null)
            {
                return;
            }
            cs.Clusters = new List<BarInfo.PriceCluster>();
            // Trades, total volume and delta are built once and reused both as those modes'
            // clusters and as the three Summary… fields of every cluster.
            BarInfo.PriceCluster tradesCountData = this.ProfileHasMinMaxValues(info, VolumeMode.Trades, ins);
            BarInfo.PriceCluster volumeData = this.ProfileHasMinMaxValues(info, VolumeMode.TotalVolume, ins);
            BarInfo.PriceCluster deltaData = this.ProfileHasMinMaxValues(info, VolumeMode.Delta, ins);
            IList<VolumeMode> list = Settings.VolumeOptions.AdditionalDataTypes;
            if (list == null)
            {
                list = new List<VolumeMode>();
                list.Add(Settings.VolumeOptions.MainDataType);
            }
            foreach (VolumeMode volumeMode in list)
            {
                BarInfo.PriceCluster profileData = null;
                switch (volumeMode)
                {
                    case VolumeMode.TotalVolume:
                        profileData = volumeData;
                        break;
                    case VolumeMode.Delta:
                        profileData = deltaData;
                        break;
                    default:
                        if (volumeMode == VolumeMode.Trades)
                        {
                            profileData = tradesCountData;
                        }
                        else
                        {
                            profileData = this.ProfileHasMinMaxValues(info, volumeMode, ins);
                        }
                        break;
                }
                // Modes whose cluster came back null are dropped, so Clusters can be shorter than
                // the mode list.
                if (profileData != null)
                {
                    profileData.SummaryVolumeByVerticalVolumeData = tradesCountData;
                    profileData.SummaryVolumeByHBidVolumeData = volumeData;
                    profileData.SummaryVolumeByVBidVolumeData = deltaData;
                    cs.Clusters.Add(profileData);
                }
            }
        }
        /// <summary>
        /// Converts the configured caption threshold through ConvertLotsValue for the instrument
        /// before comparing it with sum using the configured comparison symbol.
        /// </summary>
        private bool CompareProfileCaptionValueWithSettings(IInstrument instrument, double sum)
        {
            ComparingSymbols comparingSymbol = Settings.SumProfileCaptionComparingSymbol;
            double value = ChartDrawingUtils.ConvertLotsValue(instrument, Settings.SumProfileCaptionValue, false);
            return Utils.IsValueIsDesiredByComparingSymbols(sum, value, comparingSymbol, -1);
        }
        /// <summary>
        /// Uses the volume mode from Settings; the index is a store index, as in GetVolumeOfMode.
        /// </summary>
        public double GetVolumeByMode(int index)
        {
            return this.GetVolumeOfMode(index, this.Settings.VolumeMode);
        }
        /// <summary>
        /// Takes a store index. Missing intervals or statistics, and modes not listed, give 0.
        /// </summary>
        public double GetVolumeOfMode(int index, VolumeMode volumeMode)
        {
            if (this.CashItem_self == null)
            {
                return 0.0;
            }
            BarItem chartInterval = this.CashItem_self.GetInterval(index);
            if (chartInterval == null || chartInterval.Info == null)
            {
                return 0.0;
            }
            Charting3.VolumeStatistics info = chartInterval.Info;
            switch (volumeMode)
            {
                case VolumeMode.Delta:
                    return info.Delta;
                case VolumeMode.TotalVolume:
                    return info.TotalVolume;
                case VolumeMode.BuyVolume:
                    return info.BuyVolume;
                case VolumeMode.SellVolume:
                    return info.SellVolume;
                case VolumeMode.MaxTickVolume:
                    return info.MaxSize;
                case VolumeMode.MaxAskVolume:
                    return info.GetMaxAskVolume();
                case VolumeMode.MaxBidVolume:
                    return info.GetMaxBidVolume();
                // The …AtPrice modes look up volume at the store's price for this interval at the
                // level Settings.VolumePriceType selects.
                case VolumeMode.VolumeAtPrice:
                    return info.GetVolumeAtPrice(this.CashItem_self[index, this.Settings.VolumePriceType]);
                case VolumeMode.AskVolumeAtPrice:
                    return info.GetAskVolumeAtPrice(this.CashItem_self[index, this.Settings.VolumePriceType]);
                case VolumeMode.BidVolumeAtPrice:
                    return info.GetBidVolumeAtPrice(this.CashItem_self[index, this.Settings.VolumePriceType]);
                case VolumeMode.BuySell:
                    return info.BuyVolume + info.SellVolume;
            }
            return 0.0;
        }
        /// <summary>
        /// Builds a letter profile for one display bar. Every ProfileInfoList sub-interval that
        /// opens within the bar adds its letter to each row from its rounded low to its rounded
        /// high. The method then marks the open and close rows, finds the busiest row, and
        /// optionally the value area and single-letter reversal rows. It fills CellDeltas in the
        /// shape the ColoringType needs, and advances subProfileIndex by ref for the next bar.
        /// </summary>
        private BarInfo.ProfileLevel UpdateAdvancedVPData(BarInfo cs, int index, ref int subProfileIndex, IInstrument ins, CashItemSettings settings)
        {
            if (ProfileInfoList == null || CashItem_self == null || settings == null)
            {
                return null;
            }
            if (ins == null)
            {
                return null;
            }
            if (ProfileInfoList.Count == 0)
            {
                return null;
            }
            // Per-level volume of the bar is read only for the coloring types that colour by bar
            // or level volume.
            Charting3.VolumeStatistics advancedViewProfileList = ShouldLoadMinMaxTime(settings) ? GetVolumeInfo(index) : null;
            int num = this.GetIndex(index);
            long openTime = CashItem_self.GetOpenTime(num);
            long barClose = CashItem_self.GetCloseTime(num);
            // The row height is the instrument's point size, or the smallest whole multiple of it
            // that reaches ProfileRowPriceHeight. Example: point 0.25 and row height 1.1 give
            // ceil(4.4) = 5 points, i.e. 1.25.
            double num2 = ins.PointSize;
            if (ins.PointSize < settings.ProfileRowPriceHeight)
            {
                num2 = (double)((decimal)Math.Ceiling(settings.ProfileRowPriceHeight / num2) * (decimal)num2);
            }
            // Prices are stepped in decimal so that repeated additions land on the same double
            // keys that RoundPrice produces; the dictionary lookups below depend on that match.
            decimal scale = (decimal)num2;
            int profilePeriods = 0;

            // Skips sub-intervals that open before this bar. An open time of -1 during the skip
            // ends the scan with no profile.
            long interval = ProfileInfoList.GetOpenTime(subProfileIndex);
            while (interval < openTime)
            {
                if (interval == -1L)
                {
                    return null;
                }
                interval = ProfileInfoList.GetOpenTime(++subProfileIndex);
            }
            // The bar's own low and high, rounded to rows, bound the reversal scan and the level
            // colouring below.
            double lowPrice = global::Charting3.VolumeStatistics.RoundPrice(Utils.trimDouble(cs.Low, 0d), num2, Charting3.VolumeStatistics.RoundingMode.Nearest, null);
            double highPrice = global::Charting3.VolumeStatistics.RoundPrice(Utils.trimDouble(cs.High, 0d), num2, Charting3.VolumeStatistics.RoundingMode.Nearest, null);

            Dictionary<double, List<int>> cellDeltas = null;
            CashItemSettings.ProfileColoringType mode = settings.ColoringType;
            // Open, close and volume of each sub-interval are read only when per-cell data is
            // requested.
            bool needReadDelta = settings.GetCellData;
            if (needReadDelta)
            {
                cellDeltas = new Dictionary<double, List<int>>();
            }
            Dictionary<double, StringBuilder> profile = new Dictionary<double, StringBuilder>();

            int currentPeriod = 0;
            // For an intraday archive (negative store period, profile period 0), sub-intervals
            // opening up to and including the bar's close are taken, at most −Period of them, so
            // −50 allows 50. Otherwise only sub-intervals opening strictly before the close count.
            bool isIntradayArhive = CashItem_self.Period < 0 && ProfileInfoList.Period == 0;
            while (isIntradayArhive ? (interval <= barClose && currentPeriod < -CashItem_self.Period) : (interval < barClose))
            {
                double subProfileHighPrice = global::Charting3.VolumeStatistics.RoundPrice(ProfileInfoList[subProfileIndex, PriceType.High], num2, Charting3.VolumeStatistics.RoundingMode.Nearest, null);
                // A sub-interval high that rounds to 0 is treated as having no data and ends the
                // profile.
                if (subProfileHighPrice == 0d)
                {
                    break;
                }
                // Letters follow the sub-interval's order within the bar, so the first is 'A' even
                // when the bar starts mid-list.
                char periodChar = GetProfileChar(currentPeriod);
                double subProfileLowPrice = global::Charting3.VolumeStatistics.RoundPrice(ProfileInfoList[subProfileIndex, PriceType.Low], num2, Charting3.VolumeStatistics.RoundingMode.Nearest, null);
                double subProfileOpenPrice = needReadDelta ? global::Charting3.VolumeStatistics.RoundPrice(ProfileInfoList[subProfileIndex, PriceType.Open], num2, Charting3.VolumeStatistics.RoundingMode.Nearest, null) : 0d;
                double subProfileClosePrice = needReadDelta ? global::Charting3.VolumeStatistics.RoundPrice(ProfileInfoList[subProfileIndex, PriceType.Close], num2, Charting3.VolumeStatistics.RoundingMode.Nearest, null) : 0d;
                Charting3.VolumeStatistics subProfileInfo = needReadDelta ? GetVolumeInfoAt(ProfileInfoList, subProfileIndex) : null;

                double price = subProfileLowPrice;
                // profilePeriods counts every letter placed; the value-area target is a percentage
                // of it.
                while (price <= subProfileHighPrice)
                {
                    StringBuilder sb;
                    List<int> deltas = null;
                    if (!profile.TryGetValue(price, out sb))
                    {
                        profile[price] = sb = new StringBuilder(1);
                    }
                    if (needReadDelta && !cellDeltas.TryGetValue(price, out deltas))
                    {
                        cellDeltas[price] = deltas = new List<int>();
                    }
                    sb.Append(periodChar);
                    profilePeriods++;

                    if (needReadDelta)
                    {
                        int value = 0;

                        // All rows of one sub-interval get the same cell value. CellDelta and
                        // CellVolume are expressed in LotSize × LotStep units, truncated to int;
                        // CellDirection is the sign of close minus open. Other coloring types
                        // store 0.
                        switch (mode)
                        {
                            case CashItemSettings.ProfileColoringType.CellDelta:
                                value = subProfileInfo != null ? (int)((decimal)subProfileInfo.Delta / ((decimal)ins.LotSize * ins.LotStep)) : 0;
                                break;
                            case CashItemSettings.ProfileColoringType.CellDirection:
                                value = Math.Sign(subProfileClosePrice - subProfileOpenPrice);
                                break;
                            case CashItemSettings.ProfileColoringType.CellVolume:
                                value = subProfileInfo != null ? (int)((decimal)subProfileInfo.TotalVolume / ((decimal)ins.LotSize * ins.LotStep)) : 0;
                                break;
                        }

                        deltas.Add(value);
                    }
                    // Each row is one step above the last, reaching the rounded high when it is an
                    // exact number of steps away.
                    price = (double)((decimal)price + scale);
                }
                currentPeriod++;
                interval = ProfileInfoList.GetOpenTime(++subProfileIndex);
            }
            if (profile.Count == 0)
            {
                return null;
            }
            BarInfo.ProfileLevel profileLevel = new BarInfo.ProfileLevel();
            profileLevel.CellDeltas = cellDeltas;
            // The open is taken from the bar's first sub-interval and the close from its last;
            // both positions are counted back from where the scan stopped.
            double closestOpenPrice = global::Charting3.VolumeStatistics.RoundPrice(ProfileInfoList[subProfileIndex - currentPeriod, PriceType.Open], num2, Charting3.VolumeStatistics.RoundingMode.Nearest, null);
            double closestClosePrice = global::Charting3.VolumeStatistics.RoundPrice(ProfileInfoList[subProfileIndex - 1, PriceType.Close], num2, Charting3.VolumeStatistics.RoundingMode.Nearest, null);
            // The highlighting replaces letters rather than adding them, so row lengths and the
            // busiest-row choice are unaffected.
            UpdateProfileHighlighting(closestOpenPrice, closestClosePrice, profile);
            double middlePriceValue = 0.0;
            // The busiest row is found only when either the point of control or the value area is
            // shown; otherwise middlePriceValue stays 0.
            if (settings.PointOfControl != CashItemSettings.PointOfControlType.None || settings.ValueArea != CashItemSettings.ValueAreaType.None)
            {
                middlePriceValue = ProfileMiddlePrice(global::Charting3.VolumeStatistics.RoundPrice((cs.High + cs.Low) / 2d, num2, Charting3.VolumeStatistics.RoundingMode.Nearest, null), profile);
                profileLevel.middleLevelVolume = middlePriceValue;
            }
            // The value area grows from the busiest row two rows at a time, toward the side whose
            // next two rows hold more letters. It stops before adding a pair that would take the
            // letter count past ValuePercent of all letters, or when both sides are empty.
            // Example: 100 letters and 70% give a target of 70; starting at 10 letters, a pair
            // above of 8+6 wins over 5+5 below and raises the count to 24.
            if (settings.ValueArea != CashItemSettings.ValueAreaType.None)
            {
                double upper = middlePriceValue;
                double lower = middlePriceValue;
                // The target is compared with num17, the running letter count inside the area,
                // which starts at the busiest row's length.
                double num16 = profilePeriods * settings.ValuePercent / 100d;
                int num17 = profile[middlePriceValue].Length;
                while (true)
                {
                    // A missing row next to the area makes that side count as empty even if rows
                    // exist beyond it. When only the nearer row exists, the boundary moves by one
                    // row instead of two.
                    double num18 = (double)((decimal)upper + scale);
                    double num19 = (double)((decimal)upper + 2m * scale);
                    double num20 = (double)((decimal)lower - scale);
                    double num21 = (double)((decimal)lower - 2m * scale);
                    int num22 = 0;
                    StringBuilder stringBuilder;
                    if (profile.TryGetValue(num18, out stringBuilder))
                    {
                        num22 += stringBuilder.Length;
                        if (profile.TryGetValue(num19, out stringBuilder))
                        {
                            num22 += stringBuilder.Length;
                        }
                        else
                        {
                            num19 = num18;
                        }
                    }
                    int num23 = 0;
                    if (profile.TryGetValue(num20, out stringBuilder))
                    {
                        num23 += stringBuilder.Length;
                        if (profile.TryGetValue(num21, out stringBuilder))
                        {
                            num23 += stringBuilder.Length;
                        }
                        else
                        {
                            num21 = num20;
                        }
                    }
                    // Both sides empty means the whole profile is already inside the area.
                    if (num22 == 0 && num23 == 0)
                    {
                        break;
                    }
                    bool flag7 = true;
                    // Equal pairs are resolved by comparing single rows 3, 4, 5… steps beyond each
                    // boundary. If both run out, the tie goes upward.
                    if (num22 < num23)
                    {
                        flag7 = false;
                    }
                    else if (num22 == num23)
                    {
                        int num24 = 3;
                        while (true)
                        {
                            double num25 = (double)((decimal)upper + num24 * scale);
                            double num26 = (double)((decimal)lower - num24 * scale);
                            int num27 = 0;
                            if (profile.TryGetValue(num25, out stringBuilder))
                            {
                                num27 = stringBuilder.Length;
                            }
                            int num28 = 0;
                            if (profile.TryGetValue(num26, out stringBuilder))
                            {
                                num28 = stringBuilder.Length;
                            }
                            if (num27 > num28)
                            {
                                flag7 = true;
                                break;
                            }
                            if (num27 < num28)
                            {
                                flag7 = false;
                                break;
                            }
                            if (num27 == 0 && num28 == 0)
                            {
                                break;
                            }
                            num24++;
                        }
                    }
                    // The chosen side's pair is added only when it keeps the count at or under the
                    // target; otherwise the area is final.
                    if (flag7)
                    {
                        if (num17 + num22 > num16)
                        {
                            break;
                        }
                        num17 += num22;
                        upper = num19;
                    }
                    else
                    {
                        if (num17 + num23 > num16)
                        {
                            break;
                        }
                        num17 += num23;
                        lower = num21;
                    }
                }
                profileLevel.abovePriceLevel = upper;
                profileLevel.belowPriceLevel = lower;
            }
            // Records rows holding a single letter that come right after a row holding more than
            // one, scanning in the bar's direction: upward for a rising bar, downward otherwise. A
            // missing row resets the previous length to 0. num30 tracks the longest row since the
            // last record.
            if (settings.AllLargeVolumePriceLevel)
            {
                List<double> list = new List<double>();
                int num29 = 0;
                int num30 = 0;
                if (cs.Open < cs.Close)
                {
                    double num31 = lowPrice;
                    while (num31 <= highPrice)
                    {
                        StringBuilder stringBuilder;
                        if (!profile.TryGetValue(num31, out stringBuilder))
                        {
                            num29 = 0;
                        }
                        else
                        {
                            int length = stringBuilder.Length;
                            // Example, lengths in scan order 3,1,1,4,2,1: the second row is
                            // recorded (one after three) and num30 drops to 1. The fourth row
                            // raises it to 4, and the sixth row is recorded (one after two),
                            // setting num30 to 1 again.
                            if (length == 1 && num29 > 1)
                            {
                                list.Add(num31);
                                num30 = 1;
                            }
                            else if (length > num30)
                            {
                                num30 = length;
                            }
                            num29 = length;
                        }
                        num31 = (double)((decimal)num31 + scale);
                    }
                }
                else
                {
                    double num32 = highPrice;
                    while (num32 >= lowPrice)
                    {
                        StringBuilder stringBuilder;
                        if (!profile.TryGetValue(num32, out stringBuilder))
                        {
                            num29 = 0;
                        }
                        else
                        {
                            int length = stringBuilder.Length;
                            if (length == 1 && num29 > 1)
                            {
                                list.Add(num32);
                                num30 = 1;
                            }
                            else if (length > num30)
                            {
                                num30 = length;
                            }
                            num29 = length;
                        }
                        num32 = (double)((decimal)num32 - scale);
                    }
                }
                // When no row longer than one letter follows the last record, that record is
                // dropped; in the example above the sixth row is removed and only the second
                // remains.
                if (num30 < 2 && list.Count > 0)
                {
                    list.RemoveAt(list.Count - 1);
                }
                profileLevel.levelsReversalIndices = list;
            }
            // The '>' marker lengthens the busiest row by one character, so its cell list repeats
            // its last value to keep one value per character.
            if (settings.PointOfControl != CashItemSettings.PointOfControlType.None && settings.PointOfControl == CashItemSettings.PointOfControlType.Marker)
            {
                profile[middlePriceValue].Append('>');
                if (needReadDelta)
                {
                    List<int> list2 = cellDeltas[middlePriceValue];
                    if (list2.Count > 0)
                    {
                        list2.Add(list2[list2.Count - 1]);
                    }
                }
            }
            // The bar's own volume levels are bucketed with the same row height as the letters, so
            // both use the same price keys.
            Dictionary<double, Charting3.VolumeStatistics> dictionary = null;
            if (advancedViewProfileList != null && advancedViewProfileList.Levels != null)
            {
                dictionary = global::Charting3.VolumeStatistics.BuildProfile(advancedViewProfileList, num2, Charting3.VolumeStatistics.RoundingMode.Nearest, null);
            }
            // CellDeltas takes a different shape per coloring type. The per-cell types keep the
            // per-row lists built above. BarDelta and BarDirection store a single sign. LevelDelta
            // and LevelVolume store one value per row.
            switch (mode)
            {
                // BarDelta is the sign of the whole bar's delta, and 0 without volume info.
                case CashItemSettings.ProfileColoringType.BarDelta:
                    profileLevel.CellDeltas = advancedViewProfileList != null ? Math.Sign(advancedViewProfileList.Delta) : 0;
                    break;
                case CashItemSettings.ProfileColoringType.BarDirection:
                    profileLevel.CellDeltas = Math.Sign(cs.Close - cs.Open);
                    break;
                // Rows from the bar's low to its high take the sign of their own level's delta.
                // Rows without a level repeat the last sign below them, and rows below the first
                // known level take that first sign.
                case CashItemSettings.ProfileColoringType.LevelDelta:
                    if (advancedViewProfileList != null && advancedViewProfileList.Levels != null)
                    {
                        Dictionary<double, int> levelSigns = new Dictionary<double, int>();
                        int? firstSign = null;
                        double firstPrice = 0d;
                        int? lastSign = null;
                        double key = lowPrice;
                        while (key <= highPrice)
                        {
                            Charting3.VolumeStatistics level;
                            if (dictionary != null && dictionary.TryGetValue(key, out level) && level != null)
                            {
                                lastSign = Math.Sign(level.Delta);
                                levelSigns[key] = lastSign.Value;
                                if (!firstSign.HasValue)
                                {
                                    firstSign = lastSign;
                                    firstPrice = key;
                                }
                            }
                            else if (lastSign.HasValue)
                            {
                                levelSigns[key] = lastSign.Value;
                            }
                            key = (double)((decimal)key + scale);
                        }
                        // The first known sign is copied down to the bar's low so that no row
                        // below it is left without a value.
                        if (firstSign.HasValue)
                        {
                            double num37 = lowPrice;
                            while (num37 < firstPrice)
                            {
                                levelSigns[num37] = firstSign.Value;
                                num37 = (double)((decimal)num37 + scale);
                            }
                        }
                        profileLevel.CellDeltas = levelSigns;
                    }
                    break;
                // Intensity runs from 100 to 255 in proportion to the row's share of the largest
                // total volume among rows present in the letter profile. Example: maximum 400 and
                // a level of 100 give (int)(155 × 0.25) + 100 = 138. A maximum of 0 gives 255.
                // Gaps are filled as for LevelDelta.
                case CashItemSettings.ProfileColoringType.LevelVolume:
                    if (advancedViewProfileList != null && advancedViewProfileList.Levels != null)
                    {
                        double maxVolume = dictionary.Where(x => profile.ContainsKey(x.Key)).Max(x => x.Value.TotalVolume);
                        Dictionary<double, int> levelIntensity = new Dictionary<double, int>();
                        int? firstIntensity = null;
                        double firstPrice = 0d;
                        int? lastIntensity = null;
                        double key = lowPrice;
                        while (key <= highPrice)
                        {
                            Charting3.VolumeStatistics level;
                            if (dictionary != null && dictionary.TryGetValue(key, out level) && level != null)
                            {
                                lastIntensity = maxVolume != 0d ? (int)(155d * level.TotalVolume / maxVolume) + 100 : 255;
                                levelIntensity[key] = lastIntensity.Value;
                                if (!firstIntensity.HasValue)
                                {
                                    firstIntensity = lastIntensity;
                                    firstPrice = key;
                                }
                            }
                            else if (lastIntensity.HasValue)
                            {
                                levelIntensity[key] = lastIntensity.Value;
                            }
                            key = (double)((decimal)key + scale);
                        }
                        if (firstIntensity.HasValue)
                        {
                            double num38 = lowPrice;
                            while (num38 < firstPrice)
                            {
                                levelIntensity[num38] = firstIntensity.Value;
                                num38 = (double)((decimal)num38 + scale);
                            }
                        }
                        profileLevel.CellDeltas = levelIntensity;
                    }
                    break;
                // Cell volumes become 100–255 intensities by integer arithmetic: a value of 3 with
                // maximum 12 gives 465/12 = 38, plus 100, so 138. A maximum of 0 sets every cell
                // to 255.
                case CashItemSettings.ProfileColoringType.CellVolume:
                    {
                        int maxValue = cellDeltas.Max(x => x.Value.Max());
                        foreach (List<int> list4 in cellDeltas.Values)
                        {
                            for (int i = 0; i < list4.Count; i++)
                            {
                                list4[i] = maxValue != 0 ? (155 * list4[i] / maxValue + 100) : 255;
                            }
                        }
                        break;
                    }
                // Deltas keep their sign: the magnitude is scaled by the largest absolute delta
                // and ±100 is added. Example: −6 with maximum 12 gives −77 − 100 = −177. A zero
                // cell stays 0, and a zero maximum sets every cell to 255.
                case CashItemSettings.ProfileColoringType.CellDelta:
                    {
                        int num35 = Math.Abs(cellDeltas.Max(x => x.Value.Max(y => Math.Abs(y))));
                        foreach (List<int> list5 in cellDeltas.Values)
                        {
                            for (int i = 0; i < list5.Count; i++)
                            {
                                list5[i] = (num35 != 0) ? (155 * list5[i] / num35 + Math.Sign(list5[i]) * 100) : 255;
                            }
                        }
                        break;
                    }
            }
            // The row strings are copied out so the BarInfo holds plain text rather than the
            // builders.
            profileLevel.ProfilePriceLevels = new Dictionary<double, string>(profile.Count);
            foreach (KeyValuePair<double, StringBuilder> keyValuePair in profile)
            {
                profileLevel.ProfilePriceLevels[keyValuePair.Key] = keyValuePair.Value.ToString();
            }
            return profileLevel;
        }
        /// <summary>
        /// Finds where the profile scan should start for a display bar by locating the bar's
        /// level-0 time in ProfileInfoList. It gives 0 when there is no store or profile list, or
        /// when the time is not found.
        /// </summary>
        private int GetProfileIndexByHasProfileInfo(int index)
        {
            if (this.CashItem_self == null)
            {
                return 0;
            }
            if (this.ProfileInfoList == null)
            {
                return 0;
            }
            long num = (long)this.GetValue(index, 0);
            int num2 = this.ProfileInfoList.FindIntervalBE(num);
            if (num2 < 0)
            {
                return 0;
            }
            return num2;
        }
        /// <summary>
        /// Cycles through 52 letters: 0 → 'A', 25 → 'Z', 26 → 'a', 51 → 'z', 52 → 'A' again.
        /// </summary>
        public static char GetProfileChar(int index)
        {
            index %= 52;
            if (index < 26)
            {
                return (char)(65 + index);
            }
            return (char)(97 + index - 26);
        }
        /// <summary>
        /// Marks the open row by replacing its first letter with '@' and the close row by replacing
        /// its last letter with '#'. Row lengths do not change. Example: when open and close share
        /// a one-letter row, the '@' is then replaced by '#'.
        /// </summary>
        private static void UpdateProfileHighlighting(double openPrice, double closePrice, Dictionary<double, StringBuilder> profile)
        {
            StringBuilder stringBuilder;
            if (profile.TryGetValue(openPrice, out stringBuilder))
            {
                stringBuilder.Remove(0, 1).Insert(0, '@');
            }
            StringBuilder stringBuilder2;
            if (profile.TryGetValue(closePrice, out stringBuilder2))
            {
                stringBuilder2.Remove(stringBuilder2.Length - 1, 1).Append('#');
            }
        }
        /// <summary>
        /// Returns the key of the row with the most letters, or, among equally long rows, the one
        /// nearest middlePrice. With an empty profile it gives 0.0; UpdateAdvancedVPData returns
        /// before calling it in that case.
        /// </summary>
        private static double ProfileMiddlePrice(double middlePrice, Dictionary<double, StringBuilder> profile)
        {
            int num = 0;
            double result = 0.0;
            foreach (KeyValuePair<double, StringBuilder> keyValuePair in profile)
            {
                double key = keyValuePair.Key;
                int length = keyValuePair.Value.Length;
                // Only a strictly longer row replaces the current result; ties go to the distance
                // test.
                if (length > num)
                {
                    num = length;
                    result = key;
                }
                else if (length == num && Math.Abs(key - middlePrice) < Math.Abs(result - middlePrice))
                {
                    result = key;
                }
            }
            return result;
        }
        /// <summary>
        /// Fetches the store of profile sub-intervals for a volume-profile series and starts its
        /// reload. The sub-interval period is 10093 unless the time frame mode is a
        /// CustomTimeFrame, whose BuildFromPeriod settings then give the minutes.
        /// </summary>
        private void UpdateProfileInfo(CashItem cashItem, bool reload = true)
        {
            if (cashItem == null)
            {
                return;
            }
            int periodInMinutes = 10093;
            ChartSelection selection;
            if (cashItem != null && cashItem.TimeFrame != null)
            {
                CustomTimeFrame customTimeFrame = cashItem.TimeFrame.Mode as CustomTimeFrame;
                if (customTimeFrame != null)
                {
                    periodInMinutes = ChartSelection.GetPeriodMinutes(customTimeFrame.BuildFromPeriod, customTimeFrame.BuildFromPeriodValue);
                }
            }
            // The profile list uses a copy of the series' time frame with only the period changed.
            selection = cashItem.TimeFrame.CopyWith(periodInMinutes);
            ProfileInfoList = cashItem.Quotes.GetProfileInfoChunk(cashItem.InstrumentDescription, selection);
            // Cell delta and cell volume colouring need volume for every sub-interval, so only
            // those settings register the profile list with the cash manager.
            if (!this.Disposed && ShouldInitializeWithoutFullReload(Settings))
            {
                CashManager manager = this.GetICashManagerCallback();
                if (manager != null)
                {
                    manager.RegistryCallbacks(this, ProfileInfoList);
                }
            }
            // Any running reload is aborted so that only the newest profile list is reloaded.
            try
            {
                if (ReloadIntervalInfoThread != null)
                {
                    ReloadIntervalInfoThread.Abort();
                }
            }
            catch
            {
            }
            if (reload)
            {
                ReloadIntervalInfoThread = AppHost.ThreadPoolHost.Run(new WaitCallback(this.ReloadProfileIntervalInfo));
            }
        }
        /// <summary>
        /// Pool-thread worker for the profile reload, timed from the store's first open time. If
        /// ProfileInfoList is a separate store it is told to reload from there. Cell colouring also
        /// loads its volume history up to the current server time. The finally block clears the
        /// thread field however the worker ends.
        /// </summary>
        private void ReloadProfileIntervalInfo(object data)
        {
            try
            {
                if (ProfileInfoList == null)
                {
                    return;
                }
                long pIdFrom = CashItem_self.GetOpenTime(0);
                // A negative open time for the first interval is taken to mean the store has no
                // bars yet, and nothing is loaded.
                if (pIdFrom < 0L)
                {
                    return;
                }
                if (CashItem_self != ProfileInfoList)
                {
                    ProfileInfoList.BeginReloadMe(pIdFrom);
                }
                if (!Disposed && ShouldInitializeWithoutFullReload(Settings))
                {
                    CashManager manager = this.GetICashManagerCallback();
                    if (manager != null)
                    {
                        manager.LoadVolumeHistoryPeriod(ProfileInfoList, Settings.ArchiveInterval, pIdFrom, Utils.ServerUtcTime.Ticks, null, false);
                    }
                }
            }
            finally
            {
                ReloadIntervalInfoThread = null;
            }
        }
        /// <summary>
        /// True for the coloring types that read the bar's own per-level volume (LevelDelta,
        /// BarDelta, LevelVolume).
        /// </summary>
        private static bool ShouldLoadMinMaxTime(CashItemSettings settings)
        {
            CashItemSettings.ProfileColoringType coloring = settings.ColoringType;
            return coloring == CashItemSettings.ProfileColoringType.LevelDelta || coloring == CashItemSettings.ProfileColoringType.BarDelta || coloring == CashItemSettings.ProfileColoringType.LevelVolume;
        }
        /// <summary>
        /// True for the coloring types that read per-sub-interval volume (CellDelta, CellVolume);
        /// only those register the profile list and load its volume.
        /// </summary>
        private static bool ShouldInitializeWithoutFullReload(CashItemSettings settings)
        {
            CashItemSettings.ProfileColoringType coloring = settings.ColoringType;
            return coloring == CashItemSettings.ProfileColoringType.CellDelta || coloring == CashItemSettings.ProfileColoringType.CellVolume;
        }
        /// <summary>
        /// Live quotes reach the series through the store's QuoteReceived event subscribed in the
        /// CashItem setter, not through this interface method.
        /// </summary>
        void IQuoteListener.newQuote(QuoteMessage message)
        {
        }
        /// <summary>
        /// Ticks covered by the prefix slots; example: 3 slots of one minute give 1,800,000,000.
        /// </summary>
        public long PrefixTicks
        {
            get
            {
                return sessInfoOffsetInBars * BarSizeInTicks;
            }
        }
        /// <summary>
        /// RecalcIndices moves BarsMinTime back by PrefixTicks when prefix slots exist, so the
        /// first real bar's start is read from the ChartBar that follows the PrefixBar.
        /// </summary>
        public long FirstBarTime
        {
            get
            {
                if (sessInfoOffsetInBars > 0 && Profiles[0] is PrefixBar && Profiles.Count > 1)
                {
                    return Profiles[1].FromInterval;
                }

                return BarsMinTime;
            }
        }
        /// <summary>
        /// Any change of the prefix count renumbers every bar, so the maps are rebuilt at once.
        /// </summary>
        public void SetPrefixBars(int count, bool clearPrev = true)
        {
            sessInfoOffsetInBars = count;
            RecalcIndices();
        }

        #region Fields

        /// <summary>
        /// The bar store the series shows (set through CashItem) and the store of the profile
        /// intervals of a volume-profile series.
        /// </summary>
        protected internal CashItem CashItem_self;
        /// <summary>
        /// Returns the same object as the CashItem property.
        /// </summary>
        public override CashItem GetCashItem() { return CashItem_self; }
        protected internal CashItem ProfileInfoList;
        public CashItemSettings Settings { get; set; }
        public CashItemSettings settings => Settings;
        /// <summary>
        /// Replaced as a whole by each successful BuildBarInfos pass; the aliases below all return
        /// this same list.
        /// </summary>
        protected internal BarInfoList ProfileData;
        public BarInfoList Bars => ProfileData;
        /// <summary>The bars the series shows (built for the visible span); the bar statistics shade their cells by them.</summary>
        public BarInfoList IndicatorItems => ProfileData;
        /// <summary>
        /// The empty (prefix) bars before the first real bar, which shift every bar index; a
        /// reloaded series takes the old one's so the view keeps its place.
        /// </summary>
        public int Offset { get { return sessInfoOffsetInBars; } set { SetPrefixBars(value); } }
        public BarInfoList BarInfos => ProfileData;
        public BarInfoList ecb => ProfileData;
        /// <summary>
        /// ChartBar runs and gap markers in interval order; GetIndexForValue binary-searches them
        /// by FromInterval.
        /// </summary>
        protected internal List<ChartBar> Profiles;
        protected internal List<int> barsIndices;
        /// <summary>The source index of each bar of the series (a negative value marks a filled gap bar).</summary>
        public List<int> BarIndexes => barsIndices;
        /// <summary>
        /// Start ticks of filler bars, addressed by the negated barsIndices codes; position 0 is a
        /// placeholder.
        /// </summary>
        protected internal List<long> intervalsIndices;
        /// <summary>
        /// Divisor for positions inside a ChartBar run. The setter computes it from the period, and
        /// RecalcIndicesUtc adds it to a bar's start to get its end.
        /// </summary>
        protected internal long IntervalSizeInTicks;
        /// <summary>
        /// Step for prefix slots and for times before the first or after the last bar.
        /// </summary>
        protected internal long BarSizeInTicks;
        /// <summary>
        /// Start tick of the first bar, moved back by PrefixTicks when prefix slots exist.
        /// </summary>
        protected internal long BarsMinTime;
        /// <summary>
        /// End tick of the last bar. The rebuilds set it, and for server-bounded bars new quotes
        /// update it.
        /// </summary>
        protected internal long BarsTime;
        protected internal bool useBarsIntervalFromServer;
        protected internal bool isMonthBasedInterval;
        /// <summary>
        /// Tick width used only by FindIndexAt's fallback for times before the first bars; 1.0 when
        /// there is no store or the period is 0.
        /// </summary>
        protected internal double maxSupportedIntervalsPerBar;
        protected internal int sessInfoOffsetInBars;
        protected internal RangeKind dateCustomRange;
        protected internal DateTime dateFrom;
        protected internal DateTime dateTo;
        /// <summary>
        /// Set by Dispose; BuildBarInfos, UpdateProfileInfo and the profile reload worker check it
        /// before doing more work.
        /// </summary>
        protected internal bool Disposed;
        /// <summary>
        /// Non-null only when this series is an ExtraDataSeries; read by BuildBarInfos.
        /// </summary>
        protected internal ExtraDataSeries forecastChartDrawer;
        /// <summary>
        /// The running volume-load thread; aborted before a new load starts and by StopWorkers.
        /// </summary>
        protected internal System.Threading.Thread VolumeData_thread;
        /// <summary>
        /// The running profile-reload thread; aborted before a new reload starts and by
        /// StopWorkers, and cleared by the worker itself.
        /// </summary>
        protected internal System.Threading.Thread ReloadIntervalInfoThread;
        /// <summary>
        /// Captured from the constructor's token argument and passed to every volume load; it stays
        /// default when none was given.
        /// </summary>
        protected internal System.Threading.CancellationToken _tradingCancellationToken;

        #endregion
    }
}
