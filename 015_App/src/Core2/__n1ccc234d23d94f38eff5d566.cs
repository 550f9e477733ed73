using System;
using System.Collections.Generic;
using BalanceRecord = App.Panels.__nb216cf689166269d6e37cb81;

namespace Core2
{
    /// <summary>
    /// Orders a backtest context's balance records by time, earliest first (the other rendering's BarsDataTimeComparer).
    /// </summary>
    public class __n1ccc234d23d94f38eff5d566 : IComparer<BalanceRecord>
    {
        public int Compare(BalanceRecord x, BalanceRecord y)
        {
            if (ReferenceEquals(x, y))
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;
            return DateTime.Compare(x.Time, y.Time);
        }
    }
}
