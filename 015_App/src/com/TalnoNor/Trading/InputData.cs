namespace com.TalnoNor.Trading
{
	/// <summary>
	/// One backtest job for the script agent: the strategy module to run, its input properties,
	/// and the file the result goes to. It travels as the Data of a BACKTESTING_TASK message.
	/// </summary>
	[System.Serializable]
	public class InputData
	{
		/// <summary>
		/// The task's id, unique in the agent's process; the client asks for the result by it.
		/// </summary>
		public string ID;

		/// <summary>
		/// The compiled strategy module.
		/// </summary>
		public string FileName;

		/// <summary>
		/// The script source the module was built from; the result file names it.
		/// </summary>
		public string SourceFileName;

		/// <summary>
		/// The account snapshot the run starts from.
		/// </summary>
		public string Snapshot;

		/// <summary>
		/// The strategy's input properties (settings items).
		/// </summary>
		public System.Collections.ArrayList Properties;

		public string OutputFileName;

		/// <summary>
		/// The time zone the client shows times in.
		/// </summary>
		public string CurrentTimeZoneId;

		/// <summary>
		/// How many agents the client lets run side by side.
		/// </summary>
		public int MaxEvoCodeScriptAgentCount;
	}
}
