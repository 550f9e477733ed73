namespace BrokerModels
{
	/// <summary>
	/// The text an order summary names an instrument by: its name, followed by the route it trades on
	/// in brackets when one is known ("EURUSD (FX)"), as the trading lists tell same-named instruments
	/// of different routes apart.
	/// </summary>
	public static class InstrumentFormatter
	{
		public static string FormatInstrument(string instrumentName, string routeName)
		{
			if (string.IsNullOrEmpty(routeName))
			{
				return instrumentName ?? string.Empty;
			}
			return (instrumentName ?? string.Empty) + " (" + routeName + ")";
		}
	}
}
