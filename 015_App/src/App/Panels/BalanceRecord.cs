using System;

namespace App.Panels
{
    /// <summary>
    /// One point of an account's balance history in a backtest context (BacktestContext's records, sorted by time for its
    /// returns). The other rendering of the same calculation (Panels/NullBacktestResults.CalculateStatistics, left out)
    /// reads the same members.
    /// </summary>
    public class BalanceRecord
    {
        /// <summary>When the balance was reached.</summary>
        public DateTime Time;

        /// <summary>The account's balance then.</summary>
        public double Equity;

        /// <summary>The trade that made it; empty, "0" or "N/A" for a withdrawal or deposit.</summary>
        public string TradeInfo;

        /// <summary>The amount taken out.</summary>
        public double Withdrawal;

        /// <summary>The amount put in.</summary>
        public double Deposit;
    }
}
