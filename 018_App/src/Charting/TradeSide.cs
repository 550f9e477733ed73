/*
 * Trade side with explicit values, Buy 0 and Sell 1.
 */
namespace Charting
{
	public enum TradeSide
	{
		Buy = 0,
		Sell = 1
	}
}
