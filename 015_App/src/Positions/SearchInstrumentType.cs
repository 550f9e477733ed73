namespace Positions
{
	/// <summary>
	/// How the watchlist finds the instruments being added (LookupInstruments) and how each row then
	/// resolves its instrument (WatchlistItem.ResolveInstrument): Symbol matches a row by the
	/// instrument's description and resolves it by description (BY_DESCR); Filter matches by the typed
	/// instrument name and resolves it by display name, taking the best expiry (BY_EXPIRY); None never
	/// matches a row (every instrument of a loaded list gets a row of its own) and resolves by the
	/// stored tradable and route ids (BY_ID).
	/// </summary>
	public enum SearchInstrumentType
	{
		None = 0,
		Symbol = 1,
		Filter = 2,

		BY_ID = None,
		BY_DESCR = Symbol,
		BY_EXPIRY = Filter,
	}
}
