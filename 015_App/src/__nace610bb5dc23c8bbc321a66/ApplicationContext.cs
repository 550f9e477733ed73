namespace __nace610bb5dc23c8bbc321a66
{
	/// <summary>
	/// The application context (Charting.AppContext) under the name these files use. It is the last
	/// class of the line of the context's names, so the one instance Charting.AppContext makes is of
	/// this class and is accepted wherever any of the names is expected; its statics (GetCurrent,
	/// TerminalContext ...) are those of the classes above.
	/// </summary>
	public class ApplicationContext : global::Trading.Core.AppContext
	{
		protected ApplicationContext()
		{
		}

		/// <summary>The user's account sessions: the data manager's caches, one a connection.</summary>
		public TradeHistory.TradingDataManager Sessions
		{
			get { return global::Charting.UserSession.Current.Manager; }
		}
	}
}
