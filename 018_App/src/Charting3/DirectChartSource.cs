/*
 * Turns one instrument's history and live quotes into a series of base bars, and reports every
 * step through events to a chart that builds its own bars from them. A reload raises
 * BeforeLoadHistory and fetches bars through the parent quote cache, on a background thread when
 * asked. It then replays the bars through ApplyHistory, which raises a next-bar event per bar and,
 * for a last bar that is still forming, an uncompleted-bar event; AfterLoadHistory follows when
 * the worker ends. Live quotes pass from newQuote to AddQuote, which, under syncRoot, either opens
 * a new bar or extends the current one, raises the matching event, then raises quote-processed.
 * Both paths meet in the CurrentBar setter, which appends bars that start after the last kept one
 * and raises OnLastBIChanged on every assignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TradeHistory;
using OrderTypes;
using HistoryStorage;
using App.Alerts;
using LorbeVik.Base;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using LorbeVik.Extensions;
using LorbeVik.Cache.Instruments;

namespace Charting3
{
    /// <summary>
    /// Serves as the inner source of a ForwardingChart for instruments that are not portfolio
    /// instruments; the forwarding chart subscribes to all of its events right after building it.
    /// </summary>
    internal sealed class DirectChartSource : ChartHost, IHistoryChartSource, IQuoteListener
    {
        /// <summary>
        /// Backing delegates of the events below. Each is read into a local before it is invoked,
        /// so a concurrent unsubscribe between the null check and the call cannot turn it into
        /// null.
        /// </summary>
        private Action beforeLoadHistory;

        private Action afterLoadHistory;

        private Action<BaseInterval, DateTime> nextBarOnQuote;

        private Action<BaseInterval, DateTime> modifyBarOnQuote;

        private Action<BaseInterval> nextBarOnHistory;

        private Action<BaseInterval> lastBarUncompletedOnHistory;

        private Action<QuoteMessage> quoteProcessed;

        private Action<BaseInterval> lastBIChanged;

        private Action<List<BaseInterval>> applyBuiltBarsOnHistory;

        /// <summary>
        /// The bar quotes are being added to. It is written only through CurrentBar, so that
        /// appending and the change event always happen.
        /// </summary>
        private BaseInterval currentBar;

        /// <summary>
        /// Gives the delay, in ApplyHistory, that decides whether the last history bar is still
        /// forming.
        /// </summary>
        private IInstrument instrument;

        /// <summary>
        /// Subscription takes no lock: the accessor combines the handler with a snapshot and
        /// publishes the result with CompareExchange, retrying when another thread changed the
        /// field in between. Every event below uses the same loop.
        /// </summary>
        public event Action BeforeLoadHistory
        {
            add
            {
                Action action = this.beforeLoadHistory;
                Action action2;
                do
                {
                    action2 = action;
                    Action value2 = (Action)Delegate.Combine(action2, value);
                    // CompareExchange returns the field's value from before the call, so a
                    // mismatch with the snapshot means the write did not happen and the loop must
                    // retry.
                    action = Interlocked.CompareExchange<Action>(ref this.beforeLoadHistory, value2, action2);
                }
                while (action != action2);
            }
            remove
            {
                Action action = this.beforeLoadHistory;
                Action action2;
                do
                {
                    action2 = action;
                    // Removing a handler that is not subscribed returns the same delegate, so the
                    // exchange succeeds and the loop ends after one pass.
                    Action value2 = (Action)Delegate.Remove(action2, value);
                    action = Interlocked.CompareExchange<Action>(ref this.beforeLoadHistory, value2, action2);
                }
                while (action != action2);
            }
        }

        public event Action AfterLoadHistory
        {
            add
            {
                Action action = this.afterLoadHistory;
                Action action2;
                do
                {
                    action2 = action;
                    Action value2 = (Action)Delegate.Combine(action2, value);
                    action = Interlocked.CompareExchange<Action>(ref this.afterLoadHistory, value2, action2);
                }
                while (action != action2);
            }
            remove
            {
                Action action = this.afterLoadHistory;
                Action action2;
                do
                {
                    action2 = action;
                    Action value2 = (Action)Delegate.Remove(action2, value);
                    action = Interlocked.CompareExchange<Action>(ref this.afterLoadHistory, value2, action2);
                }
                while (action != action2);
            }
        }

        /// <summary>
        /// Raised with the new bar and the quote's time whenever a quote opens a bar.
        /// </summary>
        public event Action<BaseInterval, DateTime> OnNextBarOnQuote
        {
            add
            {
                Action<BaseInterval, DateTime> action = this.nextBarOnQuote;
                Action<BaseInterval, DateTime> action2;
                do
                {
                    action2 = action;
                    Action<BaseInterval, DateTime> value2 = (Action<BaseInterval, DateTime>)Delegate.Combine(action2, value);
                    action = Interlocked.CompareExchange<Action<BaseInterval, DateTime>>(ref this.nextBarOnQuote, value2, action2);
                }
                while (action != action2);
            }
            remove
            {
                Action<BaseInterval, DateTime> action = this.nextBarOnQuote;
                Action<BaseInterval, DateTime> action2;
                do
                {
                    action2 = action;
                    Action<BaseInterval, DateTime> value2 = (Action<BaseInterval, DateTime>)Delegate.Remove(action2, value);
                    action = Interlocked.CompareExchange<Action<BaseInterval, DateTime>>(ref this.nextBarOnQuote, value2, action2);
                }
                while (action != action2);
            }
        }

        /// <summary>
        /// Raised when a quote changes the current bar without opening a new one.
        /// </summary>
        public event Action<BaseInterval, DateTime> OnModifyBarOnQuote
        {
            add
            {
                Action<BaseInterval, DateTime> action = this.modifyBarOnQuote;
                Action<BaseInterval, DateTime> action2;
                do
                {
                    action2 = action;
                    Action<BaseInterval, DateTime> value2 = (Action<BaseInterval, DateTime>)Delegate.Combine(action2, value);
                    action = Interlocked.CompareExchange<Action<BaseInterval, DateTime>>(ref this.modifyBarOnQuote, value2, action2);
                }
                while (action != action2);
            }
            remove
            {
                Action<BaseInterval, DateTime> action = this.modifyBarOnQuote;
                Action<BaseInterval, DateTime> action2;
                do
                {
                    action2 = action;
                    Action<BaseInterval, DateTime> value2 = (Action<BaseInterval, DateTime>)Delegate.Remove(action2, value);
                    action = Interlocked.CompareExchange<Action<BaseInterval, DateTime>>(ref this.modifyBarOnQuote, value2, action2);
                }
                while (action != action2);
            }
        }

        /// <summary>
        /// Raised once for each bar that ApplyHistory replays.
        /// </summary>
        public event Action<BaseInterval> OnNextBarOnHistory
        {
            add
            {
                Action<BaseInterval> action = this.nextBarOnHistory;
                Action<BaseInterval> action2;
                do
                {
                    action2 = action;
                    Action<BaseInterval> value2 = (Action<BaseInterval>)Delegate.Combine(action2, value);
                    action = Interlocked.CompareExchange<Action<BaseInterval>>(ref this.nextBarOnHistory, value2, action2);
                }
                while (action != action2);
            }
            remove
            {
                Action<BaseInterval> action = this.nextBarOnHistory;
                Action<BaseInterval> action2;
                do
                {
                    action2 = action;
                    Action<BaseInterval> value2 = (Action<BaseInterval>)Delegate.Remove(action2, value);
                    action = Interlocked.CompareExchange<Action<BaseInterval>>(ref this.nextBarOnHistory, value2, action2);
                }
                while (action != action2);
            }
        }

        /// <summary>
        /// Raised after a history load whose last bar ends inside the delay window, and only for a
        /// non-zero period.
        /// </summary>
        public event Action<BaseInterval> OnLastBarUncompletedOnHistory
        {
            add
            {
                Action<BaseInterval> action = this.lastBarUncompletedOnHistory;
                Action<BaseInterval> action2;
                do
                {
                    action2 = action;
                    Action<BaseInterval> value2 = (Action<BaseInterval>)Delegate.Combine(action2, value);
                    action = Interlocked.CompareExchange<Action<BaseInterval>>(ref this.lastBarUncompletedOnHistory, value2, action2);
                }
                while (action != action2);
            }
            remove
            {
                Action<BaseInterval> action = this.lastBarUncompletedOnHistory;
                Action<BaseInterval> action2;
                do
                {
                    action2 = action;
                    Action<BaseInterval> value2 = (Action<BaseInterval>)Delegate.Remove(action2, value);
                    action = Interlocked.CompareExchange<Action<BaseInterval>>(ref this.lastBarUncompletedOnHistory, value2, action2);
                }
                while (action != action2);
            }
        }

        /// <summary>
        /// Raised after each accepted quote, while AddQuote still holds syncRoot.
        /// </summary>
        public event Action<QuoteMessage> OnQuoteProcessed
        {
            add
            {
                Action<QuoteMessage> action = this.quoteProcessed;
                Action<QuoteMessage> action2;
                do
                {
                    action2 = action;
                    Action<QuoteMessage> value2 = (Action<QuoteMessage>)Delegate.Combine(action2, value);
                    action = Interlocked.CompareExchange<Action<QuoteMessage>>(ref this.quoteProcessed, value2, action2);
                }
                while (action != action2);
            }
            remove
            {
                Action<QuoteMessage> action = this.quoteProcessed;
                Action<QuoteMessage> action2;
                do
                {
                    action2 = action;
                    Action<QuoteMessage> value2 = (Action<QuoteMessage>)Delegate.Remove(action2, value);
                    action = Interlocked.CompareExchange<Action<QuoteMessage>>(ref this.quoteProcessed, value2, action2);
                }
                while (action != action2);
            }
        }

        /// <summary>
        /// Raised on every CurrentBar assignment, including null and reassignment of the same bar.
        /// </summary>
        public event Action<BaseInterval> OnLastBIChanged
        {
            add
            {
                Action<BaseInterval> action = this.lastBIChanged;
                Action<BaseInterval> action2;
                do
                {
                    action2 = action;
                    Action<BaseInterval> value2 = (Action<BaseInterval>)Delegate.Combine(action2, value);
                    action = Interlocked.CompareExchange<Action<BaseInterval>>(ref this.lastBIChanged, value2, action2);
                }
                while (action != action2);
            }
            remove
            {
                Action<BaseInterval> action = this.lastBIChanged;
                Action<BaseInterval> action2;
                do
                {
                    action2 = action;
                    Action<BaseInterval> value2 = (Action<BaseInterval>)Delegate.Remove(action2, value);
                    action = Interlocked.CompareExchange<Action<BaseInterval>>(ref this.lastBIChanged, value2, action2);
                }
                while (action != action2);
            }
        }

        public event Action<List<BaseInterval>> OnApplyBuildedBarsOnHistory
        {
            add
            {
                Action<List<BaseInterval>> action = this.applyBuiltBarsOnHistory;
                Action<List<BaseInterval>> action2;
                do
                {
                    action2 = action;
                    Action<List<BaseInterval>> value2 = (Action<List<BaseInterval>>)Delegate.Combine(action2, value);
                    action = Interlocked.CompareExchange<Action<List<BaseInterval>>>(ref this.applyBuiltBarsOnHistory, value2, action2);
                }
                while (action != action2);
            }
            remove
            {
                Action<List<BaseInterval>> action = this.applyBuiltBarsOnHistory;
                Action<List<BaseInterval>> action2;
                do
                {
                    action2 = action;
                    Action<List<BaseInterval>> value2 = (Action<List<BaseInterval>>)Delegate.Remove(action2, value);
                    action = Interlocked.CompareExchange<Action<List<BaseInterval>>>(ref this.applyBuiltBarsOnHistory, value2, action2);
                }
                while (action != action2);
            }
        }

        private BaseInterval CurrentBar
        {
            get
            {
                return this.currentBar;
            }
            set
            {
                this.currentBar = value;
                // A bar that starts after the last kept one (a new bar built from quotes) joins the
                // series' own bars.
                if (value != null && (this.barsCount == 0 || value.LeftTicks > this.bars[this.barsCount - 1].LeftTicks))
                {
                    // The lock is taken again here, so callers from history loads that do not hold
                    // syncRoot are covered too; for AddQuote, which already holds it, the monitor
                    // is reentrant.
                    lock (this.syncRoot)
                    {
                        this.bars.Add(value);
                        this.barsCount = this.bars.Count;
                    }
                }
                // This fires whether or not the bar was appended, so listeners see every
                // assignment.
                Action<BaseInterval> action = this.lastBIChanged;
                if (action != null)
                {
                    action(this.currentBar);
                }
            }
        }

        public DirectChartSource(InstrumentDescription symbol, IInstrument instrument, QuoteCache parent, TimeFrameInfo timeFrameInfo)
          : base(symbol, parent, timeFrameInfo, false, false)
        {
            // Kept both here and as baseInstrument.
            this.instrument = instrument;
            this.baseInstrument = instrument;
            // The indicators attached to these bars themselves (as a strategy on the tester's
            // series) are told of each new bar and quote, as a forwarding chart tells its own.
            this.OnNextBarOnQuote += (bar, time) => this.RefreshWithNewBar(true);
            // ToArray takes a snapshot, so an indicator that changes the Indicators collection
            // while it handles the quote does not break the loop.
            this.OnQuoteProcessed += message =>
            {
                foreach (var indicator in this.Indicators.ToArray())
                    indicator.OnQuote(this, true, false);
            };
        }

        /// <summary>
        /// StartReload runs the load on a background thread and returns at once.
        /// </summary>
        public override bool BeginReload(int count, EventHandler callBack, bool forceDownload, HistoryRequest historyParams)
        {
            return this.StartReload(count, callBack, forceDownload, historyParams, true);
        }

        /// <summary>
        /// Here the load runs on the calling thread, and the call returns after LoadHistoryWorker
        /// has finished.
        /// </summary>
        public override bool Reload(int count, EventHandler callBack, bool forceDownload, HistoryRequest historyParams)
        {
            return this.StartReload(count, callBack, forceDownload, historyParams, false);
        }

        /// <summary>
        /// Applies bars handed in directly, inside the before-load and after-load events, and under
        /// syncRoot.
        /// </summary>
        public override void Reload(List<BaseInterval> data, int serverOffset)
        {
            Action action = this.beforeLoadHistory;
            if (action != null)
            {
                action();
            }

            lock (this.syncRoot)
            {
                this.ApplyHistory(data);
            }

            Action action2 = this.afterLoadHistory;
            if (action2 != null)
            {
                action2();
            }
        }

        /// <summary>
        /// The quote builds the bars (AddQuote), then the chart's series hears of it: of the bars it
        /// added, and of the quote in the last bar.
        /// </summary>
        public override void newQuote(QuoteMessage message)
        {
            // Captured before AddQuote so that the bars the CurrentBar setter appends can be
            // reported as the range from oldCount to barsCount.
            int oldCount = this.barsCount;
            this.AddQuote(message);
            // AddQuote already ignores a rejected quote; this second check keeps such a quote from
            // reaching the series' listeners.
            if (!this.AcceptQuote(message))
            {
                return;
            }

            // Example: with 10 bars before and a quote that opens a later-starting bar,
            // OnHistoryExpanded(10, 11) is raised.
            if (this.barsCount > oldCount)
            {
                this.OnHistoryExpanded(oldCount, this.barsCount);
            }

            this.RaiseQuote(message);
        }

        /// <summary>
        /// Holds syncRoot for the whole update, so every event raised from here runs while the lock
        /// is held.
        /// </summary>
        private void AddQuote(QuoteMessage message)
        {
            lock (this.syncRoot)
            {
                if (!this.AcceptQuote(message))
                {
                    return;
                }

                // Negative periods: a positive AddMessage result means the quote lies outside the
                // current bar and starts a new one; any other result counts as a change to the
                // current bar.
                if (this.period < 0)
                {
                    if (this.CurrentBar == null)
                    {
                        this.CurrentBar = new BaseInterval(message, this.period, this.parentCache.serverTimeZoneOffset, this.dataType, this.spread);
                        Action<BaseInterval, DateTime> action = this.nextBarOnQuote;
                        if (action != null)
                        {
                            action(this.CurrentBar, message.cTime);
                        }
                    }
                    else if (this.CurrentBar.AddMessage(message, this.dataType, this.period, this.spread) > 0)
                    {
                        // The new bar's left border is set to the previous bar's right border, so
                        // consecutive bars leave no gap; its own right border is kept.
                        BaseInterval b_tmp = new BaseInterval(message, this.period, this.parentCache.serverTimeZoneOffset, this.dataType, this.spread);
                        b_tmp.SetBorders(this.CurrentBar.RightTicks, b_tmp.RightTicks);
                        this.CurrentBar = b_tmp;
                        Action<BaseInterval, DateTime> action2 = this.nextBarOnQuote;
                        if (action2 != null)
                        {
                            action2(this.CurrentBar, message.cTime);
                        }
                    }
                    else
                    {
                        Action<BaseInterval, DateTime> action3 = this.modifyBarOnQuote;
                        if (action3 != null)
                        {
                            action3(this.CurrentBar, message.cTime);
                        }
                    }

                    // In this branch quote-processed follows every accepted quote, whether it
                    // opened a bar or changed one.
                    Action<QuoteMessage> action4 = this.quoteProcessed;
                    if (action4 == null)
                    {
                        return;
                    }

                    action4(message);

                    return;
                }

                // With period 0 or 2011 every quote becomes a bar of its own: a QuoteBar unless
                // the series is built from trades.
                if (this.period == 0 || this.period == 2011)
                {
                    if (this.dataType != com.TalnoNor.Trading.message.QuoteMessage.QUOTE_TRADES)
                    {
                        this.CurrentBar = new QuoteBar(message, this.period, this.parentCache.serverTimeZoneOffset, this.dataType, this.spread);
                    }
                    else
                    {
                        this.CurrentBar = new BaseInterval(message, this.period, this.parentCache.serverTimeZoneOffset, this.dataType, this.spread);
                    }

                    Action<BaseInterval, DateTime> action5 = this.nextBarOnQuote;
                    if (action5 != null)
                    {
                        action5(this.CurrentBar, message.cTime);
                    }
                }
                else if (this.CurrentBar == null)
                {
                    // The first quote of a time-based series opens its first bar.
                    this.CurrentBar = new BaseInterval(message, this.period, this.parentCache.serverTimeZoneOffset, this.dataType, this.spread);
                    Action<BaseInterval, DateTime> action6 = this.nextBarOnQuote;
                    if (action6 != null)
                    {
                        action6(this.CurrentBar, message.cTime);
                    }
                }
                else
                {
                    BaseInterval aggrBi = this.CurrentBar;
                    // A positive result means the quote lies beyond the current bar, and zero
                    // means it changed it. A negative result raises neither bar event, though
                    // quote-processed still follows.
                    int quotePTS = aggrBi.AddMessage(message, this.dataType, this.period, this.spread);
                    if (quotePTS > 0)
                    {
                        int units = 0;
                        // GetBarIndex is asked only for Quote1 and Quote3 messages; any other type
                        // leaves units at 0 for CreateNext.
                        if (message is Quote1Message)
                        {
                            units = aggrBi.GetBarIndex(((Quote1Message)message).cTime, this.parentCache.serverTimeZoneOffset, this.period, this.baseInstrument, this.useSessions);
                        }
                        else if (message is Quote3Message)
                        {
                            units = aggrBi.GetBarIndex(((Quote3Message)message).cTime, this.parentCache.serverTimeZoneOffset, this.period, this.baseInstrument, this.useSessions);
                        }

                        aggrBi = aggrBi.CreateNext(units, this.dataType, this.period);
                        // If the bar CreateNext made does not cover the quote's time, the quote
                        // opens no bar, CurrentBar stays as it was, and no bar event is raised.
                        if (aggrBi.Contains(message.cTime))
                        {
                            aggrBi.ApplyQuote(message, this.dataType, this.period, this.spread);
                            this.CurrentBar = aggrBi;
                            Action<BaseInterval, DateTime> action7 = this.nextBarOnQuote;
                            if (action7 != null)
                            {
                                action7(this.CurrentBar, message.cTime);
                            }
                        }
                    }
                    else
                    {
                        if (quotePTS == 0)
                        {
                            Action<BaseInterval, DateTime> action8 = this.modifyBarOnQuote;
                            if (action8 != null)
                            {
                                action8(this.CurrentBar, message.cTime);
                            }
                        }
                    }
                }

                // Both the per-quote branch and the time-based branch reach this point.
                Action<QuoteMessage> action9 = this.quoteProcessed;
                if (action9 == null)
                {
                    return;
                }

                action9(message);
            }
        }

        private bool StartReload(int count, EventHandler callBack, bool forceDownload, HistoryRequest historyParams, bool async)
        {
            // Before-load handlers run even when the bars on hand are enough and nothing is
            // loaded. The after-load event is raised only by LoadHistoryWorker.
            Action action = this.beforeLoadHistory;
            if (action != null)
            {
                action();
            }

            if (historyParams == null)
            {
                historyParams = new HistoryRequest();
            }

            // The requested count travels on as the request's priority.
            historyParams.Priority = count;
            // A callback already set in the request is kept in preference to callBack.
            if (historyParams.Callback == null)
            {
                historyParams.Callback = callBack;
            }

            // Example: with 500 bars loaded, a request for 300 returns here without loading unless
            // forceDownload is set.
            if (count <= this.barsCount && !forceDownload)
            {
                return true;
            }

            // Loading stays true until the finally block of LoadHistoryWorker.
            this.Loading = true;
            if (async)
            {
                ThreadRunner.StartBackground(new WaitCallback(this.LoadHistoryWorker), historyParams);
            }
            else
            {
                this.LoadHistoryWorker(historyParams);
            }

            // Every path returns true, so a skipped load looks the same to the caller as a started
            // one.
            return true;
        }

        private void LoadHistoryWorker(object obj)
        {
            try
            {
                HistoryRequest historyParams = obj as HistoryRequest;
                // A request for period 2011 is replaced by a new request with period 0 before
                // loading.
                if (historyParams.Options.Period == 2011)
                {
                    historyParams = new HistoryRequest(historyParams);
                    historyParams.Options.Period = 0;
                }
                this.LoadHistory(historyParams);
            }
            catch
            {
            }
            finally
            {
                // This runs whether the load succeeded or threw, since exceptions are dropped
                // above, so Loading is cleared and the after-load handlers run in every case.
                this.Loading = false;
                Action action = this.afterLoadHistory;
                if (action != null)
                {
                    action();
                }
            }
        }

        private bool LoadHistory(HistoryRequest historyParams)
        {
            // The pinned request is used only by the asynchronous load below; the local path loads
            // with historyParams itself.
            HistoryRequest loadParams = new HistoryRequest(historyParams);
            loadParams.IsPinned = true;
            // Both paths replay the bars one at a time through ApplyHistory: the local history (of
            // Renko charts) holds the base period's bars, from which the series builds its own.
            if (HistoryLoader.ShouldUseLocalHistory(historyParams))
            {
                List<BaseInterval> bis = LoadHistorySmart(historyParams);
                // An empty result skips ApplyHistory, so neither next-bar nor uncompleted-bar
                // events follow.
                if (bis.Count > 0)
                {
                    this.ApplyHistory(bis);
                }
            }
            else
            {
                // LoadAsync receives the loader and ApplyHistory as the handler for its result;
                // when ApplyHistory then runs depends on LoadAsync.
                ChartHost.LoadAsync(new Func<HistoryRequest, List<BaseInterval>>(LoadHistorySmart), loadParams, new Action<List<BaseInterval>>(this.ApplyHistory));
            }

            return true;
        }

        /// <summary>
        /// A quote feeds these bars when it is of the series' kind: trades for a trade series
        /// (history type 4), level-1 quotes for every other one.
        /// </summary>
        private bool AcceptQuote(QuoteMessage message)
        {
            if (message == null)
            {
                return false;
            }

            return this.dataType == 4 ? message.Type == 4 : message.Type == 1;
        }

        /// <summary>
        /// The bars of the request, as the vendor's history provider gives them (the quote cache
        /// raises its reload event, which the application answers from the vendor connection; the
        /// provider itself reads the local store first). Never null.
        /// </summary>
        private List<BaseInterval> LoadHistorySmart(HistoryRequest historyParams)
        {
            // CallOnReload fills data by reference. Without a parent cache, or when nothing is
            // filled in, the caller gets an empty list.
            List<BaseInterval> data = null;
            this.parentCache?.CallOnReload(ref data, historyParams);
            return data ?? new List<BaseInterval>();
        }

        private void ApplyHistory(List<BaseInterval> list)
        {
            // Null does nothing: there is no base reload and no events.
            if (list == null)
            {
                return;
            }

            // The history's bars are the series' own bars (StartReload counts them in barsCount).
            base.Reload(list, 0);

            // While this stays true, the last bar is treated as complete and is replayed like all
            // the others.
            bool correctLastIP = true;
            BaseInterval lastBar = list.Count > 0 ? list[list.Count - 1] : null;
            DateTime dateTime = Utils.ServerUtcTime;
            // The multiplier turns a count of minutes into 100 ns ticks, 600,000,000 per minute.
            // Example: a delay of 15 gives 9,000,000,000 ticks, so a last bar that ends less than
            // 15 minutes before server time counts as still forming.
            if (lastBar != null && lastBar.RightTicks > dateTime.Ticks - this.instrument.InstrumentDayInfo.DayStats.GetDelayForLevel((int)SubscriptionFlags.LogBook) * 60L * 1000L * 1000L * 10L)
            {
                correctLastIP = false;
            }

            // Example: five bars with a forming last bar replay indexes 0 to 3. A single forming
            // bar still replays index 0 and is then assigned again below.
            int lastIndex = correctLastIP ? list.Count - 1 : list.Count > 1 ? list.Count - 2 : 0;

            for (int i = 0; i <= lastIndex; i++)
            {
                // Each replayed bar goes through the CurrentBar setter, which appends only bars
                // that start after the last kept one and raises OnLastBIChanged each time.
                this.CurrentBar = list[i];
                Action<BaseInterval> action = this.nextBarOnHistory;
                if (action != null)
                {
                    action(this.CurrentBar);
                }
            }
            if (!correctLastIP)
            {
                // The forming bar becomes current without a next-bar event, so later quotes go on
                // extending it.
                this.CurrentBar = lastBar;
            }

            // Period 0 never gets an uncompleted-bar event, and neither does a last bar that is
            // complete.
            if (period != 0 && !correctLastIP && this.CurrentBar != null)
            {
                this.lastBarUncompletedOnHistory?.Invoke(this.CurrentBar);
            }
        }
    }
}
