using com.TalnoNor.Trading.cache;
using TradeHistory;
using Charting3;
using OrderTypes;
using System.Collections.Generic;

namespace ChartHistory {
    public static class HistoryProcessor {
        public static List<BaseInterval> ProcessHistory(List<BaseInterval> history, int step, int originalPeriod, HistoryRequest historyParams) {
            TimeFrameInfo timeFrame = historyParams.Options;
            IInstrument instrument = historyParams.Instrument;
            if (timeFrame.Period == 1 && HistoryAggregator.IsSessionPeriodEnabled(instrument, originalPeriod)) {
                HistoryAggregator.RemoveNonTradingBars(history, instrument);
            }

            if (step == 1) {
                return history;
            }

            history = Normalize(history);
            return ResampleHistory(history, instrument, originalPeriod, timeFrame.HistoryType, timeFrame.OnlyMainSession == false);
        }

        /// <summary>
        /// The bars in time order, one per start time (a later bar with the same start replaces
        /// the earlier one).
        /// </summary>
        private static List<BaseInterval> Normalize(List<BaseInterval> history) {
            if (history == null) {
                return new List<BaseInterval>();
            }

            var byTime = new SortedDictionary<long, BaseInterval>();
            foreach (BaseInterval bar in history) {
                if (bar != null) {
                    byTime[bar.LeftTicks] = bar;
                }
            }

            return new List<BaseInterval>(byTime.Values);
        }

        public static List<BaseInterval> ResampleHistory(List<BaseInterval> baseHistory, IInstrument instr, int newPeriod, int historyType, bool showExtendedSession = true) {
            if (baseHistory == null || baseHistory.Count == 0) {
                return new List<BaseInterval>();
            }

            if (newPeriod <= 0) {
                return HistoryCopier.Resample(baseHistory, newPeriod, historyType);
            }

            if (newPeriod % 10093 == 0) {
                return StepBarAggregator.AggregateSteps(baseHistory, newPeriod / 10093, historyType);
            }

            return HistoryAggregator.BuildHistory(baseHistory, instr, newPeriod, historyType, showExtendedSession);
        }
    }
    internal static class StepBarAggregator {
        public static List<BaseInterval> AggregateSteps(List<BaseInterval> data, int step, int HistoryType) {
            List<BaseInterval> list = new List<BaseInterval>();
            BaseInterval current = null;
            for (int i = 0; i < data.Count; i++) {
                BaseInterval bar = data[i];

                var currentDateTime = bar.LeftTime;
                if (current == null || currentDateTime >= current.RightTime) {
                    currentDateTime = AlignToStep(new System.DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day,
                        currentDateTime.Hour, currentDateTime.Minute, currentDateTime.Second), step);
                    BaseInterval newBar = new BaseInterval(currentDateTime, 10093 * step, 0, false);
                    newBar.SetBordersFromTimes(currentDateTime, currentDateTime.AddSeconds(step));
                    newBar.MergeFrom(bar, HistoryType);
                    list.Add(newBar);
                    current = newBar;
                } else {
                    current.MergeFrom(bar, HistoryType);
                }
            }

            return list;
        }

        private static System.DateTime AlignToStep(System.DateTime time, int newPeriod) {
            double num = time.TimeOfDay.Ticks / ((double)newPeriod * System.TimeSpan.TicksPerSecond);
            int num2 = (int)System.Math.Round((num - System.Math.Truncate(num)) * newPeriod);
            time = time.AddSeconds(-num2);
            return time;
        }
    }
}
