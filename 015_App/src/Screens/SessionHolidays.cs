using System;

namespace Screens
{
    /// <summary>
    /// The trading calendar the notices read: the last trading moment of a day. No session calendar (trading hours,
    /// holidays) comes with the data caches in this build, so a day trades to its end.
    /// </summary>
    public class SessionHolidays
    {
        internal static readonly SessionHolidays Current = new SessionHolidays();

        public DateTime GetLastTradingTime(DateTime date, TradeHistory.DataCache2 cache)
        {
            return date.Date.AddDays(1).AddSeconds(-1);
        }
    }
}
