/*
 * Geographic regions; Unknown is 0 and thus the default value.
 */
namespace Charting
{
	public enum Region
	{
		Unknown = 0,
		Europe,
		NorthAmerica,
		SouthAmerica,
		Asia,
		Africa,
		Oceania
	}
}
