/*
 * Holds per-user display settings: the time zone mode with conversions between UTC and the user's
 * wall-clock time, favorites lists with change notifications, and the selected account, spread
 * plan and tab. ApplyTimeZone resolves timeZoneId into the cached activeTimeZone, and ToLocalTime,
 * ToUtcTime and ConvertTime read that cached zone. When no zone is cached in server mode, they
 * fall back to the data cache's hour offset. Favorites edits go through the wrapper methods so
 * that FavoritesChanged or ListRenamed subscribers hear of them.
 */
using System;
using System.Collections.Generic;
using LorbeVik.Cache.Instruments;
using OrderTypes;
using InstrumentDefaults;
using System.Threading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.instruments;
using Charting;
using Dialogs;

namespace TradeHistory
{
	public partial class ClientSettings
	{
		/// <summary>
		/// ApplyTimeZone, ToLocalTime and ToUtcTime compare against the literals "local" and
		/// "server" directly, so changing these constants alone changes nothing there.
		/// </summary>
		public const string LocalZoneMode = "local";
		
		public const string ServerZoneMode = "server";
		
		/// <summary>
		/// Windows zone ids, the form TimeZoneInfo.FindSystemTimeZoneById takes on Windows; any
		/// timeZoneId other than the two mode literals is resolved that way.
		/// </summary>
		public readonly List<string> TimeZoneIds = new List<string>
		{
			"Pacific Standard Time",
			"Mountain Standard Time",
			"Central Standard Time",
			"Eastern Standard Time",
			"GMT Standard Time",
			"W. Europe Standard Time",
			"Russian Standard Time",
			"China Standard Time",
			"Tokyo Standard Time",
			"AUS Eastern Standard Time"
		};

		public readonly List<string> ServerTimeZoneIds = new List<string> { "Pacific Standard Time", "Mountain Standard Time", "Central Standard Time", "Eastern Standard Time", "GMT Standard Time", "W. Europe Standard Time", "Russian Standard Time", "China Standard Time", "Tokyo Standard Time", "AUS Eastern Standard Time" };
		
		/// <summary>
		/// Null until resolved or after resolution failed; the conversion methods then fall back as
		/// described at ToLocalTime and ToUtcTime.
		/// </summary>
		private TimeZoneInfo activeTimeZone;
		
		private TimeZoneInfo serverTimeZone;

		private bool isEnabled = true;

		private string timeZoneId = "local";

		private List<InstrumentDescription> instruments = new List<InstrumentDescription>();

		private FavoritesHandler timeZoneChanged;

		private string label = "";

		private string tooltip = "";

		private SettingsChangedHandler favoritesChanged;

		private Action<string, string> listRenamed;

		private FavoritesList favorites = new FavoritesList();
		
		private int activeTab = 1;

		private SpreadPlan selectedSpreadPlan;

		private Account selectedAccount;

		private LinkCheckList panelSettings = new LinkCheckList();

		private SettingsManager alertSettings = new SettingsManager();
		
		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				isEnabled = value;
			}
		}
		
		public string TimeZoneId
		{
			get
			{
				return timeZoneId;
			}
			set
			{
				// Re-resolving is skipped only when the id is unchanged, a zone is already cached
				// and the mode is not server; "server" always re-resolves, because that zone is
				// read from the current data cache.
				if (!((timeZoneId == value) && (activeTimeZone != null) && (value != "server")))
				{
					timeZoneId = value;
					ApplyTimeZone();
				}
			}
		}
		
		/// <summary>
		/// Any exception, such as an unknown id or a null TradeApplication.Instance, leaves
		/// activeTimeZone null instead of propagating; server mode also yields null while the cache
		/// has no server zone id.
		/// </summary>
		public void ApplyTimeZone()
		{
			try
			{
				if (timeZoneId == "local")
				{
					activeTimeZone = TimeZoneInfo.Local;
				}
				else if (timeZoneId == "server")
				{
					activeTimeZone = ((TradeApplication.Instance.TradeManager.DCache.serverTimeZoneId != null) ? TimeZoneConverter.GetTimeZone(TradeApplication.Instance.TradeManager.DCache.serverTimeZoneId) : null);
				}
				else
				{
					activeTimeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
				}
			}
			catch
			{
				activeTimeZone = null;
			}
		}
		
		public void SetServerTimeZone(string serverTimeZoneId)
		{
			// A null or empty id clears the server zone instead of being passed to the converter.
			if (!string.IsNullOrEmpty(serverTimeZoneId))
			{
				ServerTimeZone = TimeZoneConverter.GetTimeZone(serverTimeZoneId);
			}
			else
			{
				ServerTimeZone = null;
			}
		}

		public TimeZoneInfo ActiveTimeZone
		{
			get
			{
				// Resolution is retried on every read while the cached zone is null, so a failing
				// id is looked up again each time.
				if (activeTimeZone == null)
				{
					ApplyTimeZone();
				}
				return activeTimeZone;
			}
		}
		
		public TimeZoneInfo ServerTimeZone
		{
			get
			{
				return serverTimeZone;
			}
			private set
			{
				serverTimeZone = value;
			}
		}
		
		/// <summary>
		/// Treats time as UTC. Without a resolved zone, and only in server mode with a cache, it
		/// adds the hour offset: 10:00 with TimeZoneOffset 3 becomes 13:00. Otherwise the time is
		/// returned unchanged. The field is read directly, so the lazy resolution in ActiveTimeZone
		/// does not run here.
		/// </summary>
		public DateTime ToLocalTime(DateTime time, DataCache2 dc)
		{
			if (activeTimeZone != null)
			{
				time = TimeZoneInfo.ConvertTimeFromUtc(time, activeTimeZone);
			}
			else if (timeZoneId == "server" && dc != null)
			{
				time = time.AddHours(dc.TimeZoneOffset);
			}
			return time;
		}
		
		/// <summary>
		/// A time in the user's zone (ticks) as UTC ticks, on the active connection.
		/// </summary>
		public long ConvertTime(long ticks)
		{
			// When no current cache exists, the null-conditional chain passes null, and server
			// mode without a zone then returns the ticks unchanged.
			return ToUtcTime(new DateTime(ticks, DateTimeKind.Unspecified), TradeApplication.Instance?.TradeManager?.DCache).Ticks;
		}

		public DateTime ToUtcTime(DateTime time, DataCache2 dc, bool checkTimeForDayHighLight = false)
		{
			if (time.Kind == DateTimeKind.Utc)
			{
				return time;
			}
			// TimeZoneInfo.ConvertTimeToUtc rejects a Local time paired with another source zone,
			// so the value is turned into Unspecified and read as wall time in the active zone.
			if (time.Kind == DateTimeKind.Local)
			{
				time = DateTime.SpecifyKind(time, DateTimeKind.Unspecified);
			}
			// ConvertTimeToUtc throws for a time skipped by a daylight jump, so such a time is
			// moved forward by the first rule's delta. For example, 02:30 in a zone jumping from
			// 02:00 to 03:00 with a one-hour delta becomes 03:30.
			if (checkTimeForDayHighLight && activeTimeZone != null)
			{
				TimeZoneInfo.AdjustmentRule[] adjustmentRules = activeTimeZone.GetAdjustmentRules();
				if (adjustmentRules.Length != 0)
				{
					TimeSpan daylightDelta = adjustmentRules[0].DaylightDelta;
					if (activeTimeZone.IsInvalidTime(time))
					{
						time = time.AddTicks(daylightDelta.Ticks);
					}
				}
			}
			
			// In server mode with no cache the time comes back unconverted. With a cache but no
			// zone, the offset is subtracted: 13:00 with TimeZoneOffset 3 gives 10:00 UTC.
			if (timeZoneId == "server")
			{
				if (dc != null)
				{
					
					if (activeTimeZone != null)
					{
						return TimeZoneInfo.ConvertTimeToUtc(time, activeTimeZone);
					}
					return time.AddHours(-dc.TimeZoneOffset);
				}
				return time;
			}
			if (activeTimeZone != null)
			{
				return TimeZoneInfo.ConvertTimeToUtc(time, activeTimeZone);
			}
			return time;
		}
		
		/// <summary>
		/// Assigning raises TimeZoneChanged with the new list, even when the same list is assigned
		/// again.
		/// </summary>
		public virtual List<InstrumentDescription> Instruments
		{
			get
			{
				return instruments;
			}
			set
			{
				instruments = value;
				if (timeZoneChanged != null)
				{
					timeZoneChanged(this, value);
				}
			}
		}

		/// <summary>
		/// Each accessor snapshots the delegate, builds the combined or reduced one, and swaps it
		/// in only if the field still holds the snapshot, retrying otherwise. This keeps concurrent
		/// subscribe and unsubscribe calls from overwriting each other without a lock; the other
		/// events do the same.
		/// </summary>
		public event FavoritesHandler TimeZoneChanged
		{
			add
			{
				FavoritesHandler handler = timeZoneChanged;
				FavoritesHandler handler2;
				do
				{
					handler2 = handler;
					FavoritesHandler value2 = (FavoritesHandler)Delegate.Combine(handler2, value);
					handler = Interlocked.CompareExchange(ref timeZoneChanged, value2, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				FavoritesHandler handler = timeZoneChanged;
				FavoritesHandler handler2;
				do
				{
					handler2 = handler;
					FavoritesHandler value2 = (FavoritesHandler)Delegate.Remove(handler2, value);
					handler = Interlocked.CompareExchange(ref timeZoneChanged, value2, handler2);
				}
				while (handler != handler2);
			}
		}
		
		public virtual string Label
		{
			get
			{
				return label;
			}
			set
			{
				label = value;
			}
		}
		
		public virtual string Tooltip
		{
			get
			{
				return tooltip;
			}
			set
			{
				tooltip = value;
			}
		}

		public event SettingsChangedHandler FavoritesChanged
		{
			add
			{
				SettingsChangedHandler handler = favoritesChanged;
				SettingsChangedHandler handler2;
				do
				{
					handler2 = handler;
					SettingsChangedHandler value2 = (SettingsChangedHandler)Delegate.Combine(handler2, value);
					handler = Interlocked.CompareExchange(ref favoritesChanged, value2, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				SettingsChangedHandler handler = favoritesChanged;
				SettingsChangedHandler handler2;
				do
				{
					handler2 = handler;
					SettingsChangedHandler value2 = (SettingsChangedHandler)Delegate.Remove(handler2, value);
					handler = Interlocked.CompareExchange(ref favoritesChanged, value2, handler2);
				}
				while (handler != handler2);
			}
		}
		
		public event Action<string, string> ListRenamed
		{
			add
			{
				Action<string, string> action = listRenamed;
				Action<string, string> action2;
				do
				{
					action2 = action;
					Action<string, string> value2 = (Action<string, string>)Delegate.Combine(action2, value);
					action = Interlocked.CompareExchange(ref listRenamed, value2, action2);
				}
				while (action != action2);
			}
			remove
			{
				Action<string, string> action = listRenamed;
				Action<string, string> action2;
				do
				{
					action2 = action;
					Action<string, string> value2 = (Action<string, string>)Delegate.Remove(action2, value);
					action = Interlocked.CompareExchange(ref listRenamed, value2, action2);
				}
				while (action != action2);
			}
		}

		public virtual FavoritesList Favorites
		{
			get
			{
				return favorites;
			}
			set
			{
				// Null and the current reference are ignored; FavoritesChanged fires only when a
				// different list object replaces the current one.
				if (value != null)
				{
					if ((object)favorites != value)
					{
						favorites = value;
						// Copying to a local means an unsubscribe between the null check and the
						// call cannot leave a null to invoke.
						SettingsChangedHandler handler = this.favoritesChanged;
						if (handler != null)
						{
							handler();
						}
						return;
					}
				}
			}
		}
		
		public void AddFavoritesList(string newName, List<InstrumentItem> list)
		{
			// Only this method goes through the virtual Favorites property; the other list methods
			// use the field, so an override of Favorites affects only this one.
			Favorites.AddList(newName, list);
			SettingsChangedHandler handler = this.favoritesChanged;
			if (handler != null)
			{
				handler();
			}
		}
		
		public void RemoveFavoritesList(string oldName)
		{
			// FavoritesChanged fires even when no list named oldName exists, because the result of
			// the removal is not checked.
			favorites.RemoveList(oldName);
			SettingsChangedHandler handler = this.favoritesChanged;
			if (handler != null)
			{
				handler();
			}
		}
		
		public void AppendFavoritesList(string newName, List<InstrumentItem> list)
		{
			favorites.AddList(newName, list);
			SettingsChangedHandler handler = this.favoritesChanged;
			if (handler != null)
			{
				handler();
			}
		}
		
		public void RenameFavoritesList(string oldName, string newName)
		{
			// A name clash shows a localized message box and returns with nothing renamed and no
			// event raised.
			if (FavoritesNameExists(newName))
			{
				MessageBoxes.ShowMessage(Localization2.TranslateWithParams("panels.BasketOrder.BasketOrderListCtrl.alredy exists..", new string[] { newName }, null), Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Rename Failed"), PromptButtons.OK, PromptIcon.None, true, null, null, true);
				return;
			}
			favorites.RenameList(oldName, newName);
			// A rename notifies ListRenamed with both names, not FavoritesChanged.
			listRenamed?.Invoke(oldName, newName);
		}
		
		public void AddInstrumentsToFavorite(string name, List<InstrumentItem> difference)
		{
			Favorite favorite = favorites[name];
			// A missing list, or a null or empty difference, changes nothing; no change event is
			// raised in any case.
			if (favorite != null && difference != null && difference.Count != 0)
			{
				favorite.Instruments.AddRange(difference);
			}
		}
		
		public string CreateUniqueListName()
		{
			// The loop appends the smallest free number from 1 to the translated base name; if
			// base1 and base2 exist, it returns base3.
			int num = 1;
			string text = Localization2.Translate("Panels.BasketOrders.BasketList.Name");
			while (FavoritesNameExists(text + num))
			{
				num++;
			}
			return text + num;
		}
		
		public bool FavoritesNameExists(string newName)
		{
			return favorites.ContainsName(newName);
		}
		
		public int ActiveTab
		{
			get
			{
				return activeTab;
			}
			set
			{
				activeTab = value;
			}
		}
		
		public SpreadPlan SelectedSpreadPlan
		{
			get
			{
				return selectedSpreadPlan;
			}
			private set
			{
				selectedSpreadPlan = value;
			}
		}
		
		public Account SelectedAccount
		{
			get
			{
				return selectedAccount;
			}
			private set
			{
				selectedAccount = value;
			}
		}
		
		public void SetAccount(Account account)
		{
			SelectedAccount = account;
		}

		// The names the login and the data cache give the selected account and spread plan.

		/// <summary>
		/// The session's main account: the selected one, else the first account of the active
		/// connection.
		/// </summary>
		public Account MainAccount
		{
			get
			{
				if (SelectedAccount != null)
				{
					return SelectedAccount;
				}
				// The fallback is not stored, so it is recomputed on each read and follows the
				// active connection; the result is null when any link or the account list is
				// missing or empty.
				List<Account> accounts = TradeApplication.Instance?.TradeManager?.DCache?.AccountCache?.GetAccounts();
				return accounts != null && accounts.Count > 0 ? accounts[0] : null;
			}
		}

		public void SetSpreadPlan(SpreadPlan spreadPlan)
		{
			SelectedSpreadPlan = spreadPlan;
		}

		public LinkCheckList PanelSettings => panelSettings;

		public SettingsManager AlertSettings => alertSettings;
	}
}
