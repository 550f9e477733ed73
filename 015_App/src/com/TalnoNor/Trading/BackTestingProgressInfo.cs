namespace com.TalnoNor.Trading
{
	/// <summary>
	/// How far a backtest or an optimization has got. The tester fills it as the run goes; the
	/// script agent hands it to its client inside BackTestingResultInfo. A percent of -1 marks an
	/// idle tester.
	/// </summary>
	[System.Serializable]
	public class BackTestingProgressInfo
	{
		public int percent;

		/// <summary>
		/// Quotes processed so far, of total.
		/// </summary>
		public int current;

		public int total;

		public string processedBars;

		public string strategyName;

		public string estTime;

		public string processingTime;

		public string quotesInSecond;

		public string tradesCount;

		public string OptimizationCurrentIteration;

		public string OptimizationTotalIteration;

		public string OptimizationProcessingTime;

		public string OptimizationEstimatedTime;

		public BackTestingProgressInfo(int percent)
		{
			this.percent = percent;
		}
	}
}
