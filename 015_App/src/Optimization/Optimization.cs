using StrategyItem = Builder.BackTestSettings;
namespace Optimization
{
	internal delegate void WorkerAction();

	/// <summary>
	/// Public, unlike the other delegates here, so progress can be observed from outside this
	/// assembly.
	/// </summary>
	public delegate void BacktestProgressHandler(com.TalnoNor.Trading.BackTestingProgressInfo info);

	internal delegate void ItemEventHandler(object sender, ScriptCancelEventArgs sea);

	internal delegate bool ConditionCheck();

	/// <summary>
	/// The flag tells the handler whether the quote belongs to this session.
	/// </summary>
	internal delegate void QuoteReceivedHandler(com.TalnoNor.Trading.message.QuoteMessage quote, bool isThisSession);

	/// <summary>
	/// All four members have setters, so the state is shared and changed in place by whoever holds
	/// it.
	/// </summary>
	internal interface IBacktestQuoteState
	{
		com.TalnoNor.Trading.message.Quote1Message Quote1Message { get; set; }
		int AnotherSessionQuotes { get; set; }
		bool CurrentQuoteProcessed { get; set; }
		bool TestingPause { get; set; }
	}

	/// <summary>
	/// The sender is the back tester that raises it (BackTester.ExceptionOccurred passes itself; the
	/// written sender type OptimizerSource is not in the program).
	/// </summary>
	internal delegate void OptimizationEventHandler(BackTester sender, ModuleMessageEventArgs eea);

	internal delegate void EpochOptimizedHandler(StrategyItem item, Indicators.CustomColumnFactory strategy);

	internal delegate void QuoteProcessedHandler(com.TalnoNor.Trading.message.Quote1Message quote, StrategyItem item);

	internal delegate void OptimizationStartingHandler(StrategyItem item);

	/// <summary>The chart the animated run draws on (the item's main chart, or the strategy's result data).</summary>
	internal delegate void AnimationHandler(StrategyItem item, Charting3.ChartHost chart);

	internal delegate void OptimizationStoppedHandler();

	internal delegate void DebugStartHandler(BackTester sender, DebugStartArgs e);

	/// <summary>A line of the history load's progress (the back tester raises it before each history it loads).</summary>
	internal delegate void LoadingProgressHandler(string message);

	public enum OptimizationStage
	{
		Option0,
		Option1,
		Option2,
		Option3,
		Option4,
		Option5,
		Option6
	}

	public enum OptimizationResult
	{
		Option0,
		Option1,
		Option2
	}

	public enum OptimizationParameter
	{
		Option0,
		Option1,
		Option2,
		Option3,
		Option4,
		Option5,
		Option6,
		Option7,
		Option8,
		Option9,
		Option10,
		Option11,
		Option12,
		Option13
	}
}
