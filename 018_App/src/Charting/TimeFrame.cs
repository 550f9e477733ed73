/*
 * Time frames Day 0, Week 1, Month 2 and Year 3.
 */
namespace Charting
{
	public enum TimeFrame
	{
		Day = 0,
		Week,
		Month,
		Year
	}
}
