namespace TradeApi.Indicators
{
	/// <summary>
	/// Prices a chart shows, numbered as the program's history types (1 bid, 4 trades, 1000 ask).
	/// </summary>
	public enum ChartDataType
	{
		Bid = 1,
		Trade = 4,
		Ask = 1000
	}
}
