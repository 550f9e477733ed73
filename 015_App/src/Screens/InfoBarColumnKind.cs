using WatchlistColumns;

namespace Screens
{
	/// <summary>
	/// The extra columns the info bar can show beside each symbol, by their number in the watch list's row
	/// (Accounts.WatchlistItem's columns, WatchlistColumns.ColumnKind): the last price, the day's high and low.
	/// </summary>
	public enum InfoBarColumnKind
	{
		Last = ColumnKind.field_last,
		High = ColumnKind.Panel_Watchlist_High,
		Low = ColumnKind.Panel_Watchlist_Low
	}
}
