namespace com.TalnoNor.Trading.controls.element
{
	/// <summary>
	/// The data behind a trading idea's ticket: the idea. Reading it (the ticket was clicked) marks the idea seen.
	/// </summary>
	public class TicketDataAccessor
	{
		private readonly global::TradingIdeas.TradingSignal idea;

		public TicketDataAccessor(global::TradingIdeas.TradingSignal idea)
		{
			this.idea = idea;
		}

		public global::TradingIdeas.TradingSignal TradingIdea
		{
			get
			{
				idea?.SetSeen(true);
				return idea;
			}
		}
	}
}
