namespace Core2
{
	/// <summary>
	/// The user's session settings (TradeHistory.SessionSettings) under the name these files use.
	/// </summary>
	public class SessionSettings : hv.SessionSettings
	{
		protected SessionSettings()
		{
		}
	}
}
