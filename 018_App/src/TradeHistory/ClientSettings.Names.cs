using System;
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

		public bool IsQuantityInLots { get { return IsEnabled; } set { IsEnabled = value; } }
		public bool ShowAmountInLots() { return IsEnabled; }
		public bool IsQuantityMode() { return IsEnabled; }
		public bool IsAmountInLots() { return IsEnabled; }
		public bool IsLotsMode() { return IsEnabled; }
		public bool IsLotsVisible() { return IsEnabled; }
		public void SetLotsVisible(bool value) { IsEnabled = value; }

		#endregion

		#region time zone

		public string GetTimeZoneId() { return TimeZoneId; }
		public void ChangeTimeZone(string timeZoneId) { TimeZoneId = timeZoneId; }

		/// <summary>
		/// The zone times are shown in (null while none is resolved).
		/// </summary>
		public TimeZoneInfo GetTerminalTimeZone() { return ActiveTimeZone; }

		#endregion

		#region favorites lists

		public void AddChangedHandler(SettingsChangedHandler handler) { FavoritesChanged += handler; }
		public void RemoveChangedHandler(SettingsChangedHandler handler) { FavoritesChanged -= handler; }
		public void AddRenamedHandler(Action<string, string> handler) { ListRenamed += handler; }
		public void RemoveRenamedHandler(Action<string, string> handler) { ListRenamed -= handler; }
		public void Rename(string oldName, string newName) { RenameFavoritesList(oldName, newName); }
		public string GetNewListName() { return CreateUniqueListName(); }

		#endregion
	}
}
