using System;
using System.Collections.Generic;
using BalanceRecord = App.Panels.BalanceRecord;

namespace Core2
{
    /// <summary>
    /// Orders a backtest context's balance records by time, earliest first (the other rendering's BarsDataTimeComparer).
    /// </summary>
    public class BalanceRecordComparer : IComparer<BalanceRecord>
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
