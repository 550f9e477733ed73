using com.TalnoNor.Trading.controls.AdvancedStyle;
using System.Collections.Generic;
using System.Linq;
using Connections;

namespace App.Portfolio
{
    /// <summary>
    /// The returns panel's names for its requests' outcome, the accounts they were sent for and its drop-down
    /// button's look.
    /// </summary>
    public static class ReturnsNames
    {
        extension(AdvancedButtonStyle)
        {
        }

        public static bool IsSuccess(this Connection.IBrokerResponseCase response)
        {
            return response != null && response.IsSuccessful();
        }

        /// <summary>The session's account with that id (its key, else its AccountId); null when none.</summary>
        public static com.TalnoNor.Trading.cache.Account GetAccount(this Dictionary<string, com.TalnoNor.Trading.cache.Account> accounts, string accountId)
        {
            if (accounts == null || accountId == null)
                return null;
            com.TalnoNor.Trading.cache.Account account;
            if (accounts.TryGetValue(accountId, out account))
                return account;
            return accounts.Values.FirstOrDefault(a => a != null && a.AccountId == accountId);
        }

        /// <summary>The account the request was sent for.</summary>
        public static string GetAccountId(this Connection.IBrokerResponseCase response)
        {
            return (response as TerminalMessage)?.AccountId;
        }
    }
}
