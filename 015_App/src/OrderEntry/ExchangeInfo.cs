namespace OrderEntry
{
	/// <summary>
	/// The session's terminal kind as the order entry asks it (UserSession.GetExchange): a dealer terminal
	/// (TerminalModeState.IsDealer) is the back office, any other a client terminal.
	/// </summary>
	public class ExchangeInfo
	{
		public ExchangeType GetExchangeType()
		{
			return TradeHistory.TerminalModeState.IsDealer ? ExchangeType.BackOffice : ExchangeType.Client;
		}
	}
}
