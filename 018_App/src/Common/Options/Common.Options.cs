/*
 * Two plain enums of sort and filter choices, numbered from 0.
 */
namespace Common.Options
{
	public enum SortOrder
	{
		Order0,
		Order1,
		Order2,
		Order3
	}

	public enum FilterMode
	{
		Filter0,
		Filter1,
		Filter2,
		Filter3,
		Filter4
	}
}
