using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace Screens
{
    /// <summary>
    /// The value of the info bar editor's account property: the accounts the bar's account group shows and whether
    /// their values are shown added up (aggregated) rather than per account.
    /// </summary>
    public class AccountListValue
    {
        public AccountListValue(List<Account> accounts, bool aggregate)
        {
            Accounts = accounts ?? new List<Account>();
            Aggregate = aggregate;
        }

        public List<Account> Accounts { get; set; }

        public bool Aggregate { get; set; }

        public override string ToString()
        {
            return string.Join(", ", Accounts);
        }
    }
}
