using System.Collections.Generic;
using System.Linq;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The transfer form's names for the user: the user itself, the accounts he may use (every account of his
    /// connection, as an administrator sees them) and his own accounts of a kind (all of them for no kind).
    /// </summary>
    public partial class User
    {
        public User AsUser() => this;

        public List<Account> GetAvailableAccounts(bool addMAM, bool addLinked, bool addSpread)
        {
            return DataCache?.AccountCache?.GetFilteredAccounts(addMAM, addLinked, addSpread) ?? new List<Account>(Accounts);
        }

        public List<Account> GetDefaultAccounts(AccountType? accountType)
        {
            return Accounts.Where(account => accountType == null || account.AccountType == accountType).ToList();
        }
    }
}
