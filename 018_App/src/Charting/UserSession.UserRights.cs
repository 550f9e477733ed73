namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// IsFunctionAllowed(name, User) is an extension rather than a UserSession overload so that
    /// the many IsFunctionAllowed(name, null) calls keep meaning the Account overload.
    /// </summary>
    public static class UserSessionUserRights
    {
        /// <summary>The rule for that user: any connected vendor allows it for one of his accounts.</summary>
        public static bool IsFunctionAllowed(this Charting.UserSession session, string name, User user)
        {
            TradeHistory.TradingDataManager manager = session?.Manager;
            return manager != null && manager.IsAllowedForUser(name, user);
        }
    }
}
