/*
 * Price choice among Bid 0, Ask 1 and Last 2.
 */
namespace Charting
{
	public enum PriceSource
	{
		Bid,
		Ask,
		Last
	}
}
