/*
 * Sort choices None, Ascending, Descending and Custom, valued 0 to 3.
 */
namespace Charting
{
	public enum SortOrder
	{
		None,
		Ascending,
		Descending,
		Custom
	}
}
