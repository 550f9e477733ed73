/*
 * Serves as the base of the derived series that CreateChartSource builds, each of which makes its
 * own bars from an inner source of base bars. The constructor picks that source: a
 * HistoryBarSeries for portfolio instruments, a DirectChartSource otherwise. It wires the source's
 * load, bar and quote events to handlers here that clear, count and trim the shared bars list and
 * call virtual hooks a subclass overrides. Reloads and quotes are passed on to the source, and
 * while a load runs HistoryState is DISABLE_QUOTES, so newQuote drops quotes. Helpers such as
 * ApplyBuiltBar, ImproveInterval and BuildBarFromQuote let subclasses append or update the last
 * RenkoBar while keeping bar borders contiguous.
 */
using System;
using System.Collections.Generic;
using TradeHistory;
using OrderTypes;
using LorbeVik.Base;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using LorbeVik.Extensions;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;

namespace Charting3
{
    public abstract class ForwardingChart : ChartHost
    {
        /// <summary>
        /// Tells the helpers where a bar comes from. History bars are added without refreshing,
        /// while the other stages refresh the chart.
        /// </summary>
        protected enum BuildStage
        {
            History = 0,
            Bid = 1,
            Ask = 2,
            // The names the bar series use: bars built from history, and from the live quotes
            // (spread-adjusted, as Ask is).
            OnHistory = History,
            История = History,
            NextBar = Bid,
            NewBar = Bid,
            AfterLastQuote = Bid,
            Последний = Ask,
            /// <summary>
            /// Aliases share values: Quote, Update and SuperQuoteChange equal Ask and get the
            /// spread-adjusted bid in BuildBarFromQuote, while NewBar and AfterLastQuote equal Bid.
            /// </summary>
            Quote = Ask,
            Тик = Ask,
            Update = Ask,
            SuperQuoteChange = Ask,
        }

        /// <summary>
        /// ApplyBuiltBar maps Closed to RenkoBar.IsClosed. An open last bar is overwritten by the
        /// next built bar instead of being followed by a new one.
        /// </summary>
        protected enum BarState
        {
            Open = 0,
            Closed = 1,
            Uncompleted = Open,
            Формация = Open,
            Completed = Closed,
            Закрытый = Closed,
        }

        /// <summary>
        /// The inner source whose events drive this series. It is created in the constructor and
        /// removed along with this chart.
        /// </summary>
        private IHistoryChartSource historySource;

        /// <summary>
        /// MERGE lets quotes through. HandleBeforeLoadHistory sets DISABLE_QUOTES until the load
        /// ends.
        /// </summary>
        private LoadState historyState = LoadState.MERGE;

        /// <summary>
        /// Limits the max-bars warning to once per HistoryState assignment.
        /// </summary>
        private bool limitWarningShown;

        /// <summary>
        /// LastBar, PreviousBar and BeforePreviousBar form a chain that shifts each time the source
        /// changes its current bar.
        /// </summary>
        private BaseInterval lastBar;

        private BaseInterval previousBar;

        private BaseInterval beforePreviousBar;

        protected IInstrument instrument;

        // The state of the series under the names the bar series (renko, kagi, line break, point
        // and figure, volume bars) use.

        protected List<BaseInterval> Bars => bars;

        /// <summary>
        /// BarsCount and BarCount are the same counter, and setting either leaves the bars list
        /// untouched.
        /// </summary>
        protected int BarsCount
        {
            get { return barsCount; }
            set { barsCount = value; }
        }

        protected int BarCount
        {
            get { return barsCount; }
            set { barsCount = value; }
        }

        /// <summary>
        /// The period of the bars the series is built from; 0 (ticks) builds on the close, other
        /// periods on the open of the base bar.
        /// </summary>
        protected int BasePeriod => period;

        /// <summary>
        /// Returns the same value as BasePeriod.
        /// </summary>
        protected int PriceMode => period;

        protected int QuoteType => dataType;

        protected SpreadItem Spread => spread;

        protected IInstrument InstrumentInfo => instrument;

        /// <summary>
        /// A value (open 0, close 1, high 2, low 3) of the last bar; NaN without bars.
        /// </summary>
        protected double GetLastValue(int column)
        {
            return barsCount > 0 ? bars[barsCount - 1].Values[column] : double.NaN;
        }

        /// <summary>
        /// The last bar changed in place (its right border moved with the quote).
        /// </summary>
        protected void UpdateRightBorder()
        {
            if (barsCount > 0)
            {
                aipm(bars[barsCount - 1]);
            }
        }

        /// <summary>
        /// Always a full refresh; RefreshHistory lets the caller choose.
        /// </summary>
        protected void NotifyBarsChanged()
        {
            RefreshBars(true);
        }

        /// <summary>
        /// Whether the quote feeds this series: trades (type 4) feed a trades series (history type
        /// 4), level-1 quotes (type 1) the others.
        /// </summary>
        protected bool IsQuoteAccepted(QuoteMessage message)
        {
            if (message == null)
                return false;
            return dataType == 4 ? message.Type == 4 : message.Type == 1;
        }

        /// <summary>
        /// Another name for IsQuoteAccepted.
        /// </summary>
        protected bool isMessageOK(QuoteMessage message) => IsQuoteAccepted(message);

        /// <summary>
        /// The instrument the series is built for (its pip size scales the line-break and
        /// point-and-figure boxes).
        /// </summary>
        protected new IInstrument Instrument => instrument;

        /// <summary>
        /// Hides the inherited SyncRoot for subclasses and returns this chart's own syncRoot field,
        /// not the inner source's.
        /// </summary>
        protected new object SyncRoot => syncRoot;

        protected void RefreshHistory(bool all)
        {
            RefreshBars(all);
        }

        protected LoadState HistoryState
        {
            get
            {
                return this.historyState;
            }
            // Every assignment, even of the same state, re-arms the max-bars warning.
            set
            {
                this.historyState = value;
                limitWarningShown = false;
            }
        }

        protected BaseInterval LastBar
        {
            get
            {
                return this.lastBar;
            }
            // Each assignment shifts the chain. Setting bars A, B and C in turn leaves LastBar C,
            // PreviousBar B and BeforePreviousBar A. Setting the same bar twice makes LastBar and
            // PreviousBar equal.
            private set
            {
                this.PreviousBar = this.lastBar;
                this.lastBar = value;
            }
        }

        protected BaseInterval PreviousBar
        {
            get
            {
                return this.previousBar;
            }
            private set
            {
                this.beforePreviousBar = this.previousBar;
                this.previousBar = value;
            }
        }

        protected BaseInterval BeforePreviousBar
        {
            get
            {
                return this.beforePreviousBar;
            }
        }

        /// <summary>
        /// Lookup order is baseInstrument, then the vendor catalog by Symbol, then the trade
        /// manager's instruments. Without a parent cache the result is null unless baseInstrument
        /// is set.
        /// </summary>
        public override IInstrument GetInstrument()
        {
            if (this.baseInstrument != null)
            {
                return this.baseInstrument;
            }

            if (this.parentCache != null)
            {
                IInstrument result = null;
                DataCache2 catalog = this.parentCache.GetVendorCatalog();
                if (catalog != null)
                {
                    result = catalog.Instruments[this.Symbol];
                }

                if (result == null)
                {
                    result = TradeApplication.Instance.TradeManager.Instruments[this.Symbol];
                }

                return result;
            }

            return null;
        }

        public ForwardingChart(InstrumentDescription instrDescr, QuoteCache parent, TimeFrameInfo timeFrameInfo, bool allowRefreshMultiCashItemHimself)
          : base(instrDescr, parent, timeFrameInfo, false, false)
        {
            // Looked up before the source is chosen, since the instrument's type decides which
            // source is used.
            this.instrument = GetInstrument();

            if (this.instrument is Trading.Orders.PortfolioInstrument)
            {
                this.historySource = new HistoryBarSeries((Trading.Orders.PortfolioInstrument)this.instrument, parent, timeFrameInfo, allowRefreshMultiCashItemHimself);
            }
            else
            {
                this.historySource = new DirectChartSource(instrDescr, instrument, parent, timeFrameInfo);
            }

            // The handlers are attached only after the source is built, so nothing its constructor
            // does reaches them.
            this.historySource.BeforeLoadHistory += this.HandleBeforeLoadHistory;
            this.historySource.AfterLoadHistory += this.HandleAfterLoadHistory;
            this.historySource.OnNextBarOnQuote += this.OnNextBaseBar;
            this.historySource.OnModifyBarOnQuote += this.ModifyBaseBarOnQuote;
            this.historySource.OnNextBarOnHistory += this.HandleHistoryBar;
            this.historySource.OnApplyBuildedBarsOnHistory += this.ApplyHistoryBars;
            this.historySource.OnLastBarUncompletedOnHistory += this.OnBaseLastUncompletedHistoryBar;
            this.historySource.OnQuoteProcessed += this.HandleQuoteProcessed;
            this.historySource.OnLastBIChanged += this.HandleLastBarChanged;
            // The found instrument's own description is preferred over instrDescr.
            TickHistoryLoader.Instance.AddInstrumentRequest(instrument != null ? instrument?.InstrumentDescription : instrDescr, timeFrameInfo);
        }

        /// <summary>
        /// Kagi maps to RenkoSeries, and any type without a case of its own maps to RenkoBarSeries.
        /// </summary>
        public static ChartHost CreateChartSource(InstrumentDescription instrDescr, QuoteCache parent, TimeFrameInfo timeFrameInfo, bool allowRefreshMultiCashItemHimself = true)
        {
            switch (timeFrameInfo.ChartDataType)
            {
                case ChartDataType.Kagi:
                    return new RenkoSeries(instrDescr, parent, timeFrameInfo, allowRefreshMultiCashItemHimself);
                case ChartDataType.TicTac:
                    return new PointAndFigureSeries2(instrDescr, parent, timeFrameInfo, allowRefreshMultiCashItemHimself);
                case ChartDataType.ThreeLinesBreak:
                    return new ThreeLineBreakSeries(instrDescr, parent, timeFrameInfo, allowRefreshMultiCashItemHimself);
                case ChartDataType.HeikinAshi:
                    return new HeikinAshiChartSource(instrDescr, parent, timeFrameInfo, allowRefreshMultiCashItemHimself);
                case ChartDataType.VolumeRange:
                    return new VolumeBarSeries(instrDescr, parent, timeFrameInfo, allowRefreshMultiCashItemHimself);
                default:
                    return new RenkoBarSeries(instrDescr, parent, timeFrameInfo, allowRefreshMultiCashItemHimself);
            }
        }

        /// <summary>
        /// barsCount becomes the list's length, which equals bars.Count when bars was emptied
        /// beforehand, as HandleBeforeLoadHistory does.
        /// </summary>
        private void ApplyHistoryBars(List<BaseInterval> listBI)
        {
            this.bars.AddRange(listBI);
            this.barsCount = listBI.Count;
        }

        private void HandleHistoryBar(BaseInterval bi)
        {
            // Example: with a limit of 1000 and 1001 bars, TrimHistory drops the oldest bar before
            // the hook sees the new one, and the warning is shown only the first time.
            if (this.barsCount > MaxAllowedBars)
            {
                this.TrimHistory();
                if (!limitWarningShown)
                {
                    Utils.ShowError("Aggregation Error", "MAX_ALLOWED_BARS limit reached for aggregation. Need change range.", QuoteField2.UNKOWN_ERROR);
                    limitWarningShown = true;
                }
            }

            this.OnBaseHistoryBar(bi);
        }

        private void HandleBeforeLoadHistory()
        {
            // From here until HandleAfterLoadHistory quotes are dropped. The subclass hook runs
            // before bars are cleared, so it can still read the old bars.
            this.HistoryState = LoadState.DISABLE_QUOTES;
            this.BefroreHistoryReload();
            this.barsCount = 0;
            this.bars.Clear();
        }

        private void HandleAfterLoadHistory()
        {
            try
            {
                // firstBarTicks keeps its old value when the load produced no bars.
                if (this.barsCount > 0)
                {
                    this.firstBarTicks = this.bars[0].LeftTicks;
                }

                this.OnHistoryLoaded();
            }
            catch
            {
            }
            finally
            {
                // The state always returns to MERGE, even if OnHistoryLoaded threw, so quotes are
                // not blocked after a failed load.
                this.HistoryState = LoadState.MERGE;
            }
        }

        private void HandleLastBarChanged(BaseInterval bi)
        {
            this.LastBar = bi;
        }

        public override bool BeginReload(int count, EventHandler callBack, bool forceDownload, HistoryRequest historyParams)
        {
            return this.historySource.BeginReload(count, callBack, forceDownload, historyParams);
        }

        public override bool Reload(int count, EventHandler callBack, bool forceDownload, HistoryRequest historyParams)
        {
            // The callback is invoked here, after the source returns, with this chart as sender.
            bool blnResult = this.historySource.Reload(count, callBack, forceDownload, historyParams);
            if (callBack != null)
            {
                callBack(this, new EventArgs());
            }

            return blnResult;

        }

        public override void Reload(List<BaseInterval> data, int serverOffset)
        {
            this.historySource.Reload(data, serverOffset);
        }

        public override void newQuote(QuoteMessage message)
        {
            // Quotes are dropped while history loads, so they do not mix into bars that are being
            // rebuilt.
            if (this.HistoryState == LoadState.DISABLE_QUOTES)
            {
                return;
            }

            // PrepareQuote runs before the source sees the quote.
            this.PrepareQuote(message);

            this.historySource.newQuote(message);

        }

        public override void Remove()
        {
            // Exceptions from either removal are dropped, and if base.Remove throws, the source is
            // not removed.
            try
            {
                base.Remove();
                this.historySource.Remove();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs at the start of each load, before bars are cleared.
        /// </summary>
        protected virtual void BefroreHistoryReload()
        {
        }

        /// <summary>
        /// Called with each base bar that a quote opens; ModifyBaseBarOnQuote is called with each
        /// change to the current one.
        /// </summary>
        protected virtual void OnNextBaseBar(BaseInterval bi, DateTime quoteTime)
        {
        }

        protected virtual void ModifyBaseBarOnQuote(BaseInterval bi, DateTime quoteTime)
        {
        }

        /// <summary>
        /// Called once per replayed history bar, after the max-bars check.
        /// </summary>
        protected virtual void OnBaseHistoryBar(BaseInterval bi)
        {
        }

        /// <summary>
        /// Called after a load whose last base bar is still forming, when the period is not 0.
        /// </summary>
        protected virtual void OnBaseLastUncompletedHistoryBar(BaseInterval bi)
        {
        }

        protected virtual bool IsAllowLoadHistory()
        {
            return true;
        }
        protected void HandleQuoteProcessed(QuoteMessage qm)
        {
            // The count is read once and is read again only when a listener throws. A listener
            // that removed itself therefore shortens the loop, and the failing listener's
            // exception is dropped.
            int num = this.listeners.Count;

            for (int i = 0; i < num; i++)
            {
                try
                {
                    this.listeners[i].OnQuote(this, true, false);
                }
                catch (Exception)
                {
                    num = this.listeners.Count;
                    continue;
                }
            }

            if (this.compactHistory)
            {
                // Keeps the newest 2001 bars intact. Example: with 2200 bars, num2 is 199; if
                // compactedIndex is 0, bars 0 to 198 become emptyBar and compactedIndex becomes
                // 199. At 2250 bars the gap is 50, which is not over 100, so nothing changes.
                int num2 = this.barsCount - 1 - 2000;
                if (num2 - this.compactedIndex > 100)
                {
                    for (int i = this.compactedIndex; i < num2; i++)
                    {
                        this.bars[i] = this.emptyBar;
                    }

                    this.compactedIndex = num2;
                }
            }

            // The quote is raised last, after the listeners and compaction.
            this.RaiseQuote(qm);
        }

        protected virtual void ImproveInterval(BaseInterval bi, BuildStage buildBarsFrom, bool correctBorders = true)
        {
            int oldCnt = this.barsCount;
            // With correctBorders, the last bar is stretched to end where bi starts.
            if (this.barsCount > 0 & correctBorders)
            {
                BaseInterval et_LastBar = this.bars[this.barsCount - 1];
                et_LastBar.SetBorders(et_LastBar.LeftTicks, bi.LeftTicks);
            }

            // bi is wrapped in a new RenkoBar, so the list holds the RenkoBar items that
            // ApplyBuiltBar reads back.
            RenkoBar depBi = new RenkoBar(bi);
            this.bars.Add(depBi);
            this.barsCount = this.bars.Count;
            // History stages skip expansion notices and refreshes, so a load of many bars does not
            // refresh once per bar.
            if (buildBarsFrom != BuildStage.History && oldCnt != this.barsCount)
            {
                this.OnHistoryExpanded(oldCnt, this.barsCount);
            }

            if (buildBarsFrom != BuildStage.History)
            {
                this.RefreshBars(false);
                this.RefreshIndicators();
            }
        }

        protected void ApplyBuiltBar(BaseInterval aggrBI, BuildStage buildBarsFrom, BarState barState, BaseInterval baseBI = null, bool needCorectBorders = true)
        {
            bool needImprove = false;
            RenkoBar depBI = null;
            long lastQuoteTicks = 0L;
            long newQuoteTicks = 0L;
            // needImprove means the last bar is still open and gets overwritten rather than
            // followed by a new one.
            if (this.Count > 0)
            {
                depBI = this.bars[this.barsCount - 1] as RenkoBar;
                if (!depBI.IsClosed)
                {
                    needImprove = true;
                }
            }

            if (needImprove)
            {
                // Open last bar: its values are replaced, and its borders will run from its own
                // start to the built bar's end.
                this.UpdateLastBar(aggrBI);
                if (depBI != null)
                {
                    lastQuoteTicks = depBI.LeftTicks;
                    newQuoteTicks = aggrBI.RightTicks;
                }
            }
            else
            {
                // Closed last bar, or none: the built bar is appended without border correction,
                // and its borders will run from the previous bar's end to its own end.
                this.ImproveInterval(aggrBI, buildBarsFrom, false);
                if (depBI != null)
                {
                    lastQuoteTicks = depBI.RightTicks;
                    newQuoteTicks = aggrBI.RightTicks;
                }
            }

            if (needCorectBorders)
            {
                // Example: a left border of 1,000 and a right of 1,000 ticks give a right border
                // of 1,100, so no bar ends at or before its start.
                if (newQuoteTicks <= lastQuoteTicks)
                {
                    newQuoteTicks = lastQuoteTicks + 100;
                }

                if (this.barsCount > 0)
                {
                    depBI = this.bars[this.barsCount - 1] as RenkoBar;
                    depBI.IsClosed = barState == BarState.Closed;
                    // With no previous bar, lastQuoteTicks stays 0 and the bar keeps its own
                    // borders, though its closed state is still set.
                    if (lastQuoteTicks > 0L)
                    {
                        depBI.SetBorders(lastQuoteTicks, newQuoteTicks);
                    }
                }
            }
        }

        protected void UpdateLastBarValues(double o, double h, double l, double c, double v, long t)
        {
            BaseInterval et_LastBar;
            // Does nothing when there are no bars.
            if (this.Count > 0)
            {
                et_LastBar = this.bars[this.Count - 1];
            }
            else return;
            et_LastBar.SetOhlcWithTicks(o, h, l, c, v, t);

        }

        protected void UpdateLastBar(BaseInterval aggrBI)
        {
            // Copies the built bar's first four values, its volume and its tick count onto the
            // last bar; null is ignored.
            if (aggrBI == null)
            {
                return;
            }

            double rawO = aggrBI.Values[0];
            double rawH = aggrBI.Values[1];
            double rawL = aggrBI.Values[2];
            double rawC = aggrBI.Values[3];
            this.UpdateLastBarValues(rawO, rawL, rawC, rawH, aggrBI.Volume, aggrBI.TickCount);
        }

        protected Quote3Message CreateQuoteMessage(double last, double lastvol, long time)
        {
            // A trade message with only its time, price and size set.
            return new Quote3Message
            {
                cTime = new DateTime(time),
                Price = last,
                Size = lastvol
            };
        }

        protected RenkoBar BuildBarFromQuote(QuoteMessage message, int period, BuildStage buildFrom)
        {
            Quote1Message quote1Message = message as Quote1Message;
            if (quote1Message != null)
            {
                // A level-1 quote gives the bid, spread-adjusted for the Ask stage and its
                // aliases. Any other message is read as a Quote3Message trade price.
                return this.BuildBarFromPrice(message, period, (buildFrom == BuildStage.Ask) ? quote1Message.BidSpread(this.spread) : quote1Message.Bid);
            }

            Quote3Message quote3Message = message as Quote3Message;
            return this.BuildBarFromPrice(message, period, quote3Message.Price);
        }

        protected RenkoBar BuildBarFromPrice(QuoteMessage message, int period, double price)
        {
            RenkoBar numberedBarItem = new RenkoBar();
            try
            {
                // Layout: the time in ticks, the price four times, then 1.0.
                double[] value = new double[]
                {
                    message.cTime.Ticks,
                    price,
                    price,
                    price,
                    price,
                    1.0
                };
                // Period 0 becomes a period-1 bar of zero width at the quote's time; other periods
                // keep whatever borders the constructor gives.
                if (period == 0)
                {
                    numberedBarItem = new RenkoBar(value, 1, 0);
                    long ticks = message.cTime.Ticks;
                    numberedBarItem.SetBorders(ticks, ticks);
                }
                else
                {
                    numberedBarItem = new RenkoBar(value, period, 0);
                }

                if (message.SessionFlag.HasValue)
                {
                    numberedBarItem.Session = message.SessionFlag.Value;
                }

                // An exception leaves the bar as it was built so far. The method never returns
                // null, since the variable starts with a new RenkoBar.
                numberedBarItem.TickCount = 1L;
            }
            catch (Exception)
            {
            }

            return numberedBarItem;
        }

        protected void TrimHistory()
        {
            // Example: with a limit of 1000 and 1,250 bars, the 250 oldest bars are removed.
            if (this.barsCount > MaxAllowedBars)
            {
                this.bars.RemoveRange(0, this.barsCount - MaxAllowedBars);
                this.barsCount = this.bars.Count;
            }
        }
    }
}
