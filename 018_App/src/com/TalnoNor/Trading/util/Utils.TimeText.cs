using System;
using Charting;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The script tools' helpers: a run time written in full, a new project's date, the console-compiler switch,
    /// and the current time of an alert row.
    /// </summary>
    public partial class Utils
    {
        /// <summary>
        /// The span's days, hours, minutes and seconds (FormatTimeSpan's SHORT_ALL_PERIODS) followed by the part
        /// below a second in milliseconds (or microseconds), e.g. "2s 15.3 ms" or "0.42 ms".
        /// </summary>
        public static string FormatValueToTimeSpan(TimeSpan span, EchoMode mode)
        {
            string units = FormatTimeSpan(span, TimePeriodsStringFormat.SHORT_ALL_PERIODS).Trim();
            TimeSpan belowSecond = TimeSpan.FromTicks(span.Ticks % TimeSpan.TicksPerSecond);
            if (belowSecond.Ticks == 0 && units.Length > 0)
                return units;
            string fraction = FormatTimeSpan(belowSecond, TimePeriodsStringFormat.ONE_PERIOD_SMALL_LIMITED);
            return units.Length > 0 ? units + " " + fraction : fraction;
        }

        /// <summary>Set while the program runs as the console compiler (RREB.exe /compile): files open without the conversion checks.</summary>
        public static bool isRunFromConsole;

        /// <summary>The current time as the program shows a date with its long time.</summary>
        public static string GetCurrentTimeStr()
        {
            return ServerTime.ToString(GetDateTimeFormat(PropertyKindB.DATE_TIME_LONG), Culture);
        }
    }
}
