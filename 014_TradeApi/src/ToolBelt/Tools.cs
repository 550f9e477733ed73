using System;

namespace TradeApi.ToolBelt
{
    /// <summary>
    /// Helpers for scripts.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Converts times between UTC and the time zone the user chose in the program's settings
        /// (the local zone while no settings are loaded).
        /// </summary>
        public static class TimeConvertor
        {
            private static TimeZoneInfo CurrentTimeZone
            {
                get
                {
                    var context = Charting.AppContext.Instance;
                    return context != null ? context.GetTimeZone() ?? TimeZoneInfo.Local : TimeZoneInfo.Local;
                }
            }

            /// <summary>
            /// The UTC time as it reads in the program's time zone.
            /// </summary>
            public static DateTime UtcToCurrentTimeZone(DateTime utcDateTime)
            {
                return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc), CurrentTimeZone);
            }

            /// <summary>
            /// The time read in the program's time zone, as UTC.
            /// </summary>
            public static DateTime СurrentTimeZoneToUtc(DateTime dateTime)
            {
                return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified), CurrentTimeZone);
            }
        }
    }
}
