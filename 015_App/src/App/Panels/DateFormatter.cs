using System;
using Utils = com.TalnoNor.Trading.util.Utils;

namespace App.Panels
{
    /// <summary>Dates and times as the panels show them: in the user's date-time format.</summary>
    public static class DateFormatter
    {
        public static string FormatDateTime(DateTime value)
        {
            return value.ToString(Utils.getDateTimeFormat());
        }

        /// <summary>The time as the user reads it (FormatDateTime), shown beside a raw stored time.</summary>
        public static string Describe(DateTime value)
        {
            return FormatDateTime(value);
        }
    }
}
