/*
 * Builds a synthetic chart whose bars are the weight-multiplied sums of component charts' bars
 * that line up in time. A component chart is requested for each portfolio instrument, or two per
 * instrument (HistoryType 1 and 1000) when a positive step uses 1 or 1000. Reloads are sent to
 * every component, and once none is loading, HandleOnCashItemAdded rebuilds the bars, refreshes
 * indicators, starts one queued reload and runs the stored callback. Live component quotes extend
 * or update the tail bars through CalculationData(long). A negative step instead resamples a
 * single chart of the portfolio's own instrument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ChartHistory;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.message;
using OrderTypes;
using TradeHistory;
using LorbeVik.Cache.Instruments;

namespace Charting3
{
    /// <summary>
    /// Synthetic chart whose bars are the weighted sum of component charts' bars, kept in
    /// cashItemsSource keyed by instrument and then by HistoryType.
    /// </summary>
    public class MultiInstrumentChart : ChartHost, IDisposable
    {
        /// <summary>
        /// Lower bound on the bar count asked of components once a reload needs more bars than are
        /// held: count 50 with barsCount 10 becomes 600, while count 50 with barsCount 80 stays 50.
        /// </summary>
        private const int MinReloadCount = 600;

        /// <summary>
        /// Portfolio whose Instruments become the component charts; it is also passed to each
        /// MultiBarContainer for weights, and its FormulaChanged and SymbolsChanged events drive
        /// rebuilds until Dispose detaches them.
        /// </summary>
        private Trading.Orders.PortfolioInstrument MultiPerCach;
        /// <summary>
        /// Outer key is the component instrument, inner key its HistoryType; when both step 1
        /// and 1000 are needed, each instrument holds two charts.
        /// </summary>
        private Dictionary<InstrumentDescription, Dictionary<int, ChartHost>> cashItemsSource;
        /// <summary>
        /// True while reload is sending requests to components; HandleOnCashItemAdded and the quote
        /// handler return early in that window, so component events fired mid-dispatch do not merge
        /// half-loaded data, and reload runs the merge itself afterwards.
        /// </summary>
        private bool LoadingCashItemSource;
        /// <summary>
        /// When false, the portfolio's FormulaChanged and SymbolsChanged events leave this chart
        /// unchanged.
        /// </summary>
        private bool allowRefreshMultiCashItemHimself;
        /// <summary>
        /// Callback of a reload that fetched data; run once all components have finished and merged.
        /// </summary>
        private EventHandler pendingReloadCallBack;
        /// <summary>
        /// Reloads asked for while a load was running, started one at a time after each merge.
        /// </summary>
        private readonly List<HistoryRequest> reloadHistoryParamsQueue = new List<HistoryRequest>();

        #region For Use
        /// <summary>
        /// The base gets a synthetic description built from the portfolio's display name;
        /// components are built before the portfolio events are hooked.
        /// </summary>
        public MultiInstrumentChart(Trading.Orders.PortfolioInstrument muliInstr, QuoteCache parent, TimeFrameInfo info, bool allowRefreshMultiCashItemHimself = true)
            : base(InstrumentDescription.CreateSyntethicInstrumentDescription(muliInstr.DisplayName), parent, info, false, false)
        {
            this.allowRefreshMultiCashItemHimself = allowRefreshMultiCashItemHimself;
            this.MultiPerCach = muliInstr;
            this.cashItemsSource = new Dictionary<InstrumentDescription, Dictionary<int, ChartHost>>();
            InitCashItemSource();


            this.MultiPerCach.FormulaChanged += HandleOnInstrumentForUses;
            this.MultiPerCach.SymbolsChanged += HandleOnUpdateAmounts;
        }



        /// <summary>
        /// Swaps in a renamed description and points every indicator at it so indicators keep
        /// matching the chart; the same name returns without change.
        /// </summary>
        internal void RenameInstrument(string newName)
        {
            if (this.instrumentDescription.InstrumentName == newName) return;

            this.instrumentDescription = this.instrumentDescription.ChangeName(newName);
            for (int i = 0; i < this.Indicators.Count; i++)
            {
                this.Indicators[i].InstrumentDescription = this.instrumentDescription;
            }
        }

        /// <summary>
        /// A symbol list change replaces the whole component set.
        /// </summary>
        private void HandleOnUpdateAmounts()
        {
            if (!this.allowRefreshMultiCashItemHimself) return;

            this.RefrashCashItemFool();
        }

        /// <summary>
        /// Unsubscribes and removes the old components, requests new ones, and reloads each new
        /// component holding fewer bars than this chart from this chart's first open time. If none
        /// was short, bars are recomputed at once; otherwise recomputation is left to
        /// HandleOnCashItemAdded, which the components' OnNewBarIsAdded events call.
        /// </summary>
        private void RefrashCashItemFool()
        {
            ClearCashItemSource();

            // True here means no component was short of bars, so the merge can run immediately.
            bool reloadRquired = true;
            this.InitCashItemSource();
            lock (cashItemsSource)
            {
                foreach (var item in this.cashItemsSource.Values)
                    foreach (var item2 in item.Values)
                        if (item2.Count < Count)
                        {
                            // GetOpenTime(0) reads this chart's bars, which ClearCashItemSource
                            // leaves intact, so components reload back to the span already shown.
                            item2.BeginReloadMe(GetOpenTime(0));
                            reloadRquired = false;
                        }
            }

            if (reloadRquired)
                this.CalculationData();
        }

        /// <summary>
        /// A formula change keeps the same components and only recomputes, since weights are read
        /// anew for each bar through MultiBarContainer.GetMultiplier.
        /// </summary>
        private void HandleOnInstrumentForUses()
        {
            if (!this.allowRefreshMultiCashItemHimself) return;

            this.CalculationData();
            this.RefreshIndicators();
        }

        /// <summary>
        /// Returns the component charts that match this chart's step and HistoryType, copied to an
        /// array under the lock so callers can iterate without holding it. A positive step with
        /// HistoryType 1, or any step with 1000, takes both the 1 and 1000 charts of each
        /// instrument; otherwise only the chart under this chart's HistoryType. Two instruments
        /// with step 60 and HistoryType 1 give four charts.
        /// </summary>
        private ChartHost[] GetCashItems()
        {
            lock (cashItemsSource)
            {
                ChartHost cashItem;
                List<ChartHost> list = new List<ChartHost>();
                foreach (Dictionary<int, ChartHost> dictionary in this.cashItemsSource.Values)
                {
                    if ((this.period > 0 && this.HistoryType == 1) || (this.HistoryType == 1000))
                    {
                        if (dictionary.TryGetValue(1, out cashItem))
                        {
                            list.Add(cashItem);
                        }
                        if (dictionary.TryGetValue(1000, out cashItem))
                        {
                            list.Add(cashItem);
                        }
                        continue;
                    }
                    if (this.period >= 0 && this.HistoryType != 4)
                    {
                        if (dictionary.TryGetValue(this.HistoryType, out cashItem))
                        {
                            list.Add(cashItem);
                        }
                        continue;
                    }
                    if (dictionary.TryGetValue(this.HistoryType, out cashItem))
                    {
                        list.Add(cashItem);
                    }
                }
                return list.ToArray();
            }
        }

        /// <summary>
        /// Files the chart returned by ChartHost.CreateCashItem under its instrument and
        /// HistoryType and subscribes to its new bars and quotes. It is rejected when creation
        /// fails, when its step differs from this chart's (unless it is itself a
        /// MultiInstrumentChart), or when it is this chart. Returns whether it was added.
        /// </summary>
        private bool AddCashItemToCashItemSource(InstrumentDescription symbol, TimeFrameInfo tfInfo)
        {
            var cashItem = ChartHost.CreateCashItem(symbol, tfInfo, this.Quotes, this.period >= 0, true, false);
            if (cashItem == null || cashItem.InstrumentDescription == null || (cashItem.Period != this.period && !(cashItem is MultiInstrumentChart))) return false;
            // Filing this chart as its own component would make every merge read its own bars.
            if (cashItem == this) return false;

            lock (cashItemsSource)
            {
                Dictionary<int, ChartHost> keyValuePairs = null;
                if (!cashItemsSource.TryGetValue(cashItem.InstrumentDescription, out keyValuePairs))
                {
                    keyValuePairs = cashItemsSource[cashItem.InstrumentDescription] = new Dictionary<int, ChartHost>();
                }

                // The key is the HistoryType the returned chart reports, which can differ from the
                // one requested in tfInfo.
                keyValuePairs[cashItem.HistoryType] = cashItem;
            }

            // Subscribed only after a successful insert; ClearCashItemSource removes both handlers
            // again.
            cashItem.OnNewBarIsAdded += HandleOnCashItemAdded;
            cashItem.OnSetQuoteMessage += HandleOnCashItemSetQuoteMessage;
            return true;
        }



        /// <summary>
        /// Detaches this chart from every component's events, calls Remove on each and empties the
        /// map, all under the lock so GetCashItems never sees a partly cleared set.
        /// </summary>
        private void ClearCashItemSource()
        {
            lock (this.cashItemsSource)
            {
                foreach (var keyValuePair in this.cashItemsSource)
                {
                    foreach (var value in keyValuePair.Value.Values)
                    {
                        value.OnNewBarIsAdded -= HandleOnCashItemAdded;
                        value.OnSetQuoteMessage -= HandleOnCashItemSetQuoteMessage;
                        value.Remove();
                    }
                }
                this.cashItemsSource.Clear();
            }
        }

        /// <summary>
        /// For a negative step, requests one step-0 chart of the portfolio's own instrument with
        /// this chart's HistoryType, which CalculationData later resamples. Otherwise requests
        /// charts with this chart's step for each component instrument: both HistoryType 1 and 1000
        /// for a positive step with HistoryType 1 or 1000, since GetCandle reads the opposite side
        /// for negative weights, else just this chart's HistoryType.
        /// </summary>
        private void InitCashItemSource()
        {
            if (this.period < 0)
            {
                TimeFrameInfo v2 = new TimeFrameInfo(0, HistoryType, ChartDataType.Default, "", this.timeFrameInfo.Plan, this.timeFrameInfo.OnlyMainSession);
                AddCashItemToCashItemSource(this.MultiPerCach?.InstrumentDescription, v2);
            }
            else
            {
                for (int i = 0; i < MultiPerCach.Count; i++)
                {
                    if (this.period > 0 && (HistoryType == 1 || HistoryType == 1000))
                    {
                        {
                            TimeFrameInfo v2 = new TimeFrameInfo(this.period, 1, ChartDataType.Default, "", this.timeFrameInfo.Plan, this.timeFrameInfo.OnlyMainSession);
                            AddCashItemToCashItemSource(MultiPerCach.Instruments[i], v2);
                        }
                        {
                            TimeFrameInfo v2 = new TimeFrameInfo(this.period, 1000, ChartDataType.Default, "", this.timeFrameInfo.Plan, this.timeFrameInfo.OnlyMainSession);
                            AddCashItemToCashItemSource(MultiPerCach.Instruments[i], v2);
                        }
                        continue;
                    }

                    if (this.period == 0 || HistoryType == 4)
                    {
                        {
                            TimeFrameInfo v2 = new TimeFrameInfo(this.period, HistoryType, ChartDataType.Default, "", this.timeFrameInfo.Plan, this.timeFrameInfo.OnlyMainSession);
                            AddCashItemToCashItemSource(MultiPerCach.Instruments[i], v2);
                        }
                    }
                    else
                    {
                        TimeFrameInfo v2 = new TimeFrameInfo(this.period, HistoryType, ChartDataType.Default, "", this.timeFrameInfo.Plan, this.timeFrameInfo.OnlyMainSession);
                        AddCashItemToCashItemSource(MultiPerCach.Instruments[i], v2);
                    }
                }
            }

        }


        /// <summary>
        /// Shared body of Reload and BeginReload. While a load runs the request is queued, skipped
        /// if an equal one is queued already, and false returned; if enough bars are held and no
        /// download is forced, the callback runs now and true is returned. Otherwise every
        /// component is reloaded and the callback is kept for HandleOnCashItemAdded. If all
        /// components finished synchronously the merge runs here; if any is still loading, its
        /// new-bar event drives the merge.
        /// </summary>
        protected virtual bool reload(int count, EventHandler callBack, bool forceDownload, HistoryRequest historyParams, bool async)
        {
            if (count > barsCount)
            {
                count = Math.Max(count, MinReloadCount);
            }

            lock (syncRoot)
            {
                if (Loading)
                {
                    if (historyParams != null &&
                        !reloadHistoryParamsQueue.Contains(historyParams))
                        reloadHistoryParamsQueue.Add(historyParams);
                    return false;
                }

                if (count <= barsCount && !forceDownload)
                {
                    if (callBack != null)
                        callBack(this, new EventArgs());
                    return true;
                }
            }
            LoadingCashItemSource = true;
            if (callBack != null)
                pendingReloadCallBack = callBack;
            bool result = true;
            try
            {
                ChartHost[] cashItems = GetCashItems();
                for (int i = 0; i < cashItems.Length; i++)
                {

                    HistoryRequest v2 = null;
                    // A separate request per component, since each gets its own instrument set on
                    // it below.
                    v2 = new HistoryRequest(historyParams);

                    if (this.period < 0)
                    {
                        // Components of a negative-step chart are step-0 charts (see
                        // InitCashItemSource), so their request asks for step 0.
                        v2.Options.Period = 0;
                    }
                    v2.SetInstrument(cashItems[i].GetInstrument());
                    // The component call sits left of && result, so it is made for every component
                    // even after one fails, and result ends false if any returned false.
                    result = (async ?
                        cashItems[i].BeginReload(count, null, forceDownload, v2)
                        : cashItems[i].Reload(count, null, forceDownload, v2)) && result;
                }

                for (int i = 0; i < cashItems.Length; i++)
                {
                    // Returns before merging when a reload failed or a component is still loading;
                    // the finally still clears LoadingCashItemSource first, so that component's
                    // later new-bar event can merge.
                    if (!result || cashItems[i].Loading) return result;

                }
            }
            finally
            {
                LoadingCashItemSource = false;
            }

            // All components are done, so merge now; historyParams is passed as the sender, which
            // HandleOnCashItemAdded does not read.
            this.HandleOnCashItemAdded(historyParams, EventArgs.Empty);
            return result;
        }
        public override bool BeginReload(int count, EventHandler callBack, bool forceDownload, HistoryRequest historyParams)
        {
            return reload(count, callBack, forceDownload, historyParams, true);
        }
        public override bool Reload(int count, EventHandler callBack, bool forceDownload, HistoryRequest historyParams)
        {
            return reload(count, callBack, forceDownload, historyParams, false);
        }

        /// <summary>
        /// Hands the same bar list to each current component; this method does not recompute the
        /// merged bars itself.
        /// </summary>
        public override void Reload(List<BaseInterval> data, int serverOffset)
        {
            foreach (var cashItem in GetCashItems())
                cashItem.Reload(data, serverOffset);
        }




        #endregion

        #region CalculationData

        /// <summary>
        /// Runs a queued reload (on a background thread): the request's priority is the bar count
        /// it asked for.
        /// </summary>
        private void ReloadHistoryCallback(object state)
        {
            HistoryRequest historyParams = state as HistoryRequest;
            if (historyParams == null)
            {
                return;
            }

            try
            {
                // Max with 1 keeps the count positive: Priority 0 with no bars held becomes 1 and
                // then 600 through MinReloadCount, while Priority at most barsCount downloads
                // nothing on a non-forced reload.
                reload(Math.Max(historyParams.Priority, 1), null, false, historyParams, false);
            }
            catch (Exception exc)
            {
                // Exceptions are logged rather than left to escape the background callback.
                com.TalnoNor.Trading.util.Utils.LogException(exc);
            }
        }


        /// <summary>
        /// Merge step, called by each component's OnNewBarIsAdded and at the end of reload. It is
        /// skipped while reload is dispatching; otherwise, under syncRoot, it rebuilds all merged
        /// bars, refreshes indicators and starts at most one queued reload, so queued reloads run
        /// one after another as each merge finishes. The pending callback then runs once no
        /// component is loading.
        /// </summary>
        private void HandleOnCashItemAdded(object sender, EventArgs e)
        {
            if (LoadingCashItemSource) return; //wait loading cash items

            lock (syncRoot)
            {
                CalculationData();

                RefreshIndicators();

                if (reloadHistoryParamsQueue.Count > 0)
                {

                    var r = reloadHistoryParamsQueue[0];
                    reloadHistoryParamsQueue.RemoveAt(0);
                    // The queued reload runs on a background thread instead of inside this lock
                    // and this event handler.
                    ThreadRunner.StartBackground(new WaitCallback(ReloadHistoryCallback), r);
                }
            }

            // Read into a local so the check and the call use the same delegate; clearing the
            // field before the call makes the callback fire once.
            EventHandler cb = pendingReloadCallBack;
            if (cb != null && !GetCashItems().Any(c => c.Loading))
            {
                pendingReloadCallBack = null;
                cb(this, new EventArgs());
            }
        }

        /// <summary>
        /// Starts a new merged bar at the first held bar's open time with this chart's step and
        /// server time zone; an empty container yields a default BaseInterval.
        /// </summary>
        private BaseInterval CalcBar(MultiBarContainer mutiCashItemContainer)
        {
            if (mutiCashItemContainer.InstrumentCount == 0) return new BaseInterval();

            BaseInterval result = new BaseInterval(mutiCashItemContainer.GetFirstBar().LeftTime, this.period, this.Quotes.ServerTimeZone, false);
            return CalcBar(result, mutiCashItemContainer);
        }

        /// <summary>
        /// Fills bi with merged values and serves both new bars and in-place updates of an existing
        /// bar. Volume is taken from the first bar alone and prices from GetCandle. For a negative
        /// step the tick volume is the integer average over instruments (tick volumes 31 and 50
        /// across 2 instruments give 81 / 2 = 40), which also goes into data slot 4 unless
        /// HistoryType is 4.
        /// </summary>
        private BaseInterval CalcBar(BaseInterval bi, MultiBarContainer mutiCashItemContainer)
        {
            if (mutiCashItemContainer.InstrumentCount == 0) return new BaseInterval();

            double[] data;

            int vol = mutiCashItemContainer.SumBarValues();
            bi.Volume = mutiCashItemContainer.GetFirstBar().Volume;


            data = GetCandle(mutiCashItemContainer);
            if (this.period < 0)
            {
                bi.TickVol = vol / mutiCashItemContainer.InstrumentCount;
                if (this.HistoryType != 4)
                    data[4] = bi.TickVol;
            }


            return BaseInterval.FromArray(bi, data);
        }

        /// <summary>
        /// Weighted sum of component prices for one time step; the returned array is two longer
        /// than the first component's candle. A nonzero step with HistoryType 1, 1000 or 4 sums
        /// candle slots 0 to 3 times each instrument's weight and zeroes slots 4 and 5; other
        /// HistoryTypes with a nonzero step give five zeros. Step 0 builds only two values, handled
        /// below.
        /// </summary>
        private double[] GetCandle(MultiBarContainer mutiCashItemContainer)
        {
            if (this.period != 0)
            {
                if (this.HistoryType == 1 || this.HistoryType == 1000)
                {
                    decimal open = 0;
                    decimal low = 0;
                    decimal high = 0;
                    decimal close = 0;

                    foreach (var value in mutiCashItemContainer.BarsByInstrument)
                    {

                        decimal mul = (decimal)mutiCashItemContainer.GetMultiplier(value.Key);
                        // A negative weight reads the opposite side: HistoryType 1 takes the 1000
                        // chart and 1000 takes the 1 chart, so weight -0.5 on a HistoryType 1
                        // chart adds the 1000 bar times -0.5. Indexing throws KeyNotFoundException
                        // if the instrument lacks that chart.
                        var inverse = mul >= 0 ? this.HistoryType : this.HistoryType == 1000 ? 1 : 1000;

                        var bar = value.Value[inverse];

                        open += (decimal)bar.candle[0] * mul;
                        low += (decimal)bar.candle[1] * mul;
                        high += (decimal)bar.candle[2] * mul;
                        close += (decimal)bar.candle[3] * mul;

                    }

                    var x = mutiCashItemContainer.BarsByInstrument.First();
                    var barXX = x.Value.First();



                    double[] candle = new double[barXX.Value.candle.Length + 2];
                    candle[0] = (double)open;
                    candle[1] = (double)low;
                    // Slot 2 becomes the largest and slot 3 the smallest of the four sums, so
                    // negative weights cannot invert the range. With weights 1 and -2 and slots
                    // (10,9,11,10) and (5,4,6,5), the sums are 0, 1, -1 and 0, giving [0, 1, 1,
                    // -1, 0, 0].
                    candle[2] = (double)(Math.Max(Math.Max(open, low), Math.Max(high, close)));
                    candle[3] = (double)(Math.Min(Math.Min(open, low), Math.Min(high, close)));
                    candle[4] = 0;
                    candle[5] = 0;
                    return candle;
                }

                if (this.HistoryType == 4)
                {
                    decimal open = 0;
                    decimal low = 0;
                    decimal high = 0;
                    decimal close = 0;

                    foreach (var value in mutiCashItemContainer.BarsByInstrument)
                    {

                        decimal mul = (decimal)mutiCashItemContainer.GetMultiplier(value.Key);
                        // Only the HistoryType 4 chart of each instrument is read.
                        var bar = value.Value[4];

                        open += (decimal)bar.candle[0] * mul;
                        low += (decimal)bar.candle[1] * mul;
                        high += (decimal)bar.candle[2] * mul;
                        close += (decimal)bar.candle[3] * mul;

                    }

                    var x = mutiCashItemContainer.BarsByInstrument.First();
                    var barXX = x.Value.First();



                    double[] candle = new double[barXX.Value.candle.Length + 2];
                    candle[0] = (double)open;
                    candle[1] = (double)low;
                    candle[2] = (double)(Math.Max(Math.Max(open, low), Math.Max(high, close)));
                    candle[3] = (double)(Math.Min(Math.Min(open, low), Math.Min(high, close)));
                    candle[4] = 0;
                    candle[5] = 0;
                    return candle;
                }



                return new double[5];
            }



            decimal low2 = 0;
            decimal high2 = 0;


            foreach (var groupCashItems in mutiCashItemContainer.BarsByInstrument)

            {
                decimal mul = (decimal)mutiCashItemContainer.GetMultiplier(groupCashItems.Key);
                BaseInterval barCandle = null;
                // Step 0 with HistoryType 1 or 1000: a positive weight adds slot 0 to the high sum
                // and slot 1 to the low sum, while any other weight, zero included, swaps them.
                // Weight -2 with slots 5 and 4 adds -8 to high and -10 to low, keeping high above
                // low. Other HistoryTypes read slot 0 of the HistoryType 4 chart, and low is reset
                // to the running total each time.
                if (this.HistoryType == 1 || this.HistoryType == 1000)
                {
                    barCandle = groupCashItems.Value[this.HistoryType];

                    high2 += (decimal)(mul > 0 ? barCandle.candle[0] : barCandle.candle[1]) * mul;
                    low2 += (decimal)(mul > 0 ? barCandle.candle[1] : barCandle.candle[0]) * mul;
                }
                else
                {
                    barCandle = groupCashItems.Value[4];

                    high2 += (decimal)barCandle.candle[0] * mul;
                    low2 = high2;
                }
            }

            var fff = mutiCashItemContainer.BarsByInstrument.First();
            var barXXX = fff.Value.First();

            double[] candle2 = new double[barXXX.Value.candle.Length + 2];
            candle2[0] = (double)high2;
            candle2[1] = (double)low2;
            candle2[2] = 0;
            candle2[3] = 0;
            return candle2;
        }
        /// <summary>
        /// Full rebuild: clears held bars, then merges from the latest first open time among the
        /// components, the first time for which every component has a bar; first open times of 1000
        /// and 1500 ticks start the merge at 1500.
        /// </summary>
        private int CalculationData()
        {
            this.barsCount = 0;
            this.b.Clear();

            var cashItems = GetCashItems();
            long day = DateTime.MinValue.Ticks;

            for (int i = 0; i < cashItems.Length; i++)
            {
                day = Math.Max(cashItems[i].GetOpenTime(0), day);
            }

            return CalculationData(day);
        }

        /// <summary>
        /// Merges component bars from startTime onward into this chart's bars under the
        /// cashItemsSource lock and returns how many bars were added, or -1 when a component has no
        /// bars or no index for startTime. Positive default-type steps step through component 0's
        /// bar times; other nonzero or zero steps advance to the next earliest time across
        /// components. Negative steps resample the single component instead.
        /// </summary>
        private int CalculationData(long startTime)
        {
            int prevBarCount;
            ChartHost[] cashItems;
            int[] indxs;
            int barIndex;

            lock (cashItemsSource)
            {
                prevBarCount = barsCount;

                cashItems = GetCashItems();
                if (this.period < 0)
                {
                    // Each resampled bar is appended and then refreshes the chart and every
                    // indicator.
                    foreach (var bar in HistoryProcessor.ResampleHistory(cashItems[0].b, GetInstrument(), this.period, HistoryType, true))
                    {
                        b.Add(bar);
                        barsCount = b.Count;
                        this.RefreshWithNewBar(true);
                        for (int i = 0; i < Indicators.Count; i++)
                            Indicators[i].OnQuote(this, true, false);
                    }

                    if (barsCount > 0)
                        this.serverOffset = b[0].LeftTime.Ticks;

                    return barsCount - prevBarCount;
                }

                indxs = new int[cashItems.Length];
                // Positive default-type step: each component starts at the index ChartHost.IndexOf
                // returns for startTime.
                if (this.period > 0 && this.chartDataType == ChartDataType.Default)
                {
                    for (int i = 0; i < cashItems.Length; i++)
                    {
                        if (cashItems[i].b.Count == 0) return -1;

                        barIndex = ChartHost.IndexOf(cashItems[i].b, startTime, 0, cashItems[i].b.Count - 1, false);
                        if (barIndex == -1) return -1;
                        indxs[i] = barIndex;
                    }
                }
                else
                {
                    // First merge for other steps: take each component's index at startTime, find
                    // the latest of those open times, and advance each component to its first bar
                    // at or after it. Component 0 keeps that bar; others past it step back one to
                    // the bar in force then. With latest time 130, component 0 moves to its bar at
                    // 130 or later, while a component whose next bar opens at 140 steps back to
                    // its bar at 120.
                    if (barsCount == 0)
                    {
                        for (int i = 0; i < cashItems.Length; i++)
                        {
                            if (cashItems[i].b.Count == 0) return -1;

                            barIndex = ChartHost.IndexOf(cashItems[i].b, startTime, 0, cashItems[i].b.Count - 1, false);
                            if (barIndex == -1) return -1;
                            indxs[i] = barIndex;
                        }

                        long dat = long.MinValue;
                        for (int i = 0; i < indxs.Length; i++)
                        {
                            dat = Math.Max(cashItems[i].b[indxs[i]].LeftTicks, dat);
                        }

                        for (int i = 0; i < cashItems.Length; i++)
                        {
                            int prevIndex = indxs[i];
                            long timeStart;

                            while (true)
                            {
                                timeStart = cashItems[i].b[prevIndex].LeftTicks;
                                if (timeStart >= dat) break;
                                prevIndex++;
                            }

                            if (i == 0 || timeStart == dat)
                                indxs[i] = prevIndex;
                            else
                            {
                                indxs[i] = prevIndex = prevIndex - 1;

                            }
                        }
                    }
                    else
                    {
                        // Later merges resume from each component's last bar, so only the tail is
                        // appended or updated.
                        for (int i = 0; i < cashItems.Length; i++)
                        {
                            indxs[i] = cashItems[i].b.Count - 1;
                        }
                    }
                }

                DateTime curDate = new DateTime(startTime);
                bool end = false;
                // Without components no bars are produced and only the serverOffset update below
                // runs.
                if (cashItemsSource.Count == 0)
                    end = true;

                while (!end)
                {
                    // Each pass merges the bars at the components' current indexes.
                    var mutiCashItemContainer = new MultiBarContainer(this.MultiPerCach);

                    for (int j = 0; j < cashItems.Length; j++)
                    {
                        mutiCashItemContainer.SetBar(cashItems[j], cashItems[j].GetInterval(indxs[j]));
                    }

                    var bar = CalcBar(mutiCashItemContainer);

                    curDate = bar.LeftTime;
                    barIndex = this.IndexOf(curDate.Ticks);
                    BaseInterval bar2 = null;
                    if (barIndex >= 0 && barIndex < b.Count)
                    {
                        bar2 = b[barIndex];
                    }

                    // A bar whose time falls in an existing bar updates that bar in place;
                    // negative steps also keep filling the last bar until its tick volume reaches
                    // -this.period.
                    if (bar2 != null && (bar2.Contains(bar.LeftTime) || (this.period < 0 && b[b.Count - 1].TickVol < -this.period)))
                    {

                        // The existing merged bar is updated in place, so re-merging a tail bar
                        // does not add a duplicate.
                        CalcBar(b[barIndex], mutiCashItemContainer);
                        for (int i = 0; i < Indicators.Count; i++)
                            Indicators[i].OnQuote(this, true, false);
                    }
                    else
                    {
                        // A new time appends a bar, then raises OnNextBar and refreshes the chart
                        // and indicators.
                        b.Add(bar);
                        barsCount = b.Count;

                        OnNextBar(bar);
                        this.RefreshWithNewBar(true);

                        for (int i = 0; i < Indicators.Count; i++)
                            Indicators[i].OnQuote(this, true, false);
                    }

                    // Component 0 moves to its next bar and that open time is looked up in each
                    // other component from its current index; if any lookup returns -1, component
                    // 0 moves on again, so bars come only from times every component yields. The
                    // merge ends when component 0 runs out or a lookup lands past a component's
                    // last bar.
                    if (this.period > 0 && this.chartDataType == ChartDataType.Default)
                    {
                        bool v = false;
                        while (!v)
                        {
                            indxs[0]++;

                            if (indxs[0] >= cashItems[0].Count)
                            {
                                end = true;
                                break;
                            }
                            var newDate = cashItems[0].GetInterval(indxs[0]);
                            v = true;
                            for (int i = 1; i < cashItems.Length; i++)
                            {
                                barIndex = ChartHost.IndexOf(cashItems[i].b, newDate.LeftTicks, indxs[i], cashItems[i].b.Count - 1, true);
                                if (barIndex == -1)
                                {
                                    v = false;
                                    break;
                                }
                                if (barIndex >= cashItems[i].Count)
                                {
                                    end = true;
                                    v = false;
                                    break;
                                }
                                indxs[i] = barIndex;
                            }
                        }


                    }
                    else
                    {
                        // Moves to the next earliest open time across components: each component
                        // whose next bar opens at or before it moves onto that bar, the rest hold
                        // their current bar. With next bars at 200 and 260 only the first moves;
                        // when no component has a next bar the merge ends.
                        DateTime dt = DateTime.MaxValue;
                        long nextDate = dt.Ticks;
                        for (int i = 0; i < cashItems.Length; i++)
                        {
                            var indd = indxs[i] + 1;
                            if (indd < cashItems[i].Count)
                            {
                                nextDate = Math.Min(cashItems[i].b[indd].LeftTicks, nextDate);
                            }
                        }


                        var t = nextDate;
                        dt = DateTime.MaxValue;
                        if (t == dt.Ticks)
                        {
                            end = true;
                            break;
                        }


                        for (int i = 0; i < cashItems.Length; i++)
                        {
                            var indd = indxs[i] + 1;
                            if (indd < cashItems[i].Count && cashItems[i].b[indd].LeftTicks <= t)
                            {
                                indxs[i] = indd;
                            }
                        }
                    }
                }

                if (barsCount > 0)
                    this.serverOffset = b[0].LeftTime.Ticks;

                return this.barsCount - prevBarCount;
            }
        }







        /// <summary>
        /// Hooks for subclasses, both empty here: OnNextBar follows an appended bar, OnQuote a
        /// quote that left the bar count unchanged.
        /// </summary>
        protected virtual void OnNextBar(BaseInterval bi) { }
        protected virtual void OnQuote(BaseInterval bi) { }

        /// <summary>
        /// Handles a live quote from a component. It is ignored during reload dispatch and for
        /// negative steps. Step 0 passes the portfolio's last quote (HistoryType 1) or last trade
        /// to newQuote. Positive steps re-merge from the last bar's open time, or the quote time
        /// with no bars, report new bars through OnHistoryExpanded and raise the quote. The finally
        /// then calls OnQuote or OnNextBar on the last bar, also after early returns.
        /// </summary>
        private void HandleOnCashItemSetQuoteMessage(ChartHost ci, QuoteMessage quote)
        {
            if (this.LoadingCashItemSource || ci == null) return;

            // Count before the merge; equal in the finally means the last bar was only updated, so
            // OnQuote fires instead of OnNextBar.
            int preLastBarIndx = this.barsCount;
            try
            {
                lock (syncRoot)
                {
                    Dictionary<int, ChartHost> cashItemsKeyValuePair = null;
                    if (!cashItemsSource.TryGetValue(ci.InstrumentDescription, out cashItemsKeyValuePair)) return;

                    ChartHost value = null;
                    // Requires the quote's instrument to have a component under this chart's
                    // HistoryType; the sending chart itself is not compared, so for a 1 and 1000
                    // pair quotes from either side pass.
                    if (!cashItemsKeyValuePair.TryGetValue(this.HistoryType, out value)) return;

                    if (this.period < 0) return;

                    if (this.period == 0)
                    {
                        if (HistoryType == 1)
                        {
                            this.newQuote(this.MultiPerCach.LastQuote);
                        }
                        else
                        {
                            Quote3Message lastTrade = MultiPerCach.DataCache.QuoteController.GetLastTrade(instrumentDescription);
                            if (lastTrade != null)
                                newQuote(lastTrade);
                        }
                        return;
                    }

                    var lastBi = GetInterval(barsCount - 1);
                    long lastBartime = lastBi == null ? quote.cTime.Ticks : lastBi.LeftTime.Ticks;

                    int barCount = CalculationData(lastBartime);
                    // barsCount - barCount is the first new index: 100 bars after 3 were added
                    // reports 97 to 100.
                    if (barCount > 0)
                        OnHistoryExpanded(barsCount - barCount, barsCount);


                    // The merged quote goes to the chart's quote listeners.
                    RaiseQuote(quote);
                }
                return;
            }
            catch { }
            finally
            {
                if (barsCount != 0)
                {
                    int index = barsCount - 1;
                    if (preLastBarIndx == barsCount)
                        OnQuote(b[index]);
                    else
                        OnNextBar(b[index]);
                }
            }
        }
        /// <summary>
        /// Removes through the base first, then releases components and portfolio subscriptions via
        /// Dispose.
        /// </summary>
        public override void Remove()
        {
            base.Remove();

            Dispose();
        }

        /// <summary>
        /// Empty here; subclasses can override it to act on the step-0 quotes forwarded by
        /// HandleOnCashItemSetQuoteMessage.
        /// </summary>
        public override void newQuote(QuoteMessage message)
        {
        }

        #endregion




        /// <summary>
        /// Removes every component and detaches from the portfolio; MultiPerCach is then null, so a
        /// second call only clears the already empty source.
        /// </summary>
        public void Dispose()
        {
            ClearCashItemSource();

            if (this.MultiPerCach != null)
            {
                this.MultiPerCach.SymbolsChanged -= HandleOnUpdateAmounts;
                this.MultiPerCach.FormulaChanged -= HandleOnInstrumentForUses;
                this.MultiPerCach = null;
            }
        }

        public override string ToString()
        {
            // Returns null when no description is set.
            return InstrumentDescription?.Serialize();
        }

        /// <summary>
        /// Cuts each non-empty component back via Truncate(index - 2), where index is that
        /// component's index for this chart's first open time; index 10 passes 8. Does nothing
        /// while this chart holds no bars.
        /// </summary>
        private void TruncateToPoint()
        {
            if (barsCount == 0)
                return;

            long point = GetOpenTime(0);

            var cashItems = GetCashItems();
            for (int i = 0; i < cashItems.Length; i++)
            {
                if (cashItems[i].b.Count == 0)
                    continue;

                var indx = cashItems[i].IndexOf(point);
                cashItems[i].Truncate(indx - 2);
            }
        }
    }
}
