namespace Parties
{
	/// <summary>
	/// How a market depth book is shown: aggregated by price level (one row a price) or not at all
	/// (every order on its own row, Detailed). The values are the ones the depth panels store.
	/// </summary>
	public enum AggregationMethod
	{
		ByPriceLevel = 0,
		None = 1,
		Detailed = None
	}
}
