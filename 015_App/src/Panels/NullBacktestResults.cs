/*
 * Null-object backtest results: the chart and instrument members return fixed null, false, -1 or 0
 * values and ignore assignments, while capital and return statistics are real and computed from a
 * time-sorted list of equity rows. The constructor sets an unbounded period window and empty
 * collections. CalculateStatistics walks the rows once to fill initial and final capital, deposit
 * and withdrawal totals, and compounded returns for the whole history, the period, the current
 * month, week and day. SetCapital can overwrite the capital figures, and ResetStatistics zeroes
 * them along with the report and lists.
 */
using Backtesting;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using CoreTypes;
using Localization;
using Orders2;
using System;
using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace Panels
{
	public partial class NullBacktestResults : ISpecDataStruct
    {
        /// <summary>
        /// Setters here discard their value, so reading back after a set still yields the fixed
        /// value.
        /// </summary>
        public InstrumentDescription InstrumentDescription
        {
            get => null;

            set { }
        }

        public bool VisualizeBacktesting
        {
            get => false;
        }

        public int Period
        {
            get => -1;

            set { }
        }

        public Account AccountValueProperty
        {
            get => null;
        }

        public event ModelListUpdateEventHandler PrintEvent;
        public List<PrintData> PrintMessages
        {
            get => null;
        }

        public ChartUpdate Parent
        {
            get => null;

            set { }
        }

        public int QuotesProcessed
        {
            get => 0;

            set { }
        }

        public int QuotesIncomed
        {
            get => 0;
        }

        public int BarsProcessed
        {
            get => 0;

            set { }
        }

        public object OptimizationResult
        {
            get => null;

            set { }
        }

        public event TalnoNorEventHandler TradeMessageEvent;
        public List<TradeMessage> TradeMessages
        {
            // Returns the live list built in the constructor, so ResetStatistics empties the same
            // list any caller holds.
            get => tradeMessages;
        }

        public event ClosedPositionEventHandler ClosedPositionEvent;
        public List<ClosedPosition> ClosedPositions
        {
            get => null;
        }

        public event OrderBookMessageEventHandler OrderBookMessageEvent;
        public List<com.TalnoNor.Trading.cache.OrderHistory> OrderBookMessages
        {
            get => null;
        }

        public StatisticReport Report
        {
            get => report;

            set => report = value;
        }

        public RuntimeModeEnum RuntimeMode
        {
            get { return runtimeMode; }

            set { runtimeMode = value; }
        }

        /// <summary>
        /// With startDate at MinValue and endDate at MaxValue, every row except one stamped exactly
        /// on a boundary falls inside the period; CalculateStatistics then takes initialCapital
        /// from the first row and finalCapital from the last.
        /// </summary>
        public NullBacktestResults()
        {
            startDate = DateTime.MinValue;
            endDate = DateTime.MaxValue;
            report = new StatisticReport(new MQLConvert());
            tradeMessages = new List<TradeMessage>();
            closedPositions = new List<BarsData>();
            totalReturn = 0.0;
        }

        /// <summary>
        /// Nulling report after disposing makes a second call a no-op; ResetStatistics dereferences
        /// report, so it belongs only before this call.
        /// </summary>
        public void DisposeReport()
        {
            if (report != null)
            {
                report.Dispose();
                report = null;
            }
        }

        public void ResetStatistics()
        {
            report.Clear();
            tradeMessages.Clear();
            closedPositions.Clear();
            totalReturn = 0.0;
            initialCapital = 0.0;
            finalCapital = 0.0;
        }

        /// <summary>
        /// Does nothing when the row list is null; an empty list leaves every return at zero after
        /// the final decrements, while initial and final capital keep their previous values.
        /// </summary>
        public void CalculateStatistics()
        {
            if (closedPositions == null)
                return;
            DateTime date = DateTime.Now;
            // Day, week and month boundaries are converted to exchange time so they compare with
            // row times on the same clock.
            DateTime dateTime = AppContext2.AppContext.CurrentUser().GetInstrumentSettings().GetExchangeTime(new DateTime(date.Year, date.Month, date.Day, 0, 0, 0), AppContext2.AppContext.CurrentUser().FunctionAccess.DCache, false);
            //Weekday enumeration starts with Sunday for muricans, thus we need to correct this nonsense.
            int num = (int)date.DayOfWeek == 0 ? 6 : (int)date.DayOfWeek - 1;
            // num counts days back to Monday, e.g. Wednesday (3) gives 2 and Sunday (0) gives 6,
            // so the week boundary is that Monday at midnight.
            DateTime dateTime2 = AppContext2.AppContext.CurrentUser().GetInstrumentSettings().GetExchangeTime(date.AddDays(-num).Date, AppContext2.AppContext.CurrentUser().FunctionAccess.DCache, false);
            DateTime dateTime3 = AppContext2.AppContext.CurrentUser().GetInstrumentSettings().GetExchangeTime(new DateTime(date.Year, date.Month, 1, 0, 0, 0), AppContext2.AppContext.CurrentUser().FunctionAccess.DCache, false);
            // Returns compare each row with the one before it, so rows must be in time order
            // first.
            closedPositions.Sort(new BarsDataTimeComparer());
            double num2 = 0.0;
            double num3 = 0.0;
            // Returns are accumulated as products of growth factors, so they start at 1 and are
            // turned into rates after the loop.
            totalReturn = 1.0;
            todayReturn = 1.0;
            monthReturn = 1.0;
            periodReturn = 1.0;
            weekReturn = 1.0;
            for (int i = 0; i < closedPositions.Count; i++)
            {
                BarsData barsData = closedPositions[i];
                // Keeps overwriting with later rows while they precede startDate, so
                // initialCapital ends as the last equity before the period, or the first row's
                // equity if none precede it.
                if (i == 0 || barsData.Time < startDate)
                {
                    initialCapital = barsData.Equity;
                }
               
                if (i == 0 || barsData.Time < endDate)
                {
                    finalCapital = barsData.Equity;
                }
               
                // Rows with no trade info, "0" or "N/A" are treated as cash movements: they add to
                // the totals only strictly inside the period and never to returns.
                if (string.IsNullOrEmpty(barsData.TradeInfo) || barsData.TradeInfo == "0" || barsData.TradeInfo == "N/A")
                {
                    if (barsData.Time > startDate && barsData.Time < endDate)
                    {
                        num2 += barsData.Withdrawal;
                        num3 += barsData.Deposit;
                    }
                }
                else if (i > 0 && barsData.Equity != closedPositions[i - 1].Equity && closedPositions[i - 1].Equity != 0.0)
                {
                    // Trade rows with unchanged equity or a zero previous equity are skipped,
                    // which also avoids dividing by zero. Example: equity 100 then 110 then 99
                    // gives factors 1.1 and 0.9, product 0.99, a total return of -0.01 after the
                    // decrement. The baseline is the previous row even if that row was a deposit,
                    // so the deposit itself is not counted as return.
                    totalReturn *= 1.0 + (barsData.Equity - closedPositions[i - 1].Equity) / closedPositions[i - 1].Equity;
                    if (barsData.Time > startDate && barsData.Time < endDate)
                        periodReturn *= 1.0 + (barsData.Equity - closedPositions[i - 1].Equity) / closedPositions[i - 1].Equity;
                    if (barsData.Time > dateTime3)
                        monthReturn *= 1.0 + (barsData.Equity - closedPositions[i - 1].Equity) / closedPositions[i - 1].Equity;
                    if (barsData.Time > dateTime2)
                        weekReturn *= 1.0 + (barsData.Equity - closedPositions[i - 1].Equity) / closedPositions[i - 1].Equity;
                    if (barsData.Time > dateTime)
                        todayReturn *= 1.0 + (barsData.Equity - closedPositions[i - 1].Equity) / closedPositions[i - 1].Equity;
                }
            }

            // Turns each accumulated growth factor into a rate, e.g. 1.05 becomes 0.05.
            totalReturn--;
            todayReturn--;
            monthReturn--;
            periodReturn--;
            weekReturn--;
            depositTotal = num3;
            withdrawalTotal = num2;
        }

        /// <summary>
        /// A later CalculateStatistics on a non-null list replaces the deposit and withdrawal
        /// totals, and also initial and final capital when at least one row exists.
        /// </summary>
        public void SetCapital(double initialCapital, double withdrawal, double deposit, double finalCapital)
        {
            this.initialCapital = initialCapital;
            withdrawalTotal = withdrawal;
            depositTotal = deposit;
            this.finalCapital = finalCapital;
        }

        /// <summary>
        /// Sorts the stored list in place and returns that same list, not a copy; yields null if
        /// the sort throws.
        /// </summary>
        public List<BarsData> ClosedPositionsSorted
        {
            get
            {
                try
                {
                    closedPositions.Sort(new BarsDataTimeComparer());
                    return closedPositions;
                }
                catch
                {
                    return null;
                }
            }
        }

        public double Withdrawal
        {
            get => withdrawalTotal;
        }

        public double Deposit
        {
            get => depositTotal;
        }

        public double PeriodReturnValue
        {
            get => periodReturn;
        }

        public double TotalReturnValue
        {
            get => totalReturn;
        }

        public double TodayReturnValue
        {
            get => todayReturn;
        }

        public double WeekReturnValue
        {
            get => weekReturn;
        }

        public double MonthReturnValue
        {
            get => monthReturn;
        }

        public double InitialCapital
        {
            get => initialCapital;
        }

        public double FinalCapital
        {
            get => finalCapital;
        }
    }
}
