using System;
using com.TalnoNor.Trading.cache;
using Charting;

namespace TradeHistory
{
	/// <summary>
	/// The user's session settings as the panels read them (AppContext...GetSettings()): the display
	/// language, whether quantities are shown in lots, and the times converted to the user's time
	/// zone. The time zone, the favourites and the selected account are those of the application's
	/// ClientSettings (TradeApplication.Session), which this forwards to.
	/// </summary>
	public partial class SessionSettings
	{
		private bool quantityInLots = true;

		private bool volumeInMillions;

		internal SessionSettings()
		{
		}

		/// <summary>
		/// The application's client settings; null before the application starts.
		/// </summary>
		public ClientSettings Client
		{
			get
			{
				return TradeApplication.Instance?.Session;
			}
		}

		#region language

		/// <summary>
		/// The display language (a locale code such as "en"); setting it switches the texts.
		/// </summary>
		public string Language
		{
			get
			{
				return Localization2.CurrentLocale;
			}
			set
			{
				Localization2.CurrentLocale = value;
			}
		}

		#endregion

		#region quantities: in lots or in units

		/// <summary>
		/// Whether quantities and amounts are shown and entered in lots (else in units).
		/// </summary>
		public bool IsQuantityInLots
		{
			get
			{
				return this.quantityInLots;
			}
			set
			{
				this.quantityInLots = value;
			}
		}
		public bool AmountInUnit() { return !this.IsQuantityInLots; }

		/// <summary>
		/// Whether large volumes are shown in millions.
		/// </summary>
		public bool isShowVolumeInMillions()
		{
			return this.volumeInMillions;
		}

		public void SetShowVolumeInMillions(bool value)
		{
			this.volumeInMillions = value;
		}

		#endregion

		#region the account prices and spreads are shown for

		public Account CurAccount
		{
			get
			{
				return this.Client?.SelectedAccount;
			}
		}

		#endregion

		#region times in the user's time zone

		public TimeZoneInfo GetTimeZone()
		{
			return this.Client?.ActiveTimeZone ?? TimeZoneInfo.Local;
		}

		public void SetTimeZone(string timeZoneId)
		{
			ClientSettings client = this.Client;
			if (client != null)
			{
				client.TimeZoneId = timeZoneId;
			}
		}

		public string GetTimeZoneId() { return this.Client?.TimeZoneId; }

		public System.Collections.Generic.List<string> TimeZonesIds { get { return this.Client?.TimeZoneIds; } }

		public string GetTimeZoneName()
		{
			return this.GetTimeZone().DisplayName;
		}

		/// <summary>
		/// A UTC time as the user sees it.
		/// </summary>
		public DateTime ToLocalTime(DateTime utc, DataCache2 dc)
		{
			ClientSettings client = this.Client;
			return client != null ? client.ToLocalTime(utc, dc) : utc.ToLocalTime();
		}

		/// <summary>A UTC time as the user sees it, as text (the date with the long time, as the tables write times).</summary>
		public string GetConvertedTimeString(DateTime utc, DataCache2 dc)
		{
			return this.ToLocalTime(utc, dc).ToString(com.TalnoNor.Trading.util.Utils.GetDateTimeFormat(PropertyKindB.DATE_TIME_LONG));
		}

		/// <summary>
		/// A time the user entered, in UTC as the server keeps it.
		/// </summary>
		public DateTime ToServerTime(DateTime time, DataCache2 dc, bool checkTimeForDayHighLight = false)
		{
			ClientSettings client = this.Client;
			return client != null ? client.ToUtcTime(time, dc, checkTimeForDayHighLight) : time.ToUniversalTime();
		}
		/// <summary>A server (UTC) time as the user sees it for that account's connection (an order's expiry in the ladder).</summary>
		public DateTime ConvertToAccountTime(DateTime utc, Account account) { return this.ToLocalTime(utc, account?.DataCache); }
		// Hashed names the 015 panels call these by (the lots switch; a user time to UTC with the flag).

		/// <summary>
		/// Milliseconds since 1970-01-01 UTC as the user sees them.
		/// </summary>
		public DateTime FromUnixTime(long unixMilliseconds, DataCache2 dc)
		{
			return this.ToLocalTime(new DateTime(com.TalnoNor.Trading.util.Utils.tomilliseconds(unixMilliseconds), DateTimeKind.Utc), dc);
		}

		#endregion

		#region favourites

		public LorbeVik.Cache.Instruments.FavoritesList GetFavorites()
		{
			return this.Client?.Favorites;
		}

		#endregion
	}
}
