/*
 * Describes one trading session period with begin and end times for each OrderRole index, plus its
 * type, allowed order types and allowed operations. CheckSession adds that index's begin and end
 * to the date of the given local time. It then reports whether the time lies in the half-open
 * range from begin up to, but not including, end. Both arrays are indexed by casting OrderRole to
 * int. The constructor that takes a single begin and end fills eight identical slots.
 */
using System;
using System.Text;
using System.Collections.Generic;
using OrderTypes;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public class SessionPeriod
    {
        public readonly int Id;
        public string Description { get; set; } = string.Empty;
        public DayPeriods DayPeriod;
        private TimeSpan[] begins;
        private TimeSpan[] ends;
        public MainTypes MainType { get; set; }
        public SubTypes SubType { get; set; }
        public bool isIntraday { get; set; }
        public bool DecreaseOnlyPositionCount { get; set; }
        public List<int> AllowedOrderTypes { get; set; } = new List<int>(); // если список пустой, то все разрешены. 
        public SessionOpeartions AllowedOperations { get; set; }
        public bool CheckSession(OrderRole dayOfWeek, DateTime datetimeInSessionTimeZoneWithOffset)
        {
            DateTime dayDate = datetimeInSessionTimeZoneWithOffset.Date;
            TimeSpan sessionBegin = GetBegin(dayOfWeek);
            TimeSpan sessionEnd = GetEnd(dayOfWeek);

            // Equal begin and end means there is no session for that index, so the check returns
            // false.
            if (sessionBegin == sessionEnd)
                return false;
            DateTime dtBegin = dayDate + sessionBegin;
            DateTime dtEnd = dayDate + sessionEnd;
            // A period that crosses midnight (end earlier than begin) fails dtBegin < dtEnd and
            // never matches. Example: begin 10:00, end 18:45 and time 18:45 give false, because
            // the end is excluded.
            return dtBegin < dtEnd && dtBegin <= datetimeInSessionTimeZoneWithOffset && datetimeInSessionTimeZoneWithOffset < dtEnd;
        }
        public TimeSpan GetBegin(OrderRole dayOfWeek)
        {
            return this.begins[(int)dayOfWeek];
        }

        public TimeSpan GetEnd(OrderRole dayOfWeek)
        {
            return this.ends[(int)dayOfWeek];
        }

        /// <summary>Options may be exercised on their last trade date in this period (no period of this server says so).</summary>
        public bool IsAllowedExerciseOnLastTradeDate => false;

        public bool IsMain
        {
            get
            {
                return this.DayPeriod == DayPeriods.MAIN;
            }
        }

        public static bool IsMainType(MainTypes type)
        {
            // Only these six MainTypes values count as main; any other value returns false.
            return type == MainTypes.AUCTION_OPEN || type == MainTypes.MAIN_CONTINUOUS1 || type == MainTypes.IN_BETWEEN_CLEARING || type == MainTypes.MAIN_CONTINUOUS2 || type == MainTypes.AUCTION_CLOSE || type == MainTypes.CLEARING;
        }

        public SessionPeriod(int id, string description, DayPeriods dayPeriod, TimeSpan[] begins, TimeSpan[] ends)
        {
            this.Id = id;
            this.Description = description;
            this.DayPeriod = dayPeriod;
            this.begins = begins;
            this.ends = ends;
        }

        public SessionPeriod(int id, string description, DayPeriods dayPeriod, TimeSpan begin, TimeSpan end)
        {
            this.Id = id;
            this.Description = description;
            this.DayPeriod = dayPeriod;
            // Eight slots, so casts from 0 through 7 index safely; a larger value throws
            // IndexOutOfRangeException in GetBegin and GetEnd.
            this.begins = new TimeSpan[] { begin, begin, begin, begin, begin, begin, begin, begin };
            this.ends = new TimeSpan[] { end, end, end, end, end, end, end, end };
        }

        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            str.AppendLine(string.Format("Id:{0};", Id));
            str.AppendLine(string.Format("DayPeriod: {0};", DayPeriod));
            str.AppendLine(string.Format("MainType: {0};", MainType));
            // Loops over the length of begins and reads ends with the same index, so ends must be
            // at least as long as begins.
            for (int i = 0; i < this.begins.Length; i++)
            {
                str.AppendLine(string.Format("{0} ({1} - {2});", ((OrderRole)i), this.begins[i], this.ends[i]));
            }
            return str.ToString();
        }
    }
}
