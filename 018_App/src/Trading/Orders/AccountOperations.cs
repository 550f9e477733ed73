/*
 * Holds one account's latest figures from AccountUpdateMessage2. Load copies the account and the
 * optional amount and fills a table keyed by operation type, which GetAmount reads, returning zero
 * for types never received. Reset empties only that table and leaves Account and Amount as they
 * were.
 */
using ap;
using com.TalnoNor.Trading.message;
using System.Collections.Generic;

namespace Trading.Orders
{
    public class AccountOperations
    {
        private SingleKind account;
        private double? amount;
        private readonly Dictionary<AccountOperationType, double> amounts;

        public SingleKind Account
        {
            get { return account; }
            set { account = value; }
        }
        public double? Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        public AccountOperations() 
        {
            amounts = new Dictionary<AccountOperationType, double>();
        }

        internal void Load(AccountUpdateMessage2 message)
        {
            Account = message.Account;

            // A message without an amount keeps the previously loaded Amount instead of clearing
            // it.
            if (message.Amount.HasValue)
            {
                Amount = message.Amount;
            }

            foreach (var currency in message.Entries)
            {
                // Entries whose operation code is not a defined AccountOperationType are skipped,
                // and a later entry with the same type overwrites an earlier one.
                if (System.Enum.IsDefined(typeof(AccountOperationType), (AccountOperationType)currency.OperationType))
                {
                    amounts[(AccountOperationType)currency.OperationType] = currency.Value;
                }
            }
        }

        internal double GetAmount(AccountOperationType accountOperationType)
        {
            if (amounts.TryGetValue(accountOperationType, out var exposure))
            {
                return exposure;
            }

            return 0;
        }

        public void Reset()
        {
            amounts.Clear();
        }
    }
}
