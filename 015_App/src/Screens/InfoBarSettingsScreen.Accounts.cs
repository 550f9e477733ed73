using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace Screens
{
    public partial class InfoBarSettingsScreen
    {
        /// <summary>
        /// The accounts the info bar's account group names (by login, as the editor stores them: AccountLogin),
        /// in that order; a login the session no longer has is left out.
        /// </summary>
        private List<Account> GetAccounts(List<string> logins)
        {
            List<Account> accounts = new List<Account>();
            if (logins == null)
            {
                return accounts;
            }
            foreach (string login in logins)
            {
                Account account = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(login);
                if (account != null && !accounts.Contains(account))
                {
                    accounts.Add(account);
                }
            }
            return accounts;
        }
    }
}
