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
    }
}
