using com.TalnoNor.Trading.cache;
using Charting;

namespace Instruments2
{
    /// <summary>
    /// The rules of the account link between panels: which account a link may carry and whether a panel may link
    /// several accounts at once.
    /// </summary>
    public static class ActionGate
    {
        /// <summary>
        /// A real account: not null and not the lookups' "All accounts" placeholder.
        /// </summary>
        public static bool IsValidAccount(Account account)
        {
            return account != null && !Account.IsAllLookupAccount(account);
        }

        /// <summary>
        /// The user works with several accounts (not a single-account login), so a link may carry more than one.
        /// </summary>
        public static bool IsMultiAccountMode()
        {
            UserSession session = UserSession.Current;
            return session != null && !session.IsSingleAccount;
        }
    }
}
