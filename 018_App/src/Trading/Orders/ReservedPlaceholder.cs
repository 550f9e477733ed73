/*
 * Empty public class with only a parameterless constructor and no state.
 */
namespace Trading.Orders
{
	public class ReservedPlaceholder
	{
		public ReservedPlaceholder()
		{
		}
	}
}
