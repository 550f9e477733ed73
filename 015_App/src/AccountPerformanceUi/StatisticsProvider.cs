using System;
using com.TalnoNor.Trading.controls.element.AccountPerfomanceControl;
using com.TalnoNor.Trading.util;

namespace AccountPerformanceUi
{
    /// <summary>
    /// The figures of the performance table's rows, read from the report of the shown performance
    /// items: each row type takes its statistic for all trades, the long and the short trades (a
    /// count of wins or losses with its share of the trades, a consecutive series with its amount,
    /// a drawdown with its share of the initial balance).
    /// </summary>
    public class StatisticsProvider
    {
        private StatisticReport report;

        /// <summary>The shown items changed: their report is the one read from now on.</summary>
        public void ExecuteChangeCache(Indicators.IScriptRuntime cache, object accountData)
        {
            report = cache != null ? cache.Report : null;
        }

        /// <summary>The group a row type is shown under (the type names start with their group).</summary>
        public static AccountPerfomanceGroupType GetAccountPerfomanceGroupType(AccountPerfomanceDataType type)
        {
            switch (type)
            {
                case AccountPerfomanceDataType.NetPL:
                case AccountPerfomanceDataType.ProfitFactor:
                case AccountPerfomanceDataType.Fee:
                case AccountPerfomanceDataType.ExpectedPayoff:
                case AccountPerfomanceDataType.RecoveryFactor:
                case AccountPerfomanceDataType.SharpeRatio:
                case AccountPerfomanceDataType.WinLossRatio:
                    return AccountPerfomanceGroupType.CumulativePL;
                case AccountPerfomanceDataType.DrawdownsMaximal:
                case AccountPerfomanceDataType.DrawdownsAbsolute:
                case AccountPerfomanceDataType.DrawdownsAverage:
                    return AccountPerfomanceGroupType.DrawDowns;
                default:
                    return AccountPerfomanceGroupType.TradesPopulation;
            }
        }

        /// <summary>The figures of a row type; null while no report is shown.</summary>
        public PerformanceValues GetCalculateByNetPLType(AccountPerfomanceDataType type)
        {
            StatisticReport r = report;
            if (r == null)
                return null;
            switch (type)
            {
                case AccountPerfomanceDataType.NetPL:
                    return Amounts(r.NetProfit);
                case AccountPerfomanceDataType.ProfitFactor:
                    return Amounts(r.ProfitFactor);
                case AccountPerfomanceDataType.Fee:
                    return Amounts(r.Commission);
                case AccountPerfomanceDataType.ExpectedPayoff:
                    return Amounts(r.AverageProfit);
                case AccountPerfomanceDataType.RecoveryFactor:
                    return new PerformanceValues { MainValue = r.RecoveryFactor };
                case AccountPerfomanceDataType.SharpeRatio:
                    return Amounts(r.SharpeRatio);
                case AccountPerfomanceDataType.WinLossRatio:
                    return Amounts(r.WinLossRatio);
                case AccountPerfomanceDataType.TradesLoss:
                    return CountWithShare(r.LossesCount, r.LossesPercent);
                case AccountPerfomanceDataType.TradesWin:
                    return CountWithShare(r.WinsCount, r.WinsPercent);
                case AccountPerfomanceDataType.TradesAverageLoss:
                    return Amounts(r.AverageLossProfit);
                case AccountPerfomanceDataType.TradesAverageWin:
                    return Amounts(r.AverageWinProfit);
                case AccountPerfomanceDataType.TradesMaxConsecutiveLoss:
                    return CountWithAmount(r.ConsecLossesCount, r.ConsecLossesMoney);
                case AccountPerfomanceDataType.TradesMaxConsecutiveWin:
                    return CountWithAmount(r.ConsecWinsCount, r.ConsecWinMoney);
                case AccountPerfomanceDataType.TradesLargestLoss:
                    return Amounts(r.LargestLoss);
                case AccountPerfomanceDataType.TradesLargestWin:
                    return Amounts(r.LargestWin);
                case AccountPerfomanceDataType.DrawdownsMaximal:
                    return Drawdown(r.MaximalDrawdown, r.InitialBalance);
                case AccountPerfomanceDataType.DrawdownsAbsolute:
                    return Drawdown(r.AbsoluteDrawdown, r.InitialBalance);
                case AccountPerfomanceDataType.DrawdownsAverage:
                    return Drawdown(r.AverageDrawdown, r.InitialBalance);
                default:
                    return null;
            }
        }

        private static PerformanceValues Amounts(StatisticValue value)
        {
            if (value == null)
                return null;
            return new PerformanceValues
            {
                MainValue = value[StatisticRowType.Total],
                LongValue = value[StatisticRowType.Buy],
                ShortValue = value[StatisticRowType.Sell]
            };
        }

        private static PerformanceValues CountWithShare(StatisticCount count, StatisticValue share)
        {
            if (count == null)
                return null;
            return new PerformanceValues
            {
                MainValue = count[StatisticRowType.Total],
                LongValue = count[StatisticRowType.Buy],
                ShortValue = count[StatisticRowType.Sell],
                SecondValue = share?[StatisticRowType.Total],
                LongSecondValue = share?[StatisticRowType.Buy],
                ShortSecondValue = share?[StatisticRowType.Sell],
                Format = "{0:0}",
                SecondType = CurrencyType.Percent
            };
        }

        private static PerformanceValues CountWithAmount(StatisticCount count, StatisticValue amount)
        {
            if (count == null)
                return null;
            return new PerformanceValues
            {
                MainValue = count[StatisticRowType.Total],
                LongValue = count[StatisticRowType.Buy],
                ShortValue = count[StatisticRowType.Sell],
                SecondValue = amount?[StatisticRowType.Total],
                LongSecondValue = amount?[StatisticRowType.Buy],
                ShortSecondValue = amount?[StatisticRowType.Sell],
                Format = "{0:0}"
            };
        }

        /// <summary>A drawdown, with its share of the initial balance when there is one.</summary>
        private static PerformanceValues Drawdown(double value, double initialBalance)
        {
            return new PerformanceValues
            {
                MainValue = value,
                SecondValue = initialBalance > 0 ? value / initialBalance * 100d : (double?)null,
                SecondType = CurrencyType.Percent
            };
        }
    }
}
