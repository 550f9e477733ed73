/*
 * Builds and configures derived chart series. HistoryBarSeries wraps a multi-instrument chart,
 * marks the period while history is being reloaded, and turns the base class's bar and quote
 * callbacks into public events chosen by that state. RenkoSeries and PointAndFigureSeries rebuild
 * their own bars from base bars or live quotes. Renko opens a new bar only when price reverses by
 * a reversal amount, and point-and-figure completes a bar once its high-low range reaches a point
 * size. KagiSettings, RangeSettings and HeikinAshiSettings carry each chart's parameter as an
 * additional-key string plus a property list; RenkoSeries reads its reversal amount through
 * KagiSettings, and RangeSettings falls back to PointAndFigureSeries.DefaultPeriod.
 */
namespace Charting3 {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;
    using App.Alerts;
    using Charting;
    using OrderTypes;
    using TradeHistory;
    using LorbeVik.Cache.Instruments;

    /// <summary>
    /// Raises events from the base chart's bar callbacks. The _loadState field decides whether a
    /// new bar is reported as history or as a live quote, and live quotes are dropped while a
    /// reload is running.
    /// </summary>
    internal sealed class HistoryBarSeries : MultiInstrumentChart, IHistoryChartSource, IQuoteListener {

        #region events

        /// <summary>
        /// Each accessor updates the delegate field without a lock. It combines the handler into a
        /// snapshot and publishes it with CompareExchange, retrying from the returned value if
        /// another thread changed the field in between, so concurrent subscriptions are not lost.
        /// </summary>
        public event Action BeforeLoadHistory {
            add {
                Action action = this._beforeLoadHistory;
                Action action2;
                do {
                    action2 = action;
                    Action value2 = (Action) Delegate.Combine(action2, value);
                    action = Interlocked.CompareExchange<Action>(ref this._beforeLoadHistory, value2, action2);
                }
                while(action != action2);
            }
            // Same retry loop with Delegate.Remove; removing a handler that is not subscribed
            // leaves the list as it was.
            remove {
                Action action = this._beforeLoadHistory;
                Action action2;
                do {
                    action2 = action;
                    Action value2 = (Action) Delegate.Remove(action2, value);
                    action = Interlocked.CompareExchange<Action>(ref this._beforeLoadHistory, value2, action2);
                }
                while(action != action2);
            }
        }
        
        /// <summary>
        /// Raised from the finally block of reload after _loadState is back to Реальное, so
        /// subscribers see live state even when the reload failed.
        /// </summary>
        public event Action AfterLoadHistory {
            add {
                Action action = this._afterLoadHistory;
                Action action2;
                do {
                    action2 = action;
                    Action value2 = (Action) Delegate.Combine(action2, value);
                    action = Interlocked.CompareExchange<Action>(ref this._afterLoadHistory, value2, action2);
                }
                while(action != action2);
            }
            remove {
                Action action = this._afterLoadHistory;
                Action action2;
                do {
                    action2 = action;
                    Action value2 = (Action) Delegate.Remove(action2, value);
                    action = Interlocked.CompareExchange<Action>(ref this._afterLoadHistory, value2, action2);
                }
                while(action != action2);
            }
        }

        /// <summary> 
        ///  сигнал оболочке о том что сбил новый бар. 
        /// </summary> 
        public event Action<BaseInterval, DateTime> OnNextBarOnQuote {
            // Raised by OnNextBar when no reload is running; the raise site in this class always
            // passes DateTime.MinValue as the time.
            add {
                Action<BaseInterval, DateTime> eb = this._nextBarOnQuote;
                Action<BaseInterval, DateTime> eb2;
                do {
                    eb2 = eb;
                    Action<BaseInterval, DateTime> value2 = (Action<BaseInterval, DateTime>) Delegate.Combine(eb2, value);
                    eb = Interlocked.CompareExchange<Action<BaseInterval, DateTime>>(ref this._nextBarOnQuote, value2, eb2);
                }
                while(eb != eb2);
            }
            remove {
                Action<BaseInterval, DateTime> eb = this._nextBarOnQuote;
                Action<BaseInterval, DateTime> eb2;
                do {
                    eb2 = eb;
                    Action<BaseInterval, DateTime> value2 = (Action<BaseInterval, DateTime>) Delegate.Remove(eb2, value);
                    eb = Interlocked.CompareExchange<Action<BaseInterval, DateTime>>(ref this._nextBarOnQuote, value2, eb2);
                }
                while(eb != eb2);
            }
        }

        /// <summary>
        /// Raised by OnQuote on every update of the forming bar, whatever _loadState is, again with
        /// DateTime.MinValue as the time.
        /// </summary>
        public event Action<BaseInterval, DateTime> OnModifyBarOnQuote {
            add {
                Action<BaseInterval, DateTime> eb = this._modifyBarOnQuote;
                Action<BaseInterval, DateTime> eb2;
                do {
                    eb2 = eb;
                    Action<BaseInterval, DateTime> value2 = (Action<BaseInterval, DateTime>) Delegate.Combine(eb2, value);
                    eb = Interlocked.CompareExchange<Action<BaseInterval, DateTime>>(ref this._modifyBarOnQuote, value2, eb2);
                }
                while(eb != eb2);
            }
            remove {
                Action<BaseInterval, DateTime> eb = this._modifyBarOnQuote;
                Action<BaseInterval, DateTime> eb2;
                do {
                    eb2 = eb;
                    Action<BaseInterval, DateTime> value2 = (Action<BaseInterval, DateTime>) Delegate.Remove(eb2, value);
                    eb = Interlocked.CompareExchange<Action<BaseInterval, DateTime>>(ref this._modifyBarOnQuote, value2, eb2);
                }
                while(eb != eb2);
            }
        }

        /// <summary>
        /// Raised by OnNextBar instead of OnNextBarOnQuote while _loadState is Прошлое, that is,
        /// for bars produced during a reload.
        /// </summary>
        public event Action<BaseInterval> OnNextBarOnHistory {
            add {
                Action<BaseInterval> eb = this._nextBarOnHistory;
                Action<BaseInterval> eb2;
                do {
                    eb2 = eb;
                    Action<BaseInterval> value2 = (Action<BaseInterval>) Delegate.Combine(eb2, value);
                    eb = Interlocked.CompareExchange<Action<BaseInterval>>(ref this._nextBarOnHistory, value2, eb2);
                }
                while(eb != eb2);
            }
            remove {
                Action<BaseInterval> eb = this._nextBarOnHistory;
                Action<BaseInterval> eb2;
                do {
                    eb2 = eb;
                    Action<BaseInterval> value2 = (Action<BaseInterval>) Delegate.Remove(eb2, value);
                    eb = Interlocked.CompareExchange<Action<BaseInterval>>(ref this._nextBarOnHistory, value2, eb2);
                }
                while(eb != eb2);
            }
        }

        /// <summary>
        /// Raised for every new bar before either of the state-specific next-bar events, so
        /// subscribers here see history and live bars alike.
        /// </summary>
        public event Action<BaseInterval> OnLastBIChanged {
            add {
                Action<BaseInterval> eb = this._lastBIChanged;
                Action<BaseInterval> eb2;
                do {
                    eb2 = eb;
                    Action<BaseInterval> value2 = (Action<BaseInterval>) Delegate.Combine(eb2, value);
                    eb = Interlocked.CompareExchange<Action<BaseInterval>>(ref this._lastBIChanged, value2, eb2);
                }
                while(eb != eb2);
            }
            remove {
                Action<BaseInterval> eb = this._lastBIChanged;
                Action<BaseInterval> eb2;
                do {
                    eb2 = eb;
                    Action<BaseInterval> value2 = (Action<BaseInterval>) Delegate.Remove(eb2, value);
                    eb = Interlocked.CompareExchange<Action<BaseInterval>>(ref this._lastBIChanged, value2, eb2);
                }
                while(eb != eb2);
            }
        }
        public event Action<List<BaseInterval>> OnApplyBuildedBarsOnHistory {
            add {
                Action<List<BaseInterval>> eb = this._applyBuildedBarsOnHistory;
                Action<List<BaseInterval>> eb2;
                do {
                    eb2 = eb;
                    Action<List<BaseInterval>> value2 = (Action<List<BaseInterval>>) Delegate.Combine(eb2, value);
                    eb = Interlocked.CompareExchange<Action<List<BaseInterval>>>(ref this._applyBuildedBarsOnHistory, value2, eb2);
                }
                while(eb != eb2);
            }
            remove {
                Action<List<BaseInterval>> eb = this._applyBuildedBarsOnHistory;
                Action<List<BaseInterval>> eb2;
                do {
                    eb2 = eb;
                    Action<List<BaseInterval>> value2 = (Action<List<BaseInterval>>) Delegate.Remove(eb2, value);
                    eb = Interlocked.CompareExchange<Action<List<BaseInterval>>>(ref this._applyBuildedBarsOnHistory, value2, eb2);
                }
                while(eb != eb2);
            }
        }
        public event Action<BaseInterval> OnLastBarUncompletedOnHistory {
            add {
                Action<BaseInterval> eb = this._lastBarUncompletedOnHistory;
                Action<BaseInterval> eb2;
                do {
                    eb2 = eb;
                    Action<BaseInterval> value2 = (Action<BaseInterval>) Delegate.Combine(eb2, value);
                    eb = Interlocked.CompareExchange<Action<BaseInterval>>(ref this._lastBarUncompletedOnHistory, value2, eb2);
                }
                while(eb != eb2);
            }
            remove {
                Action<BaseInterval> eb = this._lastBarUncompletedOnHistory;
                Action<BaseInterval> eb2;
                do {
                    eb2 = eb;
                    Action<BaseInterval> value2 = (Action<BaseInterval>) Delegate.Remove(eb2, value);
                    eb = Interlocked.CompareExchange<Action<BaseInterval>>(ref this._lastBarUncompletedOnHistory, value2, eb2);
                }
                while(eb != eb2);
            }
        }

        /// <summary>
        /// Raised from HandleQuoteProcessed, which forwards the base QuoteReceived event and drops
        /// the chart host argument.
        /// </summary>
        public event Action<com.TalnoNor.Trading.message.QuoteMessage> OnQuoteProcessed {
            add {
                Action<com.TalnoNor.Trading.message.QuoteMessage> eb = this._quoteProcessed;
                Action<com.TalnoNor.Trading.message.QuoteMessage> eb2;
                do {
                    eb2 = eb;
                    Action<com.TalnoNor.Trading.message.QuoteMessage> value2 = (Action<com.TalnoNor.Trading.message.QuoteMessage>) Delegate.Combine(eb2, value);
                    eb = Interlocked.CompareExchange<Action<com.TalnoNor.Trading.message.QuoteMessage>>(ref this._quoteProcessed, value2, eb2);
                }
                while(eb != eb2);
            }
            remove {
                Action<com.TalnoNor.Trading.message.QuoteMessage> eb = this._quoteProcessed;
                Action<com.TalnoNor.Trading.message.QuoteMessage> eb2;
                do {
                    eb2 = eb;
                    Action<com.TalnoNor.Trading.message.QuoteMessage> value2 = (Action<com.TalnoNor.Trading.message.QuoteMessage>) Delegate.Remove(eb2, value);
                    eb = Interlocked.CompareExchange<Action<com.TalnoNor.Trading.message.QuoteMessage>>(ref this._quoteProcessed, value2, eb2);
                }
                while(eb != eb2);
            }
        }

        /// <summary>
        /// Backing delegates for the events above. A null field means no subscriber, and every
        /// raise site checks for null before invoking.
        /// </summary>
        private Action _beforeLoadHistory;

        private Action _afterLoadHistory;

        private Action<BaseInterval, DateTime> _nextBarOnQuote;

        private Action<BaseInterval, DateTime> _modifyBarOnQuote;

        private Action<BaseInterval> _nextBarOnHistory;

        private Action<BaseInterval> _lastBIChanged;

        private Action<List<BaseInterval>> _applyBuildedBarsOnHistory;

        private Action<BaseInterval> _lastBarUncompletedOnHistory;

        private Action<com.TalnoNor.Trading.message.QuoteMessage> _quoteProcessed;

        #endregion

        /// <summary>
        /// Starts as Реальное. reload switches it to Прошлое for the duration of base.reload, and
        /// its finally block restores it. newQuote and OnNextBar read it to separate history from
        /// live data.
        /// </summary>
        private LoadState _loadState = LoadState.Реальное;

        /// <summary> 
        /// Конструктор. 
        /// </summary> 
        public HistoryBarSeries(Trading.Orders.PortfolioInstrument instrument, QuoteCache parent, TimeFrameInfo timeFrameInfo, bool allowRefreshMultiCashItemHimself)
            : base(instrument, parent, timeFrameInfo, allowRefreshMultiCashItemHimself) {
            // Subscribed in the constructor, so OnQuoteProcessed fires once for each base
            // QuoteReceived.
            base.QuoteReceived += this.HandleQuoteProcessed;
        }

        public new bool BeginReload(int count, EventHandler callBack, bool forceDownload, HistoryRequest historyParams) {
            return base.BeginReload(count, callBack, forceDownload, historyParams);
        }

        public new bool Reload(int count, EventHandler callBack, bool forceDownload, HistoryRequest historyParams) {
            return base.Reload(count, callBack, forceDownload, historyParams);
        }

        public new void Reload(List<BaseInterval> data, int serverOffset) {
            base.Reload(data, serverOffset);
        }

        /// <summary>
        /// Declared with new, so the history filter applies only to calls made through a
        /// HistoryBarSeries reference; a call through the base type goes straight to base.newQuote.
        /// Quotes that arrive while _loadState is Прошлое are returned from without being
        /// processed.
        /// </summary>
        public new void newQuote(com.TalnoNor.Trading.message.QuoteMessage message) {
            if(this._loadState == LoadState.Прошлое)
                return;
            base.newQuote(message);
        }

        /// <summary>
        /// Wraps the base reload with the history marker: it sets Прошлое, raises BeforeLoadHistory
        /// and reloads, then restores Реальное and raises AfterLoadHistory in finally. If the base
        /// call throws, the exception is caught, result keeps its initial false, and that value is
        /// returned after the finally block runs.
        /// </summary>
        protected override bool reload(int count, EventHandler callBack, bool forceDownload, HistoryRequest historyParams, bool async) {
            bool result = false;

            // Set before BeforeLoadHistory, so handlers and any bars produced while they run
            // already see the history state.
            this._loadState = LoadState.Прошлое;

            try {
                if (this._beforeLoadHistory != null) {
                    this._beforeLoadHistory();
                }

                // Returning from inside try still runs the finally block below before the caller
                // gets the result.
                result = base.reload(count, callBack, forceDownload, historyParams, async);
                return result;
            } catch {
            } finally {

                // Restored in finally so a throwing reload cannot leave the series in Прошлое,
                // which would make newQuote drop every quote.
                this._loadState = LoadState.Реальное;
                if (this._afterLoadHistory != null) {
                    this._afterLoadHistory();
                }

            }

            return result;

        }

        /// <summary> 
        /// Вызывается когда мы сбиваем новый бар и нам надо сигнализировать об этом 
        /// </summary> 
        /// <param name="bi">Новый интервал</param> 
        protected override void OnNextBar(BaseInterval bi) {
            // Fires first for every new bar. During a reload a bar raises OnLastBIChanged and then
            // OnNextBarOnHistory; outside a reload it raises OnLastBIChanged and then
            // OnNextBarOnQuote.
            if (this._lastBIChanged != null) {
                this._lastBIChanged(bi);
            }
            if(this._loadState == LoadState.Прошлое) {
                if (this._nextBarOnHistory != null) {
                    this._nextBarOnHistory(bi);
                }
            } else {
                if (this._nextBarOnQuote != null) {
                    this._nextBarOnQuote(bi, DateTime.MinValue);
                }
            }


        }

        /// <summary> 
        /// Вызывается когда приходит новый тик и необходимо обновить последний бар 
        /// </summary> 
        /// <param name="bi">Информация о баре</param> 
        protected override void OnQuote(BaseInterval bi) {
            if (this._modifyBarOnQuote != null) {
                this._modifyBarOnQuote(bi, DateTime.MinValue);
            }
        }

        /// <summary>
        /// Relays the base QuoteReceived event as OnQuoteProcessed and passes only the message.
        /// </summary>
        private void HandleQuoteProcessed(ChartHost ci, com.TalnoNor.Trading.message.QuoteMessage qm) {
            if (this._quoteProcessed != null) {
                this._quoteProcessed(qm);
            }
        }

    }

    /// <summary>
    /// Settings for a Heikin-Ashi chart that has no parameters: the key is always empty, the
    /// property list is empty and callBack ignores its input.
    /// </summary>
    public class HeikinAshiSettings : ChartMode {
        /// <summary>
        /// The argument is accepted but not stored; AdditionalKey returns an empty string whatever
        /// is passed.
        /// </summary>
        public HeikinAshiSettings(string additionalKey = "") { }

        public override com.TalnoNor.Trading.cash.ChartDataType ChartDataType {
            get { return com.TalnoNor.Trading.cash.ChartDataType.HeikinAshi; }
        }

        public override string AdditionalKey {
            get {
                return "";
            }
        }

        public override ArrayList Properties {
            get {
                ArrayList arProperty = new ArrayList();
                return arProperty;
            }
        }
        /// <summary>
        /// There is nothing to read back, because Properties offers no entries.
        /// </summary>
        public override void callBack(ArrayList v) {

        }

        public override Object Clone() {
            return new HeikinAshiSettings("");
        }

    }

    /// <summary>
    /// Renko-style series built from base bars. _lastBar holds the most recent closed bar. A new
    /// close either extends that bar in its direction through buildLastLine or, after a reversal of
    /// _reversalAmount or a session gap, starts a new bar that opens at its close. A separate
    /// forming bar tracks the current price between closes.
    /// </summary>
    public class RenkoSeries : ForwardingChart {

        #region line items
        /// <summary>
        /// Last closed bar built by BuildBar. BuildBar, BuildLastBar and GetTimeToNext use its
        /// open, close, high and low as the reference for extension and reversal, and buildLastLine
        /// extends it in place.
        /// </summary>
        BaseInterval _lastBar;
        #endregion


        /// <summary>
        /// Replaced in the constructor by the value KagiSettings parses from the time frame's
        /// additional key; with an empty key that value is also 10.
        /// </summary>
        decimal _reversalAmount = 10;
            
        public RenkoSeries(InstrumentDescription instrDescr, QuoteCache parent, TimeFrameInfo timeFrameInfo, bool allowRefreshMultiCashItemHimself)
            : base(instrDescr, parent, timeFrameInfo, allowRefreshMultiCashItemHimself) {
            // Convert.ToInt32 inside KagiSettings throws on a non-numeric key, so construction
            // fails for such a time frame.
            KagiSettings prOpt = new KagiSettings(timeFrameInfo.AdditionalKey);
            this._reversalAmount = prOpt.ReversalAmount;
        }

        /// <summary>
        /// History bars and new base bars go through BuildBar as closed bars, at stages История and
        /// Тик. The last uncompleted history bar and quote updates go through BuildLastBar as the
        /// forming bar, at stage Последний.
        /// </summary>
        protected override void OnBaseHistoryBar(BaseInterval bi) {
            BuildBar(bi, BuildStage.История, BarState.Закрытый);
        }

        protected override void OnBaseLastUncompletedHistoryBar(BaseInterval bi) {
            BuildLastBar(bi, BuildStage.Последний);
        }

        protected override void OnNextBaseBar(BaseInterval bi, DateTime quoteTime) {
            BuildBar(bi, BuildStage.Тик, BarState.Закрытый);
        }

        protected override void ModifyBaseBarOnQuote(BaseInterval bi, DateTime quoteTime) {
            BuildLastBar(bi, BuildStage.Последний);
        }

        /// <summary>
        /// Shows how many ticks price must still move to open the opposite bar, formatted like
        /// "12t". Returns empty when there is no bar or when the reference bar is flat.
        /// </summary>
        public override string GetTimeToNext() {
            if (LastBar == null)
                return "";

            // PriceMode 0 takes the last bar's Values[1] slot; any other mode takes its Values[0]
            // slot.
            decimal bidPrice = this.PriceMode == 0 ? (decimal)this.LastBar.Values[1] : (decimal)this.LastBar.Values[0];

            decimal lastOpen = (decimal)this._lastBar.Values[0];
            decimal lastClose = (decimal)this._lastBar.Values[1];
            // The reference is _lastBar, the last closed bar. If it rose, the next new bar would
            // be a down bar starting _reversalAmount below its close.
            if (lastOpen < lastClose)//upper uncompleted line- we get down bar now
            {
                // Example: if CalculatePrice puts downBarStart at 1.1000 and bid is 1.1004, offset
                // is 0.0004, and CaclulateTicks converts it to a tick count measured from
                // downBarStart.
                decimal downBarStart = this.InstrumentInfo.CalculatePrice((double)lastClose, -_reversalAmount, true);
                decimal offset = bidPrice - downBarStart;
                decimal ticksToClose = this.InstrumentInfo.CaclulateTicks((double)downBarStart, offset, true);
                return string.Format("{0}t", Math.Round(ticksToClose));
            } else if (lastOpen > lastClose)//lower uncompleted - we get up bar now
              {
                // Mirror case for a falling bar: the up bar would start _reversalAmount above its
                // close, and the distance is measured from bid up to that level.
                decimal upBarStart = this.InstrumentInfo.CalculatePrice((double)lastClose, _reversalAmount, true);
                decimal offset = upBarStart - bidPrice;
                decimal ticksToClose = this.InstrumentInfo.CaclulateTicks((double)bidPrice, offset, true);
                return string.Format("{0}t", Math.Round(ticksToClose));
            }

            return "";
        }

        #region build block

        /// <summary>
        /// Turns one source bar's close into Renko state. The first bar ever is flat at the close.
        /// After that, a close beyond the last bar in its direction extends that bar through
        /// buildLastLine. A close past the reversal level, or any close after a session gap, builds
        /// a new bar that opens at the last close. Any other close leaves the bars unchanged except
        /// for moving the forming bar's borders.
        /// </summary>
        private void BuildBar(BaseInterval bi, BuildStage buildBarsFrom, BarState barState) {

            if (bi == null) {
                return;
            }

            // At the live Тик stage with a non-zero PriceMode, the bar is built from PreviousBar,
            // when one exists, instead of the bar just passed in.
            if (buildBarsFrom == BuildStage.Тик && this.PriceMode != 0 && this.PreviousBar != null) {
                bi = this.PreviousBar;
            }

            //close
            long ticks = bi.LeftTicks;
            decimal close = this.PriceMode == 0 ? (decimal)bi.Values[1] : (decimal)bi.Values[1];
            // A zero close is treated as no data, so no bar is built or extended for it.
            if (close == decimal.Zero)
                return;

            double[] data = null;
            // First bar: open, close, high and low all equal close, and the volume slot is 0.
            if (this.BarCount == 0) {
                data = new double[] { ticks, (double)close, (double)close, (double)close, (double)close, 0 };
            } else {

                decimal lastOpen = (decimal)_lastBar.Values[0];
                decimal lastClose = (decimal)_lastBar.Values[1];

                // A gap is a source bar flagged Separated while the last Renko bar has received
                // ticks. It forces a new bar instead of extending the old one.
                bool isGap = bi.Separated && _lastBar.TickCount > 0;
                // Rising last bar: a higher close extends it. A close more than _reversalAmount
                // below it, as computed by CalculatePrice, or a gap opens a down bar from
                // lastClose to close.
                if (lastOpen < lastClose)//бар наверх - закрываем его и если цена продолжает идти наверх создаем новый
                  {
                    if (close > lastClose && !isGap) {
                        buildLastLine(close);
                    } else if (close < this.InstrumentInfo.CalculatePrice((double)lastClose, -_reversalAmount, false) | isGap) {
                        // Example: lastClose 1.1010 and close 1.0995 give open 1.1010, close
                        // 1.0995, high 1.1010 and low 1.0995.
                        data = new double[] { ticks, (double)lastClose, (double)close, (double)lastClose, (double)close, 0 };
                    }
                } else if (lastOpen > lastClose)//бар вниз - закрываем его и если цена продолжает идти вниз создаем новый
                  {
                    // Falling last bar: a lower close extends it. A close past the upward reversal
                    // level, or a gap, opens an up bar.
                    if (close < lastClose && !isGap) {
                        buildLastLine(close);

                    } else if (close > this.InstrumentInfo.CalculatePrice((double)lastClose, _reversalAmount, true) | isGap) {
                        // Up bar: open at lastClose, close and high at close, and low at
                        // lastClose.
                        data = new double[] { ticks, (double)lastClose, (double)close, (double)close, (double)lastClose, 0 };
                    }
                } else // цена равна закрытию предыдущего бара
                  {
                    // Flat last bar: a move in either direction extends it rather than starting a
                    // new bar, and an equal close does nothing.
                    if (close > lastClose)//если следующая цена выше закрытия бара- начинаем бар вверх
                    {
                        buildLastLine(close);
                    } else if (close < lastClose) //если ниже- вниз
                    {
                        buildLastLine(close);
                    }
                }


            }

            if (data != null) {
                // A Period of 0 is passed to the constructor as -1.
                BaseInterval interval = new BaseInterval(data, this.Period == 0 ? -1 : this.Period, 1);

                BaseInterval interval2 = interval;
                // The new bar gets a one-millisecond span starting at its own left time.
                interval2.SetBordersFromTimes(interval2.LeftTime, interval2.LeftTime.AddMilliseconds(1.0));

                BaseInterval lastBI = bi;
                if (lastBI != null) {
                    //для обработки LowLiquidity
                    interval.Session = lastBI.Session;
                    interval.Separated = lastBI.Separated;
                }

                base.ApplyBuiltBar(interval, buildBarsFrom, barState, null, true);

                // Only closed bars become the reference _lastBar; it is taken back from the end of
                // Bars after the base class has applied the bar, and its borders are reset to the
                // same one-millisecond span.
                if (barState == BarState.Закрытый) {
                    this._lastBar = this.Bars[this.BarCount - 1];
                    this._lastBar.SetBordersFromTimes(interval.LeftTime, interval.LeftTime.AddMilliseconds(1.0));
                }
            } else {
                // No new bar: if the last bar is an unclosed RenkoBar, its borders move to the
                // current ticks with a span of 100 ticks.
                if (this.BarCount > 0 && this.Bars[this.BarCount - 1] is RenkoBar uncompleted && !uncompleted.IsClosed) {
                    //обновляемм последний бар чтобы закинуть при смене графика в нужную сторону

                    uncompleted.SetBorders(ticks, ticks + 100);
                }
            }
        }

        /// <summary> 
        /// Формирует последний бар 
        /// </summary> 
        private void BuildLastBar(BaseInterval bi, BuildStage buildBarsFrom) {
            if (bi == null)
                return;

            // With Period 0, no forming bar is built at all.
            if (this.Period == 0)
                return;

            // No bars yet: the forming bar comes from BuildBar, which makes it flat at the close.
            if (this.BarCount == 0) {
                BuildBar(bi, buildBarsFrom, BarState.Формация);
                return;
            }

            RenkoBar uncompleted = this.Bars[this.BarCount - 1] as RenkoBar;
            // A single unclosed bar is only a forming bar, so it is dropped and the call repeats.
            // With BarCount now 0 the repeat goes to BuildBar, so the recursion stops after one
            // level.
            if (this.BarCount == 1 && !uncompleted.IsClosed) {
                this.Bars.Clear();
                this.BarCount = 0;
                BuildLastBar(bi, buildBarsFrom);
                return;
            }

            // There is no closed reference bar yet, so there is no range to build the forming bar
            // against.
            if (_lastBar == null)
                return;

            decimal lowerPrice = (decimal)_lastBar.Values[2];
            decimal upperPrice = (decimal)_lastBar.Values[3];

            // Min and max make the range independent of which slot holds the higher price.
            decimal smallerPrice = Math.Min(lowerPrice, upperPrice);
            decimal biggerPrice = Math.Max(lowerPrice, upperPrice);

            long ticks = bi.LeftTicks;
            decimal close = this.PriceMode == 0 ? (decimal)bi.Values[1] : (decimal)bi.Values[1];

            double[] data = null;
            // Close inside the last closed bar's range makes the forming bar flat at close. A
            // close above runs from the top of the range to close, and a close below runs from the
            // bottom of the range to close.
            if (close >= smallerPrice && close <= biggerPrice) {
                data = new double[] { ticks, (double)close, (double)close, (double)close, (double)close, 0 };
            } else if (close > biggerPrice) {
                // Example: a range of 1.1000 to 1.1010 and a close of 1.1020 give open 1.1010,
                // close 1.1020, high 1.1020 and low 1.1010.
                data = new double[] { ticks, (double)biggerPrice, (double)close, (double)close, (double)biggerPrice, 0 };
            } else if (close < smallerPrice) {
                data = new double[] { ticks, (double)smallerPrice, (double)close, (double)smallerPrice, (double)close, 0 };
            }

            // Same construction as in BuildBar: a one-millisecond span, with session and
            // separation copied from the source bar.
            BaseInterval interval = new BaseInterval(data, this.Period == 0 ? -1 : this.Period, 1);

            BaseInterval interval2 = interval;
            interval2.SetBordersFromTimes(interval2.LeftTime, interval2.LeftTime.AddMilliseconds(1.0));

            BaseInterval lastBI = bi;
            if (lastBI != null) {
                //для обработки LowLiquidity
                interval.Session = lastBI.Session;
                interval.Separated = lastBI.Separated;

            }

            // Always applied as Формация, and this path does not reassign _lastBar.
            base.ApplyBuiltBar(interval, buildBarsFrom, BarState.Формация, null, true);
        }

        /// <summary>
        /// Extends _lastBar toward close by passing it a synthetic quote stamped at the bar's own
        /// left time. Does nothing until the first closed bar exists.
        /// </summary>
        void buildLastLine(decimal close) {
            if (this._lastBar != null) {

                // HistoryType 4 takes a single-price message; any other type takes a bid/ask quote
                // with both sides set to close.
                if (this.HistoryType == 4) {
                    com.TalnoNor.Trading.message.Quote3Message message = new com.TalnoNor.Trading.message.Quote3Message {
                        cTime = new DateTime(this._lastBar.LeftTicks),
                        Price = (double)close
                    };
                    this._lastBar.AddMessage(message, this.HistoryType, this.Period, null);

                } else
                  {
                    com.TalnoNor.Trading.message.Quote1Message message = new com.TalnoNor.Trading.message.Quote1Message {
                        cTime = new DateTime(this._lastBar.LeftTicks),
                        Ask = (double)close,
                        Bid = (double)close
                    };
                    this._lastBar.AddMessage(message, this.HistoryType, this.Period, null);

                }
            }
        }
        #endregion

    }

    /// <summary> 
    /// Настройки для KagiItem 
    /// </summary> 
    public class KagiSettings : ChartMode {
        /// <summary> 
        /// Размер Kagi 
        /// </summary> 
        public int ReversalAmount {
            get { return this._reversalAmount; }
        }
        /// <summary>
        /// Default reversal amount used when no key is given; RenkoSeries also gets it through the
        /// string constructor.
        /// </summary>
        private int _reversalAmount = 10;

        /// <summary> 
        /// Конструктор 
        /// </summary> 
        /// <param name="additionalKey">Количество пунктов</param> 
        public KagiSettings(string additionalKey = "") {

            // An empty or null key keeps the default of 10. Otherwise Convert.ToInt32 parses the
            // key and throws FormatException or OverflowException on bad input.
            if (!string.IsNullOrEmpty(additionalKey)) {
                this._reversalAmount = Convert.ToInt32(additionalKey);
            }
        }

        /// <summary> 
        /// Конструктор 
        /// </summary> 
        /// <param name="kagi">Размер Kagi</param> 
        public KagiSettings(int kagi) {
            this._reversalAmount = kagi;
        }

        public override com.TalnoNor.Trading.cash.ChartDataType ChartDataType {
            get {
                return com.TalnoNor.Trading.cash.ChartDataType.Kagi;

            }
        }

        public override string AdditionalKey {
            get {
                // Round-trips with the string constructor: a key built here parses back to the
                // same amount.
                return this.ReversalAmount.ToString();
            }
        }

        public override ArrayList Properties {
            get {
                // One editable property named Kagi; callBack looks it up by that same name, so the
                // two names must match.
                return new ArrayList {
                    new DynProperty("Kagi",
                        this.ReversalAmount,
                        0, "property.appearance")
                };
            }
        }
        public override void callBack(ArrayList v) {
            // Falls back to the current amount when the list has no Kagi entry. The cast expects
            // the stored value to be an int.
            this._reversalAmount = (int)DynProperty.GetValue(v, "Kagi", this.ReversalAmount);

        }

        public override Object Clone() {
            return new KagiSettings(this.ReversalAmount);
        }

    }

    /// <summary>
    /// Point-and-figure style series. Each bar grows from incoming quotes until its high-low range
    /// reaches _pointSize; it is then trimmed to exactly that size, and a fresh bar starts at the
    /// quote that completed it. Bars come either from history, replayed as synthetic quotes, or
    /// from live quotes handled under SyncRoot.
    /// </summary>
    public class PointAndFigureSeries : ForwardingChart {

        /// <summary>
        /// Public and mutable. RangeSettings also uses it as its default size, so a change affects
        /// both.
        /// </summary>
        public static int DefaultPeriod = 8;

        #region line options
        /// <summary>
        /// Bar height in price units: the pip count from the additional key times the instrument's
        /// pip size, rounded to its precision.
        /// </summary>
        double _pointSize;
        #endregion

        IInstrument _instrument;
        internal PointAndFigureSeries(InstrumentDescription instrDescr, QuoteCache parent, TimeFrameInfo timeFrameInfo, bool allowRefreshMultiCashItemHimself)
            : base(instrDescr, parent,timeFrameInfo,allowRefreshMultiCashItemHimself) {
            this._instrument = this.GetInstrument();
            int pips = DefaultPeriod;
            Int32.TryParse(timeFrameInfo.AdditionalKey, out pips);
            if (this._instrument != null) {
                int precision = this._instrument.getPrecision();
                // Example: PipsSize 0.0001, 8 pips and precision 5 give a point size of 0.0008.
                this._pointSize = (double)Math.Round(this._instrument.PipsSize * pips, precision);
            } else {
                // Without an instrument, a pip size of 0.00001 is used, so 8 pips give 0.00008.
                double pipsSize = 0.00001;
                this._pointSize = Math.Round(pipsSize * pips, 5);
            }
        }

        protected override void OnBaseHistoryBar(BaseInterval bi) {
            this.BuildHistoryBar(bi);
        }

        /// <summary>
        /// Replays one history bar as one synthetic quote through AppendMessage, so history and
        /// live data build bars the same way. A bar is added only when AppendMessage reports a
        /// completed one, and HistoryType values other than 1, 1000 and 4 build nothing.
        /// </summary>
        private void BuildHistoryBar(BaseInterval bi) {
            // HistoryType 1000 takes Values[1]; other types take Values[0].
            var close = this.HistoryType == 1000 ? bi.Values[1] : bi.Values[0];

            BaseInterval interval = null;
            BaseInterval lastInterval = this.BarCount == 0 ? null : this.Bars[this.BarCount - 1];

            // Types 1 and 1000 become a bid/ask quote with both sides at the chosen price and the
            // bar volume as the size on both sides.
            if (this.HistoryType == 1 || this.HistoryType == 1000) {
                var message = new com.TalnoNor.Trading.message.Quote1Message() {
                    Bid = close,
                    Ask = close,
                    BidSize = bi.Volume,
                    AskSize = bi.Volume,
                    cTime = new DateTime(bi.LeftTicks)
                };
                interval = this.AppendMessage(message, lastInterval, BuildStage.История);

            } else if (this.HistoryType == 4) {
                var message = new com.TalnoNor.Trading.message.Quote3Message() {
                    Price = close,
                    Size = bi.Volume,
                    cTime = new DateTime(bi.LeftTicks)
                };
                interval = this.AppendMessage(message, lastInterval, BuildStage.История);
            }

            if (interval != null) {
                this.AddBar(interval, BuildStage.История);
            }
        }

        #region overrides

        /// <summary>
        /// Builds live bars. It skips everything during a history load, invalid messages, and
        /// day-bar or price messages. Everything else is reduced to one price on the chart's side
        /// and passed to AppendMessage under SyncRoot.
        /// </summary>
        public override void newQuote(com.TalnoNor.Trading.message.QuoteMessage message) {
            if (this.HistoryState == LoadState.Прошлое) return;
            if (!this.isMessageOK(message)) {
                return;

            }
            if (message is com.TalnoNor.Trading.message.InstrumentDayBarMessage
                || message is com.TalnoNor.Trading.message.InstrumentPricesMessage) {
                return;
            }

            bool barAdded = false;
            lock (this.SyncRoot) {

                BaseInterval lastInterval = this.BarCount > 0 ? this.Bars[this.BarCount - 1] : null;
                BaseInterval interval = null;

                // Bid/ask quotes are collapsed to one price: HistoryType 1 uses the bid with
                // spread and 1000 uses the ask with spread. The synthetic message carries that
                // price on both sides with the matching size, and other history types ignore
                // bid/ask quotes.
                com.TalnoNor.Trading.message.Quote1Message quote1 = message as com.TalnoNor.Trading.message.Quote1Message;
                if (quote1 != null) {
                    if (this.HistoryType == 1) {
                        var item = quote1.BidSpread(this.Spread);
                        var fakeMessage = new com.TalnoNor.Trading.message.Quote1Message {
                            Bid = item,
                            Ask = item,
                            BidSize = quote1.BidSize,
                            AskSize = quote1.BidSize,
                            cTime = quote1.cTime,
                            Type = 1
                        };
                        interval = this.AppendMessage(fakeMessage, lastInterval, BuildStage.Последний);
                    } else if (this.HistoryType == 1000) {
                        var item = quote1.AskSpread(this.Spread);
                        var fakeMessage = new com.TalnoNor.Trading.message.Quote1Message {
                            Bid = item,
                            Ask = item,
                            BidSize = quote1.AskSize,
                            AskSize = quote1.AskSize,
                            cTime = quote1.cTime,
                            Type = 1000
                        };
                        interval = this.AppendMessage(fakeMessage, lastInterval, BuildStage.Последний);
                    }

                } else if (message.Code == 103) {
                    // Messages that are not bid/ask quotes are used only when Code is 103, and
                    // they are passed through unchanged.
                    interval = this.AppendMessage(message, lastInterval, BuildStage.Последний);
                }

                // A completed bar adds a new one and expands the history by one, and the
                // indicators are computed again over the bars. Otherwise the forming bar has only
                // been updated, so listeners are told about the change and the quote is passed on.
                if (interval != null) {
                    this.AddBar(interval, BuildStage.Последний);
                    base.OnHistoryExpanded(this.BarCount - 1, this.BarCount);
                    barAdded = true;
                } else {
                    this.NotifyBarsChanged();
                    base.HandleQuoteProcessed(message);
                }

            }
            // Outside SyncRoot: a study computed elsewhere (the chart adding it) holds its own lock
            // while it reads the bars under SyncRoot.
            if (barAdded)
                this.RefreshIndicators();
        }
        #endregion

        #region build block

        /// <summary> 
        /// Добавляем новый бар 
        /// </summary> 
        /// <param name="bi">Бар</param> 
        protected void AddBar(BaseInterval bi, BuildStage buildBarsFrom) {
            // Closes the previous bar's time span at the new bar's start, so consecutive bars do
            // not overlap.
            if (this.BarCount > 0) {
                BaseInterval interval2 = this.Bars[this.BarCount - 1];
                interval2.SetBorders(interval2.LeftTicks, bi.LeftTicks);
            }

            this.Bars.Add(bi);
            // BarCount is taken from the list rather than incremented.
            this.BarCount = this.Bars.Count;

            // Only live bars trigger a refresh and a change notification; history bars are added
            // without either.
            if (buildBarsFrom == BuildStage.Последний) {
                this.RefreshBars(false);
                this.NotifyBarsChanged();
            }
        }

        /// <summary> 
        /// Формирует последний бар 
        /// </summary> 
        /// <param name="message">Сообщение</param> 
        /// <param name="period">Id периода для создаваемого бара (0 - любое время)</param> 
        /// <param name="buildBarsFrom">Из какого источника формируем бар</param> 
        protected BaseInterval CreateBar(com.TalnoNor.Trading.message.QuoteMessage message, int period, BuildStage buildBarsFrom) {
            // Chooses the price for a new bar: live bid/ask quotes use BidSpread(Spread) and
            // history ones use the raw bid. Any other message is cast to a single-price quote.
            com.TalnoNor.Trading.message.Quote1Message quote1 = message as com.TalnoNor.Trading.message.Quote1Message;
            if (quote1 != null) {
                return this.CreateBar(message, period, buildBarsFrom == BuildStage.Последний ?
                        quote1.BidSpread(Spread) : quote1.Bid);
            } else {
                com.TalnoNor.Trading.message.Quote3Message quote3 = message as com.TalnoNor.Trading.message.Quote3Message;
                return this.CreateBar(message, period, quote3.Price);
            }
        }

        /// <summary> 
        /// Создать последний бар 
        /// </summary> 
        /// <param name="message">Новое сообщение</param> 
        protected BaseInterval CreateBar(com.TalnoNor.Trading.message.QuoteMessage message, int period, double price) {
            // Creates a one-tick bar flat at price with volume 1. Period 0 gives it zero width at
            // the message time; otherwise its span comes from the period. If anything throws, the
            // bar built so far is returned, at worst the empty one created on this line.
            BaseInterval interval = new BaseInterval();
            try {
                double[] data = new double[6];

                data[0] = message.cTime.Ticks;
                data[1] = price;
                data[2] = price;
                data[3] = price;
                data[4] = price;
                data[5] = 1;

                if (period == 0) {
                    interval = new BaseInterval(data, 1, 0);

                    long ticks = message.cTime.Ticks;
                    interval.SetBorders(ticks, ticks);

                } else {
                    interval = new BaseInterval(data, period, 0);
                }
                // The session is copied only when the message carries one.
                if (message.SessionFlag != null) {
                    interval.Session = message.SessionFlag.Value;
                }
                interval.TickCount = 1;
            } catch (Exception) {
            }

            return interval;
        }

        /// <summary> 
        /// Добавляем изменения из сообщения в последний бар 
        /// </summary> 
        /// <param name="message">Сообщение</param> 
        private BaseInterval AppendMessage(com.TalnoNor.Trading.message.QuoteMessage message, BaseInterval interval, BuildStage buildsBarsFrom) {
            // First bar: a new bar is started from the message and returned, so the caller adds it
            // as a bar at once.
            if (interval == null) {
                interval = this.CreateBar(message, 0, buildsBarsFrom);
                interval.TickCount = 1;
                return interval;
            }

            // Tick count and volume before this message. They are restored below if the bar
            // completes, so the completing quote counts toward the next bar instead.
            long lastvol = interval.TickCount;
            double totalVol = interval.Volume;

            // Updates the current bar in place; when the range stays short of the point size, this
            // is the only lasting effect of the call.
            interval.ApplyMessage(message, this.HistoryType, buildsBarsFrom == BuildStage.Последний ? this.Spread : null, this.PriceMode);

            // The range is high minus low, rounded to the instrument's precision so that
            // floating-point noise cannot leave it just under _pointSize.
            double length = interval.Values[2] - interval.Values[3];

            //у линий EURUSD какое-то349999639- поэтому вот так
            if (this._instrument != null) {
                int precision = this._instrument.getPrecision();
                length = Math.Round(length, precision);
            }

            // The bar's right border follows the latest message time whether or not the bar
            // completes.
            interval.SetBorders(interval.LeftTicks, message.cTime.Ticks);

            // Still forming: null tells callers that no bar was completed.
            if (length < this._pointSize) {
                return null;
            }

            // Overshoot is trimmed: a rising bar gets high and close at low + _pointSize, and a
            // falling one gets low and close at high - _pointSize. Example: with point size
            // 0.0008, low 1.1000, open below close and a high of 1.1010, the bar closes at 1.1008.
            // A range exactly equal to _pointSize is kept as it is.
            if (length > this._pointSize) {
                //округлим close
                if (interval.Values[0] < interval.Values[1])//закрываем бар наверх
                  {
                    double low = interval.Values[3];
                    interval.SetOhlc(interval.Values[0], low + this._pointSize, low, low + this._pointSize, interval.Volume);
                } else {
                    double high = interval.Values[2];
                    interval.SetOhlc(interval.Values[0], high, high - this._pointSize, high - this._pointSize, interval.Volume);
                }
            }

            interval.TickCount = lastvol;
            interval.Volume = totalVol;

            // The next bar starts flat at this message's price. For HistoryType 4 its volume stays
            // as ApplyQuote left it; for other types it is reset to 1.
            BaseInterval nextInterval = this.CreateBar(message, 0, buildsBarsFrom);
            nextInterval.ApplyQuote(message, this.HistoryType, 0, buildsBarsFrom == BuildStage.Последний ? this.Spread : null);
            if (this.HistoryType != 4) {
                nextInterval.Volume = 1;
            }
            // The right border is pushed 10000 DateTime ticks, one millisecond, further.
            nextInterval.RightTicks += 10000;

            return nextInterval;
        }

        /// <summary>
        /// Reports, in pips, how far the close is from completing the last bar each way: first up
        /// to low + _pointSize, then down to high - _pointSize. Example: low 1.1000, high 1.1004,
        /// close 1.1003, point size 0.0008 and pip 0.0001 give "5t / 7t".
        /// </summary>
        public override string GetTimeToNext() {
            if (this.BarCount == 0)
                return "";

            // Same fallback pip size of 0.00001 as the constructor when there is no instrument.
            double pSize = this._instrument != null ? (double)this._instrument.PipsSize : 0.00001;

            BaseInterval lastBarInfo = this.Bars[this.BarCount - 1];
            double high = lastBarInfo.Values[2];
            double low = lastBarInfo.Values[3];
            double bid = lastBarInfo.Values[1];
            return string.Format("{0}t / {1}t", Math.Round((low + _pointSize - bid) / pSize), Math.Round((bid - (high - _pointSize)) / pSize));
        }

        #endregion
    }

    /// <summary> 
    /// Настройка для RangeItem 
    /// </summary> 
    public class RangeSettings : ChartMode {

        /// <summary> 
        /// Размер Range 
        /// </summary> 
        public int RangeSize;

        /// <summary> 
        /// Конструктор 
        /// </summary> 
        /// <param name="additionalKey">Количество пунктов</param> 
        public RangeSettings(string additionalKey="") {
            // An empty or null key takes PointAndFigureSeries.DefaultPeriod at construction; later
            // changes to that field do not reach existing instances.
            if (string.IsNullOrEmpty(additionalKey)) {
                this.RangeSize = PointAndFigureSeries.DefaultPeriod;
                return;
            }

            // Convert.ToInt32 throws on a non-numeric key.
            this.RangeSize = Convert.ToInt32(additionalKey);
        }

        public override com.TalnoNor.Trading.cash.ChartDataType ChartDataType {
            get { return com.TalnoNor.Trading.cash.ChartDataType.Default; }
        }

        public override string AdditionalKey {
            get {
                return this.RangeSize.ToString();
            }
        }

        public override ArrayList Properties {
            get {
                // A single editable Range property, matched by the same name in callBack.
                return new ArrayList {
                    new DynProperty("Range",
                        this.RangeSize, 0, "property.appearance")
                };
            }
        }
        public override void callBack(ArrayList v) {
            // Keeps the current size when the list has no Range entry.
            this.RangeSize = (int)DynProperty.GetValue(v, "Range", this.RangeSize);
        }


        public override Object Clone() {
            // Built from an empty key, so the default is taken first and then overwritten with
            // this size.
            return new RangeSettings("") { RangeSize = this.RangeSize };
        }
    }
}
