using System.Collections.Generic;

namespace Accounts
{
    /// <summary>
    /// An omnibus account's own id, and its child accounts: the balance lines the server lists under it, one
    /// per child login.
    /// </summary>
    public partial class AccountInfo
    {
    }

    public partial class AccountBalance
    {
        /// <summary>The id of the child account of this line (its login looked up among the accounts; the login
        /// itself when no account of that login is known).</summary>
        public string AccountId
        {
            get
            {
                var account = TradeHistory.TradeApplication.Instance?.TradeManager?.AccountsStore?.GetByAccountLogin(Login);
                return account?.AccountId ?? Login;
            }
        }
    }
}
