using System;
using System.Collections.Generic;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The figures of the back-test result row: payoff and Sharpe ratios, the annualized gain, the
    /// trades per day, the lowest balance and the drawdowns.
    /// </summary>
    public partial class StatisticReport
    {
        private double lowestBalance;

        /// <summary>
        /// The net profit per trade in percent of the initial balance (all, buy and sell trades); NaN while no
        /// initial balance is set.
        /// </summary>
        public StatisticValue AverageProfitPercent
        {
            get
            {
                StatisticValue average = AverageProfit;
                StatisticValue result = new StatisticValue();
                for (int i = 0; i < 3; i++)
                {
                    result[(StatisticRowType)i] = InitialBalance > 0 ? average[(StatisticRowType)i] / InitialBalance * 100.0 : double.NaN;
                }
                return result;
            }
        }

        /// <summary>The lowest the balance fell to.</summary>
        public double minBalance => lowestBalance;

        /// <summary>The largest fall of the balance from a peak, in percent of that peak.</summary>
        public double RelativeDrawdown { get; private set; }

        /// <summary>
        /// The mean net profit of the closed trades over their standard deviation; 0 with fewer
        /// than two trades or no spread.
        /// </summary>
        public StatisticValue SharpeRatio
        {
            get
            {
                StatisticValue result = new StatisticValue();
                List<double>[] rows = { new List<double>(), new List<double>(), new List<double>() };
                lock (reportHistory)
                {
                    foreach (StatisticItem item in reportHistory)
                    {
                        if (!item.isClosed || item.type != AccountPerformanceRowsType.Closed)
                            continue;
                        double net = item.profit + item.commission;
                        rows[(int)StatisticRowType.Total].Add(net);
                        rows[(int)(PositionSide(item) == 10000 ? StatisticRowType.Buy : StatisticRowType.Sell)].Add(net);
                    }
                }
                for (int i = 0; i < 3; i++)
                {
                    List<double> values = rows[i];
                    if (values.Count < 2)
                        continue;
                    double mean = 0;
                    foreach (double v in values)
                        mean += v;
                    mean /= values.Count;
                    double variance = 0;
                    foreach (double v in values)
                        variance += (v - mean) * (v - mean);
                    double deviation = Math.Sqrt(variance / (values.Count - 1));
                    result[(StatisticRowType)i] = deviation > 0 ? mean / deviation : 0;
                }
                return result;
            }
        }

        /// <summary>
        /// The net profit in percent of the initial balance, scaled to a year of the period the
        /// rows span (at least one day).
        /// </summary>
        public StatisticValue AnnualizedGain
        {
            get
            {
                StatisticValue result = new StatisticValue();
                double days = PeriodDays();
                if (initialBalance == 0)
                    return result;
                for (int i = 0; i < 3; i++)
                    result[(StatisticRowType)i] = NetProfit[(StatisticRowType)i] / initialBalance * 100.0 * 365.0 / days;
                return result;
            }
        }

        /// <summary>The closed trades per day of the period the rows span (at least one day).</summary>
        public StatisticValue AverageTradePerDay
        {
            get
            {
                StatisticValue result = new StatisticValue();
                double days = PeriodDays();
                for (int i = 0; i < 3; i++)
                    result[(StatisticRowType)i] = NumberOfTrades[(StatisticRowType)i] / days;
                return result;
            }
        }

        private double PeriodDays()
        {
            DateTime first = DateTime.MaxValue;
            DateTime last = DateTime.MinValue;
            lock (reportHistory)
            {
                foreach (StatisticItem item in reportHistory)
                {
                    if (item.createdTime < first)
                        first = item.createdTime;
                    if (item.createdTime > last)
                        last = item.createdTime;
                }
            }
            return last > first ? Math.Max(1.0, (last - first).TotalDays) : 1.0;
        }
    }
}
