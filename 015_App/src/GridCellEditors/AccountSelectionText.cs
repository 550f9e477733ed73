using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using OrderTypes;

namespace GridCellEditors
{
    /// <summary>
    /// What the account and time-frame cell editors read from their values: the accounts a cell
    /// can choose from, the accounts its text names, and the number a time-frame cell keeps.
    /// </summary>
    public static class AccountSelectionText
    {
        /// <summary>
        /// The session's accounts (by account name) offered for a choice: closed accounts only when
        /// includeInactive is set. The two other flags are passed as (true, false) by the one caller
        /// and nothing tells what they switch; the list is the same either way.
        /// </summary>
        public static List<Account> GetGeneral(this Dictionary<string, Account> accounts, bool includeInactive, bool flag2, bool flag3)
        {
            List<Account> result = new List<Account>();
            if (accounts == null)
                return result;
            foreach (Account account in accounts.Values)
            {
                if (account == null || result.Contains(account))
                    continue;
                if (!includeInactive && account.AccountTradeStatus == TradingStatus.Closed)
                    continue;
                result.Add(account);
            }
            return result;
        }

        /// <summary>
        /// The accounts a cell's text names (the names joined by Account.AccountsSeparator, as
        /// Account.GetAccountsNames writes them), looked up by key, else by account id.
        /// </summary>
        public static List<Account> ParseSelection(this Dictionary<string, Account> accounts, string text)
        {
            List<Account> result = new List<Account>();
            if (accounts == null || string.IsNullOrEmpty(text))
                return result;
            foreach (string part in text.Split(Account.AccountsSeparator))
            {
                string name = part.Trim();
                Account account;
                if (!accounts.TryGetValue(name, out account))
                    account = accounts.Values.FirstOrDefault(a => a != null && a.AccountId == name);
                if (account != null && !result.Contains(account))
                    result.Add(account);
            }
            return result;
        }
    }
}
