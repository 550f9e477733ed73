/*
 * Four ordered levels, 0 to 3, so numeric comparison ranks them and default is Low.
 */
namespace MarketData
{
	public enum Priority
	{
		Low = 0,
		Normal = 1,
		High = 2,
		Critical = 3,
	}
}
