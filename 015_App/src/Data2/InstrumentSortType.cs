namespace Data2
{
	/// <summary>
	/// How a symbol lookup lists the instruments: by their symbol (also Alphabetical, the chart's name), or every kind of instrument as the instrument
	/// cache gives them (AllInstruments, the order-entry portfolio's list).
	/// </summary>
	public enum InstrumentSortType
	{
		BySymbol,
		AllInstruments,
		Alphabetical,
		// The basket's symbol lookup names the by-symbol order ByName.
		ByName = BySymbol
	}
}
