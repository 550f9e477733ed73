/*
 * Holds the results of a backtest run: a statistics report, a list of trade messages and a list of
 * balance records, plus return and capital figures derived from them. CalculateReturns sorts the
 * balance records and compounds each equity change between trade records into total, period,
 * today, week and month returns. It also takes start and end equity and sums deposits and
 * withdrawals inside the window bounded by wvr and wvs. SetCapitalValues can overwrite the capital
 * figures directly. Reset clears the collections and part of the derived values, and many
 * interface members return fixed defaults.
 */
using System;
using ExecutionMode = ProjectModel.WatchKind;
using System.Collections.Generic;
using __n0908984526987eec96e00687;
using Instruments2;
using __n9cbba522fc65a24d3e329c43;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace App.Panels
{
	using __n529ca1b5eb7b42e042749add = Indicators.OrderBookEventHandler;
	using ClosedPositionEventHandler = Indicators.ClosedPositionEventHandler;
	using TradeMessageEventHandler = Indicators.TradeMessageEventHandler;
	using PrintEventHandler = Indicators.PrintEventHandler;
	public partial class BacktestContext : Indicators.IScriptRuntime
	{
		public InstrumentDescription InstrumentDescription
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
		public bool VisualizeBacktesting
		{
			get { return false; }
		}
		public int Period
		{
			get
			{
				return -1;
			}
			set
			{
			}
		}

		public Account AccountValueProperty
		{
			get
			{
				return null;
			}
		}
		public Charting3.ChartHost Parent
		{
			get { return null; }
			set { }
		}
		public StatisticReport Report
		{
			get
			{
				return wvu;
			}
			set
			{
				wvu = value;
			}
		}

		public ExecutionMode RuntimeMode
		{
			get
			{
				return wvv;
			}
			set
			{
				wvv = value;
			}
		}
		public int QuotesProcessed
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		public int QuotesIncomed
		{
			get
			{
				return 0;
			}
		}

		public int BarsProcessed
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		public object OptimizationResult
		{
			get
			{
				return null;
			}
			set
			{ }
		}

		public event PrintEventHandler PrintEvent;

		public List<Indicators.ScriptMessage> PrintMessages
		{
			get
			{
				return null;
			}
		}
		public event TradeMessageEventHandler TradeMessageEvent;
		public List<TradeMessage> TradeMessages
		{
			get
			{
				return wvw;
			}
		}
		public event ClosedPositionEventHandler ClosedPositionEvent;

		public List<ClosedPosition> ClosedPositions
		{
			get
			{
				return null;
			}
		}
		public event __n529ca1b5eb7b42e042749add OrderBookMessageEvent;
		public List<OrderHistory> OrderBookMessages
		{
			get
			{
				return null;
			}
		}
		public BacktestContext()
		{
			// The period window starts unbounded on both sides, so until these change every record
			// counts toward the period return and the cash-flow sums.
			wvr = DateTime.MinValue;
			wvs = DateTime.MaxValue;
			wvu = new StatisticReport(new __n0908984526987eec96e00687.IAccountPerformItems());
			wvw = new List<TradeMessage>();
			wvx = new List<BalanceRecord>();
			wwb = 0.0;
		}
		/// <summary>
		/// After this call wvu is null, so Report returns null until a new report is assigned.
		/// </summary>
		public void ReleaseReport()
		{
			if (wvu != null)
			{
				wvu.Dispose();
				wvu = null;
			}
		}
		/// <summary>
		/// Clears the report and both lists and zeroes the total return and the start and end
		/// equity. The period, today, week and month returns keep their last values until
		/// CalculateReturns runs again.
		/// </summary>
		public void Reset()
		{
			wvu.Clear();
			wvw.Clear();
			wvx.Clear();
			wwb = 0.0;
			wwf = 0.0;
			wwg = 0.0;
		}
		public void CalculateReturns()
		{
			if (wvx == null)
			{
				return;
			}
			// The day, week and month boundaries come from the local clock and are converted with
			// ToServerTime before they are compared with record times.
			DateTime now = DateTime.Now;
			DateTime todayStart = global::Charting.AppContext.Instance.GetSettings().ToServerTime(new DateTime(now.Year, now.Month, now.Day, 0, 0, 0), global::Charting.UserSession.Current.DCache, false);
			// DayOfWeek numbers Sunday as 0, so Sunday maps to 6 days back and every other day to
			// its number minus 1. For example, Wednesday (3) gives 2 days back to Monday.
			int daysSinceMonday = ((now.DayOfWeek != 0) ? ((int)now.DayOfWeek - 1) : 6);
			DateTime weekStart = global::Charting.AppContext.Instance.GetSettings().ToServerTime(now.AddDays(-daysSinceMonday).Date, global::Charting.UserSession.Current.DCache, false);
			DateTime monthStart = global::Charting.AppContext.Instance.GetSettings().ToServerTime(new DateTime(now.Year, now.Month, 1, 0, 0, 0), global::Charting.UserSession.Current.DCache, false);
			// The loop compares each record with the one before it, so the records must be in time
			// order first.
			wvx.Sort(new Core2.BalanceRecordComparer());
			double withdrawal = 0.0;
			double deposit = 0.0;
			// Each return starts as a growth factor of 1 and is multiplied per equity step. For
			// example, equity 100 to 110 to 99 gives 1.1 × 0.9 = 0.99, which becomes -0.01 after
			// the decrement at the end.
			wwb = 1.0;
			wwc = 1.0;
			wwd = 1.0;
			wwe = 1.0;
			wwa = 1.0;
			for (int i = 0; i < wvx.Count; i++)
			{
				BalanceRecord record = wvx[i];
				// wwf ends as the equity of the last record before wvr, or of the first record if
				// none is earlier. wwg ends as the equity of the last record before wvs.
				if (i == 0 || record.Time < wvr)
				{
					wwf = record.Equity;
				}
				if (i == 0 || record.Time < wvs)
				{
					wwg = record.Equity;
				}
				// Records with an empty, "0" or "N/A" trade info are cash movements. They add to
				// the deposit and withdrawal sums only when strictly inside the period, and they
				// never change a return.
				if (string.IsNullOrEmpty(record.TradeInfo) || record.TradeInfo == "0" || record.TradeInfo == "N/A")
				{
					if (record.Time > wvr && record.Time < wvs)
					{
						withdrawal += record.Withdrawal;
						deposit += record.Deposit;
					}
				}
				else
				{
					// A step is skipped when there is no previous record, when equity is
					// unchanged, or when the previous equity is 0, which would divide by zero.
					// Because the previous record may be a deposit record, a cash jump is not
					// counted as a return.
					if (i <= 0 || record.Equity == wvx[i - 1].Equity || wvx[i - 1].Equity == 0.0)
					{
						continue;
					}
					wwb *= 1.0 + (record.Equity - wvx[i - 1].Equity) / wvx[i - 1].Equity;
					if (record.Time > wvr && record.Time < wvs)
					{
						wwa *= 1.0 + (record.Equity - wvx[i - 1].Equity) / wvx[i - 1].Equity;
					}
					if (record.Time > todayStart)
					{
						wwc *= 1.0 + (record.Equity - wvx[i - 1].Equity) / wvx[i - 1].Equity;
					}
					if (record.Time > weekStart)
					{
						wwd *= 1.0 + (record.Equity - wvx[i - 1].Equity) / wvx[i - 1].Equity;
					}
					if (record.Time > monthStart)
					{
						wwe *= 1.0 + (record.Equity - wvx[i - 1].Equity) / wvx[i - 1].Equity;
					}
				}
			}
			// Turns each compounded growth factor into a fractional return.
			wwb--;
			wwc--;
			wwd--;
			wwe--;
			wwa--;
			wvz = deposit;
			wvy = withdrawal;
		}
		/// <summary>
		/// Sets the start and end equity and the cash flows without recomputing any return.
		/// </summary>
		public void SetCapitalValues(double initialCapital, double withdrawal, double deposit, double finalCapital)
		{
			wwf = initialCapital;
			wvy = withdrawal;
			wvz = deposit;
			wwg = finalCapital;
		}

		/// <summary>
		/// Sorts the shared list in place and returns the same instance. Any exception from sorting
		/// yields null instead.
		/// </summary>
		public List<BalanceRecord> SortedRecords
		{
			get
			{
				try
				{
					wvx.Sort(new Core2.BalanceRecordComparer());
					return wvx;
				}
				catch
				{
					return null;
				}
			}
		}
		public double Withdrawal
		{
			get
			{
				return wvy;
			}
		}
		public double Deposit
		{
			get
			{
				return wvz;
			}
		}
		public double PeriodReturn
		{
			get
			{
				return wwa;
			}
		}
		public double TotalReturn
		{
			get
			{
				return wwb;
			}
		}
		public double TodayReturn
		{
			get
			{
				return wwc;
			}
		}
		public double WeekReturn
		{
			get
			{
				return wwd;
			}
		}
		public double MonthReturn
		{
			get
			{
				return wwe;
			}
		}
		public double StartPrice
		{
			get
			{
				return wwf;
			}
		}
		public double EndPrice
		{
			get
			{
				return wwg;
			}
		}
	}
}
