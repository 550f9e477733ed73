/*
 * Scores chromosomes for the genetic search by running one backtest for each distinct parameter
 * set and turning its result into a fitness. SuitabilityFunction decodes each gene into a strategy
 * input, caches the chromosome's key and queues a TestThread, returning 0 for now.
 * WaitForEnditeration then runs the queue on up to threadCount slots, polling every 100 ms.
 * ProcessResult computes the weighted target value, replaces it with a negative penalty when
 * constraints fail, scores the chromosome and any waiters that share its key, and stores the
 * result. resultCache links these steps, so a key must be cached before its result is processed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Builder;
using Bindings2.Tester;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using ProjectWizard;
using BuilderPanels;
using com.TalnoNor.Trading.controls.builder.cache;
using Resources;
using ParameterRange = Optimization.OptimizationParameter2;
using OptimizedParameter = Bytecode.InputItem;
// The genetic search this optimizer scores for is the program's own (018 Trading.Extras / Optimization.Representation:
// SuitabilityFunction(chromosome) and WaitForEnditeration are its hooks); the strategy is the script process whose
// inputs are read and set (ProjectModel.ErrorReporter: GetInputParameter(index), SetInputValue(name, value)).
using CAlgorithm = Trading.Extras.OptimizationProblem;
using CDNAChr = Optimization.Representation.Chromosome;
using CStrategyProxy = ProjectModel.ErrorReporter;
// A script process's run mode (ProjectModel.WatchKind: Script = script code evaluated outside a project run).
using ExecutionMode = ProjectModel.WatchKind;

namespace Optimization {
	internal partial class FinanceOptimizer : CAlgorithm, IDisposable {
		/// <summary>
		/// The optimizer starts with one parameter slot, no constraints and Profit as the only
		/// target. Runner and settings stay null when no BuilderManager exists, and the settings
		/// are fetched from the runner later.
		/// </summary>
		internal FinanceOptimizer(Indicators.IScriptRuntime strat) {
			pendingTests = new List<TestThread>();
			algorithmName = "FinanceOptimization";
			parameterCount = 1;
			constraintCount = 0;
			hasConstraints = false;
			optionEnabled = false;
			bestValues = new double[0];
			parameters = new List<ParameterRange>();
			constraints = new List<ValueConstration>();
			strategy = strat;
			runner = BuilderManager.Instance != null ? BuilderManager.Instance.Runner : null;
			backTestSettings = BuilderManager.Instance != null ? BuilderManager.Instance.Runner.Settings : null;
			Targets = new List<OptTarget>(
				new OptTarget[] { OptTarget.Profit }
			);
			maxValues = new double[parameterCount];
			minValues = new double[parameterCount];
			steps = new int[parameterCount];
			resultCache = new Dictionary<string, PendingResult>();
			threadCount = Utils.GetThreadCount();
		}

		internal Indicators.IScriptRuntime Strategy {
			get {
				return strategy;
			}
			set {
				strategy = value;
			}
		}

		internal ScriptRunner OptimizationSettings {
			get {
				return runner;
			}
			set {
				runner = value;
			}
		}

		internal List<OptTarget> Targets {
			get {
				return targets;
			}
			set {
				targets = value;
			}
		}

		internal List<ParameterRange> Parameters {
			get {
				return parameters;
			}
		}

		/// <summary>
		/// An empty array is ignored and the previous parameters are kept. Otherwise the bounds and
		/// precision arrays are rebuilt at the new length, indexed like the chromosome's genes.
		/// </summary>
		internal void SetParameters(ParameterRange[] parameter) {
			if (parameter.Length != 0) {
				parameters.Clear();
				parameterCount = parameter.Length;
				maxValues = new double[parameterCount];
				minValues = new double[parameterCount];
				steps = new int[parameterCount];
				for (int i = 0; i < parameterCount; i++) {
					ParameterRange parameterRange = parameter[i];
					maxValues[i] = parameterRange.Max;
					minValues[i] = parameterRange.Min;
					steps[i] = parameterRange.Precision;
					parameters.Add(parameterRange);
				}
			}
		}

		/// <summary>
		/// constraintCount drives the loops in ProcessResult, so the values array is resized here
		/// to match it.
		/// </summary>
		public void SetConstraints(ValueConstration[] constrations) {
			constraintCount = constrations.Length;
			hasConstraints = constraintCount > 0;
			constraintValues = new double[constraintCount];
			constraints.Clear();
			constraints.AddRange(constrations);
		}

		protected override double SuitabilityFunction(CDNAChr xChr) {
			// A cancelled run scores 0 without caching or queuing anything.
			if (cancelled) {
				return 0.0;
			}
			// The chromosome's text is the cache key, so equal gene sets share one backtest.
			string key = xChr.ToString();
			// The key is already cached. If the score is known it is reused, with its result (a
			// swarm's particle that moves here would keep the result of the position it left). If its test is still
			// running, the chromosome joins the waiters that ProcessResult will score, and 0
			// stands in until then.
			if (resultCache.ContainsKey(key)) {
				UpdateProgress();
				PendingResult pendingResult = resultCache[key];
				if (pendingResult.Fitness != null) {
					xChr.Tag = pendingResult.Result;
					return pendingResult.Fitness.Value;
				}
				pendingResult.Chromosomes.Add(xChr);
				return 0.0;
			} else {
				// An empty placeholder marks the key as in flight. The chromosome that starts the
				// test is not added to the waiters; ProcessResult scores it directly.
				resultCache[key] = (new PendingResult());
				lock (pendingTests) {
					if (backTestSettings == null) {
						backTestSettings = runner.Settings;
					}
					ArrayList arrayList = backTestSettings.Properties;
					// Gene i maps through parameters[i].ValueAt to the strategy input at that
					// range's Index. The matching settings property, found by the input's prefix,
					// then gets the input's value, so the queued test carries it.
					for (int i = 0; i < parameters.Count; i++) {
						ParameterRange parameterRange = parameters[i];
						OptimizedParameter optimizedParameter = ((CStrategyProxy)strategy).GetInputParameter(parameterRange.Index);
						object obj = parameterRange.ValueAt(xChr.GetValue(i));
						((CStrategyProxy)strategy).SetInputValue(optimizedParameter.Address, obj);
						string alias = PropertyHelper.GetInputPrefix(optimizedParameter);
						PropertyItem propertyItem = PropertyItem.Find(arrayList, alias);
						if (propertyItem != null) {
							propertyItem.Value = optimizedParameter.Value;
						}
					}
					TestThread testThread = new TestThread {
						Chromosome = xChr,
						Properties = arrayList,
						Settings = backTestSettings,
						Optimizer = this
					};
					// This only queues the test under the lock; nothing runs until
					// WaitForEnditeration.
					pendingTests.Add(testThread);
				}
				return 0.0;
			}
		}

		public void ProcessResult(BacktestResult filePerformance, CDNAChr xChr) {
			var num = GetTargetValue(filePerformance, targets);
			for (int i = 0; i < constraintCount; i++) {
				constraintValues[i] = constraints[i].Calculate(filePerformance, this);
			}
			penalty = 0.0;
			// Negative constraint values count as violations. Unweighted, values -2 and -3 give a
			// penalty of 4 + 9 = 13; weighted, each adds -value/weight. Any positive penalty
			// replaces the target value, here with -13.
			for (int j = 0; j < constraintCount; j++) {
				if (constraintValues[j] < 0.0) {
					if (constraintWeights == null) {
						penalty += constraintValues[j] * constraintValues[j];
					} else {
						penalty -= constraintValues[j] / constraintWeights[j];
					}
				}
			}
			if (penalty > 0.0) {
				num = -penalty;
			}
			// The key must still be in resultCache, put there by SuitabilityFunction; after
			// ClearCache this lookup throws.
			var pendingResult = resultCache[xChr.ToString()];
			pendingResult.Fitness = num;
			// Chromosomes that hit the key while the test was running get the same score.
			for (int k = 0; k < pendingResult.Chromosomes.Count; k++) {
				pendingResult.Chromosomes[k].GenerationFitness(num, Mode);
			}
			// All current inputs are copied, then the optimized ones are overwritten from this
			// chromosome's genes. This is needed because the strategy may already hold the values
			// of a chromosome queued later.
			var arrayList = new ArrayList(((CStrategyProxy)strategy).InputCount);
			for (int l = 0; l < ((CStrategyProxy)strategy).InputCount; l++) {
				OptimizedParameter optimizedParameter = ((CStrategyProxy)strategy).GetInputParameter(l);
				arrayList.Add(optimizedParameter.Value);
			}
			for (int m = 0; m < parameters.Count; m++) {
				ParameterRange parameterRange = parameters[m];
				arrayList[parameterRange.Index] = parameterRange.ValueAt(xChr.GetValue(m));
			}
			// Results are kept only when the runner stores them and the strategy is not in Script
			// mode.
			if (runner.StoreResults && ((CStrategyProxy)strategy).RuntimeMode != ExecutionMode.Script) {
				filePerformance.Parameters = arrayList;
				// Slots 2, 0 and 33 take the fitness, the running evaluation number and the
				// selected result index.
				filePerformance.Values[2] = (filePerformance.ResultValue = num);
				var arrayList2 = filePerformance.Values;
				int v = 0;
				evaluationCount++;
				arrayList2[v] = evaluationCount;
				filePerformance.Values[33] = (filePerformance.ResultIndex = backTestSettings.SelectedResultIndex.ToString());
				var optimizationRow = new OptimizationRow(filePerformance, Charting.AppContext.Instance.GetSettings());
				filePerformance.OptimizationResult = optimizationRow;
				filePerformance.Save();
				// Only the deferred path keeps the result in the cache and in the chromosome's
				// Tag, which the cached branch of SuitabilityFunction hands to later equal
				// chromosomes.
				if (runner.DeferResults) {
					xChr.Tag = pendingResult.Result = filePerformance;
					runner.ResultView.Refresh();
				} else {
					runner.AddResult(filePerformance);
				}
			}
			xChr.GenerationFitness(num, Mode);
			UpdateProgress();
		}

		/// <summary>
		/// Sums each shown target's value times its position. Profit 1000 at position 2 with
		/// MaxDrawDown 200 at position -1 gives 1800.
		/// </summary>
		internal double GetTargetValue(StatisticReport report, List<OptTarget> target) {
			double num = 0.0;
			foreach (OptTarget target2 in target) {
				if (target2.show) {
					num += target2.position * GetTargetValue(report, target2.target);
				}
			}
			return num;
		}

		/// <summary>
		/// Targets not listed here score 0.
		/// </summary>
		internal double GetTargetValue(StatisticReport report, Target target) {
			switch (target) {
				case Target.Profit:
					return report.NetProfit.Total;
				case Target.ProfitFactor:
					return report.ProfitFactor[StatisticRowType.All];
				case Target.PayoffRatio:
					return report.WinLossRatio[StatisticRowType.All];
				case Target.ExpectedPayoff:
					return report.AverageProfit[StatisticRowType.All];
				case Target.MaxDrawDown:
					return report.MaximalDrawdown;
				case Target.GrossProfit:
					return report.GrossProfit[StatisticRowType.All];
				case Target.AverageProfit:
					return report.AverageProfit[StatisticRowType.All];
				case Target.AnnualizedGain:
					return report.AnnualizedGain[StatisticRowType.All];
				case Target.RecoveryRatio:
					return report.RecoveryFactor;
				case Target.SharpeRatio:
					return report.SharpeRatio[StatisticRowType.All];
				case Target.RelDrawDown:
					return report.RelativeDrawdown;
				case Target.Trades:
					return report.NumberOfTrades[StatisticRowType.All];
				case Target.WinLossRatio:
					return report.WinLossRatio[StatisticRowType.All];
				case Target.AvgTradePerDay:
					return report.AverageTradePerDay[StatisticRowType.All];
				case Target.AvgWin:
					return report.AverageWinProfit[StatisticRowType.All];
				case Target.AvgLoss:
					return report.AverageLossProfit[StatisticRowType.All];
				default:
					return 0.0;
			}
		}

		internal double GetTargetValue(BacktestResult perfrormance, List<OptTarget> target) {
			double num = 0.0;
			foreach (OptTarget target2 in target) {
				if (target2.show) {
					num += target2.position * GetTargetValue(perfrormance, target2.target);
				}
			}
			return num;
		}

		/// <summary>
		/// Reads each target from fixed slots in Values. Changing a slot here must match the layout
		/// BacktestResult writes. The Trades slot holds an int, or its text in a result read back
		/// from its file (the results table's column type), so it is converted.
		/// </summary>
		internal double GetTargetValue(BacktestResult perfrormance, Target target) {
			switch (target) {
				case Target.Profit:
					return (double)perfrormance.Values[6];
				case Target.ProfitFactor:
					return (double)perfrormance.Values[9];
				case Target.PayoffRatio:
					return (double)perfrormance.Values[10];
				case Target.ExpectedPayoff:
					return (double)perfrormance.Values[40];
				case Target.MaxDrawDown:
					return (double)perfrormance.Values[14];
				case Target.GrossProfit:
					return (double)perfrormance.Values[7];
				case Target.AverageProfit:
					return (double)perfrormance.Values[20];
				case Target.AnnualizedGain:
					return (double)perfrormance.Values[12];
				case Target.RecoveryRatio:
					return (double)perfrormance.Values[16];
				case Target.SharpeRatio:
					return (double)perfrormance.Values[11];
				case Target.RelDrawDown:
					return (double)perfrormance.Values[15];
				case Target.Trades:
					return Convert.ToDouble(perfrormance.Values[17]);
				case Target.WinLossRatio:
					return (double)perfrormance.Values[38];
				case Target.AvgTradePerDay:
					return (double)perfrormance.Values[21];
				case Target.AvgWin:
					return (double)perfrormance.Values[24];
				case Target.AvgLoss:
					return (double)perfrormance.Values[29];
				default:
					return 0.0;
			}
		}

		internal bool IsCancelled {
			get {
				return cancelled;
			}
			set {
				cancelled = value;
			}
		}

		/// <summary>
		/// Progress is reported against the row count of the plan grid, so 25 evaluations over 10
		/// rows report (3, 5, 10). Any exception, including one from a zero row count, is logged
		/// instead of thrown.
		/// </summary>
		private void UpdateProgress() {
			try {
				if (runner != null && runner.Plan != null) {
					int num = runner.Plan.Grid.GetCells().GetLength(0);
					int i = evaluationCount / num;
					int im = evaluationCount % num;
					OptimizationProgress status = new OptimizationProgress(i + 1, im, num);
					runner.ReportProgress(status);
				}
			} catch (Exception value) {
				Utils.LogException(value);
			}
		}

		/// <summary>
		/// This reads the global runner, not this instance's runner. The name comes from the
		/// settings template when there is one, otherwise from the strategy title, and the result
		/// index and data source come from the settings when they exist.
		/// </summary>
		internal static BacktestResult CreateResult(int id, IAccountPerformItems strategy, double resultValue, ArrayList parametersList, BacktestResult.StorageLocation mode, bool serialize) {
			var sa = BuilderManager.Instance.Runner;
			var ns = sa.Settings;
			string text = ns != null && ns.Template != null ? ns.Template.Name : ((CStrategyProxy)strategy).Title;
			var performance = new BacktestResult(strategy, text, resultValue, id, new TimeSpan(sa.GetElapsedTicks()), (ns != null) ? ns.SelectedResultIndex.ToString() : null, parametersList, sa.DeferResults, mode, serialize);
			var optimizationRow = new OptimizationRow(performance, Charting.AppContext.Instance.GetSettings());
			performance.OptimizationResult = optimizationRow;
			if (ns != null) {
				performance.DataSource = ns.DataSource;
			}
			return performance;
		}

		/// <summary>
		/// This only drops the references; cached results and queued tests remain.
		/// </summary>
		public void Dispose() {
			strategy = null;
			runner = null;
		}

		/// <summary>
		/// After this, equal chromosomes are tested again instead of reusing their scores.
		/// </summary>
		internal void ClearCache() {
			resultCache.Clear();
		}

		/// <summary>
		/// Runs the queued tests with at most threadCount in flight and returns once the queue is
		/// empty and every slot is free. A cancelled call only empties the queue.
		/// </summary>
		public override void WaitForEnditeration() {
			if (cancelled) {
				pendingTests.Clear();
				return;
			}
			TestThread[] array = new TestThread[threadCount];
			for (int i = 0; i < threadCount && i < pendingTests.Count; i++) {
				var testThread = pendingTests[i];
				pendingTests.RemoveAt(i);
				if (testThread.Start(strategy)) {
					array[i] = testThread;
				} else {
					i--;
				}
			}
			try {
				// Each pass polls the running tests, completes and disposes the finished ones, and
				// refills freed slots from the head of the queue, skipping tests whose Start
				// returns false.
				while (true) {
					if (pendingTests.Count == 0) {
						bool flag = true;
						for (int j = 0; j < threadCount; j++) {
							if (array[j] != null) {
								flag = false;
								break;
							}
						}
						if (flag) {
							break;
						}
					}
					if (cancelled) {
						CancelTests(array);
						return;
					}
					for (int k = 0; k < threadCount; k++) {
						TestThread testThread2 = array[k];
						if (testThread2 != null) {
							var backTestingResultInfo = ControlLayout.AgentClient.Instance.fwh(testThread2.TaskId, testThread2.SessionId);
							if (backTestingResultInfo != null && backTestingResultInfo.Finished) {
								testThread2.Complete(backTestingResultInfo);
								testThread2.Dispose();
								array[k] = null;
								while (pendingTests.Count > 0) {
									testThread2 = pendingTests[0];
									pendingTests.RemoveAt(0);
									if (testThread2.Start(strategy)) {
										array[k] = testThread2;
										break;
									}
								}
							}
						}
					}
					System.Threading.Thread.Sleep(100);
				}
			} catch {
				// Any exception stops the loop and cancels the tests still running.
				CancelTests(array);
			}
		}

		/// <summary>
		/// Empties the queue and calls fwi with each occupied slot's task and session ids.
		/// </summary>
		private void CancelTests(TestThread[] cache) {
			pendingTests.Clear();
			for (int i = 0; i < threadCount; i++) {
				TestThread testThread = cache[i];
				if (testThread != null) {
					ControlLayout.AgentClient.Instance.fwi(testThread.TaskId, testThread.SessionId);
				}
			}
		}

		/// <summary>
		/// Fitness stays null while the key's test runs, and Result is set only on the
		/// deferred-results path.
		/// </summary>
		private class PendingResult
		{
			public PendingResult() {
				Chromosomes = new List<CDNAChr>();
				Fitness = null;
			}

			public PendingResult(CDNAChr chr) : this() {
				Chromosomes.Add(chr);
			}

			public List<CDNAChr> Chromosomes;

			public double? Fitness;

			public object Result;
		}
	}
}
