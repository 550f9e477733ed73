/*
 * Serializable description of one holiday: its date, its day type and any replacement session
 * periods.
 */
using System;
using System.Collections.Generic;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public class HolidayDescription
    {
        public string Name;

        public DateTime Date;

        public DayType HolidayType;

        public List<SessionPeriod> SessionPeriods;
    }
}
