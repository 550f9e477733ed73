using com.TalnoNor.Trading.cache;

namespace Subscription
{
    /// <summary>
    /// One account's share in a strategy subscription: the account and the percentage of it the
    /// subscription invests (the accounts step's editor value, 0.01 to 99).
    /// </summary>
    public class AccountAmount
    {
        public AccountAmount(Account account, double amount)
        {
            Account = account;
            Amount = amount;
        }

        public Account Account { get; }

        public double Amount { get; }
    }
}
