using TradeHistory;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>The watchlist's rule check for one account: the session's rules allow the function for it (false without a session).</summary>
    public static class AccountRules
    {
        public static bool isAllowedRule(string rule, Account account)
        {
            var rules = TradeApplication.Instance?.TradeManager?.DCache?.Rules;
            return rules != null && rules.IsAllowed(rule, account);
        }
    }
}
