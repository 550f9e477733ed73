/*
 * Computes running volume-weighted average prices over time windows, first from loaded history
 * bars and then from live quote messages, and answers lookups of the value at a given time. A
 * VwapSeries covers one cycle (a day, or EndOffset days for custom cycles) and holds sorted
 * VwapInterval windows built from the time-of-day Period in the settings. The intraday variant
 * instead splits the period into StartOffset-minute sub-series, each a one-day custom series with
 * its own running totals. Calculate resets the shared numerator and denominator and fills each
 * interval's points from history. It also sets the current interval and, when volume history is
 * off, the current minute bar, so that AddQuote can continue the same totals with live quotes.
 * GetPointAt finds the interval that holds a time and returns the latest calculated point at or
 * before it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using av;
using bm;
using bq;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.VWAP;
using ho;
using BasicPriceInterval = Charting3.BaseInterval;
using DataProvider = Trading.Scheduling.IVwapProvider;
using PriceInterval = Charting3.BaseInterval;
using VwapPoint = MarketData.VwapPoint;
using VwapSettings = MarketData.VwapSettings;

namespace Trading.Orders
{
    /// <summary>
    /// Base for one VWAP cycle. It holds the cycle's intervals and the running totals that both
    /// history and live quotes feed. Derived classes only decide the right border and, for
    /// intraday, how the windows are split.
    /// </summary>
    internal abstract class VwapSeries
    {
        /// <summary>
        /// True, if no VWAP point was calculated from history during the last calculation
        /// </summary>
        private bool hasNoPoints;

        /// <summary>
        /// Storing time borders of current range of intervals
        /// </summary>
        public global::Charting.Interval<long> Bounds;

        /// <summary>
        /// Contains all basic intervals for current composite interval
        /// </summary>
        protected List<VwapInterval> Intervals;

        /// <summary>
        /// Settings of VWAP-indicator
        /// </summary>
        protected VwapSettings Settings;

        /// <summary>
        /// IDataProvider-instance for getting request time
        /// </summary>
        protected DataProvider DataProvider;

        /// <summary>
        /// Intraday interval that contains time sign
        /// </summary>
        protected VwapInterval CurrentInterval;

        /// <summary>
        /// Left border of the first interval
        /// </summary>
        private long firstLeftBorder;

        /// <summary>
        /// VWAP numenator and denumerator
        /// </summary>
        private decimal numerator;
        /// <summary>
        /// Together with numerator, this holds the running totals: denominator is the summed size
        /// (or one per Quote1 quote), and numerator is the summed price times that size. Only
        /// Calculate resets them; they keep growing through AddQuote.
        /// </summary>
        private decimal denominator;

        public virtual bool IsEmpty
        {
            get { return Intervals.Count == 0; }
        }

        /// <summary>
        /// Reflects only the last Calculate; before the first call the field is false.
        /// </summary>
        public virtual bool HasNoPoints
        {
            get { return hasNoPoints; }
        }

        /// <summary>
        /// Bar constructor
        /// </summary>
        /// <param name="vwapSettings">settings of VWAP</param>
        /// <param name="dataProvider">data provider for getting request time</param>
        /// <param name="leftBorder">border for the first interval</param>
        protected VwapSeries(VwapSettings vwapSettings, DataProvider dataProvider, long leftBorder)
        {
            Settings = vwapSettings;
            DataProvider = dataProvider;

            // SetRightBorder is abstract and runs here, before the derived constructor body, so
            // overrides can use only what is already set (Settings, DataProvider).
            InitBounds(leftBorder);

            firstLeftBorder = leftBorder;

            Intervals = new List<VwapInterval>();
            // The intraday override fills subSeries and leaves Intervals empty, so for it the sort
            // and the removal below do nothing.
            CreateIntervals(leftBorder);
            // Sorts by start through VwapInterval.CompareTo; RemoveOutOfHistoryIntervals,
            // FindInterval and GetPointAt all rely on this order.
            Intervals.Sort();

            //Removing all intervals that are out of current history range
            RemoveOutOfHistoryIntervals();

            // Narrows Bounds from the InitBounds values to the span of the surviving intervals; if
            // none survive, the InitBounds values stay.
            UpdateBounds();
        }

        /// <summary>
        /// Returns instance of VWAP series
        /// </summary>
        /// <param name="vwapSettings">settings of VWAP</param>
        /// <param name="dataProvider">data provider for getting request time</param>
        /// <param name="leftBorder">border for the first interval</param>
        /// <returns></returns>
        public static VwapSeries Create(VwapSettings vwapSettings, DataProvider dataProvider, long leftBorder)
        {
            if(vwapSettings == null)
                return null;

            // Intraday cycles get the sub-series variant; every other cycle, Custom included, gets
            // a series whose right border lies EndOffset days after the left one.
            switch(vwapSettings.Cycle)
            {
                case VWAPCalculationCycle.Intraday:
                    return new IntradayVwapSeries(vwapSettings, dataProvider, leftBorder);
                default:
                    return new CustomVwapSeries(vwapSettings, dataProvider, leftBorder);
            }
        }

        /// <summary>
        /// Init current range of intervals
        /// </summary>
        /// <param name="leftBorder">border for the first interval</param>
        private void InitBounds(long leftBorder)
        {
            Bounds = new global::Charting.Interval<long>();
            Bounds.From = new DateTime(leftBorder).Ticks;

            SetRightBorder(leftBorder);
        }

        /// <summary>
        /// Init rigth border of current range of intervals
        /// </summary>
        /// <param name="leftBorder">border for the first interval</param>
        protected abstract void SetRightBorder(long leftBorder);

        /// <summary>
        /// Init all nested intervals
        /// </summary>
        protected virtual void CreateIntervals(long leftBorder)
        {
            long ticks = leftBorder;
            // The do-while adds at least one interval even when Bounds.To is not after leftBorder;
            // otherwise it adds one per day up to the right border, e.g. EndOffset 3 gives
            // intervals on days 0, 1 and 2.
            do
            {
                AddInterval(ticks);
                ticks += TimeSpan.FromDays(1).Ticks;
            }while(ticks < Bounds.To);
        }

        public virtual void Calculate(List<PriceInterval> historyIntervals, DateTime quoteSubscriptionTime, CancellationToken token)
        {
            // Resets the totals so a recalculation starts from zero instead of adding to the
            // previous run's sums.
            numerator = 0;
            denominator = 0;
            hasNoPoints = true;
            for(int i = 0; i < Intervals.Count; i++)
            {
                var interval = Intervals[i];

                // Intervals starting at or after the subscription time are left to live quotes.
                // Returning here also skips the current-bar copy and the current-interval update
                // below.
                if(quoteSubscriptionTime.Ticks <= interval.Bounds.From)
                    return;
                
                // Adds the history bars that overlap this interval to its HistoricalPoints, which
                // the inner loop then reads.
                interval.LoadHistory(historyIntervals, token);
                for(int j = 0; j < interval.HistoricalPoints.Count; j++)
                {
                    // Points with zero size add nothing to the totals and produce no calculated
                    // point.
                    if(interval.HistoricalPoints[j].Size != 0)
                    {
                        // Totals are not reset per interval, so the VWAP runs across the whole
                        // series: size 2 at 10 gives 20/2 = 10, then size 1 at 13 gives 33/3 = 11.
                        numerator += (decimal)(interval.HistoricalPoints[j].Vwap * interval.HistoricalPoints[j].Size);
                        denominator += (decimal)interval.HistoricalPoints[j].Size;

                        var data = new VwapPoint(interval.HistoricalPoints[j].Ticks, 0, 0);
                        data.Vwap = (double)(numerator / denominator);
                        // The Volume field carries the series' first left border, not a volume;
                        // the intraday variant sets that border to each sub-series start.
                        data.Volume = firstLeftBorder;
                        interval.AddCalculatedPoint(data);
                        hasNoPoints = false;
                    }
                }
            }

            // With volume history off, live Quote1 messages extend a minute bar. Copying the last
            // history bar lets the first live quotes continue it, and cloning Values makes
            // UpdateCurrentBar write to a separate array.
            if(!Settings.UseVolumeHistory && historyIntervals != null && historyIntervals.Count > 0)
            {
                var lastBar = historyIntervals.Last();
                currentBar = new BasicPriceInterval(lastBar) { Values = (double[])lastBar.Values.Clone() };
            }

            // Picks the interval that holds the subscription time so AddQuote starts there;
            // outside the series it falls back to Bounds.To, the end of the last interval.
            UpdateCurrentInterval(Bounds.Contains(quoteSubscriptionTime.Ticks) ? quoteSubscriptionTime.Ticks : Bounds.To);
        }

        /// <summary>
        /// Retrieve VWAPData in sertain time from current range of intervals
        /// </summary>
        /// <param name="ticks"></param>
        /// <returns></returns>
        public virtual VwapPoint GetPointAt(long ticks)
        {
            if(Intervals.Count == 0)
                return null;

            if (ticks < Intervals.First().Bounds.From)
                return null;

            // A time past the interval that live quotes go into gets its newest point; the lifted
            // comparison is false when CurrentInterval is null.
            if (ticks > CurrentInterval?.Bounds.To && CurrentInterval != null)
                return CurrentInterval.LastPoint;

            if (ticks > Intervals.Last().Bounds.To)
                return Intervals.Last().LastPoint;

            // Scans in start order. A time inside an interval gets the latest point at or before
            // it; a time in the gap before the next interval gets this interval's last point.
            for (int i = 0; i < Intervals.Count; i++)
            {
                var interval = Intervals[i];
                if (interval.Bounds.Contains(ticks))
                    return interval.FindPoint(ticks);

                var nextInterval = Intervals[i + 1];
                if (ticks < nextInterval.Bounds.From)
                    return interval.LastPoint;
            }

            return null;
        }

        /// <summary>
        /// Retrieve VWAPData in sertain time range from current range of intervals
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// </summary>
        public VwapPoint FindPointInRange(long from, long to)
        {
            // Scans newest first and returns the latest raw historical point (not a calculated
            // VWAP point) whose time lies inclusively between from and to, or null.
            for(int i = Intervals.Count - 1; i >= 0; i--)
            {
                var interval = Intervals[i];
                for(int j = interval.HistoricalPoints.Count - 1; j >= 0; j--)
                {
                    var ticks = interval.HistoricalPoints[j].Ticks;
                    if(ticks >= from && ticks <= to)
                        return interval.HistoricalPoints[j];
                }
            }
            return null;
        }

        /// <summary>
        /// Minute bar built from live Quote1 messages when volume history is off; its typical price
        /// is the value UpdateByQuote1 adds.
        /// </summary>
        private PriceInterval currentBar = new BasicPriceInterval();
        protected virtual void UpdateCurrentBar(com.TalnoNor.Trading.message.Quote1Message q1m)
        {
            // Step 1000 selects Ask; any other step, or no history settings, selects Bid.
            var data = Settings.HistorySettings?.Step == 1000 ? q1m.Ask : q1m.Bid;
            // A quote a minute or more after the bar's left time starts a new bar at that quote's
            // time, with all four values equal to it, so bars follow quote times rather than clock
            // minutes.
            if(q1m.cTime - currentBar.LeftTime >= TimeSpan.FromMinutes(1))
            {
                currentBar.LeftTicks = q1m.cTime.Ticks;
                currentBar.SetOhlcWithTicks(data, data, data, data, 0, 0);
            }
            else
            {
                // Within a bar, index 2 only rises and index 3 only falls, and index 1 always
                // takes the latest quote.
                if(currentBar.Values[2] < data)
                    currentBar.Values[2] = data;
                else if(currentBar.Values[3] > data) currentBar.Values[3] = data;

                currentBar.Values[1] = data;
            }
        }

        /// <summary>
        /// Update last intraday interval
        /// </summary>
        /// <param name="qm">quote message that contains new data</param>
        /// <returns>VWAP data</returns>
        public virtual VwapPoint AddQuote(com.TalnoNor.Trading.message.QuoteMessage qm)
        {
            // Messages of the wrong type for these settings are ignored and leave the totals
            // untouched.
            if(!IsValidMessage(qm))
                return null;

            // Moves CurrentInterval only when the quote leaves it; a quote that falls in no
            // interval gets null and changes nothing.
            UpdateCurrentInterval(qm.cTime.Ticks);

            if (CurrentInterval == null)
                return null;
                
            // Type 4 messages are sized trades; other messages are Quote1 quotes that weigh one
            // each.
            if(qm.Type == 4)
                UpdateByQuote3(qm as com.TalnoNor.Trading.message.Quote3Message);
            else
                UpdateByQuote1(qm as com.TalnoNor.Trading.message.Quote1Message);

            var res = new VwapPoint(qm.cTime.Ticks, 0, 0);
            // The point carries the running VWAP, which includes all history from Calculate; it is
            // zero while no weight has been added.
            res.Vwap = denominator != 0 ? (double)(numerator / denominator) : 0;

            res.Volume = firstLeftBorder;
            CurrentInterval.AddCalculatedPoint(res);
            return res;
        }

        /// <summary>
        /// Update numenator and denumerator by Quote1Message-data
        /// </summary>
        /// <param name="q1m"></param>
        private void UpdateByQuote1(com.TalnoNor.Trading.message.Quote1Message q1m)
        {
            // Each Quote1 quote weighs one, so this part is a plain average: quotes 10 and 12 add
            // 22 over 2, giving 11 when no history came before them.
            denominator++;

            double quote;
            if (Settings.UseVolumeHistory)
            {
                // Step 1 selects Bid; any other step, or no history settings, selects Ask.
                quote = Settings.HistorySettings != null && Settings.HistorySettings.Step == 1
                    ? q1m.Bid
                    : q1m.Ask;
            }
            else
            {
                UpdateCurrentBar(q1m);
                quote = currentBar.TypicalPrice;
            }
            // A NaN quote still counts in the denominator but adds zero to the numerator.
            numerator += double.IsNaN(quote) ? 0 : (decimal)quote;
        }

        /// <summary>
        /// Update numenator and denumerator by Quote3Message-data
        /// </summary>
        /// <param name="q3m"></param>
        private void UpdateByQuote3(com.TalnoNor.Trading.message.Quote3Message q3m)
        {
            // Weighted by trade size: price 10 with size 3 adds 30 to the numerator and 3 to the
            // denominator.
            numerator += (decimal)(q3m.Price * q3m.Size);
            denominator += (decimal)q3m.Size;
        }

        /// <summary>
        /// Validate message for update
        /// </summary>
        /// <param name="qm">Quote message</param>
        /// <returns>
        /// <para>True, if message valid fo current indicator</para>
        /// <para>False, if message not for current indicator</para>
        /// </returns>
        private bool IsValidMessage(com.TalnoNor.Trading.message.QuoteMessage qm)
        {
            // The expected type is 4 when the history step is 4 (or, without history settings, the
            // instrument's default chart history type is 4), and 1 otherwise; null messages are
            // rejected as well.
            int messageType = (Settings.HistorySettings != null ? Settings.HistorySettings.Step : Settings.Instrument.DefaultChartHistoryType) == 4 ? 4 : 1;
            if(qm == null || qm.Type != messageType)
                return false;

            return true;
        }

        /// <summary>
        /// Validation of intraday interval (containing of ticks, creating new if needed)
        /// </summary>
        /// <param name="ticks"></param>
        private void UpdateCurrentInterval(long ticks)
        {
            // Keeps the found interval, so consecutive quotes in the same interval skip the
            // search.
            if(CurrentInterval == null || !CurrentInterval.Bounds.Contains(ticks))
                CurrentInterval = FindInterval(ticks);
        }

        public static List<VwapSeries> CreateAllSeries(VwapSettings vwapSettings, DataProvider dataProvider)
        {
            List<VwapSeries> res = new List<VwapSeries>();

            // The upper limit is one month after the last update; marking it Local does not change
            // the ticks.
            long toUTC = new DateTime(dataProvider.LastUpdate.AddMonths(1).Ticks, DateTimeKind.Local).Ticks;
            // The border advances before each Create, so the first series starts one step after
            // this value. For Custom with EndOffset 5 and a last update on day D, this value is
            // D-4 and the first series starts at D+1.
            long fromUTC = GetLeftBorder(vwapSettings, dataProvider.LastUpdate, false);
            // The test runs before advancing, so the last series created starts at the first
            // border that reaches the limit.
            while(fromUTC < toUTC)
            {
                fromUTC = GetNextLeftBorder(vwapSettings, fromUTC);
                res.Add(Create(vwapSettings, dataProvider, fromUTC));
            }

            return res;
        }

        public static long GetLeftBorder(VwapSettings settings, DateTime dateTime, bool isHistoryLeftBorder)
        {
            long nextUTC;
            if(settings.Cycle == VWAPCalculationCycle.Custom)
            {
                // For Custom, a history border is that day's midnight. Otherwise it is the next
                // day's midnight moved back EndOffset days, so one GetNextLeftBorder step lands on
                // the next day's midnight.
                var from = isHistoryLeftBorder ? dateTime.Date.Ticks : dateTime.Date.AddDays(1).AddDays(-settings.EndOffset).Ticks;
                nextUTC = new DateTime(from, DateTimeKind.Local).Ticks;
            }
            else
            {
                // Other cycles start at midnight of the given date.
                nextUTC = dateTime.Date.Ticks;
            }
            return nextUTC;
        }

        public static long GetNextLeftBorder(VwapSettings settings, long prevLeftBorder)
        {
            var dateStart = new DateTime(prevLeftBorder);
            // Non-custom cycles advance one day; Custom cycles advance EndOffset days.
            switch (settings.Cycle)
            {
                default:
                    return dateStart.AddDays(1).Ticks;
                case VWAPCalculationCycle.Custom:
                    return dateStart.AddDays(settings.EndOffset).Ticks;
            }
        }

        /// <summary>
        /// Returns the interval that contains ticks, or null when ticks lies outside all intervals
        /// or in a gap between them. The sorted order lets the scan stop at the first interval that
        /// starts after ticks.
        /// </summary>
        private VwapInterval FindInterval(long ticks)
        {
            if(Intervals.Count == 0)
                return null;

            if(ticks < Intervals[0].Bounds.From || ticks > Intervals[Intervals.Count - 1].Bounds.To)
                return null;
                
            for(int i = 0; i < Intervals.Count; i++)
            {
                var interval = Intervals[i];
                if(ticks < interval.Bounds.From)
                    return null;

                if(interval.Bounds.Contains(ticks))
                    return interval;
            }
            return null;
        }

        /// <summary>
        /// Builds the day's window by adding the Period times to the day start. When From is not
        /// before To, the window runs into the next day: 22:00–06:00 on day D spans D 22:00 to D+1
        /// 06:00, and equal times give 24 hours.
        /// </summary>
        private void AddInterval(long ticks)
        {
            var fromTime = Settings.Period.From;
            var toTime = Settings.Period.To;
            var utcNow = new DateTime(ticks);

            var left = utcNow.AddTicks(fromTime.Ticks);
            DateTime? right = null;
            if (fromTime < toTime)
                right = utcNow.AddTicks(toTime.Ticks);
            else
                right = utcNow.AddDays(1).AddTicks(toTime.Ticks);

            // VwapInterval passes both borders through ComputeVwapTime.
            Intervals.Add(new VwapInterval(left, right.Value, Settings, DataProvider));
        }

        /// <summary>
        /// Relies on the sorted list. Intervals ending at or before the history start are dropped,
        /// and the first one that straddles it is clipped to start there. Every later interval
        /// starts after that one, so the loop ends.
        /// </summary>
        private void RemoveOutOfHistoryIntervals()
        {
            if (Settings.HistorySettings == null)
                return;

            var historyleftBorder = Settings.HistorySettings.From.Ticks;
            for (int i = 0; i < Intervals.Count; i++)
            {
                if (Intervals[i].Bounds.To <= historyleftBorder)
                {
                    // The i-- makes the loop re-read the index that the next interval has moved
                    // into.
                    Intervals.RemoveAt(i--);
                    continue;
                }

                if (Intervals[i].Bounds.From < historyleftBorder)
                {
                    // Only Bounds is clipped; the interval's initialLeftBorder keeps the unclipped
                    // start that is stamped into its points.
                    Intervals[i].Bounds.From = historyleftBorder;
                    return;                   
                }
            }
        }

        /// <summary>
        /// Update common borders of all basic intervals
        /// </summary>
        protected virtual void UpdateBounds()
        {
            if(IsEmpty)
                return;

            Bounds.From = Intervals[0].Bounds.From;
            Bounds.To = Intervals[Intervals.Count - 1].Bounds.To;
        }

        public override string ToString()
        {
            if(IsEmpty)
                return string.Format("<Empty>");

            return string.Format("{0} - {1} Basic intervals count - {2}", new DateTime(Bounds.From), new DateTime(Bounds.To), Intervals.Count);
        }

        /// <summary>
        /// Covers EndOffset days from its left border, with one daily interval per day.
        /// </summary>
        private class CustomVwapSeries : VwapSeries
        {
            public CustomVwapSeries(VwapSettings vwapSettings, DataProvider dataProvider, long leftBorder) : base(vwapSettings, dataProvider, leftBorder)
            { }

            protected override void SetRightBorder(long leftBorder)
            {
                Bounds.To = new DateTime(leftBorder, DateTimeKind.Local).AddDays(Settings.EndOffset).Ticks;
            }
        }

        /// <summary>
        /// Splits the day's Period into consecutive StartOffset-minute windows. Each window is its
        /// own one-day custom series with separate totals, so the VWAP restarts at every window.
        /// </summary>
        private class IntradayVwapSeries : VwapSeries
        {
            protected List<VwapSeries> subSeries;
            //Last request interval
            private VwapSeries lastRequestedSeries;

            public override bool IsEmpty
            {
                get
                {
                    if (subSeries.Count == 0)
                        return true;

                    return subSeries.All(c => c.IsEmpty);
                }
            }

            public override bool HasNoPoints
            {
                // All on an empty list is true, so with no sub-series this reports no points.
                get { return subSeries.All(c => c.HasNoPoints); }
            }

            public IntradayVwapSeries(VwapSettings vwapSettings, DataProvider dataProvider, long leftBorder)
                : base(vwapSettings, dataProvider, leftBorder)
            { }

            protected override void SetRightBorder(long leftBorder)
            {
                Bounds.To = new DateTime(leftBorder, DateTimeKind.Local)
                    .AddDays(1).Ticks;
            }

            protected override void CreateIntervals(long leftBorder)
            {
                // Runs from the base constructor, before the derived constructor body; Intervals
                // stays empty and every lookup goes through subSeries.
                subSeries = new List<VwapSeries>();

                var fromTime = Settings.Period.From;
                var toTime = Settings.Period.To;

                // StartOffset minutes in ticks, e.g. 30 gives 30 × 60 × 10,000,000 =
                // 18,000,000,000.
                var delta = TimeSpan.TicksPerSecond * 60 * Settings.StartOffset;

                long left;
                long right;
                // Absolute window for the day. When From is after To the period ends the next day,
                // e.g. 22:00–02:00 runs to 02:00 of the following day. Equal times make left equal
                // right, so no sub-series is created.
                if (fromTime <= toTime)
                {
                    left = leftBorder + fromTime.Ticks;
                    right = leftBorder + toTime.Ticks;
                }
                else
                {
                    left = leftBorder + fromTime.Ticks;
                    right = leftBorder + TimeSpan.TicksPerDay + toTime.Ticks;
                }

                // Windows step by delta from left and the last one may run past right: 09:00–17:30
                // with 60 minutes ends with a 17:00–18:00 window.
                while (left < right)
                {
                    var intradayLeft = left;
                    var intradayRight = left + delta;

                    // Each window gets cloned settings with a one-day Custom cycle and a Period
                    // equal to the window's times of day, so Create returns a CustomVwapSeries
                    // with a single interval.
                    var settings = Settings.Clone();
                    settings.Cycle = VWAPCalculationCycle.Custom;
                    settings.EndOffset = 1;
                    settings.Period = new global::Charting.Interval<TimeSpan>(
                        new DateTime(intradayLeft).TimeOfDay,
                        new DateTime(intradayRight).TimeOfDay);

                    var bar = VwapSeries.Create(settings, DataProvider, leftBorder);

                    // Bounds are then replaced by the window's exact start and end through
                    // ComputeVwapTime. firstLeftBorder follows, so each sub-series' points carry
                    // its own window start.
                    bar.Bounds.From = DataProvider.ComputeVwapTime(DateTime.FromBinary(intradayLeft)).Ticks;
                    bar.Bounds.To = DataProvider.ComputeVwapTime(DateTime.FromBinary(intradayRight)).Ticks;
                    bar.firstLeftBorder = bar.Bounds.From;
                    subSeries.Add(bar);

                    left += delta;
                }
            }

            protected override void UpdateBounds()
            {
                if (IsEmpty)
                    return;

                Bounds.From = subSeries[0].Bounds.From;
                Bounds.To = subSeries[subSeries.Count - 1].Bounds.To;
            }

            public override void Calculate(List<PriceInterval> historyIntervals, DateTime quoteSubscriptionTime, CancellationToken token)
            {
                // The cutoff is compared in ComputeVwapTime terms, while each sub-series receives
                // the unconverted subscription time for its own checks.
                var utcQuoteSubscriptionTime = DataProvider.ComputeVwapTime(quoteSubscriptionTime).Ticks;
                foreach (var intraday in subSeries)
                {
                    // This window and all later ones start at or after the subscription and get no
                    // history, so the loop stops.
                    if (utcQuoteSubscriptionTime <= intraday.Bounds.From)
                        return;

                    intraday.Calculate(historyIntervals, quoteSubscriptionTime, token);

                    if (token.IsCancellationRequested)
                        return;
                }
            }

            public override VwapPoint GetPointAt(long ticks)
            {
                if(subSeries.Count == 0)
                    return null;

                if (ticks < subSeries.First().Bounds.From)
                    return null;

                // After the last window, the last sub-series answers; its own lookup returns a
                // last point.
                if (ticks > subSeries.Last().Bounds.To)
                    return subSeries.Last().GetPointAt(ticks);

                // The sub-series from the previous lookup or quote is tried first; AddQuote shares
                // this cache, which saves the scan for times within one window.
                if(lastRequestedSeries?.Bounds.Contains(ticks) ?? false)
                    return lastRequestedSeries.GetPointAt(ticks);

                // A time in a gap between windows matches none of them and gets null.
                foreach (var intraday in subSeries)
                {
                    if(intraday.Bounds.Contains(ticks))
                    {
                        lastRequestedSeries = intraday;
                        return lastRequestedSeries.GetPointAt(ticks);
                    }
                }
                
                return null;
            }

            /// <summary>
            /// Quotes outside all windows or in a gap are dropped; otherwise the window containing
            /// the quote time takes the quote and is cached.
            /// </summary>
            public override VwapPoint AddQuote(com.TalnoNor.Trading.message.QuoteMessage qm)
            {
                if (subSeries.Count == 0)
                    return null;

                var messageTicks = qm.cTime.Ticks;
                if(messageTicks < subSeries.First().Bounds.From)
                {
                    return null;
                }

                if (messageTicks > subSeries.Last().Bounds.To)
                    return null;

                if (lastRequestedSeries?.Bounds.Contains(messageTicks) ?? false)
                    return lastRequestedSeries.AddQuote(qm);

                foreach(var intraday in subSeries)
                {
                    if(intraday.Bounds.Contains(messageTicks))
                    {
                        lastRequestedSeries = intraday;
                        return lastRequestedSeries.AddQuote(qm);
                    }
                }

                return null;
            }
        }
    }

    /// <summary>
    /// One time window of a series: its bounds, the raw points loaded from history, and the
    /// calculated VWAP points in the order they were added.
    /// </summary>
    internal class VwapInterval : IComparable<VwapInterval>
    {
        public global::Charting.Interval<long> Bounds;
        protected VwapSettings Settings;
        protected DataProvider DataProvider;
        /// <summary>
        /// The start taken at construction; later clipping of Bounds.From does not change it.
        /// </summary>
        private readonly long initialLeftBorder;

        /// <summary>
        /// First VWAP-data in current interval
        /// </summary>
        public VwapPoint FirstPoint
        {
            get
            {
                if(calculatedPoints.Count <= 0)
                    return null;

                return calculatedPoints[0];
            }
        }
        /// <summary>
        /// Last VWAP-data in current interval
        /// </summary>
        public VwapPoint LastPoint
        {
            get
            {
                if(calculatedPoints.Count <= 0)
                    return null;

                return calculatedPoints[calculatedPoints.Count - 1];
            }
        }

        /// <summary>
        /// Contains all history intervals that are allocated in current interval
        /// </summary>
        public List<VwapPoint> HistoricalPoints = new List<VwapPoint>();

        /// <summary>
        /// Sorted DataItem-data
        /// </summary>
        private readonly List<VwapPoint> calculatedPoints = new List<VwapPoint>();

        /// <summary>
        /// Basic intervail constructor
        /// </summary>
        /// <param name="from">left border</param>
        /// <param name="to">right border</param>
        /// <param name="vwapSettings">settings of VWAP</param>
        /// <param name="dataProvider">data provider for getting request time</param>
        public VwapInterval(DateTime from, DateTime to, VwapSettings vwapSettings, DataProvider dataProvider)
        {
            Settings = vwapSettings;
            DataProvider = dataProvider;

            // Both borders are converted with ComputeVwapTime before being stored.
            from = DataProvider.ComputeVwapTime(from);
            to = DataProvider.ComputeVwapTime(to);
            Bounds = new global::Charting.Interval<long>(from.Ticks, to.Ticks);
            initialLeftBorder = Bounds.From;
        }

        public void AddCalculatedPoint(VwapPoint data)
        {
            // Stamps the interval's original start into Trades on every added point.
            data.Trades = initialLeftBorder;
            calculatedPoints.Add(data);
        }

        /// <summary>
        /// Returns the latest calculated point at or before ticks, or null when ticks comes before
        /// the first one. Times at or after the last point return it without a search; the search
        /// assumes points were added in ascending tick order.
        /// </summary>
        public VwapPoint FindPoint(long ticks)
        {
            if(calculatedPoints.Count == 0)
                return null;

            if(ticks >= LastPoint.Ticks)
                return LastPoint;

            return FindNearestPoint(0, calculatedPoints.Count - 1, ticks);
        }

        /// <summary>
        /// Search nearest (not biggest) data according to ticks
        /// </summary>
        /// <param name="indexFrom"></param>
        /// <param name="indexTo"></param>
        /// <param name="ticks"></param>
        private VwapPoint FindNearestPoint(int indexFrom, int indexTo, long ticks)
        {
            // With points at 10, 20, 30 and 40, a query of 25 checks index 1 (20): it is below 25
            // and the next point (30) is above, so 20 is returned. A query of 5 ends at index 0
            // and returns null.
            int itemIndex = indexFrom;
            if (indexTo - indexFrom > 1)
            {
                int step = (indexTo - indexFrom) / 2;
                itemIndex = indexFrom + step;
            }
            else
            {
                // With two or fewer indices left, indexTo is examined unless indexFrom is 0, so a
                // recursive call moves on to a new index.
                if (indexFrom != 0)
                    itemIndex = indexTo;
            }

            var res = calculatedPoints[itemIndex];

            if (res.Ticks == ticks)
                return res;

            // The midpoint lies after ticks: its predecessor answers if it is earlier, otherwise
            // the lower half is searched. Index 0 lying after ticks means there is no earlier
            // point.
            if (res.Ticks > ticks)
            {
                if (itemIndex > 0)
                {
                    var prevRes = calculatedPoints[itemIndex - 1];
                    if (prevRes.Ticks < ticks)
                        return prevRes;

                    return FindNearestPoint(indexFrom, itemIndex, ticks);
                }

                return null;
            }

            // The midpoint lies before ticks: it answers if the next point is later, otherwise the
            // upper half is searched.
            if (itemIndex < calculatedPoints.Count - 1)
            {
                var nextRes = calculatedPoints[itemIndex + 1];
                if (nextRes.Ticks > ticks)
                    return res;

                return FindNearestPoint(itemIndex, indexTo, ticks);
            }

            return null;
        }

        /// <summary>
        /// Adds every history bar that overlaps the interval; cancellation stops the scan and keeps
        /// the points added so far.
        /// </summary>
        public void LoadHistory(List<PriceInterval> history, CancellationToken token)
        {
            for (int i = 0; i < history.Count; i++)
            {
                if(token.IsCancellationRequested)
                    break;

                var hi = history[i];
                if (hi.RightTicks <= Bounds.From)
                    continue;

                if (hi.LeftTicks >= Bounds.To)
                    continue;

                long timeKey;
                double closePrice;
                double volume;
                if (Settings.UseVolumeHistory)
                {
                    // With volume history, the point sits one tick before the bar's right edge.
                    // Price is Values[0] for step 1 and Values[1] otherwise. VolumeHistoryMode 0
                    // uses the bar's volume; any other mode weighs each bar as one.
                    timeKey = hi.RightTicks - 1;
                    closePrice = Settings.HistorySettings?.Step == 1
                        ? hi.Values[0]
                        : hi.Values[1];

                    volume = Settings.Instrument.VolumeHistoryMode == 0 ? hi.Volume : 1;
                }
                else
                {
                    // Without volume history, the bar's typical price and volume are used at its
                    // right edge.
                    timeKey = hi.RightTicks;
                    closePrice = hi.TypicalPrice;
                    volume = hi.Volume;
                }
               
                HistoricalPoints.Add(new VwapPoint(timeKey, closePrice, volume));               
            }
        }

        /// <summary>
        /// Orders by start, so Intervals.Sort puts the intervals in time order.
        /// </summary>
        public int CompareTo(VwapInterval other)
        {
            return Bounds.From.CompareTo(other.Bounds.From);
        }

        public override string ToString()
        {
            return string.Format("{0} - {1} Historical data count - {2}", new DateTime(Bounds.From), new DateTime(Bounds.To), HistoricalPoints.Count);
        }
    }
}
