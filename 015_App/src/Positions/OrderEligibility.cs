namespace Positions
{
	/// <summary>
	/// What the positions panel asks of a position before it closes it: whether its account may close it now
	/// (then it can go into the close-all confirmation with the others) and whether it is restricted (its
	/// close is refused, so the close dialog does not check the quantity against it). Both rest on the
	/// program's close check (TradeAllowance.CheckPositionClose).
	/// </summary>
	public static class OrderEligibility
	{
		public static bool ReadyToMultipleClose(IPosition position)
		{
			return position != null && TradeHistory.TradeAllowance.CheckPositionClose(position).IsAllowed;
		}

		public static bool IsRestricted(IPosition position)
		{
			return position == null || !TradeHistory.TradeAllowance.CheckPositionClose(position).IsAllowed;
		}
	}
}
