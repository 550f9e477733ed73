// Stand-in for the broker's trading server: the portfolio statistics of an account (479, answered by
// 480), worked out from the account's balance as its fills changed it and, for the current day, the open
// positions at the current quote. The terminal asks them on a connection of its own, without a logon,
// naming the account and the statistics kind, and a period or none (then since the account opened).
// Daily series hold one point a day of the period; the account's cash earns no interest here, so the
// cash returns are 0. Kinds the stand-in does not keep (instruments' returns, best and worst months by
// instrument or cash, allocation, total return) are rejected.
using System;
using System.Collections.Generic;
using System.Linq;
using FieldModel;

namespace TradeServer
{
    internal static class PortfolioStatistics
    {
        // The terminal's statistics kinds (PortfolioStatisticsType).
        private const byte Growth = 0, DailyReturn = 1, MonthlyReturn = 2, MonthlyStatistics = 3, DailyCashReturn = 5,
            MonthlyCashReturn = 7, Drawdowns = 8, MaxDrawdown = 9, InvestedAmount = 12;

        // The day kinds of a best / worst month (PercentAbsoluteDayType).
        private const byte Worst = 0, Best = 1;

        /// <summary>
        /// The answer to a statistics request of the account, or null when the stand-in does not keep
        /// the kind asked.
        /// </summary>
        public static FieldSet Answer(FieldSet request, TradingAccount account, int requestId)
        {
            ProtocolFields f = ProtocolFields.Instance;
            byte kind = request.GetByte(f.Type);
            DateTime now = DateTime.UtcNow;
            DateTime from = (request.HasField(f.StartTime) ? request.GetDateTime(f.StartTime) : account.Opened).Date;
            DateTime to = request.HasField(f.EndTime) && request.GetDateTime(f.EndTime) < now ? request.GetDateTime(f.EndTime) : now;
            FieldSet answer = TradingAccount.Message(480, requestId);
            answer.SetInt(f.AccountId, account.AccountId);
            answer.SetByte(f.Type, kind);
            switch (kind)
            {
                case Growth:
                    for (DateTime day = from; day <= to; day = day.AddDays(1))
                        answer.AddGroup(Amount(day, account.ValueAt(EndOf(day, now))));
                    break;
                case InvestedAmount:
                    answer.AddGroup(Amount(account.Opened, account.BeginBalance));
                    break;
                case DailyReturn:
                case MonthlyReturn:
                case DailyCashReturn:
                case MonthlyCashReturn:
                    bool monthly = kind == MonthlyReturn || kind == MonthlyCashReturn;
                    bool cash = kind == DailyCashReturn || kind == MonthlyCashReturn;
                    foreach (Period period in Periods(account, from, to, now, monthly))
                        answer.AddGroup(Percent(period.Start, cash ? 0 : period.Return));
                    break;
                case Drawdowns:
                case MaxDrawdown:
                    // The fall of the value from its highest since the account opened, in percent (0 or less).
                    double peak = account.BeginBalance;
                    for (DateTime day = account.Opened.Date; day < from; day = day.AddDays(1))
                        peak = Math.Max(peak, account.ValueAt(EndOf(day, now)));
                    FieldSet deepest = null;
                    double deepestValue = 0;
                    for (DateTime day = from; day <= to; day = day.AddDays(1))
                    {
                        double value = account.ValueAt(EndOf(day, now));
                        peak = Math.Max(peak, value);
                        double drawdown = Math.Round((value - peak) / peak * 100, 4);
                        FieldSet point = Percent(day, drawdown);
                        if (kind == Drawdowns)
                            answer.AddGroup(point);
                        else if (deepest == null || drawdown < deepestValue)
                        {
                            deepest = point;
                            deepestValue = drawdown;
                        }
                    }
                    if (deepest != null)
                        answer.AddGroup(deepest);
                    break;
                case MonthlyStatistics:
                    // The months' average return (percent and amount), and the best and the worst month.
                    List<Period> months = Periods(account, from, to, now, true);
                    if (months.Count == 0)
                        break;
                    FieldSet report = new FieldSet(83);
                    FieldSet summary = new FieldSet(82);
                    summary.SetDouble(f.FieldPercent, months.ConvertAll(x => x.Return).Average());
                    summary.SetDouble(f.Amount, months.ConvertAll(x => x.Result).Average());
                    report.AddGroup(summary);
                    Period best = months[0], worst = months[0];
                    foreach (Period month in months)
                    {
                        if (month.Return > best.Return)
                            best = month;
                        if (month.Return < worst.Return)
                            worst = month;
                    }
                    report.AddGroup(Month(best, Best));
                    report.AddGroup(Month(worst, Worst));
                    answer.AddGroup(report);
                    break;
                default:
                    return null;
            }
            return answer;
        }

        /// <summary>
        /// The days (or months) of the period with the account's result in each: the change of its value
        /// from the end of the one before, in money and in percent of that value.
        /// </summary>
        private static List<Period> Periods(TradingAccount account, DateTime from, DateTime to, DateTime now, bool monthly)
        {
            List<Period> periods = new List<Period>();
            DateTime start = monthly ? new DateTime(from.Year, from.Month, 1) : from;
            while (start <= to)
            {
                DateTime next = monthly ? start.AddMonths(1) : start.AddDays(1);
                double before = account.ValueAt(start < now ? start : DateTime.MaxValue);
                double after = account.ValueAt(next < now ? next : DateTime.MaxValue);
                periods.Add(new Period { Start = start, Result = Math.Round(after - before, 2), Return = Math.Round((after - before) / before * 100, 4) });
                start = next;
            }
            return periods;
        }

        /// <summary>The end of a day; for the current day, the latest time (its value so far, with the open positions).</summary>
        private static DateTime EndOf(DateTime day, DateTime now)
        {
            DateTime end = day.AddDays(1);
            return end < now ? end : DateTime.MaxValue;
        }

        private static FieldSet Amount(DateTime date, double amount)
        {
            ProtocolFields f = ProtocolFields.Instance;
            FieldSet point = new FieldSet(86);
            point.SetDateTime(f.Date, date);
            point.SetDouble(f.Amount, Math.Round(amount, 2));
            return point;
        }

        private static FieldSet Percent(DateTime date, double percent)
        {
            ProtocolFields f = ProtocolFields.Instance;
            FieldSet point = new FieldSet(87);
            point.SetDateTime(f.Date, date);
            point.SetDouble(f.FieldPercent, percent);
            return point;
        }

        private static FieldSet Month(Period month, byte dayType)
        {
            ProtocolFields f = ProtocolFields.Instance;
            FieldSet point = new FieldSet(85);
            point.SetDateTime(f.Date, month.Start);
            point.SetDouble(f.FieldPercent, month.Return);
            point.SetDouble(f.Amount, month.Result);
            point.SetByte(f.Type, dayType);
            return point;
        }

        private class Period
        {
            public DateTime Start;
            public double Result;
            public double Return;
        }
    }
}
