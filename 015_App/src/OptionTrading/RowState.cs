namespace OptionTrading
{
	/// <summary>
	/// The state of an option chain row: WaitCellDefinition while the row's option instrument is
	/// still being resolved, normal once it is; None is the chain's plain state, which the strike
	/// updates set and ResetRowStates returns every row to.
	/// </summary>
	public enum RowState
	{
		None,
		normal,
		WaitCellDefinition
	}
}
