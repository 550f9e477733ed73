namespace PricingLibrary
{
	/// <summary>
	/// The quote an option's price is taken from in the option trader: the ask, the bid, the middle
	/// of the two (or the one side quoted), or the last trade.
	/// </summary>
	public enum PriceSource
	{
		Bid,
		Ask,
		Mid,
		Last
	}
}
