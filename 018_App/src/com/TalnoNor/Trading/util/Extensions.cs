using System;
using TradeHistory;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Small helpers called on a value: a number read from report text, a user time in server terms.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The number in a report cell ("." or "," as the decimal point). With orZero an empty or
        /// unreadable text gives 0 instead of a FormatException.
        /// </summary>
        public static double toDouble(this string text, bool orZero = false)
        {
            if (!orZero)
            {
                return Utils.ParseNumber(text);
            }
            try
            {
                return string.IsNullOrWhiteSpace(text) ? 0.0 : Utils.ParseNumber(text);
            }
            catch (FormatException)
            {
                return 0.0;
            }
        }

        /// <summary>
        /// A time the user gave (in the zone he sees) as the server keeps it, for a request to the
        /// server of that connection.
        /// </summary>
        public static DateTime fromTimeToConstLocalTime(this DateTime time, DataCache2 dataCache, bool checkTimeForDayHighLight)
        {
            return Charting.AppContext.Instance.GetSettings().ToServerTime(time, dataCache, checkTimeForDayHighLight);
        }
    }
}
