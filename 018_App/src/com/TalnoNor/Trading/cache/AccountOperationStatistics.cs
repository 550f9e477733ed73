using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using TradeHistory;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The day's figures of one account that its profit target is measured with: the target the
    /// server sets for the account (rule VALUE_DAILY_PROFIT_TARGET) and the sums of the account
    /// operations (deposits, withdrawals, transfers, fees ...) the connection reports for it today
    /// (message 88). It listens to the account's data cache from its creation on.
    /// </summary>
    public class AccountOperationStatistics
    {
        private readonly Account account;
        private readonly Dictionary<AccountOperationType, double> sums = new Dictionary<AccountOperationType, double>();
        private DateTime day = DateTime.Today;

        public AccountOperationStatistics(Account account)
        {
            this.account = account;
            if (account.DataCache != null)
            {
                account.DataCache.AccountOperation += OnAccountOperation;
            }
        }

        /// <summary>
        /// The account's daily profit target; null when the server sets none.
        /// </summary>
        public double? ProfitTarget
        {
            get { return account.DataCache?.Rules?.getRuleDoubleValue(RulesSet.VALUE_DAILY_PROFIT_TARGET, account); }
        }

        /// <summary>
        /// The sum of today's amounts of the account's operations of the given type (0 when none came).
        /// </summary>
        public double GetOperationsSum(AccountOperationType type)
        {
            lock (sums)
            {
                ResetOnNewDay();
                double sum;
                return sums.TryGetValue(type, out sum) ? sum : 0.0;
            }
        }

        private void OnAccountOperation(DataCache2 sender, AccountOperationMessage message)
        {
            if (message == null || message.AccountID != account.AccountId || !message.Amount.HasValue)
            {
                return;
            }
            if (message.CreatedAt.HasValue && message.CreatedAt.Value.ToLocalTime().Date != DateTime.Today)
            {
                return;
            }
            lock (sums)
            {
                ResetOnNewDay();
                var type = (AccountOperationType)message.OperationType;
                double sum;
                sums.TryGetValue(type, out sum);
                sums[type] = sum + message.Amount.Value;
            }
        }

        private void ResetOnNewDay()
        {
            if (day != DateTime.Today)
            {
                sums.Clear();
                day = DateTime.Today;
            }
        }
    }
}
