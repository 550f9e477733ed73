namespace TradeApi.Instruments
{
	/// <summary>
	/// Kind of an option (OptionsInstrument.OptionType).
	/// </summary>
	public enum OptionType
	{
		Call = 0,
		Put = 1
	}
}
