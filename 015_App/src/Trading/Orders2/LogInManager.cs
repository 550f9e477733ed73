using com.TalnoNor.Trading.cache;

namespace Trading.Orders2
{
    /// <summary>
    /// The logged-in session as the account filter asks it: whether a function of the user's rules is on (the phone
    /// dealer's "application" and the users-admin function are such rules), and the session's data cache.
    /// </summary>
    internal class LogInManager
    {
        public static readonly LogInManager Instance = new LogInManager();

        public TradeHistory.DataCache2 DCache
        {
            get { return Charting.UserSession.Current?.DCache; }
        }

        public bool IsApplicationActivated(string functionName)
        {
            return Charting.UserSession.Current?.IsFunctionAllowed(functionName) ?? false;
        }

        public bool CanAccessFunc(string functionName, Account account)
        {
            return Charting.UserSession.Current?.IsFunctionAllowed(functionName, account) ?? false;
        }
    }
}
