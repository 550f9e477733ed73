/*
 * Converts between DateTime tick counts and two integer scales, whole seconds from the start of
 * 1970 and days from the start of 1900. It builds the tick size of a second and a day, and both
 * starting points, from DateTime constructors on every call.
 */
using System;

namespace DateEncoding
{
    class JulianDateConverter
    {
        private static long TicksPerSecond
        {
            get
            {
                DateTime dateTime = new DateTime(1, 1, 1, 0, 0, 1, 0);
                return dateTime.Ticks;
            }
        }

        private static long TicksPerDay
        {
            get
            {
                DateTime dateTime = new DateTime(1, 1, 2, 0, 0, 0, 0);
                return dateTime.Ticks;
            }
        }

        private static long YearStartTicks(int year)
        {
            DateTime dateTime = new DateTime(year, 1, 1, 0, 0, 0);
            return dateTime.Ticks;
        }

        internal static int TicksToUnixSeconds(long dt)
        {
            return (int)((dt - JulianDateConverter.YearStartTicks(1970)) / JulianDateConverter.TicksPerSecond);
        }

        internal static long UnixSecondsToTicks(int timevalue)
        {
            return JulianDateConverter.YearStartTicks(1970) + timevalue * JulianDateConverter.TicksPerSecond;
        }

        internal static int TicksToDayCount(long dt)
        {
            // The day count is rounded up, so a tick value half a day after the 1900 start gives
            // 1, and one exactly at midnight of the following day also gives 1.
            return (int)Math.Ceiling((double)(dt - JulianDateConverter.YearStartTicks(1900)) / JulianDateConverter.TicksPerDay);
        }

        internal static long DayCountToTicks(int date)
        {
            return JulianDateConverter.YearStartTicks(1900) + date * JulianDateConverter.TicksPerDay;
        }
    }
}
