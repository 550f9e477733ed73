namespace OptionCharts
{
	/// <summary>The analyzer's price range changed: the prices of its two crosslines.</summary>
	public delegate void RangePricesHandler(double price1, double price2);
}
