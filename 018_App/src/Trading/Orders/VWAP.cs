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

namespace Trading.Orders
{
    /// <summary>
    /// Base for one VWAP cycle: a set of basic intervals whose running numerator and denominator
    /// carry across interval borders, so the line resets only when a new series starts.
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
        public Bounds<long> Bounds;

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
        private decimal denominator;

        public virtual bool IsEmpty
        {
            get { return Intervals.Count == 0; }
        }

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

            // Bounds must exist before CreateIntervals, because the default loop stops at the
            // right border set here.
            InitBounds(leftBorder);

            firstLeftBorder = leftBorder;

            Intervals = new List<VwapInterval>();
            CreateIntervals(leftBorder);
            // Sorting by left border lets the searches stop early once a left border passes the
            // requested time.
            Intervals.Sort();

            //Removing all intervals that are out of current history range
            RemoveOutOfHistoryIntervals();

            // After trimming, the series bounds shrink to the first and last remaining interval;
            // if none remain, the initial bounds stay.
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

            // Intraday cycles split each day into sub-series; every other cycle is handled as a
            // run of whole days.
            switch(vwapSettings.ayan)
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
            Bounds = new Bounds<long>();
            Bounds.acec = new DateTime(leftBorder).Ticks;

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
            // Always adds at least one interval, even when the right border is not after the left
            // one; one interval per day, for example three intervals for a three-day custom cycle.
            long ticks = leftBorder;
            do
            {
                AddInterval(ticks);
                ticks += TimeSpan.FromDays(1).Ticks;
            }while(ticks < Bounds.aced);
        }

        public virtual void Calculate(List<PriceInterval> historyIntervals, DateTime quoteSubscriptionTime, CancellationToken token)
        {
            // Totals restart on every call, so repeated calculations do not double-count history.
            numerator = 0;
            denominator = 0;
            hasNoPoints = true;
            for(int i = 0; i < Intervals.Count; i++)
            {
                var interval = Intervals[i];

                // Intervals starting at or after the subscription time are left to live quotes,
                // which avoids counting the same period twice.
                if(quoteSubscriptionTime.Ticks <= interval.Bounds.acec)
                    return;
                
                interval.LoadHistory(historyIntervals, token);
                for(int j = 0; j < interval.HistoricalPoints.Count; j++)
                {
                    // Zero-volume points are skipped; they would add nothing to the totals and
                    // would leave the ratio undefined while the denominator is zero.
                    if(interval.HistoricalPoints[j].ayaf != 0)
                    {
                        numerator += (decimal)(interval.HistoricalPoints[j].ayae * interval.HistoricalPoints[j].ayaf);
                        denominator += (decimal)interval.HistoricalPoints[j].ayaf;

                        var data = new VwapPoint(interval.HistoricalPoints[j].ayad, 0, 0);
                        // Cumulative ratio, for example prices 10 and 12 with volumes 1 and 3 give
                        // (10 + 36) / 4 = 11.5.
                        data.ayae = (double)(numerator / denominator);
                        data.ayag = firstLeftBorder;
                        interval.AddCalculatedPoint(data);
                        hasNoPoints = false;
                    }
                }
            }

            // When not in the mode that uses bid or ask directly, the last history bar seeds the
            // live bar so that quotes continue from it.
            if(!Settings.ayal && historyIntervals != null && historyIntervals.Count > 0)
            {
                var lastBar = historyIntervals.Last();
                currentBar = new BasicPriceInterval(lastBar);
            }

            // Times outside the series are clamped to its right border before looking up the
            // current interval.
            UpdateCurrentInterval(Bounds.aceg(quoteSubscriptionTime.Ticks) ? quoteSubscriptionTime.Ticks : Bounds.aced);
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

            if (ticks < Intervals.First().Bounds.acec)
                return null;

            // Past the current interval the latest live value is held flat.
            if (ticks > CurrentInterval?.Bounds.aced && CurrentInterval != null)
                return CurrentInterval.LastPoint;

            if (ticks > Intervals.Last().Bounds.aced)
                return Intervals.Last().LastPoint;

            for (int i = 0; i < Intervals.Count; i++)
            {
                var interval = Intervals[i];
                if (interval.Bounds.aceg(ticks))
                    return interval.FindPoint(ticks);

                // Reached only when the time falls in the gap between this interval and the next;
                // a time past the last interval already returned above.
                var nextInterval = Intervals[i + 1];
                if (ticks < nextInterval.Bounds.acec)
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
            // Scans backwards, so the latest historical point inside the inclusive range wins.
            for(int i = Intervals.Count - 1; i >= 0; i--)
            {
                var interval = Intervals[i];
                for(int j = interval.HistoricalPoints.Count - 1; j >= 0; j--)
                {
                    var ticks = interval.HistoricalPoints[j].ayad;
                    if(ticks >= from && ticks <= to)
                        return interval.HistoricalPoints[j];
                }
            }
            return null;
        }

        private PriceInterval currentBar = new BasicPriceInterval();
        protected virtual void UpdateCurrentBar(com.TalnoNor.Trading.message.Quote1Message q1m)
        {
            var data = Settings.ayar?.ayab == 1000 ? q1m.Ask : q1m.Bid;
            // A new one-minute bar starts once a minute has passed since the bar's left time;
            // otherwise the high, low and last value are updated in place.
            if(q1m.cTime - currentBar.LeftTime >= TimeSpan.FromMinutes(1))
            {
                currentBar.alxg = q1m.cTime.Ticks;
                currentBar.alxt(data, data, data, data, 0, 0);
            }
            else
            {
                if(currentBar.GetData(2) < data)
                    currentBar.SetData(2, data);
                else if(currentBar.GetData(3) > data) currentBar.SetData(3, data);

                currentBar.SetData(1, data);
            }
        }

        /// <summary>
        /// Update last intraday interval
        /// </summary>
        /// <param name="qm">quote message that contains new data</param>
        /// <returns>VWAP data</returns>
        public virtual VwapPoint AddQuote(com.TalnoNor.Trading.message.QuoteMessage qm)
        {
            if(!IsValidMessage(qm))
                return null;

            // The interval is re-resolved for each quote; quotes outside every interval are
            // dropped.
            UpdateCurrentInterval(qm.cTime.Ticks);

            if (CurrentInterval == null)
                return null;
                
            if(qm.Type == 4)
                UpdateByQuote3(qm as com.TalnoNor.Trading.message.Quote3Message);
            else
                UpdateByQuote1(qm as com.TalnoNor.Trading.message.Quote1Message);

            var res = new VwapPoint(qm.cTime.Ticks, 0, 0);
            // A zero denominator yields 0 rather than a division error.
            res.ayae = denominator != 0 ? (double)(numerator / denominator) : 0;

            res.ayag = firstLeftBorder;
            CurrentInterval.AddCalculatedPoint(res);
            return res;
        }

        /// <summary>
        /// Update numenator and denumerator by Quote1Message-data
        /// </summary>
        /// <param name="q1m"></param>
        private void UpdateByQuote1(com.TalnoNor.Trading.message.Quote1Message q1m)
        {
            // Quote1 updates count one unit of weight each, so this is a plain average of quoted
            // prices rather than a volume-weighted one.
            denominator++;

            double quote;
            if (Settings.ayal)
            {
                quote = Settings.ayar != null && Settings.ayar.ayab == 1
                    ? q1m.Bid
                    : q1m.Ask;
            }
            else
            {
                UpdateCurrentBar(q1m);
                quote = currentBar.bane;
            }
            // A NaN quote still adds to the count but nothing to the sum, which pulls the average
            // toward zero.
            numerator += double.IsNaN(quote) ? 0 : (decimal)quote;
        }

        /// <summary>
        /// Update numenator and denumerator by Quote3Message-data
        /// </summary>
        /// <param name="q3m"></param>
        private void UpdateByQuote3(com.TalnoNor.Trading.message.Quote3Message q3m)
        {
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
            // Only the message type matching the history type is accepted: 4 for that type and 1
            // for every other.
            int messageType = (Settings.ayar != null ? Settings.ayar.ayab : Settings.ayaj.DefaultChartHistoryType) == 4 ? 4 : 1;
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
            if(CurrentInterval == null || !CurrentInterval.Bounds.aceg(ticks))
                CurrentInterval = FindInterval(ticks);
        }

        public static List<VwapSeries> CreateAllSeries(VwapSettings vwapSettings, DataProvider dataProvider)
        {
            List<VwapSeries> res = new List<VwapSeries>();

            // The series are built one month ahead of the provider's time.
            long toUTC = new DateTime(dataProvider.ayav.AddMonths(1).Ticks, DateTimeKind.Local).Ticks;
            long fromUTC = GetLeftBorder(vwapSettings, dataProvider.ayav, false);
            while(fromUTC < toUTC)
            {
                // The left border advances before the first Create, so the first series starts one
                // cycle after the computed left border.
                fromUTC = GetNextLeftBorder(vwapSettings, fromUTC);
                res.Add(Create(vwapSettings, dataProvider, fromUTC));
            }

            return res;
        }

        public static long GetLeftBorder(VwapSettings settings, DateTime dateTime, bool isHistoryLeftBorder)
        {
            long nextUTC;
            if(settings.ayan == VWAPCalculationCycle.Custom)
            {
                // For a history border the day start is used; otherwise the border goes back so
                // that the cycle ends with the given day, for example 3 days back from tomorrow
                // covers the last 3 days.
                var from = isHistoryLeftBorder ? dateTime.Date.Ticks : dateTime.Date.AddDays(1).AddDays(-settings.ayaq).Ticks;
                nextUTC = new DateTime(from, DateTimeKind.Local).Ticks;
            }
            else
            {
                nextUTC = dateTime.Date.Ticks;
            }
            return nextUTC;
        }

        public static long GetNextLeftBorder(VwapSettings settings, long prevLeftBorder)
        {
            var dateStart = new DateTime(prevLeftBorder);
            switch (settings.ayan)
            {
                default:
                    return dateStart.AddDays(1).Ticks;
                case VWAPCalculationCycle.Custom:
                    return dateStart.AddDays(settings.ayaq).Ticks;
            }
        }

        private VwapInterval FindInterval(long ticks)
        {
            if(Intervals.Count == 0)
                return null;

            // Quick range rejection before the linear scan.
            if(ticks < Intervals[0].Bounds.acec || ticks > Intervals[Intervals.Count - 1].Bounds.aced)
                return null;
                
            for(int i = 0; i < Intervals.Count; i++)
            {
                var interval = Intervals[i];
                if(ticks < interval.Bounds.acec)
                    return null;

                if(interval.Bounds.aceg(ticks))
                    return interval;
            }
            return null;
        }

        private void AddInterval(long ticks)
        {
            var fromTime = Settings.ayao.acec;
            var toTime = Settings.ayao.aced;
            var utcNow = new DateTime(ticks);

            var left = utcNow.AddTicks(fromTime.Ticks);
            DateTime? right = null;
            // A session whose start is not before its end wraps past midnight into the next day.
            if (fromTime < toTime)
                right = utcNow.AddTicks(toTime.Ticks);
            else
                right = utcNow.AddDays(1).AddTicks(toTime.Ticks);

            Intervals.Add(new VwapInterval(left, right.Value, Settings, DataProvider));
        }

        private void RemoveOutOfHistoryIntervals()
        {
            if (Settings.ayar == null)
                return;

            var historyleftBorder = Settings.ayar.axzz.Ticks;
            for (int i = 0; i < Intervals.Count; i++)
            {
                // Intervals that end at or before the history start are dropped; the first one
                // that straddles it is clipped, and the scan stops there because the later ones
                // start after it.
                if (Intervals[i].Bounds.aced <= historyleftBorder)
                {
                    // Decrementing i keeps the same index for the element that shifts into place.
                    Intervals.RemoveAt(i--);
                    continue;
                }

                if (Intervals[i].Bounds.acec < historyleftBorder)
                {
                    Intervals[i].Bounds.acec = historyleftBorder;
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

            Bounds.acec = Intervals[0].Bounds.acec;
            Bounds.aced = Intervals[Intervals.Count - 1].Bounds.aced;
        }

        public override string ToString()
        {
            if(IsEmpty)
                return string.Format("<Empty>");

            return string.Format("{0} - {1} Basic intervals count - {2}", new DateTime(Bounds.acec), new DateTime(Bounds.aced), Intervals.Count);
        }

        private class CustomVwapSeries : VwapSeries
        {
            public CustomVwapSeries(VwapSettings vwapSettings, DataProvider dataProvider, long leftBorder) : base(vwapSettings, dataProvider, leftBorder)
            { }

            protected override void SetRightBorder(long leftBorder)
            {
                Bounds.aced = new DateTime(leftBorder, DateTimeKind.Local).AddDays(Settings.ayaq).Ticks;
            }
        }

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
                get { return subSeries.All(c => c.HasNoPoints); }
            }

            public IntradayVwapSeries(VwapSettings vwapSettings, DataProvider dataProvider, long leftBorder)
                : base(vwapSettings, dataProvider, leftBorder)
            { }

            protected override void SetRightBorder(long leftBorder)
            {
                Bounds.aced = new DateTime(leftBorder, DateTimeKind.Local)
                    .AddDays(1).Ticks;
            }

            protected override void CreateIntervals(long leftBorder)
            {
                subSeries = new List<VwapSeries>();

                var fromTime = Settings.ayao.acec;
                var toTime = Settings.ayao.aced;

                // Sub-series length in minutes, for example 30 gives 30 × 60 × 10,000,000 ticks.
                var delta = TimeSpan.TicksPerSecond * 60 * Settings.ayap;

                long left;
                long right;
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

                while (left < right)
                {
                    var intradayLeft = left;
                    var intradayRight = left + delta;

                    // Each sub-series is a one-day custom series limited to its own time slot, so
                    // its totals reset each slot.
                    var settings = Settings.xkz();
                    settings.ayan = VWAPCalculationCycle.Custom;
                    settings.ayaq = 1;
                    settings.ayao = new Bounds<TimeSpan>(
                        new DateTime(intradayLeft).TimeOfDay,
                        new DateTime(intradayRight).TimeOfDay);

                    var bar = VwapSeries.Create(settings, DataProvider, leftBorder);

                    // Bounds are overwritten after construction because the constructor sets them
                    // from the slot's time of day only.
                    bar.Bounds.acec = DataProvider.__n7cad954dcbc1751a5356b189(DateTime.FromBinary(intradayLeft)).Ticks;
                    bar.Bounds.aced = DataProvider.__n7cad954dcbc1751a5356b189(DateTime.FromBinary(intradayRight)).Ticks;
                    // Points are tagged with the slot start instead of the day start.
                    bar.firstLeftBorder = bar.Bounds.acec;
                    subSeries.Add(bar);

                    left += delta;
                }
            }

            protected override void UpdateBounds()
            {
                if (IsEmpty)
                    return;

                Bounds.acec = subSeries[0].Bounds.acec;
                Bounds.aced = subSeries[subSeries.Count - 1].Bounds.aced;
            }

            public override void Calculate(List<PriceInterval> historyIntervals, DateTime quoteSubscriptionTime, CancellationToken token)
            {
                // Sub-series bounds have gone through the provider conversion, so the subscription
                // time is converted the same way before the comparison.
                var utcQuoteSubscriptionTime = DataProvider.__n7cad954dcbc1751a5356b189(quoteSubscriptionTime).Ticks;
                foreach (var intraday in subSeries)
                {
                    if (utcQuoteSubscriptionTime <= intraday.Bounds.acec)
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

                if (ticks < subSeries.First().Bounds.acec)
                    return null;

                if (ticks > subSeries.Last().Bounds.aced)
                    return subSeries.Last().GetPointAt(ticks);

                // Caches the last matched sub-series, because requests usually arrive in time
                // order.
                if(lastRequestedSeries?.Bounds.aceg(ticks) ?? false)
                    return lastRequestedSeries.GetPointAt(ticks);

                foreach (var intraday in subSeries)
                {
                    if(intraday.Bounds.aceg(ticks))
                    {
                        lastRequestedSeries = intraday;
                        return lastRequestedSeries.GetPointAt(ticks);
                    }
                }
                
                return null;
            }

            public override VwapPoint AddQuote(com.TalnoNor.Trading.message.QuoteMessage qm)
            {
                if (subSeries.Count == 0)
                    return null;

                var messageTicks = qm.cTime.Ticks;
                if(messageTicks < subSeries.First().Bounds.acec)
                {
                    return null;
                }

                if (messageTicks > subSeries.Last().Bounds.aced)
                    return null;

                if (lastRequestedSeries?.Bounds.aceg(messageTicks) ?? false)
                    return lastRequestedSeries.AddQuote(qm);

                foreach(var intraday in subSeries)
                {
                    if(intraday.Bounds.aceg(messageTicks))
                    {
                        lastRequestedSeries = intraday;
                        return lastRequestedSeries.AddQuote(qm);
                    }
                }

                return null;
            }
        }
    }

    internal class VwapInterval : IComparable<VwapInterval>
    {
        public Bounds<long> Bounds;
        protected VwapSettings Settings;
        protected DataProvider DataProvider;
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

            from = DataProvider.__n7cad954dcbc1751a5356b189(from);
            to = DataProvider.__n7cad954dcbc1751a5356b189(to);
            Bounds = new Bounds<long>(from.Ticks, to.Ticks);
            // Kept apart from Bounds, which RemoveOutOfHistoryIntervals may clip, so every point
            // records the unclipped start.
            initialLeftBorder = Bounds.acec;
        }

        public void AddCalculatedPoint(VwapPoint data)
        {
            data.ayah = initialLeftBorder;
            calculatedPoints.Add(data);
        }

        public VwapPoint FindPoint(long ticks)
        {
            if(calculatedPoints.Count == 0)
                return null;

            if(ticks >= LastPoint.ayad)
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
            int itemIndex = indexFrom;
            if (indexTo - indexFrom > 1)
            {
                int step = (indexTo - indexFrom) / 2;
                itemIndex = indexFrom + step;
            }
            else
            {
                if (indexFrom != 0)
                    itemIndex = indexTo;
            }

            var res = calculatedPoints[itemIndex];

            if (res.ayad == ticks)
                return res;

            if (res.ayad > ticks)
            {
                if (itemIndex > 0)
                {
                    var prevRes = calculatedPoints[itemIndex - 1];
                    if (prevRes.ayad < ticks)
                        return prevRes;

                    return FindNearestPoint(indexFrom, itemIndex, ticks);
                }

                return null;
            }

            if (itemIndex < calculatedPoints.Count - 1)
            {
                var nextRes = calculatedPoints[itemIndex + 1];
                if (nextRes.ayad > ticks)
                    return res;

                return FindNearestPoint(itemIndex, indexTo, ticks);
            }

            return null;
        }

        public void LoadHistory(List<PriceInterval> history, CancellationToken token)
        {
            for (int i = 0; i < history.Count; i++)
            {
                if(token.IsCancellationRequested)
                    break;

                var hi = history[i];
                // Only bars whose right time falls strictly inside the interval, and whose left
                // time is before its end, are used.
                if (hi.alxh <= Bounds.acec)
                    continue;

                if (hi.alxg >= Bounds.aced)
                    continue;

                long timeKey;
                double closePrice;
                double volume;
                if (Settings.ayal)
                {
                    // One tick is taken off the right time, so a bar ending exactly on a border
                    // counts in the earlier interval.
                    timeKey = hi.alxh - 1;
                    closePrice = Settings.ayar?.ayab == 1
                        ? hi.GetData(0)
                        : hi.GetData(1);

                    // When the volume history mode is not 0, every bar weighs 1.
                    volume = Settings.ayaj.VolumeHistoryMode == 0 ? hi.alxe : 1;
                }
                else
                {
                    timeKey = hi.alxh;
                    closePrice = hi.bane;
                    volume = hi.alxe;
                }
               
                HistoricalPoints.Add(new VwapPoint(timeKey, closePrice, volume));               
            }
        }

        public int CompareTo(VwapInterval other)
        {
            return Bounds.acec.CompareTo(other.Bounds.acec);
        }

        public override string ToString()
        {
            return string.Format("{0} - {1} Historical data count - {2}", new DateTime(Bounds.acec), new DateTime(Bounds.aced), HistoricalPoints.Count);
        }
    }
}
