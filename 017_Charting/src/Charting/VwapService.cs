using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.VWAP;

namespace Charting
{
    /// <summary>
    /// The data of the chart's VWAP lines (VwapRenderer): the settings of one line, one computed
    /// point, and the answer the calculator sends back to the line.
    /// </summary>
    public static class VwapData
    {
        /// <summary>A time range (the bars the line covers).</summary>
        public class IntervalByTime
        {
            public IntervalByTime(DateTime from, DateTime to)
            {
                From = from;
                To = to;
            }

            public DateTime From { get; }
            public DateTime To { get; }
        }

        /// <summary>How the line's data is requested: from which history and whether to reload.</summary>
        public class RequestInfo
        {
            public int DataSource { get; private set; }
            public bool ForceReload { get; private set; }
            public void SetDataSource(int dataSource) { DataSource = dataSource; }
            public void SetForceReload(bool value) { ForceReload = value; }
        }

        /// <summary>
        /// One line's settings: the cycle it restarts on (every N days, or intraday every N
        /// minutes), the time of day it covers, and the bars it runs over.
        /// </summary>
        public class VWAPSettings : IEquatable<VWAPSettings>
        {
            private readonly RequestInfo requestInfo = new RequestInfo();

            public VWAPCalculationCycle CalculationCycle { get; private set; }
            public Trading.Orders.IInstrument Instrument { get; private set; }
            public int IntradayCycle { get; private set; } = 1;
            public int CustomCycle { get; private set; } = 1;
            public bool HistoricalMode { get; private set; }
            public ChartStyles.ValueRange<TimeSpan> TimeInterval { get; private set; } = new ChartStyles.ValueRange<TimeSpan>(TimeSpan.Zero, TimeSpan.FromDays(1));
            public bool FromChart { get; private set; }
            public com.TalnoNor.Trading.cache.Account Account { get; private set; }
            public IntervalByTime Range { get; private set; }

            public void SetCalculationCycle(VWAPCalculationCycle cycle) { CalculationCycle = cycle; }
            public void SetInstrument(Trading.Orders.IInstrument instrument) { Instrument = instrument; }
            public void SetIntradayCycle(int minutes) { IntradayCycle = Math.Max(1, minutes); }
            public void SetCustomCycle(int days) { CustomCycle = Math.Max(1, days); }
            public void SetHistoricalMode(bool value) { HistoricalMode = value; }
            public void SetTimeInterval(ChartStyles.ValueRange<TimeSpan> interval) { TimeInterval = interval; }
            public void SetFromChart(bool value) { FromChart = value; }
            public void SetAccount(com.TalnoNor.Trading.cache.Account account) { Account = account; }
            public void SetRange(IntervalByTime range) { Range = range; }
            public RequestInfo GetRequestInfo() { return requestInfo; }

            public bool Equals(VWAPSettings other)
            {
                if (other == null) return false;
                return CalculationCycle == other.CalculationCycle
                    && ReferenceEquals(Instrument, other.Instrument)
                    && IntradayCycle == other.IntradayCycle
                    && CustomCycle == other.CustomCycle
                    && HistoricalMode == other.HistoricalMode
                    && TimeInterval.Min == other.TimeInterval.Min && TimeInterval.Max == other.TimeInterval.Max
                    && ReferenceEquals(Account, other.Account)
                    && (Range?.From ?? DateTime.MinValue) == (other.Range?.From ?? DateTime.MinValue)
                    && (Range?.To ?? DateTime.MinValue) == (other.Range?.To ?? DateTime.MinValue)
                    && !other.requestInfo.ForceReload;
            }

            public override bool Equals(object obj) => Equals(obj as VWAPSettings);

            public override int GetHashCode() => (int)CalculationCycle ^ IntradayCycle ^ (CustomCycle << 8);
        }

        /// <summary>The VWAP at one bar: its value, the start of its cycle and the bar's times (ticks).</summary>
        public class VWAPDataItem
        {
            private readonly double value;
            private readonly long cycleStart;
            private readonly long openTime;
            private readonly long closeTime;

            public VWAPDataItem(double value, long cycleStart, long openTime, long closeTime)
            {
                this.value = value;
                this.cycleStart = cycleStart;
                this.openTime = openTime;
                this.closeTime = closeTime;
            }

            public double GetValue() => value;
            public long GetCycleStart() => cycleStart;
            public long GetOpenTime() => openTime;
            public long GetCloseTime() => closeTime;
        }

        public enum VWAPResponceType
        {
            LastRequestedData = 0,
            UpdateLastData = 1,
        }

        /// <summary>The calculator's answer: all data is ready, or the last point changed.</summary>
        public class VWAPResponceInfo
        {
            private readonly VWAPResponceType type;
            private readonly VWAPDataItem item;
            private readonly string errorKey;

            public VWAPResponceInfo(VWAPResponceType type, VWAPDataItem item = null, string errorKey = null)
            {
                this.type = type;
                this.item = item;
                this.errorKey = errorKey;
            }

            public VWAPResponceType GetResponceType() => type;
            public VWAPDataItem GetDataItem() => item;
            public string GetErrorKey() => errorKey;
        }
    }

    /// <summary>
    /// The VWAP calculation of the chart's lines, made on the chart's own bars by the program's VWAP
    /// series: for each bar the volume-weighted average of the bars' typical prices since the start
    /// of its cycle (N days, or N minutes of an intraday cycle), counting only the bars inside the
    /// line's time of day.
    /// </summary>
    public static class VwapService
    {
        /// <summary>A line that takes VWAP data: its settings, its bars and where the answer goes.</summary>
        public interface IVwapConsumer
        {
            VwapData.VWAPSettings GetVWAPSettings();
            Charting3.ChartHost VwapBars { get; }
            /// <summary>The chart the line is drawn on: its UI thread takes the answer.</summary>
            System.Windows.Forms.Control VwapChart { get; }
            void UpdateVWAP(VwapData.VWAPResponceInfo info);
        }

        /// <summary>The calculated points of one line, looked up by a bar's close time.</summary>
        public class VwapCalculator
        {
            private readonly int id;
            private readonly SortedList<long, VwapData.VWAPDataItem> byCloseTime = new SortedList<long, VwapData.VWAPDataItem>();

            internal VwapCalculator(int id)
            {
                this.id = id;
            }

            public int GetId() => id;

            public VwapData.VWAPDataItem GetItem(long closeTicks)
            {
                lock (byCloseTime)
                {
                    return byCloseTime.TryGetValue(closeTicks, out var item) ? item : null;
                }
            }

            /// <summary>The last point inside [fromTicks, toTicks] (a daily bar spans many points).</summary>
            public VwapData.VWAPDataItem GetItem(long fromTicks, long toTicks)
            {
                lock (byCloseTime)
                {
                    VwapData.VWAPDataItem found = null;
                    foreach (var pair in byCloseTime)
                    {
                        if (pair.Key > toTicks) break;
                        if (pair.Key >= fromTicks) found = pair.Value;
                    }
                    return found;
                }
            }

            /// <summary>
            /// Runs the program's VWAP series (Trading.Orders.VwapSeries) over the line's bars, one
            /// series a cycle from the first bar's day on, and keeps the point of each bar.
            /// </summary>
            internal VwapData.VWAPDataItem Calculate(VwapData.VWAPSettings settings, Charting3.ChartHost bars)
            {
                lock (byCloseTime)
                {
                    byCloseTime.Clear();
                    List<Charting3.BaseInterval> items = bars?.GetItems()?.FindAll(bar => bar != null);
                    if (items == null || items.Count == 0)
                        return null;
                    var provider = new BarsProvider(items);
                    var vwapSettings = new MarketData.VwapSettings
                    {
                        Instrument = settings.Instrument,
                        Cycle = settings.CalculationCycle,
                        Period = new Interval<TimeSpan>(settings.TimeInterval.Min, settings.TimeInterval.Max),
                        StartOffset = settings.IntradayCycle,
                        EndOffset = settings.CustomCycle,
                        HistorySettings = new MarketData.DateRange(items[0].LeftTime, provider.LastUpdate) { Step = settings.GetRequestInfo().DataSource },
                    };
                    VwapData.VWAPDataItem last = null;
                    long left = Trading.Orders.VwapSeries.GetLeftBorder(vwapSettings, items[0].LeftTime, true);
                    while (left < provider.LastUpdate.Ticks)
                    {
                        var series = Trading.Orders.VwapSeries.Create(vwapSettings, provider, left);
                        List<Charting3.BaseInterval> quotes = provider.GetVwapQuotes(vwapSettings, series.Bounds, provider.LastUpdate, System.Threading.CancellationToken.None);
                        series.Calculate(quotes, provider.LastUpdate, System.Threading.CancellationToken.None);
                        foreach (var bar in quotes)
                        {
                            if (!series.Bounds.Contains(bar.RightTicks))
                                continue;
                            MarketData.VwapPoint point = series.GetPointAt(bar.RightTicks);
                            if (point == null || point.Ticks <= bar.LeftTicks || point.Ticks > bar.RightTicks)
                                continue;
                            last = new VwapData.VWAPDataItem(point.Vwap, point.Volume, bar.LeftTicks, bar.RightTicks);
                            byCloseTime[bar.RightTicks] = last;
                        }
                        left = Trading.Orders.VwapSeries.GetNextLeftBorder(vwapSettings, left);
                    }
                    return last;
                }
            }
        }

        /// <summary>The line's bars as the VWAP series' history: times as the chart shows them.</summary>
        private class BarsProvider : Trading.Scheduling.IVwapProvider
        {
            private readonly List<Charting3.BaseInterval> bars;

            public BarsProvider(List<Charting3.BaseInterval> bars)
            {
                this.bars = bars;
            }

            public DateTime LastUpdate => bars[bars.Count - 1].RightTime;

            public DateTime ComputeVwapTime(DateTime dateTime) => dateTime;

            public List<Charting3.BaseInterval> GetVwapQuotes(MarketData.VwapSettings vwapSettings, Interval<long> borders, DateTime quoteSubscriptionTime, System.Threading.CancellationToken token)
            {
                return bars.FindAll(bar => bar.RightTicks > borders.From && bar.LeftTicks < borders.To);
            }
        }

        /// <summary>Hands out the lines' calculators and computes them.</summary>
        public class VwapManager
        {
            private static readonly VwapManager instance = new VwapManager();
            private readonly Dictionary<int, VwapCalculator> calculators = new Dictionary<int, VwapCalculator>();
            private int nextId = 1;

            public static VwapManager GetInstance() => instance;

            /// <summary>
            /// Hands out the line's calculator; the points are calculated and the line answered
            /// with LastRequestedData after the subscription has returned (the line keeps the
            /// calculator and marks itself loading first): through the chart's own message queue
            /// when the line subscribes on the chart's thread, else the caller's UI context, else
            /// the thread pool.
            /// </summary>
            public VwapCalculator Subscribe(IVwapConsumer consumer)
            {
                if (consumer == null)
                    return null;
                VwapCalculator calculator;
                lock (calculators)
                {
                    calculator = new VwapCalculator(nextId++);
                    calculators[calculator.GetId()] = calculator;
                }
                System.Windows.Forms.Control chart = consumer.VwapChart;
                System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;
                if (chart != null && chart.IsHandleCreated && !chart.InvokeRequired)
                    chart.BeginInvoke(new Action(() => Answer(consumer, calculator)));
                else if (context != null)
                    context.Post(state => Answer(consumer, calculator), null);
                else
                    System.Threading.ThreadPool.QueueUserWorkItem(state => Answer(consumer, calculator));
                return calculator;
            }

            private void Answer(IVwapConsumer consumer, VwapCalculator calculator)
            {
                lock (calculators)
                {
                    // A line that unsubscribed in the meantime gets no answer.
                    if (!calculators.ContainsKey(calculator.GetId()))
                        return;
                }
                string errorKey = null;
                try
                {
                    calculator.Calculate(consumer.GetVWAPSettings(), consumer.VwapBars);
                }
                catch (Exception ex)
                {
                    com.TalnoNor.Trading.util.Utils.LogException(ex);
                    errorKey = "chart.vwap.calculationError";
                }
                consumer.UpdateVWAP(new VwapData.VWAPResponceInfo(VwapData.VWAPResponceType.LastRequestedData, null, errorKey));
            }

            public void Unsubscribe(int id)
            {
                lock (calculators)
                {
                    calculators.Remove(id);
                }
            }
        }
    }
}
