namespace Session
{
	/// <summary>
	/// The user's session settings (TradeHistory.SessionSettings) under the name these files use.
	/// </summary>
	public class SessionSettings : global::AppContext2.SessionSettings
	{
		protected SessionSettings()
		{
		}
	}
}
