using System;

namespace OrderEntry
{
	/// <summary>
	/// Why the order entry re-applies its control table, and so what it resets: UPDATE_QUANTITY
	/// writes the table's default quantity (a new symbol, a full update), UPDATE_ONLY_STYLE only
	/// restyles the quantity input and skips the table; the other reasons re-apply limits and
	/// steps and keep what the user typed. None, NONE, DoNotUpdate and Unchanged are the same
	/// "nothing to reset" as the pieces name it.
	/// </summary>
	[Flags]
	public enum DefaultValueUpdate
	{
		None = 0,
		NONE = None,
		DoNotUpdate = None,
		Unchanged = None,
		UPDATE_QUANTITY = 1,
		UPDATE_ONLY_STYLE = 2,
		QuoteReceived = 4,
		ONLY_FLAGS_RESULT_CHANGE = 8,
		updateButtons = 16,
		forOrderType = 32,
		Symbol = 64 | UPDATE_QUANTITY,
		fullUpdate = UPDATE_QUANTITY | updateButtons | forOrderType | Symbol,
		All = fullUpdate
	}
}
