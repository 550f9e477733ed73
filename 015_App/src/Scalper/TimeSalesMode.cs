namespace Scalper
{
	/// <summary>
	/// What the scalper's time-and-sales strip shows ("property.TicksMode"): trades only, or trades
	/// and quotes.
	/// </summary>
	public enum TimeSalesMode
	{
		Trades = 0,
		Quotes_Trades = 1,
	}
}
