using System;

namespace App.Panels
{
    /// <summary>
    /// One point of an account's balance history in a backtest context (BacktestContext's records, sorted by time for its
    /// returns). The members keep their hashed names, as the context calls them; the other rendering of the same
    /// calculation (Panels/NullBacktestResults.CalculateStatistics, left out) reads them as Time, Equity, TradeInfo,
    /// Withdrawal and Deposit.
    /// </summary>
    public class BalanceRecord
    {
        /// <summary>When the balance was reached (Time).</summary>
        public DateTime __nd1fcb9319a64b0369628672a;

        /// <summary>The account's balance then (Equity).</summary>
        public double __n70aa2e203575343b5743e44d;

        /// <summary>The trade that made it; empty, "0" or "N/A" for a withdrawal or deposit (TradeInfo).</summary>
        public string __nc9391aa4fce3a0184f77e263;

        /// <summary>The amount taken out (Withdrawal).</summary>
        public double __n951b7ca4e7e28487e2f2dd33;

        /// <summary>The amount put in (Deposit).</summary>
        public double __nab0430440edbbbc85fce22b2;
    }
}
