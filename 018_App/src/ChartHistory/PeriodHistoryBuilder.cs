using com.TalnoNor.Trading.cache;
using OrderTypes;
using Charting3;
using TradeHistory;
using System;
using System.Collections.Generic;

namespace ChartHistory {
    using Session = com.TalnoNor.Trading.cache.Session;
    internal abstract class PeriodHistoryBuilder {
        private readonly BarHistory baseHistory;
        protected abstract int PeriodLength { get; }
        protected int period;
        private readonly int itemType;
        private readonly int serverOffset;
        private readonly TimeZoneInfo instrumentTimeZone;
        protected int PeriodCount => period / PeriodLength;
        protected abstract bool IsPeriodStart(DateTime dateTime);
        protected abstract int GetPeriodSpanDays(DateTime dateTime);
        protected PeriodHistoryBuilder(BarHistory baseHistory, int newPeriod, int itemType, int serverOffset, TimeZoneInfo instrumentTimeZone) {
            this.baseHistory = baseHistory;
            period = newPeriod;
            this.itemType = itemType;
            this.serverOffset = serverOffset;
            this.instrumentTimeZone = instrumentTimeZone;
        }

        public static PeriodHistoryBuilder Create(BarHistory baseHistory, int newPeriod, int itemType, int serverOffset, IInstrument instr) {
            TimeZoneInfo instrumentTimeZone = instr?.Session.TimeZoneInfo;
            if (instrumentTimeZone == null) {
                return null;
            }

            if (newPeriod % 525960 == 0) {
                return new YearlyHistoryBuilder(baseHistory, newPeriod, itemType, serverOffset, instrumentTimeZone);
            }

            if (newPeriod % 43200 == 0) {
                return new MonthlyHistoryBuilder(baseHistory, newPeriod, itemType, serverOffset, instrumentTimeZone);
            }

            if (newPeriod % 10080 == 0) {
                return new WeeklyHistoryBuilder(baseHistory, newPeriod, itemType, serverOffset, instrumentTimeZone);
            }

            return null;
        }

        public BarHistory Rebuild(int newPeriod) {
            BarHistory history = new BarHistory(new List<BaseInterval>(), 0);
            history.Period = newPeriod;
            BaseInterval bar = null;
            int num = 0;
            while (num < baseHistory.Count) {
                bar = new BaseInterval(baseHistory[num].LeftTime, newPeriod, serverOffset, true);
                BaseInterval sourceBar = baseHistory[num];
                DateTime dateTime = TimeZoneInfo.ConvertTimeFromUtc(sourceBar.LeftTime, instrumentTimeZone);
                DateTime dateTime2 = TimeZoneInfo.ConvertTimeFromUtc(sourceBar.RightTime, instrumentTimeZone);
                DateTime dateTime3 = new DateTime((dateTime.Ticks + dateTime2.Ticks) / 2);
                Charting.Interval<DateTime> range = GetPeriodRange(dateTime3.Date);
                DateTime dateTime4 = TimeZoneInfo.ConvertTimeToUtc(range.From, instrumentTimeZone);
                DateTime dateTime5 = TimeZoneInfo.ConvertTimeToUtc(range.To, instrumentTimeZone);
                bar.LeftTicks = new DateTime(dateTime4.Ticks).Ticks;
                bar.RightTicks = new DateTime(dateTime5.Ticks).Ticks;
                while (num < baseHistory.Count && baseHistory[num].LeftTime < bar.RightTime) {
                    bar.MergeFrom(baseHistory[num++], itemType);
                }

                history.Append(bar);
            }

            return history;
        }

        private Charting.Interval<DateTime> GetPeriodRange(DateTime dateTime) {
            Charting.Interval<DateTime> result = Charting.Interval<DateTime>.Empty;
            result.From = dateTime;
            while (!IsPeriodStart(result.From)) {
                result.From = result.From.AddDays(-1.0);
            }

            result.To = result.From.AddDays(GetPeriodSpanDays(dateTime));
            return result;
        }
    }
    internal class MonthlyHistoryBuilder : PeriodHistoryBuilder {
        protected override int PeriodLength => 43200;
        public MonthlyHistoryBuilder(BarHistory baseHistory, int newPeriod, int itemType, int serverOffset, TimeZoneInfo instumentTimeZone)
            : base(baseHistory, newPeriod, itemType, serverOffset, instumentTimeZone) {
        }

        protected override int GetPeriodSpanDays(DateTime dateTime) {
            int num = 0;
            DateTime dateTime2 = dateTime.Date;
            for (int i = 0; i < PeriodCount; i++) {
                num += DateTime.DaysInMonth(dateTime2.Year, dateTime2.Month);
                dateTime2 = dateTime2.AddMonths(1);
            }

            return num;
        }

        protected override bool IsPeriodStart(DateTime dateTime) {
            return dateTime.Day == 1;
        }
    }
    internal class WeeklyHistoryBuilder : PeriodHistoryBuilder {
        protected override int PeriodLength => 10080;
        public WeeklyHistoryBuilder(BarHistory baseHistory, int newPeriod, int itemType, int serverOffset, TimeZoneInfo instumentTimeZone)
            : base(baseHistory, newPeriod, itemType, serverOffset, instumentTimeZone) {
        }

        protected override int GetPeriodSpanDays(DateTime dateTime) {
            int num = 0;
            for (int i = 0; i < PeriodCount; i++) {
                num += 7;
            }

            return num;
        }

        protected override bool IsPeriodStart(DateTime dateTime) {
            return dateTime.DayOfWeek == DayOfWeek.Monday;
        }
    }
    internal class YearlyHistoryBuilder : PeriodHistoryBuilder {
        protected override int PeriodLength => 525960;
        public YearlyHistoryBuilder(BarHistory baseHistory, int newPeriod, int itemType, int serverOffset, TimeZoneInfo instumentTimeZone)
            : base(baseHistory, newPeriod, itemType, serverOffset, instumentTimeZone) {
        }

        protected override int GetPeriodSpanDays(DateTime dateTime) {
            int num = 0;
            for (int i = dateTime.Year; i < dateTime.Year + PeriodCount; i++) {
                num += (DateTime.IsLeapYear(i) ? 366 : 365);
            }

            return num;
        }

        protected override bool IsPeriodStart(DateTime dateTime) {
            return dateTime.Month == 1 && dateTime.Day == 1;
        }
    }
    public class BarHistory {
        private readonly List<BaseInterval> bars;
        private int period;
        private int count;
        public List<BaseInterval> Bars {
            get {
                return bars;
            }
        }

        public int Period {
            get {
                return period;
            }
            set {
                period = value;
            }
        }

        public int Count {
            get {
                return count;
            }
        }

        public BaseInterval this[int index] {
            get {
                if (index >= 0 && index < count) {
                    return bars[index];
                }

                throw new ArgumentOutOfRangeException($"HistoryWrapper::get_this[{index}]");
            }
            set {
                if (index >= 0 && index < count) {
                    bars[index] = value;
                    return;
                }

                throw new ArgumentOutOfRangeException($"HistoryWrapper::set_this[{index}]");
            }
        }
        public BarHistory(List<BaseInterval> history, int count) {
            this.count = count;
            bars = history;
        }

        public void Append(BaseInterval value) {
            count++;
            bars.Add(value);
        }

        public void InsertBar(int index, BaseInterval value) {
            if (index >= 0 && index < bars.Count) {
                count++;
                bars.Insert(index, value);
            }
        }
    }
    internal static class HistoryAggregator {
        public static List<BaseInterval> BuildHistory(List<BaseInterval> baseHistory, IInstrument instr, int newPeriod, int historyType, bool showExtendedSession) {
            BarHistory history = new BarHistory(baseHistory, baseHistory.Count);
            history.Period = newPeriod;
            string dataStreamTableId = TradeApplication.Instance.FirstConnection?.VendorName;
            DataCache2 dataCache = TradeApplication.Instance.TradeManager.GetDataCache(dataStreamTableId);
            QuoteCache quoteCache = dataCache?.TradeConnection.GetQuoteCache(dataStreamTableId);
            int serverOffset = ((quoteCache != null) ? quoteCache.ServerTimeZone : 0);
            PeriodHistoryBuilder builder = PeriodHistoryBuilder.Create(history, newPeriod, historyType, serverOffset, instr);
            if (builder != null) {
                return builder.Rebuild(newPeriod).Bars;
            }

            return AggregateHistory(history, instr, newPeriod, serverOffset, historyType, showExtendedSession).Bars;
        }

        private static BarHistory AggregateHistory(BarHistory baseHistory, IInstrument instr, int newPeriod, int serverOffset, int itemType, bool showExtendedSession) {
            if (ShouldUseSessionRange(instr, newPeriod)) {
                return AggregateBySession(baseHistory, instr, newPeriod, serverOffset, itemType, showExtendedSession);
            }

            BarHistory history = new BarHistory(new List<BaseInterval>(), 0);
            history.Period = newPeriod;
            int num = 0;
            while (num < baseHistory.Count) {
                BaseInterval bar = baseHistory[num];
                BaseInterval newBar = null;
                switch (newPeriod) {
                case 120:
                case 180:
                case 240:
                case 360:
                case 480:
                case 720:
                    newBar = new BaseInterval(bar.LeftTime, newPeriod, serverOffset, true);
                    break;
                default:
                    if (newPeriod > 1440) {
                        newBar = new BaseInterval(GetBarReferenceTime(bar, newPeriod), newPeriod, serverOffset, true);
                        if (bar.Settlement.HasValue) {
                            newBar.Settlement = bar.Settlement;
                        }
                    } else {
                        newBar = new BaseInterval(ChartHost.RoundTime(bar.LeftTime, newPeriod), newPeriod, serverOffset);
                    }
                    break;
                }

                if (newBar.RightTime < bar.LeftTime) {
                    num++;
                    continue;
                }

                while (num < baseHistory.Count && GetBarReferenceTime(baseHistory[num], newPeriod) <= newBar.RightTime) {
                    newBar.MergeFrom(baseHistory[num++], itemType);
                }

                history.Append(newBar);
            }

            if (newPeriod > 1440 && newPeriod % 1440 == 0 && baseHistory.Count > 0) {
                for (int i = 0; i < history.Count; i++) {
                    BaseInterval resultBar = history[i];
                    DateTime dateTime;
                    if (instr != null) {
                        dateTime = instr.Session.GetSessionPeriodRange(resultBar.LeftTime, showExtendedSession).Item1;
                    } else {
                        BaseInterval lastBar = baseHistory[baseHistory.Count - 1];
                        int hour = lastBar.LeftTime.Hour;
                        dateTime = new DateTime(resultBar.LeftTime.Year, resultBar.LeftTime.Month, resultBar.LeftTime.Day, hour, 0, 0);
                        if (hour > 12) {
                            dateTime = dateTime.AddDays(-1.0);
                        }
                    }

                    resultBar.SetStartAt(newPeriod, dateTime);
                }
            }

            return history;
        }

        private static DateTime GetBarReferenceTime(BaseInterval currentBar, int newPeriod) {
            if (newPeriod <= 1440) {
                return currentBar.RightTime;
            }

            return new DateTime((currentBar.LeftTime.Ticks + currentBar.RightTime.Ticks) / 2);
        }

        public static bool IsSessionPeriodEnabled(IInstrument instr, int newPeriod) {
            if (newPeriod < 1 || newPeriod >= 1440) {
                return false;
            }

            if (instr == null) {
                return false;
            }

            bool? useSessionPeriodForIntradayChart = instr.UseSessionPeriodForIntradayChart;
            if (useSessionPeriodForIntradayChart.GetValueOrDefault()) {
                return true;
            }

            return false;
        }

        public static bool ShouldUseSessionRange(IInstrument instr, int newPeriod) {
            if (newPeriod <= 1 || newPeriod >= 1440) {
                return false;
            }

            if (instr == null) {
                return false;
            }

            bool? useSessionPeriodForIntradayChart = instr.UseSessionPeriodForIntradayChart;
            if (useSessionPeriodForIntradayChart.GetValueOrDefault()) {
                return true;
            }

            return false;
        }

        private static BarHistory AggregateBySession(BarHistory baseHistory, IInstrument instr, int newPeriod, int serverOffset, int itemType, bool showExtendedSession) {
            BarHistory history = new BarHistory(new List<BaseInterval>(), 0);
            history.Period = newPeriod;
            int num = 0;
            while (num < baseHistory.Count) {
                BaseInterval bar = baseHistory[num];
                var (dateTime, dateTime2) = GetSessionRange(bar.LeftTime, instr.Session, newPeriod, showExtendedSession);

                if (dateTime == DateTime.MinValue) {
                    num++;
                    continue;
                }

                if (bar.LeftTime >= dateTime && bar.LeftTime < dateTime2) {
                    BaseInterval newBar = new BaseInterval(dateTime, newPeriod, serverOffset);
                    if (newBar.RightTime > dateTime2) {
                        newBar.RightTicks = dateTime2.Ticks;
                    }

                    if (newBar.RightTime < bar.LeftTime) {
                        num++;
                        continue;
                    }

                    while (num < baseHistory.Count && (baseHistory[num] == bar || GetBarReferenceTime(baseHistory[num], newPeriod) <= newBar.RightTime)) {
                        newBar.MergeFrom(baseHistory[num++], itemType);
                    }

                    history.Append(newBar);
                } else {
                    num++;
                }
            }

            return history;
        }

        public static (DateTime, DateTime) GetSessionRange(DateTime timeUtc, Session session, int newPeriod, bool showExtendedSession) {
            var (dateTime, dateTime2) = session.GetSessionPeriodRange(timeUtc, showExtendedSession);

            if (dateTime == DateTime.MinValue || dateTime2 == DateTime.MinValue) {
                return (dateTime, dateTime2);
            }

            return (AlignToSession(timeUtc, dateTime, newPeriod), dateTime2);
        }

        private static DateTime AlignToSession(DateTime timeUtc, DateTime sessionTime, int newPeriod) {
            double num = (timeUtc.Ticks - sessionTime.Ticks) / ((double)newPeriod * TimeSpan.TicksPerSecond * 60.0);
            int num2 = (int)Math.Round((num - Math.Truncate(num)) * newPeriod);
            timeUtc = timeUtc.AddMinutes(-num2);
            return timeUtc;
        }

        public static void RemoveNonTradingBars(List<BaseInterval> history, IInstrument instrument) {
            if (history == null) {
                return;
            }

            if (instrument == null) {
                return;
            }

            List<int> list = new List<int>();
            Session session = instrument.Session;
            for (int i = 0; i < history.Count; i++) {
                BaseInterval bar = history[i];
                DateTime dateTime = new DateTime(bar.LeftTicks, DateTimeKind.Utc);
                SessionPeriod sessionPeriod = session.FindSessionPeriod(dateTime);
                if (sessionPeriod == null || Session.IsNotAllowedPeriodForHistoryBySession(sessionPeriod)) {
                    list.Add(i);
                }
            }

            for (int num = list.Count - 1; num >= 0; num--) {
                history.RemoveAt(list[num]);
            }
        }
    }
}
