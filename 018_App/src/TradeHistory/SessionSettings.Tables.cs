using System;

namespace TradeHistory
{
	public partial class SessionSettings
	{
		/// <summary>Quantities of pending data are written in a format of their own (no such setting here: false).</summary>
		public bool UsePendingDataFormat() => false;

		/// <summary>A time as the details pages and caches keep it (UTC as it is).</summary>
		public DateTime CorrectTimeForPageAndCache(DateTime utc, DataCache2 dc) => utc;
	}
}
