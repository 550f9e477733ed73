/*
 * Runs a walk-forward test. BuildPeriods cuts the data span into back-to-back windows.
 * RunWalkForward then, for each window, optimizes the strategy on the in-sample part, copies the
 * best parameter values into the test strategy and backtests them on the out-of-sample part. The
 * best result arrives through the optimizer's EpochCompleted event, which OnEpochCompleted stores
 * in optimizedResult. ReportProgress reads finishedCount and currentPeriods, which RunWalkForward
 * sets first.
 */
using CashItem = Charting3.ChartHost;
using TradingStrategy = Indicators.CustomColumnFactory;
using BacktestResultFile = BuilderPanels.BacktestResult;
using OptimizationTask = Optimization.FinanceOptimizer;
using AlgorithmTester = Optimization.BackTester;
using StrategyItem = Builder.BackTestSettings;
using CashItemWindow = Statistics.CashItemWindow;
using Algorithm = Optimization.Algorithms.IDataSeriesSource;
using IStrategyResult = Indicators.IScriptRuntime;
using SearchScope = BuilderPanels.RunMode;
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using Algorithms;
using AppPaths;
using MarketData;
using Statistics;
using ScriptHistory;

namespace Optimization
{
	/// <summary>
	/// Класс производящий Walk-Forward - одну из форм проведения бэктестинга
	/// </summary>
	public partial class WalkForwardTester
	{
		private AlgorithmTester algorithmTester;

		/// <summary>
		/// Объект оптимизатора
		/// </summary>
		private OptimizationRunner optimizer;
 
		/// <summary>
		/// количество закончившихся пересчетов
		/// </summary>
		private int finishedCount;

		private List<WalkForwardPeriod> currentPeriods;

		internal WalkForwardTester(AlgorithmTester tester)
		{
			algorithmTester=tester;
			optimizer=algorithmTester.Optimizer;
		}
 
		/// <summary>
		/// Works backward from data.EndTime. Each pass uses Utils.GetStartDateBackByTradingDays to
		/// get the boundary, the rounded out-of-sample day count before the current end, and the
		/// in-sample start, the rounded in-sample day count before that boundary. The boundary then
		/// becomes the next end. Returns an empty list when either period is zero.
		/// </summary>
		internal static List<WalkForwardPeriod> BuildPeriods(CashItemWindow data, StrategyItem si)
		{
			var ListResult = new List<WalkForwardPeriod>();
 
			if ((si.InSamplePeriod == TimeSpan.Zero) || (si.OutOfSamplePeriod == TimeSpan.Zero))
				return ListResult;
 
			// Math.Round rounds halves to even, so an in-sample period of 2.5 days gives 2 and 3.5
			// days gives 4.
			var TSIn = (int)Math.Round(si.InSamplePeriod.TotalDays);
			var TSOut = (int)Math.Round(si.OutOfSamplePeriod.TotalDays);
			var EndDate = data.EndTime;

			while (true)
			{
				var EndDateOutOfSample = EndDate.Add(-si.OutOfSamplePeriod);
				Utils.GetStartDateBackByTradingDays(out EndDateOutOfSample, EndDate, TSOut);
 
				var StartDateOutOfSample = EndDateOutOfSample.Add(-si.InSamplePeriod);
				Utils.GetStartDateBackByTradingDays(out StartDateOutOfSample, EndDateOutOfSample, TSIn);
 
				// Stops once the in-sample start would fall before the data start, so a window
				// that does not fit entirely is dropped.
				if (data.StartTime > StartDateOutOfSample)
					break;
 
				// In-sample ends where out-of-sample begins, and inserting at index 0 keeps the
				// periods in chronological order with touching out-of-sample windows.
				ListResult.Insert(0, new WalkForwardPeriod(StartDateOutOfSample, EndDateOutOfSample, EndDateOutOfSample, EndDate));
 
				EndDate = EndDateOutOfSample;
			}
			return ListResult;
		}
 
		/// <summary>
		/// Количество итераций для проведения оптимизации или бэктеста
		/// </summary>
		/// <param name="start">Начало периода производства оптимизации / бэктеста</param>
		/// <param name="end">Конец периода производства оптимизации / бэктеста</param>
		/// <param name="si">Настройки периодов для тестирования и оптимизации комбинаций входных параметров</param>
		/// <returns>Возвращает количество проведенных тестов</returns>
		public static int EstimateIterationCount(DateTime start, DateTime end, StrategyItem si)
		{
			var algo = new OptimizationTask(null);

			var periods = BuildPeriods(new CashItemWindow(new List<CashItem>()) { StartTime = start, EndTime = end }, si);
			// Each period costs the optimization iterations plus one backtest: 10 iterations and 4
			// periods give (10 + 1) * 4 = 44.
			return ((AlgorithmTester.CalculateIterations(si, algo) + 1) * periods.Count);
		}
 
		/// <summary>
		/// Выполняет walk-forward
		/// </summary>
		/// <param name="algo">Протестируемый и оптимизируемый алгоритм</param>
		/// <param name="data">Данные для тестирования и оптимизации</param>
		/// <param name="periods">Периоды тестирования и оптимизации</param>
		/// <returns>True в случае, если проведение теста завершено на 100%</returns>
		internal bool RunWalkForward(Algorithm algo, CashItemWindow data, List<WalkForwardPeriod> periods)
		{
			finishedCount = 0;
			currentPeriods = periods;
			var strat = (OptimizationTask)algo.Scale;

			// Subscribed before the loop so optimizedResult is filled during each optimization;
			// the finally block detaches it on every exit, including the early return false.
			optimizer.EpochCompleted+=OnEpochCompleted;

			try
			{
				int optimizationCount=1;
				foreach (WalkForwardPeriod period in periods)
				{
					var dataOpt = new CashItemWindow(new List<CashItem>(data.Items));
					dataOpt.IsLoaded = true;
					dataOpt.StartTime = period.InSampleStart;
					dataOpt.EndTime = period.InSampleEnd;
 
					var dataBktst = new CashItemWindow(new List<CashItem>(data.Items));
					dataBktst.IsLoaded = true;
					dataBktst.StartTime = period.OutSampleStart;
					dataBktst.EndTime = period.OutSampleEnd;

					if (algorithmTester.CountTradingDays(dataOpt) == 0 || algorithmTester.CountTradingDays(dataBktst) == 0) // данные отсутствуют в календаре
					{
						// A period with no trading days still advances progress by TotalIterations
						// here plus one in ReportProgress, its full share of the total.
						finishedCount += algorithmTester.TotalIterations; 
						ReportProgress();
						continue;
					}

					strat.ClearCache();
					if (!optimizer.TryStartOptimization(algo, dataOpt))
						return false;
 
					// When no result was stored, the period yields no saved results and
					// optimizationCount does not advance.
					if (optimizedResult != null)
					{
						optimizedResult.IsOptimized = true;
						optimizedResult.SetWalkForwardData(period.InSampleStart, period.InSampleEnd, 0, SearchScope.cycle_opt);
						// Values[0] holds the 1-based number of the successful period, also
						// written to its backtest result so the two can be paired.
						optimizedResult.Values[0]=optimizationCount;
						optimizedResult.Save();
						OnOptimizationCompleted();

						algorithmTester.ResultList.Add((ITableItem)optimizedResult.OptimizationResult);

						var bs=algorithmTester.CurrentTestStrategy;
						bs.Reinitialize();

						// Parameter i of the strategy matches ParameterValues[i]; each value goes
						// to the input parameter found by the parameter's Index.
						for (int i=0;i<strat.Parameters.Count;i++)
						{
							var pm=strat.Parameters[i];
							var ip=bs.GetInputParameter(pm.Index);
							bs.SetInputValue(ip.Address, optimizedResult.ParameterValues[i]);
						}

						algorithmTester.RunTest(bs, dataBktst, true);
						algorithmTester.FinishBacktest(true);

						ReportProgress();

						bs=algorithmTester.CurrentTestStrategy;
 
						var newStrat = OptimizationTask.CreateResult(strat.GetNumber() + 1, (IAccountPerformItems)(object)bs, strat.GetTargetValue(bs.Report, strat.Targets), optimizedResult.ParameterValues, BacktestResultFile.StorageLocation.WalkForward, false);
 
						double percent = 0;
 
						double valueOptimizing = optimizedResult.ResultValue;
						double valueBacktesting = newStrat.ResultValue;
 
						// Absolute deviation of the backtest from the optimized value, rounded to
						// a whole percent: 200 and 150 give |(150 - 200) / 200 * 100| = 25. A zero
						// optimized value gives 0 if the backtest is also zero, else 100, avoiding
						// division by zero.
						if (valueOptimizing == 0)
							percent = valueBacktesting == 0 ? 0 : 100;
						else
							percent = Math.Round(Math.Abs((valueBacktesting - valueOptimizing) / valueOptimizing * 100), 0);

						newStrat.SetWalkForwardData(period.OutSampleStart, period.OutSampleEnd, percent, SearchScope.cycle_test);
						newStrat.Values[0]=optimizationCount;
						newStrat.Save();
						

						OnBacktestingCompleted(newStrat);
 
						algorithmTester.ResultList.Add((ITableItem)newStrat.OptimizationResult);
 
						optimizationCount++;
					}
				}
				// True only when at least one period went through both optimization and backtest.
				if (optimizationCount > 1)
					return true;
			}
			finally
			{
				BacktestResultFile.ClearTempFiles();
				optimizer.EpochCompleted-=OnEpochCompleted;
			}
 
			return false;
		}

		private void OnEpochCompleted(IStrategyResult obj)
		{
			// The as cast leaves optimizedResult null when the result is not a BacktestResultFile.
			optimizedResult=obj as BacktestResultFile;
		}
 
		/// <summary>
		/// Выводит сообщение с описанием пройденного этапа
		/// </summary>
		internal void ReportProgress()
		{
			// The integer cast truncates: 11 of 44 finished gives 25 percent, 10 of 44 gives 22.
			finishedCount++;
			var total = (algorithmTester.TotalIterations + 1) * currentPeriods.Count;
 
			Builder.BuilderManager.Instance.BuilderSettings.Log(Charting.Localization2.Translate("builder.Walk Forwarding. Iteration:") + " " + finishedCount + "/" + total);
 
			var BacktestData = new BackTestingProgressInfo(0);
			BacktestData.percent = (int)((double)finishedCount / total * 100);
			algorithmTester.RaiseProgress(BacktestData);
		}

		/// <summary>
		/// Occurs each time a algorithm's optimization success completed.
		/// </summary>
		internal event OptimizationEventHandler2 OptimizationCompleted;
 
		private void OnOptimizationCompleted()
		{
			if (OptimizationCompleted != null && optimizedResult != null)
				OptimizationCompleted(optimizedResult);
		}

		/// <summary>
		/// Occurs each time a algorithm's backtesting completed.
		/// </summary>
		internal event OptimizationEventHandler2 BacktestingCompleted;
 
		private void OnBacktestingCompleted(IStrategyResult strategy)
		{
			if (BacktestingCompleted != null && strategy != null)
				BacktestingCompleted(strategy);
		}
	}
}
