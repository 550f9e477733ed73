/*
 * Read-only High and Low bounds, both of type ou.
 */
namespace Common.Model
{
	public interface IPriceRange
	{
		ou High
		{
			get;
		}

		ou Low
		{
			get;
		}
	}
}
