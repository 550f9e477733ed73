/*
 * Priority levels from Low 0 through Critical 3.
 */
namespace Charting
{
	public enum Priority
	{
		Low = 0,
		Normal,
		High,
		Critical
	}
}
