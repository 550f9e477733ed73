/*
 * Models one instrument trading session: its time zone, its minute offset, its regular session
 * periods and a holiday calendar keyed by date. UpdateByMessage refreshes all of this from a
 * calendar message and also works out the server's current trading date and current period. The
 * query methods convert a UTC time into session-local time, shifted back by the offset. They then
 * pick the day's schedule, using a shortened holiday's own periods when it has any, and convert
 * period bounds back to UTC with the inverse shift.
 */
using App.Alerts;
using TradeHistory;
using OrderTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
	public partial class Session
	{
		public readonly int Id;

		/// <summary>
		/// Shared placeholder session with Id -1, returned where no real session exists.
		/// </summary>
		public static readonly Session Empty = new Session(-1, "EMPTY");

		public readonly string Name;

		public virtual bool BlockTrading { get; private set; }

		public TimeZoneInfo TimeZoneInfo { get; private set; }

		public DateTime SessionStartTimeInUtc { get; private set; }

		public DateTime ServerStartTimeInSession { get; private set; }

		public DateTime ServerTodayDate { get; private set; }

		public virtual SessionPeriod CurrentSessionPeriod { get; private set; }

        private int _timeOffset;
		/// <summary>
		/// Keyed by calendar date in session time. Both reads and replacement go through
		/// UpdateByMessage and the lookups below.
		/// </summary>
		public Dictionary<DateTime, HolidayDescription> _holidays = new Dictionary<DateTime, HolidayDescription>();
		private List<SessionPeriod> _sessionPeriods = new List<SessionPeriod>();
		

		public Session(int id, string name)
		{
			Id = id;
			Name = name;
		}

		/// <summary>
		/// Fields missing from the message keep their previous values, except BlockTrading, the
		/// time offset, the start time and the current period (sent as Priority).
		/// </summary>
		public void UpdateByMessage(SessionCalendarMessage msg)
		{
			BlockTrading = msg.IsClosed;

            if (!string.IsNullOrEmpty(msg.Comment))
                TimeZoneInfo = TimeZoneConverter.GetTimeZone(msg.Comment);

			if (msg.Periods != null)
				_sessionPeriods = msg.Periods;

			_timeOffset = msg.Offset;
			
			SessionStartTimeInUtc = msg.Date;
			// Without a time zone, the UTC start time is used as session time unchanged.
			ServerStartTimeInSession = TimeZoneInfo != null ? 
				TimeZoneInfo.ConvertTimeFromUtc(SessionStartTimeInUtc, TimeZoneInfo) : 
				SessionStartTimeInUtc;

			var serverTime = ServerStartTimeInSession;
			// Subtracting the offset assigns early hours to the previous trading date. For
			// example, with an offset of 60, a session time of 00:30 becomes 23:30 of the day
			// before, and that earlier date becomes ServerTodayDate.
			serverTime = serverTime.AddMinutes(-_timeOffset);
			ServerTodayDate = serverTime.Date;

            if (msg.Holidays != null)
				_holidays = msg.Holidays;

            // This must come after ServerTodayDate, the periods and the holidays are updated,
            // because the lookup reads all three. A missing Priority is looked up as -1.
            CurrentSessionPeriod = GetSessionPeriodByID(msg.Priority ?? -1);
        }

		public SessionPeriod GetTodayFirstMainPeriod()
		{
			var mainPeriods = FindSessionPeriodsForDate(ServerTodayDate).Item2;
			if (mainPeriods == null)
				return null;

			return mainPeriods.FirstOrDefault(m => m.IsMain);
		}

		public List<DayPeriods> GetTodayDayPeriods()
		{
			var mainPeriods = FindSessionPeriodsForDate(ServerTodayDate).Item2;
			if (mainPeriods == null)
				return null;

			return mainPeriods.Select(x => x.DayPeriod).ToList();
		}

		public string GetSessionPeriodTimeForInstrumentDetails(int sessionPeriodIndex, ClientSettings sett, bool showSessionTime, bool showSessionName, DataCache2 dc)
        {
            var daySchedule = FindSessionPeriodsForDate(ServerTodayDate);
			var dayOfWeek = daySchedule.Item1;
            var sessionPeriods = daySchedule.Item2;
            if (sessionPeriods == null)
				return null;

			for (int i = 0; i < sessionPeriods.Count; i++)
			{
				var ts = sessionPeriods[i];
				// When session times are requested and today is a non-working holiday, the first
				// pass of the loop returns the non-trading-day text instead of any period.
				var holiday = GetTodayHoliday();
				if (showSessionTime && holiday != null && holiday.HolidayType == DayType.NOT_WORKING)
				{
					return Charting.Localization2.Translate("InstrumentDetailsPanel.non trading day");
				}

				// Only the period at the requested position is formatted. An index outside the
				// day's list falls through and returns null.
				if (sessionPeriodIndex == i)
				{
					var s = "";
					if (showSessionTime)
					{
						// Period bounds are offsets from the trading date, converted to UTC and
						// then to the user's local time for display.
						var from = ServerTodayDate.Add(ts.GetBegin(dayOfWeek));
						var fromUtc = ConvertSessionTimeToUtc(from);
						var to = ServerTodayDate.Add(ts.GetEnd(dayOfWeek));
						var toUtc = ConvertSessionTimeToUtc(to);

						s = sett.ToLocalTime(fromUtc, dc).ToShortTimeString() + " - " + sett.ToLocalTime(toUtc, dc).ToShortTimeString();
					}

					if (showSessionName)
					{
						// Uses the period's own description when it has one, and otherwise a
						// localized name built from its SubType.
						s +=  (showSessionTime ? " / " :"") +(!string.IsNullOrEmpty(ts.Description) ? ts.Description : Charting.Localization2.Translate("InstrumentDetailsPanel." + ts.SubType));
						if (holiday != null && holiday.HolidayType == DayType.SHORTED)
							s += " (" + Charting.Localization2.Translate("InstrumentDetailsPanel.shortened") + ")";
                    }
						
					return s;
				}
			}
			return null;
		}
		
		public HolidayDescription GetTodayHoliday()
		{
			var date = ServerTodayDate;
			_holidays.TryGetValue(date, out var holiday);
			return holiday;
		}

		public List<HolidayDescription> GetSortedHolidays()
		{
			var l = _holidays.Values.ToList();
			l.Sort((a, b) => a.Date.CompareTo(b.Date));
			return l;
		}

		public static bool IsNotAllowedPeriodForHistoryBySession(SessionPeriod ts)
		{
			// Pre-market and after-market periods are left out of history ranges.
			return (ts.DayPeriod == DayPeriods.AFTER_MARKET) || (ts.DayPeriod == DayPeriods.BEFORE_MARKET);
		}
        

        public  (DateTime, DateTime) GetSessionPeriodRange(DateTime dateTimeUtc, bool showExtendedSession)
        {
            var sessionDateTimeWithOffset = ConvertTimeUtcToSession(dateTimeUtc);

            var daySchedule = FindSessionPeriodsForDate(sessionDateTimeWithOffset);
            var dayOfWeek = daySchedule.Item1;
            // Extended periods are kept only when showExtendedSession is set. Main periods are
            // always kept, minus the pre-market and after-market ones.
            var allowedSessionPeriods = daySchedule.Item2.Where(x => !IsNotAllowedPeriodForHistoryBySession(x)).ToList();
            if (!showExtendedSession)
            {
                allowedSessionPeriods = allowedSessionPeriods.Where(x => x.IsMain).ToList();
            }

            // A day with no qualifying period returns DateTime.MinValue for both ends.
            if (allowedSessionPeriods.Count == 0)
                return (DateTime.MinValue, DateTime.MinValue);
            
            var startOfSessionDate = sessionDateTimeWithOffset.Date;
            // The range runs from the begin of the first kept period to the end of the last,
            // following list order.
            var firstRange = GetStartEndOfSessionPeriodUtc(allowedSessionPeriods.First(), startOfSessionDate, dayOfWeek);
            var lastRange = GetStartEndOfSessionPeriodUtc(allowedSessionPeriods.Last(), startOfSessionDate, dayOfWeek);
            return (firstRange.Item1, lastRange.Item2);
        }

        public DateTime GetTradeDateCorrectedTimeUTC(DateTime tradeDateInServerTimeZone, ChartKind direction)
        {
            // The input is first read in the application's server time zone and converted to UTC
            // before the session-time lookup.
            var tradeDateInUTC = TimeZoneInfo.ConvertTimeToUtc(tradeDateInServerTimeZone, TradeApplication.Instance.Session.ServerTimeZone);

            var sessionDateTimeWithOffset = ConvertTimeUtcToSession(tradeDateInUTC);
            var daySchedule = FindSessionPeriodsForDate(sessionDateTimeWithOffset);
            var dayOfWeek = daySchedule.Item1;
            var allowedSessionPeriods = daySchedule.Item2;

            // SessionStart picks the first main period. Any other direction picks the last main
            // period that is not a clearing period.
            var sessionPeriod = direction == ChartKind.SessionStart ? 
                allowedSessionPeriods.FirstOrDefault(x => x.IsMain) :
                allowedSessionPeriods.LastOrDefault(x => x.IsMain && x.MainType != MainTypes.CLEARING);
            if (sessionPeriod == null)
                throw new Exception("There is no main session for current instrument and direction");

            var sessionTimeSpan = direction == ChartKind.SessionStart ? 
                sessionPeriod.GetBegin(dayOfWeek) :
                sessionPeriod.GetEnd(dayOfWeek);


            return ConvertSessionTimeToUtc(sessionDateTimeWithOffset.Date.Add(sessionTimeSpan));
        }

        private (OrderRole, List<SessionPeriod>) FindSessionPeriodsForDate(DateTime datetimeInSessionTimeZoneWithOffset)
        {
            var date = datetimeInSessionTimeZoneWithOffset.Date;
            _holidays.TryGetValue(date, out var holiday);
            // A shortened holiday with its own periods uses them with the real weekday. Without
            // them, it uses the regular periods with OrderRole.Holiday so the periods return their
            // holiday times. Every other date, including non-working holidays, gets the regular
            // periods.
            if (holiday != null && holiday.HolidayType == DayType.SHORTED)
            {
                if (holiday.SessionPeriods != null)
                    return ((OrderRole)datetimeInSessionTimeZoneWithOffset.DayOfWeek, holiday.SessionPeriods);
                else
                    return (OrderRole.Holiday, _sessionPeriods);
            }
            return ((OrderRole)datetimeInSessionTimeZoneWithOffset.DayOfWeek, _sessionPeriods);
        }

        private DateTime ConvertTimeUtcToSession(DateTime dateTimeUtc)
        {
            var tz = TimeZoneInfo;
            // Converts to the session zone when one is set, then subtracts the offset minutes.
            return (tz != null ? TimeZoneInfo.ConvertTimeFromUtc(dateTimeUtc, tz) : dateTimeUtc).AddMinutes(-_timeOffset);
        }

        private DateTime ConvertSessionTimeToUtc(DateTime dateTimeInSessionTimeZoneWithOffset)
        {
            // Undoes ConvertTimeUtcToSession by adding the offset back before converting from the
            // session zone to UTC.
            return TimeZoneInfo.ConvertTimeToUtc(dateTimeInSessionTimeZoneWithOffset.AddMinutes(_timeOffset), TimeZoneInfo);
        }

        public SessionPeriod FindSessionPeriod(DateTime datetimeUtc)
        {
            var currentPeriod = CurrentSessionPeriod;
            // Years below 1000 are treated as no real time and get the current period.
            if (datetimeUtc.Year < 1000)
                return currentPeriod;

            var sessionDateTimeWithOffset = ConvertTimeUtcToSession(datetimeUtc);

            var daySchedule = FindSessionPeriodsForDate(sessionDateTimeWithOffset);
            var dayOfWeek = daySchedule.Item1;
            var sessionPeriods = daySchedule.Item2;

            // On the current trading date, the known current period is preferred if it covers the
            // time. Otherwise the first period of that day's schedule that covers it is returned,
            // or null.
            if (ServerTodayDate == sessionDateTimeWithOffset.Date && currentPeriod != null &&
                currentPeriod.CheckSession(dayOfWeek, sessionDateTimeWithOffset))
                return currentPeriod;
            else
                return sessionPeriods.FirstOrDefault(x => x.CheckSession(dayOfWeek, sessionDateTimeWithOffset));
        }

        public (DateTime, DateTime) GetStartEndOfSessionPeriodUtc(SessionPeriod sessionPeriod, DateTime startOfSessionDate, OrderRole dayOfWeek)
        {
            var startTimeSpan = sessionPeriod.GetBegin(dayOfWeek);
            // Both bounds are offsets added to the given session-local date, so a period that ends
            // past midnight still uses that same start date.
            var sessionStart = startOfSessionDate.Add(startTimeSpan);
            var sessionStartTimeUtc = ConvertSessionTimeToUtc(sessionStart);

            var endTimeSpan = sessionPeriod.GetEnd(dayOfWeek);
            var sessionEnd = startOfSessionDate.Add(endTimeSpan);
            var sessionEndTimeUtc = ConvertSessionTimeToUtc(sessionEnd);

            return (sessionStartTimeUtc, sessionEndTimeUtc);
        }

        private SessionPeriod GetSessionPeriodByID(int periodId)
        {
            // Searches the regular periods first, then today's holiday periods, then the periods
            // of every holiday. The first period with a matching Id wins.
            var session = _sessionPeriods.FirstOrDefault(m => m.Id == periodId);
            if (session != null)
                return session;

            if (_holidays.TryGetValue(ServerTodayDate, out var holiday) && holiday.SessionPeriods != null)
                session = holiday.SessionPeriods.FirstOrDefault(m => m.Id == periodId);
            if (session != null)
                return session;

            return _holidays.Values.Where(x => x.SessionPeriods != null).SelectMany(x => x.SessionPeriods).FirstOrDefault(m => m.Id == periodId);
        }
    }
}
