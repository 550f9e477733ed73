/*
 * A Message with code 85 that describes one calendar entry: calendar id and name, a date, session
 * periods, an offset, a closed flag, a comment, an optional priority and holidays keyed by date.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;

namespace App.Alerts
{
    public class SessionCalendarMessage : Message
    {
        public int CalendarId = 0;
        public string CalendarName = "";

        // The names the data cache reads: the session the calendar belongs to.

        public DateTime Date;
        /// <summary>
        /// Starts null, unlike Holidays, which starts as an empty map, so readers must check
        /// Periods for null before iterating.
        /// </summary>
        public List<SessionPeriod> Periods = null;
        public int Offset = 0;
        public bool IsClosed = false;
        public string Comment = null;
        private int? priority;
        public int? Priority
        {
            get
            {
                return priority;
            }

            set
            {
                priority = value;
            }
        }

        public Dictionary<DateTime, HolidayDescription> Holidays = new Dictionary<DateTime, HolidayDescription>();

        public SessionCalendarMessage()
        {
            Code = 85;
        }
    }
}
