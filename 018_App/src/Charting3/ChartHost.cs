using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.message;
using Indicators;
using LorbeVik.Cache.Instruments;
using OrderTypes;
using TradeHistory;

namespace Charting3
{
    /// <summary>
    /// The bars of one instrument and time frame, and the indicators attached to them. Bars are
    /// kept oldest first; the subclasses fill them from history and quotes (ForwardingChart,
    /// MultiInstrumentChart, DirectChartSource) and tell the indicators of each new bar and quote:
    /// a new bar is NextBar(…) on every indicator, a quote OnQuote(this, …).
    /// </summary>
    public abstract class ChartHost : IBarCollection, App.Alerts.IQuoteListener
    {
        /// <summary>
        /// Most bars one history request asks the server for: the console's least and first value of
        /// its max bars in a history request.
        /// </summary>
        public const int MaxBarsCount = 100000;

        /// <summary>
        /// The bars one history request asks for, as set in the console (MaxBarsCount until set).
        /// </summary>
        public static int MaxBarsInRequest { get; set; } = MaxBarsCount;

        /// <summary>
        /// Most bars a series built from other bars keeps; older ones are dropped (TrimHistory).
        /// </summary>
        protected const int MaxAllowedBars = 1000000;

        /// <summary>
        /// Bars kept whole when the history is compacted.
        /// </summary>
        private const int CompactKeep = 2000;

        protected readonly object syncRoot = new object();

        protected List<BaseInterval> bars = new List<BaseInterval>();
        protected int barsCount;
        protected long firstBarTicks;
        protected bool compactHistory;
        protected int compactedIndex;
        protected BaseInterval emptyBar = new BaseInterval();

        protected InstrumentDescription instrumentDescription;
        protected QuoteCache parentCache;
        protected TimeFrameInfo timeFrameInfo;
        protected int period;
        protected int dataType;
        protected ChartDataType chartDataType;
        protected SpreadItem spread;
        protected IInstrument baseInstrument;
        protected bool useSessions;
        protected long serverOffset;

        /// <summary>
        /// The indicators that run on these bars.
        /// </summary>
        protected List<IScriptItem> listeners = new List<IScriptItem>();

        protected ChartHost(InstrumentDescription instrDescr, QuoteCache parent, TimeFrameInfo timeFrameInfo, bool compactHistory, bool potentiallyBigData)
        {
            this.instrumentDescription = instrDescr;
            this.parentCache = parent;
            this.timeFrameInfo = timeFrameInfo ?? new TimeFrameInfo();
            this.period = this.timeFrameInfo.Period;
            this.dataType = this.timeFrameInfo.HistoryType;
            this.chartDataType = this.timeFrameInfo.ChartDataType;
            this.compactHistory = compactHistory;
            this.PotentiallyBigData = potentiallyBigData;
            this.useSessions = true;
        }

        #region Identity

        public InstrumentDescription InstrumentDescription => instrumentDescription;

        /// <summary>
        /// Key of the instrument in the catalogs.
        /// </summary>
        public string Symbol => instrumentDescription != null ? instrumentDescription.InstrumentName : null;

        /// <summary>
        /// The quote cache the bars come from.
        /// </summary>
        public QuoteCache Quotes => parentCache;

        public TimeFrameInfo TimeFrame => timeFrameInfo;

        /// <summary>
        /// Period code (Charting3.PeriodHelper): minutes, 0 for ticks, negative for tick bars.
        /// </summary>
        public int Period => period;

        /// <summary>
        /// History type: 1 bid, 1000 ask, 4 trades.
        /// </summary>
        public int HistoryType => dataType;

        public ChartDataType ChartDataType => chartDataType;

        /// <summary>
        /// 0 for bars of single quotes (tick charts), 1 for bars that span a period.
        /// </summary>
        public int ChartType => period == 0 ? 0 : 1;

        /// <summary>
        /// Spread plan applied to the quotes of this series.
        /// </summary>
        public SpreadItem SpreadSettings => spread;

        /// <summary>
        /// Whether the series may hold so many bars that indicator lines should not be kept in
        /// memory (IndicatorBase swaps their vectors when it is set).
        /// </summary>
        public bool PotentiallyBigData { get; set; }

        /// <summary>
        /// The instrument of the bars; the series built on a vendor's catalog look it up there.
        /// </summary>
        public virtual IInstrument GetInstrument()
        {
            return baseInstrument;
        }

        /// <summary>
        /// Whether a history load is running.
        /// </summary>
        public bool Loading { get; protected set; }

        /// <summary>
        /// The trading account of the chart that shows these bars (the first attached indicator's
        /// chart that has one), or null.
        /// </summary>
        public Account getAccount()
        {
            foreach (IScriptItem item in listeners)
            {
                Account account = item.MainChart != null ? item.MainChart.getAccount() : null;
                if (account != null)
                {
                    return account;
                }
            }
            return null;
        }

        #endregion

        #region Bars

        public virtual int Count => barsCount;

        /// <summary>
        /// Index of the first bar that holds data (the bars before it were compacted away).
        /// </summary>
        public int FirstIndex => compactedIndex;

        /// <summary>
        /// Index of the first bar that came from the history load (the bars before it were built
        /// from quotes); the subclasses set it as they load.
        /// </summary>
        public int LoadedIndex { get; protected set; }

        /// <summary>
        /// Empties the bars; the indicators stay attached.
        /// </summary>
        public virtual void Clear()
        {
            lock (syncRoot)
            {
                bars.Clear();
                barsCount = 0;
                compactedIndex = 0;
                LoadedIndex = 0;
            }
        }

        /// <summary>
        /// The price of bar index (0 the oldest): open, close, high and low are the bar's values;
        /// median, typical and weighted are computed from them; 0 where there is no bar.
        /// </summary>
        public virtual double this[int index, PriceType priceType]
        {
            get
            {
                // Read under the writers' lock: a reload or clear on another thread (a back test's quote
                // generation reads on its own) changes the bars and their count in two steps.
                double[] values;
                lock (syncRoot)
                {
                    if (index < 0 || index >= barsCount)
                        return 0d;
                    values = bars[index].Values;
                }
                int column = (int)priceType;
                if (column < values.Length && column <= (int)PriceType.Low)
                    return values[column];
                if (values.Length < 4)
                    return values[values.Length - 1];
                double open = values[0], close = values[1], high = values[2], low = values[3];
                switch (priceType)
                {
                    case PriceType.Medium:
                        return (high + low) / 2;
                    case PriceType.Typical:
                        return (high + low + close) / 3;
                    case PriceType.Weihgted:
                        return (high + low + close + close) / 4;
                    default:
                        return close;
                }
            }
        }

        /// <summary>
        /// A column of bar index as the bar records hold them: 0 the open time, then the values
        /// (open, close, high, low; bid and ask for quote bars), then the volume; 7 the close time.
        /// </summary>
        public virtual double this[int index, int column]
        {
            get
            {
                var bar = bars[index];
                if (column == 0)
                    return bar.LeftTicks;
                if (column == 7)
                    return bar.RightTicks;
                if (column <= bar.Values.Length)
                    return bar.Values[column - 1];
                return bar.Volume;
            }
        }

        IBarInfo IBarCollection.this[int index] => bars[index];

        /// <summary>
        /// The volume of bars of trades is the traded volume; the bars of quotes count quotes.
        /// </summary>
        public VolumeHistoryMode GetVolumeHistoryMode()
        {
            return dataType == 4 ? VolumeHistoryMode.Actual : VolumeHistoryMode.FromQuotes;
        }

        /// <summary>
        /// A time bar's right border is the next bar's left one.
        /// </summary>
        public bool IsIncludeRightBorder => period > 0;

        public BaseInterval GetInterval(int index)
        {
            // Read under the writers' lock, as the price readers: a reader that checked the count before a reload on
            // another thread gets none rather than an index of the old count in the new bars.
            lock (syncRoot)
                return index >= 0 && index < barsCount ? bars[index] : null;
        }

        /// <summary>
        /// A copy of the bars, taken under the lock that the bars are added under (for readers on
        /// other threads).
        /// </summary>
        public BaseInterval[] CopyItems()
        {
            lock (syncRoot)
            {
                return bars.ToArray();
            }
        }

        /// <summary>
        /// The bars under the name the multi-instrument chart reads them by.
        /// </summary>
        internal List<BaseInterval> b => bars;

        /// <summary>
        /// Open time of bar index in ticks; -1 for an index outside the bars (the pattern renderer
        /// stops on a negative answer).
        /// </summary>
        public long GetOpenTime(int index)
        {
            lock (syncRoot)
                return index >= 0 && index < barsCount ? bars[index].LeftTicks : -1L;
        }

        /// <summary>
        /// Close time of bar index in ticks (the right edge of the bar); -1 for an index outside
        /// the bars, as GetOpenTime.
        /// </summary>
        public long GetCloseTime(int index)
        {
            lock (syncRoot)
                return index >= 0 && index < barsCount ? bars[index].RightTicks : -1L;
        }

        public double GetVolume(int index)
        {
            // Under the writers' lock, as GetInterval: a quote thread that counted the bars before a reload gets 0.
            lock (syncRoot)
                return index >= 0 && index < barsCount ? bars[index].Volume : 0;
        }

        /// <summary>
        /// Ask-side volume of bar index (the bid-side volume is GetVolume).
        /// </summary>
        public double GetVolumeAsk(int index)
        {
            // Under the writers' lock, as GetInterval: a quote thread that counted the bars before a reload gets 0.
            lock (syncRoot)
                return index >= 0 && index < barsCount ? bars[index].AskVolume : 0;
        }

        /// <summary>
        /// Volume and tick count of bar index; null where the bar has none.
        /// </summary>
        public void GetVolumeAndTicks(int index, out double? volume, out long? ticks)
        {
            var bar = bars[index];
            volume = double.IsNaN(bar.Volume) ? null : bar.Volume;
            ticks = bar.TickCount > 0 ? bar.TickCount : null;
        }

        /// <summary>
        /// True range of bar index: from the lower of its low and the previous close to the higher
        /// of its high and the previous close.
        /// </summary>
        public double GetTrueRange(int index)
        {
            double high = this[index, PriceType.High];
            double low = this[index, PriceType.Low];
            if (index > 0)
            {
                double previousClose = this[index - 1, PriceType.Close];
                high = Math.Max(high, previousClose);
                low = Math.Min(low, previousClose);
            }
            return high - low;
        }

        /// <summary>
        /// Index of the bar that holds the time, -1 when none does.
        /// </summary>
        public int FindIntervalBE(long ticks)
        {
            int index = IndexOf(ticks);
            return index >= 0 && bars[index].LeftTicks <= ticks && (ticks < bars[index].RightTicks || index == barsCount - 1 || bars[index].LeftTicks == ticks) ? index : -1;
        }

        /// <summary>
        /// The last bar that opens at or before the time, -1 when the time is before every bar.
        /// </summary>
        public int IndexOf(long ticks)
        {
            return IndexOf(bars, ticks, 0, barsCount - 1, false);
        }

        /// <summary>
        /// Binary search of bars from..to (opening times ascending): with exact the bar that opens
        /// at the time, else the last bar that opens at or before it; -1 when there is none.
        /// </summary>
        public static int IndexOf(List<BaseInterval> list, long ticks, int from, int to, bool exact)
        {
            int found = -1;
            while (from <= to)
            {
                int middle = (from + to) / 2;
                long left = list[middle].LeftTicks;
                if (left == ticks)
                    return middle;
                if (left < ticks)
                {
                    found = middle;
                    from = middle + 1;
                }
                else
                {
                    to = middle - 1;
                }
            }
            return exact ? -1 : found;
        }

        /// <summary>
        /// Drops the bars after index.
        /// </summary>
        public void Truncate(int index)
        {
            lock (syncRoot)
            {
                int keep = Math.Max(0, Math.Min(index + 1, bars.Count));
                bars.RemoveRange(keep, bars.Count - keep);
                barsCount = bars.Count;
            }
        }

        /// <summary>
        /// Adds the quote's trade to the volume at price of the bar it falls in (its statistics, by
        /// the brokers of a cluster time frame); the bar's volume is counted by the series itself.
        /// </summary>
        public void UpdateVolume(QuoteMessage message, BaseInterval interval)
        {
            interval?.UpdateInfo(message, (timeFrameInfo?.Mode as ClusterAnalysis)?.Broker ?? CashFilter.Default);
        }

        /// <summary>
        /// The bar changed in place (a quote modified it).
        /// </summary>
        public event Action<BaseInterval> IntervalModified;

        internal void aipm(BaseInterval interval)
        {
            IntervalModified?.Invoke(interval);
        }

        /// <summary>
        /// Start of the period that holds the time.
        /// </summary>
        public static DateTime AlignTime(DateTime time, int period, long serverOffset)
        {
            return new DateTime(BaseInterval.AlignToPeriodStart(time.Ticks + serverOffset, period) - serverOffset);
        }

        public static DateTime RoundTime(DateTime time, int period)
        {
            return AlignTime(time, period, 0L);
        }

        /// <summary>
        /// Keeps the newest bars when the history is compacted: older ones become one empty bar.
        /// </summary>
        protected void CompactHistory()
        {
            int last = barsCount - 1 - CompactKeep;
            for (int i = compactedIndex; i < last; i++)
                bars[i] = emptyBar;
            compactedIndex = Math.Max(compactedIndex, last);
        }

        #endregion

        #region Vectors for indicators

        /// <summary>
        /// A line vector for an indicator computed on the series.
        /// </summary>
        public static VectorBase CreateDataVector(ChartHost host)
        {
            return new VectorBase();
        }

        #endregion

        #region Indicators

        /// <summary>
        /// The indicators attached to the series.
        /// </summary>
        public List<IScriptItem> Indicators => listeners;

        /// <summary>
        /// Attaches the indicator; the caller refreshes it (Refresh) to compute its history.
        /// </summary>
        public bool ContainsIndicator(IScriptItem indicator)
        {
            lock (listeners)
            {
                return listeners.Contains(indicator);
            }
        }

        public IScriptItem AddIndicator(IScriptItem indicator)
        {
            if (indicator == null)
                return null;
            lock (listeners)
            {
                if (!listeners.Contains(indicator))
                    listeners.Add(indicator);
            }
            // A strategy leaving its chart drops the old chart (Parent's setter): an indicator
            // already on these bars keeps them.
            if (indicator.Parent != this)
                indicator.Parent = this;
            return indicator;
        }

        /// <summary>
        /// Detaches the indicator; with dispose its Complete runs and it is disposed.
        /// </summary>
        public IScriptItem RemoveIndicator(IScriptItem indicator, bool dispose)
        {
            if (indicator == null)
                return null;
            lock (listeners)
                listeners.Remove(indicator);
            if (dispose)
            {
                indicator.Complete();
                indicator.Dispose();
            }
            return indicator;
        }

        /// <summary>
        /// A new bar: every indicator adds its slot and, with callBound, runs on it (as history
        /// while a load is running).
        /// </summary>
        protected void RefreshWithNewBar(bool callBound)
        {
            foreach (var indicator in listeners.ToArray())
            {
                // A strategy takes its bars through ProcessBars: no Update while it is off.
                if (indicator is CustomColumnFactory strategy)
                    strategy.ProcessBars(this, callBound, Loading);
                else
                    indicator.NextBar(callBound, Loading);
            }
            OnNewBarIsAdded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Recomputes every indicator over all the bars.
        /// </summary>
        protected void RefreshIndicators()
        {
            foreach (var indicator in listeners.ToArray())
                indicator.Refresh(false);
        }

        /// <summary>
        /// A quote changed the last bar, and the series ran its indicators on it: QuoteReceived is raised.
        /// </summary>
        protected void RaiseQuote(QuoteMessage message)
        {
            OnSetQuoteMessage?.Invoke(this, message);
            QuoteReceived?.Invoke(this, message);
        }

        /// <summary>
        /// The chart is told to redraw the bars.
        /// </summary>
        protected void RefreshBars(bool all)
        {
            BarsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Bars were added (history grew from oldCount to newCount).
        /// </summary>
        protected virtual void OnHistoryExpanded(int oldCount, int newCount)
        {
            backupedModified?.Invoke(this, oldCount, newCount);
            BarsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The history finished loading: the indicators are computed on it.
        /// </summary>
        protected virtual void OnHistoryLoaded()
        {
            RefreshIndicators();
            HistoryLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called with each live quote before it builds bars.
        /// </summary>
        protected virtual void PrepareQuote(QuoteMessage message)
        {
        }

        public event EventHandler OnNewBarIsAdded;

        public event Action<ChartHost, QuoteMessage> OnSetQuoteMessage;

        public event Action<ChartHost, QuoteMessage> QuoteReceived;

        public event EventHandler BarsChanged;

        public event EventHandler HistoryLoaded;

        /// <summary>
        /// The bars were replaced by a history reload.
        /// </summary>
        public event EventHandler UCashItem;

        /// <summary>
        /// Bars were added: the old and the new count.
        /// </summary>
        public event HistoryBackupedModified backupedModified;

        #endregion

        #region Loading

        /// <summary>
        /// Loads count bars of history in the background; callBack runs when they are there.
        /// </summary>
        public virtual bool BeginReload(int count, EventHandler callBack, bool forceDownload, HistoryRequest historyParams)
        {
            return Reload(count, callBack, forceDownload, historyParams);
        }

        public virtual bool Reload(int count, EventHandler callBack, bool forceDownload, HistoryRequest historyParams)
        {
            callBack?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public bool BeginReloadMe(long fromTicks)
        {
            var request = new HistoryRequest { Options = timeFrameInfo, StartTicks = fromTicks, EndTicks = com.TalnoNor.Trading.util.Utils.ServerUtcTime.Ticks };
            request.SetInstrument(GetInstrument());
            return BeginReload(barsCount + 1, null, true, request);
        }

        /// <summary>
        /// The chart is told to redraw the bars (a chunk of history was filled in).
        /// </summary>
        public void Refresh()
        {
            RefreshBars(true);
        }

        /// <summary>
        /// Bars were changed in place: what the indicators computed on them is dropped and
        /// computed anew.
        /// </summary>
        public void ResetCache()
        {
            RefreshIndicators();
        }

        /// <summary>
        /// The close time of the last bar (DateTime.MinValue without bars).
        /// </summary>
        public DateTime EndOfHistory
        {
            get
            {
                lock (syncRoot)
                {
                    return barsCount > 0 ? new DateTime(bars[barsCount - 1].RightTicks) : DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// The time left until the current bar closes ("mm:ss", "h:mm:ss" past an hour); empty for
        /// tick charts, without bars or once the bar's time is over. A series of bars of another
        /// kind (range, renko, kagi ...) tells its own: what is left to its next bar.
        /// </summary>
        public virtual string GetTimeToNext()
        {
            long openTicks;
            lock (syncRoot)
            {
                if (period <= 0 || barsCount == 0)
                    return string.Empty;
                openTicks = bars[barsCount - 1].LeftTicks;
            }
            TimeSpan left = new DateTime(openTicks).AddMinutes(period) - com.TalnoNor.Trading.util.Utils.ServerUtcTime;
            if (left <= TimeSpan.Zero)
                return string.Empty;
            return left.TotalHours >= 1 ? string.Format("{0}:{1:mm\\:ss}", (int)left.TotalHours, left) : left.ToString("mm\\:ss");
        }

        /// <summary>
        /// The data manager the indicators of these bars are added to (the one of the bars' quote
        /// cache, else the application's).
        /// </summary>
        public TradingDataManager Controller
        {
            get { return parentCache?.GetVendorCatalog()?.TradeConnection ?? TradeApplication.Instance?.TradeManager; }
        }

        /// <summary>
        /// Replaces the bars with the given history (oldest first) and computes the indicators on
        /// them.
        /// </summary>
        public virtual void Reload(List<BaseInterval> data, int serverOffset)
        {
            lock (syncRoot)
            {
                bars = new List<BaseInterval>(data ?? new List<BaseInterval>());
                barsCount = bars.Count;
                firstBarTicks = barsCount > 0 ? bars[0].LeftTicks : 0;
                this.serverOffset = serverOffset;
                compactedIndex = 0;
            }
            UCashItem?.Invoke(this, EventArgs.Empty);
            OnHistoryLoaded();
        }

        /// <summary>
        /// A live quote for the instrument.
        /// </summary>
        public virtual void newQuote(QuoteMessage message)
        {
        }

        /// <summary>
        /// The series is no longer used: its indicators are completed and detached.
        /// </summary>
        public virtual void Remove()
        {
            foreach (var indicator in listeners.ToArray())
                RemoveIndicator(indicator, false);
        }

        /// <summary>
        /// The series of the instrument and time frame: the quote cache's own when there is one
        /// (it feeds it quotes), else a new one. subscribe asks for live quotes; loadHistory starts
        /// loading the history of a series that has none yet.
        /// </summary>
        public static ChartHost GetOrCreate(InstrumentDescription instrDescr, TimeFrameInfo timeFrameInfo, QuoteCache cache, bool subscribe, bool loadHistory, bool onlyCached)
        {
            var existing = cache != null && instrDescr != null ? cache[instrDescr, timeFrameInfo] : null;
            if (existing == null)
                return CreateCashItem(instrDescr, timeFrameInfo, cache, subscribe, loadHistory, onlyCached);
            if (loadHistory && existing.Count == 0 && !existing.Loading)
                LoadHistory(existing);
            return existing;
        }

        /// <summary>
        /// A new series of the instrument and time frame, of the kind its chart data type asks
        /// for (ForwardingChart.CreateChartSource), its history loading when loadHistory.
        /// </summary>
        public static ChartHost CreateCashItem(InstrumentDescription instrDescr, TimeFrameInfo timeFrameInfo, QuoteCache cache, bool subscribe, bool loadHistory, bool onlyCached)
        {
            ChartHost item = ForwardingChart.CreateChartSource(instrDescr, cache, timeFrameInfo, subscribe);
            if (loadHistory)
                LoadHistory(item);
            return item;
        }

        /// <summary>
        /// Starts loading the series' history in the background (Loading is set until it is there).
        /// A series of an instrument its cache does not know (yet) has no history to ask for.
        /// </summary>
        private static void LoadHistory(ChartHost item)
        {
            IInstrument instrument = item.GetInstrument();
            if (instrument == null)
                return;
            HistoryRequest request = new HistoryRequest { Options = item.TimeFrame };
            request.SetInstrument(instrument);
            item.BeginReload(MaxBarsInRequest, null, false, request);
        }

        /// <summary>
        /// Loads the history on a thread of its own and hands its bars to apply (the caller is on a
        /// worker already, waits for the load and raises its after-load notice when this returns).
        /// A caller aborted meanwhile (a newer load replaces it) stops in the wait: the server read
        /// ends on the load's own thread and its bars are dropped.
        /// </summary>
        public static void LoadAsync(Func<HistoryRequest, List<BaseInterval>> load, HistoryRequest request, Action<List<BaseInterval>> apply)
        {
            List<BaseInterval> bars = null;
            System.Threading.Thread loader = new System.Threading.Thread(() =>
            {
                try
                {
                    bars = load(request);
                }
                catch (Exception ex)
                {
                    com.TalnoNor.Trading.util.Utils.LogException(ex);
                }
            }) { IsBackground = true, Name = "History load" };
            loader.Start();
            loader.Join();
            try
            {
                apply(bars);
            }
            catch (Exception ex)
            {
                com.TalnoNor.Trading.util.Utils.LogException(ex);
            }
        }

        #endregion
    }
}
