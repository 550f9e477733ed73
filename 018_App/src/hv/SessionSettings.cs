namespace hv
{
	/// <summary>
	/// The user's session settings (TradeHistory.SessionSettings) under the name these files use.
	/// </summary>
	public class SessionSettings : TradeHistory.SessionSettings
	{
		protected SessionSettings()
		{
		}
	}
}
