using System;

namespace com.TalnoNor.Trading.cache
{
	public partial class Session
	{
		/// <summary>The instrument details panel's form with the session's settings (their client settings convert the times).</summary>
		public string GetSessionPeriodTimeForInstrumentDetails(int sessionPeriodIndex, TradeHistory.SessionSettings sett, bool showSessionTime, bool showSessionName, TradeHistory.DataCache2 dc)
		{
			return GetSessionPeriodTimeForInstrumentDetails(sessionPeriodIndex, sett?.Client, showSessionTime, showSessionName, dc);
		}

		/// <summary>
		/// The session range of the day holding the time (GetSessionPeriodRange), with the extended periods when
		/// showExtendedSession; when the day has no such period and nextWhenNone is set, the first later day (up to a
		/// week on) that has one. MinValue for both ends when none qualifies.
		/// </summary>
		public (DateTime, DateTime) GetSessionPeriodRange(DateTime dateTimeUtc, bool showExtendedSession, bool nextWhenNone)
		{
			var range = GetSessionPeriodRange(dateTimeUtc, showExtendedSession);
			for (int day = 1; nextWhenNone && range.Item1 == DateTime.MinValue && day <= 7; day++)
			{
				range = GetSessionPeriodRange(dateTimeUtc.AddDays(day), showExtendedSession);
			}
			return range;
		}
	}
}
