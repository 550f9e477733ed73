using System.Collections.Generic;
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.cache.instruments.LanguageAliases;

namespace Screens
{
	/// <summary>
	/// The user's own lists: the kinds of list the server keeps for a user (asked for by kind when the main
	/// window loads them) and, for the lists the terminal keeps itself (baskets), the session's favourites store
	/// they go into.
	/// </summary>
	public class UserLists
	{
		/// <summary>
		/// The kinds of user list, as the list request sends them to the server (its number) and as the main
		/// window waits for their echo: the saved position and order requests, the custom groups, the basket
		/// lists and the watch lists.
		/// </summary>
		public enum UserListType
		{
			PositionRequest,
			OrderRequest,
			CustomGroupRequest,
			Basket,
			Watchlist
		}

		private readonly global::TradeHistory.SessionSettings settings;

		public UserLists(global::TradeHistory.SessionSettings settings)
		{
			this.settings = settings;
		}

		/// <summary>
		/// Stores a list under its name in the session's favourites (a basket or watch list is a plain list there),
		/// with its names in the user's languages; with refresh the list controls are told.
		/// </summary>
		public void AddList(string name, List<InstrumentItem> instruments, UserListType listType, InstrumentLanguageAliases languageAliases, bool refresh)
		{
			if (settings == null)
			{
				return;
			}
			settings.SaveFavoritesList(name, instruments, ugsB.FavoriteListType.None, languageAliases, refresh);
		}
	}
}
