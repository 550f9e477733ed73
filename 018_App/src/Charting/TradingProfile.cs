/*
 * Two profiles, with Standard as 0 and Professional as 1.
 */
namespace Charting
{
	public enum TradingProfile
	{
		Standard,
		Professional
	}
}
