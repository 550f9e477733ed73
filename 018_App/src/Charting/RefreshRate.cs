/*
 * Refresh choices numbered from Realtime 0 to Manual 4.
 */
namespace Charting
{
	public enum RefreshRate
	{
		Realtime = 0,
		Fast,
		Normal,
		Slow,
		Manual
	}
}
