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
            public long GetIntervalTime() => openTime;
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
    /// The VWAP calculation of the chart's lines, made on the chart's own bars: for each bar the
    /// volume-weighted average of the bars' typical prices since the start of its cycle (the day,
    /// or N days, or N minutes of an intraday cycle), counting only the bars inside the line's time
    /// of day.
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

            internal VwapData.VWAPDataItem Calculate(VwapData.VWAPSettings settings, Charting3.ChartHost bars)
            {
                lock (byCloseTime)
                {
                    byCloseTime.Clear();
                    if (bars == null)
                        return null;
                    List<Charting3.BaseInterval> items = bars.GetItems();
                    if (items == null)
                        return null;
                    long currentCycle = long.MinValue;
                    double sumPv = 0, sumV = 0;
                    VwapData.VWAPDataItem last = null;
                    foreach (var bar in items)
                    {
                        if (bar == null) continue;
                        var open = new DateTime(bar.LeftTicks);
                        TimeSpan timeOfDay = open.TimeOfDay;
                        if (!settings.TimeInterval.IsEmpty && (timeOfDay < settings.TimeInterval.Min || timeOfDay > settings.TimeInterval.Max))
                            continue;
                        long cycle = CycleStart(settings, open);
                        if (cycle != currentCycle)
                        {
                            currentCycle = cycle;
                            sumPv = 0;
                            sumV = 0;
                        }
                        double volume = bar.Volume > 0 ? bar.Volume : 1d;
                        sumPv += bar.TypicalPrice * volume;
                        sumV += volume;
                        if (sumV <= 0) continue;
                        last = new VwapData.VWAPDataItem(sumPv / sumV, currentCycle, bar.LeftTicks, bar.RightTicks);
                        byCloseTime[bar.RightTicks] = last;
                    }
                    return last;
                }
            }

            private static long CycleStart(VwapData.VWAPSettings settings, DateTime time)
            {
                if (settings.CalculationCycle == VWAPCalculationCycle.Intraday)
                {
                    long minutes = (long)time.TimeOfDay.TotalMinutes / settings.IntradayCycle * settings.IntradayCycle;
                    return time.Date.AddMinutes(minutes).Ticks;
                }
                long days = time.Date.Ticks / TimeSpan.TicksPerDay;
                return (days / settings.CustomCycle * settings.CustomCycle) * TimeSpan.TicksPerDay;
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
