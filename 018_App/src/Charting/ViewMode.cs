/*
 * View modes Normal 0, Compact 1 and Detailed 2.
 */
namespace Charting
{
	public enum ViewMode
	{
		Normal = 0,
		Compact,
		Detailed
	}
}
