/*
 * Returns a protective order's TimeInForce as its base size, and 0 for anything else.
 */
namespace OrderTypes
{
	public static class PositionExtensions
	{
		public static int GetBaseSize(this PositionBase ordPos)
		{
			ProtectiveOrder order = ordPos as ProtectiveOrder;
			if (order == null)
			{
				return 0;
			}
			return order.TimeInForce;
		}
	}
}
