using com.TalnoNor.Trading.cache;
using Charting;

namespace Instruments2
{
    /// <summary>
    /// The rules of the account link between panels: which account a link may carry, whether a panel may link
    /// several accounts at once, and whether the terminal-wide account filter holds the accounts instead.
    /// </summary>
    public partial class ActionGate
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

        /// <summary>
        /// The terminal-wide account filter (per trader or by user group; none by default), as 018's account
        /// filter provider keeps it. While it is on, the accounts the panels show come from that filter: a
        /// panel does not push its own account choice out to linked panels.
        /// </summary>
        public static Trading.Orders.TerminalMode DefaultSelectionMode { get; set; }

        /// <summary>The terminal-wide account filter is on (DefaultSelectionMode is not None).</summary>
        public static bool IsEnabled()
        {
            return DefaultSelectionMode != Trading.Orders.TerminalMode.None;
        }
    }
}
