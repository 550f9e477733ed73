namespace Accounts
{
	/// <summary>
	/// Where a trade of the time-and-sales tape printed against the bid/ask of its moment
	/// (TimeSalesPanel.ClassifyQuote); a row is coloured by it. Quote marks a bid/ask row, not a trade.
	/// </summary>
	public enum TimeSalesItemType
	{
		Quote,
		BelowBid,
		AtBid,
		Midpoint,
		AtAsk,
		AboveAsk,
	}
}
