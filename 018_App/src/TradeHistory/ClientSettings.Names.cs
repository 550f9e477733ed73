using System;
using System.Collections.Generic;
using Charting;

namespace TradeHistory
{
	/// <summary>
	/// The user's session settings under the method names the panels call them by (through the
	/// application context's GetSession, GetTradingSettings, GetTerminal, TradingSystem,
	/// GetChartSettings and Favorites): the quantity shown in lots, the time zone, the favorites
	/// lists.
	/// </summary>
	public partial class ClientSettings
	{
#region quantity in lots
		/// <summary>Quantities are entered in units (not in lots).</summary>
		public bool IsQuantityInUnits() { return !IsEnabled; }

		#endregion

		#region time zone

		/// <summary>The ten zones offered by default (a copy: ServerTimeZoneIds holds the same ten TimeZoneIds starts with).</summary>
		public List<string> DefaultTimeZoneIds => new List<string>(ServerTimeZoneIds);

		#endregion

		#region favorites lists

		private string favoriteUsers = string.Empty;
		private string favoriteScripts = string.Empty;

		public string GetFavoriteUsers() { return favoriteUsers; }
		public void SetFavoriteUsers(string value) { favoriteUsers = value ?? string.Empty; }
		public string GetFavoriteScripts() { return favoriteScripts; }
		public void SetFavoriteScripts(string value) { favoriteScripts = value ?? string.Empty; }

		#endregion
	}
}
