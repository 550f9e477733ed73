namespace com.TalnoNor.Trading.util
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The statistics of a strategy run or of an account's history: the rows (StatisticItem) as they
    /// come, and the figures over them: profit, counts and extremes of the winning and losing trades,
    /// their runs, and the drawdowns of the balance from the initial balance on. A trade is a
    /// closing row; every row but a balance operation (Total) adds its result and commission to the net profit.
    /// </summary>
    [Serializable]
    public partial class StatisticReport : IDisposable
    {
        private List<StatisticItem> reportHistory = new List<StatisticItem>();

        private List<StatisticItem> tradesReportHistory = new List<StatisticItem>();

        [NonSerialized]
        private object strategy;

        /// <summary>
        /// The figures changed (a row was added or they were computed anew).
        /// </summary>
        [field: NonSerialized]
        public event EventHandler Recalculated;

        private int winRun;
        private int lossRun;
        private double winRunMoney;
        private double lossRunMoney;
        private double equity;
        private double peak;
        private double drawdownSum;
        private int drawdownCount;
        private double currentDrawdown;

        public StatisticReport()
        {
            Clear();
        }

        /// <param name="strategy">The owner of the statistics (the strategy, the account's items).</param>
        public StatisticReport(object strategy) : this()
        {
            this.strategy = strategy;
        }

        public object Strategy
        {
            get { return strategy; }
            set { strategy = value; }
        }

        private double initialBalance;

        /// <summary>
        /// The balance the run starts with; the drawdowns are measured from it.
        /// </summary>
        public double InitialBalance
        {
            get { return initialBalance; }
            set
            {
                initialBalance = value;
                Recalculate();
            }
        }

        /// <summary>Every row, in the order they came (StatisticItem).</summary>
        public IList ReportHistory
        {
            get { return reportHistory; }
        }

        /// <summary>The rows of the trades history (StatisticItem).</summary>
        public IList TradesReportHistory
        {
            get { return tradesReportHistory; }
        }

        public StatisticValue NetProfit { get; private set; }
        public StatisticValue GrossProfit { get; private set; }
        public StatisticValue GrossLoss { get; private set; }
        public StatisticValue Commission { get; private set; }
        public StatisticCount NumberOfTrades { get; private set; }
        public StatisticCount WinsCount { get; private set; }
        public StatisticCount LossesCount { get; private set; }
        public StatisticValue WinsPnl { get; private set; }
        public StatisticValue LossesPnl { get; private set; }
        public StatisticValue LargestWin { get; private set; }
        public StatisticValue LargestLoss { get; private set; }
        public StatisticCount ConsecWinsCount { get; private set; }
        public StatisticCount ConsecLossesCount { get; private set; }
        public StatisticValue ConsecWinMoney { get; private set; }
        public StatisticValue ConsecLossesMoney { get; private set; }

        /// <summary>Net profit per trade.</summary>
        public StatisticValue AverageProfit { get { return Ratio(NetProfit, NumberOfTrades); } }

        public StatisticValue AverageWinProfit { get { return Ratio(WinsPnl, WinsCount); } }

        public StatisticValue AverageLossProfit { get { return Ratio(LossesPnl, LossesCount); } }

        /// <summary>Gross profit over gross loss (the loss taken positive).</summary>
        public StatisticValue ProfitFactor
        {
            get
            {
                StatisticValue result = new StatisticValue();
                for (int i = 0; i < 3; i++)
                {
                    double loss = Math.Abs(GrossLoss[(StatisticRowType)i]);
                    result[(StatisticRowType)i] = loss > 0 ? GrossProfit[(StatisticRowType)i] / loss : 0;
                }
                return result;
            }
        }

        /// <summary>The average win over the average loss (taken positive).</summary>
        public StatisticValue WinLossRatio
        {
            get
            {
                StatisticValue wins = AverageWinProfit;
                StatisticValue losses = AverageLossProfit;
                StatisticValue result = new StatisticValue();
                for (int i = 0; i < 3; i++)
                {
                    double loss = Math.Abs(losses[(StatisticRowType)i]);
                    result[(StatisticRowType)i] = loss > 0 ? wins[(StatisticRowType)i] / loss : 0;
                }
                return result;
            }
        }

        /// <summary>Winning trades in percent of the trades.</summary>
        public StatisticValue WinsPercent { get { return Percent(WinsCount, NumberOfTrades); } }

        public StatisticValue LossesPercent { get { return Percent(LossesCount, NumberOfTrades); } }

        public double FinalCapital
        {
            get { return InitialBalance + NetProfit.Total; }
        }

        /// <summary>The largest fall of the balance from a peak.</summary>
        public double MaximalDrawdown { get; private set; }

        /// <summary>How far the last balance lies below the initial balance (0 when it is not below).</summary>
        public double AbsoluteDrawdown { get; private set; }

        /// <summary>The mean depth of the falls of the balance from its peaks; a fall still open at the last row counts too.</summary>
        public double AverageDrawdown
        {
            get
            {
                int count = drawdownCount + (currentDrawdown > 0 ? 1 : 0);
                return count > 0 ? (drawdownSum + currentDrawdown) / count : 0;
            }
        }

        /// <summary>The net profit over the maximal drawdown.</summary>
        public double RecoveryFactor
        {
            get { return MaximalDrawdown > 0 ? NetProfit.Total / MaximalDrawdown : 0; }
        }

        /// <summary>
        /// The mean time a position was held: from each opening row to the next closing row of the
        /// same symbol (CalculateAvgTimeInMarket).
        /// </summary>
        public TimeSpan AverageTimeInMarket { get; private set; }

        /// <summary>
        /// Adds a row and its figures.
        /// </summary>
        public void AddToStatisticReport(int side, double profit, double commission, double balance, bool isClosed, DateTime time, AccountPerformanceRowsType type, double volume, string operationType, string tradableId = "", int routeId = -1)
        {
            StatisticItem item = new StatisticItem(side, profit, commission, balance, isClosed, 0, time, type, volume, operationType, tradableId, routeId);
            lock (reportHistory)
            {
                reportHistory.Add(item);
                Apply(item);
            }
            Recalculated?.Invoke(this, EventArgs.Empty);
        }

        public void AddToTradesHistoryReport(StatisticItem item)
        {
            if (item == null)
                return;
            lock (tradesReportHistory)
                tradesReportHistory.Add(item);
        }

        /// <summary>
        /// Replaces the rows with saved ones (elements that are not rows are skipped) and computes
        /// the figures anew.
        /// </summary>
        public void SetReportHistory(IList items)
        {
            lock (reportHistory)
            {
                reportHistory.Clear();
                if (items != null)
                    foreach (object item in items)
                        if (item is StatisticItem statisticItem)
                            reportHistory.Add(statisticItem);
            }
            Recalculate();
        }

        public void CalculateAvgTimeInMarket()
        {
            Dictionary<string, DateTime> opened = new Dictionary<string, DateTime>();
            long totalTicks = 0;
            int count = 0;
            lock (reportHistory)
            {
                foreach (StatisticItem item in reportHistory)
                {
                    string key = item.tradableId ?? string.Empty;
                    if (item.type == AccountPerformanceRowsType.Open && !opened.ContainsKey(key))
                    {
                        opened[key] = item.createdTime;
                    }
                    else if (item.isClosed && item.type == AccountPerformanceRowsType.Closed && opened.TryGetValue(key, out DateTime start))
                    {
                        totalTicks += (item.createdTime - start).Ticks;
                        count++;
                        opened.Remove(key);
                    }
                }
            }
            AverageTimeInMarket = count > 0 ? new TimeSpan(totalTicks / count) : TimeSpan.Zero;
        }

        /// <summary>
        /// Computes every figure from the rows.
        /// </summary>
        public void Recalculate()
        {
            lock (reportHistory)
            {
                ResetFigures();
                foreach (StatisticItem item in reportHistory)
                    Apply(item);
            }
            Recalculated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Drops the rows and the figures (the initial balance stays).
        /// </summary>
        public void Clear()
        {
            lock (reportHistory)
            {
                reportHistory.Clear();
                ResetFigures();
            }
            lock (tradesReportHistory)
                tradesReportHistory.Clear();
            AverageTimeInMarket = TimeSpan.Zero;
        }

        public StatisticReport Clone()
        {
            StatisticReport copy = new StatisticReport(strategy);
            copy.initialBalance = initialBalance;
            lock (reportHistory)
                copy.reportHistory.AddRange(reportHistory);
            lock (tradesReportHistory)
                copy.tradesReportHistory.AddRange(tradesReportHistory);
            copy.Recalculate();
            copy.AverageTimeInMarket = AverageTimeInMarket;
            return copy;
        }

        public void Dispose()
        {
            Clear();
            strategy = null;
        }

        /// <summary>
        /// One balance of an account with several assets: the sum of the assets' balances.
        /// </summary>
        public static double GetNormalizedBalance<TKey>(Dictionary<TKey, double> balances)
        {
            return balances == null ? 0 : balances.Values.Sum();
        }

        private void ResetFigures()
        {
            NetProfit = new StatisticValue();
            GrossProfit = new StatisticValue();
            GrossLoss = new StatisticValue();
            Commission = new StatisticValue();
            NumberOfTrades = new StatisticCount();
            WinsCount = new StatisticCount();
            LossesCount = new StatisticCount();
            WinsPnl = new StatisticValue();
            LossesPnl = new StatisticValue();
            LargestWin = new StatisticValue();
            LargestLoss = new StatisticValue();
            ConsecWinsCount = new StatisticCount();
            ConsecLossesCount = new StatisticCount();
            ConsecWinMoney = new StatisticValue();
            ConsecLossesMoney = new StatisticValue();
            winRun = lossRun = 0;
            winRunMoney = lossRunMoney = 0;
            equity = peak = initialBalance;
            lowestBalance = initialBalance;
            RelativeDrawdown = 0;
            drawdownSum = 0;
            drawdownCount = 0;
            currentDrawdown = 0;
            MaximalDrawdown = 0;
            AbsoluteDrawdown = 0;
        }

        /// <summary>
        /// The side of the position a row counts for (10000 long): a closing row carries the side of
        /// the trade that closed the position (a sell closes a long), any other row its own side.
        /// </summary>
        private static int PositionSide(StatisticItem item)
        {
            if (item.isClosed && item.type == AccountPerformanceRowsType.Closed)
                return item.side == 10001 ? 10000 : 10001;
            return item.side;
        }

        private void Apply(StatisticItem item)
        {
            double net = item.profit + item.commission;
            int side = PositionSide(item);
            // A balance operation (a deposit or withdrawal, a row of type Total) only moves the balance.
            if (item.type != AccountPerformanceRowsType.Total)
            {
                NetProfit.Add(side, net);
                Commission.Add(side, item.commission);
            }

            if (item.isClosed && item.type == AccountPerformanceRowsType.Closed)
            {
                NumberOfTrades.Increment(side);
                if (net >= 0)
                {
                    GrossProfit.Add(side, net);
                    WinsCount.Increment(side);
                    WinsPnl.Add(side, net);
                    Max(LargestWin, side, net, true);
                    winRun++;
                    winRunMoney += net;
                    lossRun = 0;
                    lossRunMoney = 0;
                    MaxCount(ConsecWinsCount, side, winRun);
                    Max(ConsecWinMoney, side, winRunMoney, true);
                }
                else
                {
                    GrossLoss.Add(side, net);
                    LossesCount.Increment(side);
                    LossesPnl.Add(side, net);
                    Max(LargestLoss, side, net, false);
                    lossRun++;
                    lossRunMoney += net;
                    winRun = 0;
                    winRunMoney = 0;
                    MaxCount(ConsecLossesCount, side, lossRun);
                    Max(ConsecLossesMoney, side, lossRunMoney, false);
                }
            }

            // The balance curve: a new peak closes the fall before it.
            equity += net;
            if (equity >= peak)
            {
                if (currentDrawdown > 0)
                {
                    drawdownSum += currentDrawdown;
                    drawdownCount++;
                }
                currentDrawdown = 0;
                peak = equity;
            }
            else
            {
                currentDrawdown = Math.Max(currentDrawdown, peak - equity);
                MaximalDrawdown = Math.Max(MaximalDrawdown, currentDrawdown);
                if (peak > 0)
                    RelativeDrawdown = Math.Max(RelativeDrawdown, (peak - equity) / peak * 100.0);
            }
            AbsoluteDrawdown = Math.Max(0, initialBalance - equity);
            lowestBalance = Math.Min(lowestBalance, equity);
        }

        /// <summary>
        /// Keeps the larger value (the more negative one when larger is false) in the total and
        /// in the side.
        /// </summary>
        private static void Max(StatisticValue value, int side, double candidate, bool larger)
        {
            StatisticRowType row = side == 10000 ? StatisticRowType.Buy : StatisticRowType.Sell;
            if (larger ? candidate > value.Total : candidate < value.Total)
                value.Total = candidate;
            if (larger ? candidate > value[row] : candidate < value[row])
                value[row] = candidate;
        }

        private static void MaxCount(StatisticCount value, int side, int candidate)
        {
            StatisticRowType row = side == 10000 ? StatisticRowType.Buy : StatisticRowType.Sell;
            if (candidate > value.Total)
                value.Total = candidate;
            if (candidate > value[row])
                value[row] = candidate;
        }

        private static StatisticValue ToValue(StatisticCount count)
        {
            return new StatisticValue { Total = count.Total, Buy = count.Buy, Sell = count.Sell };
        }

        private static StatisticValue Ratio(StatisticValue numerator, StatisticCount denominator)
        {
            return Ratio(numerator, ToValue(denominator));
        }

        private static StatisticValue Percent(StatisticCount part, StatisticCount whole)
        {
            return Percent(ToValue(part), ToValue(whole));
        }

        private static StatisticValue Ratio(StatisticValue numerator, StatisticValue denominator)
        {
            StatisticValue result = new StatisticValue();
            for (int i = 0; i < 3; i++)
            {
                double d = denominator[(StatisticRowType)i];
                result[(StatisticRowType)i] = d != 0 ? numerator[(StatisticRowType)i] / d : 0;
            }
            return result;
        }

        private static StatisticValue Percent(StatisticValue part, StatisticValue whole)
        {
            StatisticValue result = Ratio(part, whole);
            result.Total *= 100;
            result.Buy *= 100;
            result.Sell *= 100;
            return result;
        }
    }
}
