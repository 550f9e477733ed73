namespace Positions
{
	/// <summary>
	/// Which positions PositionsPanel.ClosePositionsByMode closes: every visible one, those of the
	/// given instrument among the selected ones, the given position ids, the profitable or losing
	/// ones, or the long or short ones.
	/// </summary>
	public enum PositionCloseAction
	{
		CLOSE_ALL,
		CLOSE_SELECTED,
		CLOSE_BY_IDS,
		CLOSE_PROFIT,
		CLOSE_LOSS,
		CLOSE_LONG,
		CLOSE_SHORT
	}
}
