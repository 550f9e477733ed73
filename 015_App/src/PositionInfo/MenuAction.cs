namespace PositionInfo
{
	/// <summary>
	/// What an item of the position info's context menu does (the item's Tag): show the average open
	/// price or the break-even price, the net or the long/short quantity, the P/L in currency or in
	/// ticks; TYPE is the entry that switches the P/L kind (its text follows the offset mode).
	/// </summary>
	public enum MenuAction
	{
		ShowAverageOpenPrice,
		ShowBreakEven,
		ShowNetQty,
		ShowLongShortQty,
		ShowPlByCurrency,
		ShowPlByTicks,
		TYPE
	}
}
