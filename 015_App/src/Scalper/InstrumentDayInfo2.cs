namespace Scalper
{
	/// <summary>
	/// The day information of an instrument (open, high, low, volume ...) as the overlay indicator reads it
	/// for an account: the instrument's own day state, which serves every account.
	/// </summary>
	public static class InstrumentDayInfo2
	{
		public static Trading.Orders.InstrumentQuoteState3 GetInfo(com.TalnoNor.Trading.cache.Account account, Trading.Orders.IInstrument instrument)
		{
			return instrument?.InstrumentDayInfo;
		}
	}
}
