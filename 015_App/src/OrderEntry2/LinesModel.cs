namespace OrderEntry2
{
	/// <summary>
	/// What the option analyzer's five extra P/L lines vary: the volatility (each line at a volatility change in
	/// percent, on the day set) or the time (each line a number of days ahead, at the volatility change set).
	/// </summary>
	public enum LinesModel
	{
		VolatilityChange,
		TimeChange
	}
}
