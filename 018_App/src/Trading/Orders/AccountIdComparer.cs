/*
 * Orders accounts by the numeric value of their AccountId, so "9" sorts before "10"; a non-numeric
 * id makes int.Parse throw.
 */
using com.TalnoNor.Trading.cache;
using System.Collections.Generic;

namespace Trading.Orders {
    class AccountIdComparer : IComparer<Account>
    {
        public int Compare(Account x, Account y)
        {
            int firstValue = int.Parse(x.AccountId);
            int secondValue = int.Parse(y.AccountId);
            return firstValue.CompareTo(secondValue);
        }
    }
}
