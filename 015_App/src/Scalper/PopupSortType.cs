namespace Scalper
{
	/// <summary>
	/// The order in which the mouse-trading column's popup lists the positions or orders of a level:
	/// as they come (None), by key ascending or descending, or by total, largest first.
	/// </summary>
	public enum PopupSortType
	{
		None = 0,
		Ascending,
		Descending,
		ByTotal,
	}
}
