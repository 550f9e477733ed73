using Accounts2;
using TradeHistory;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The names the portfolio-management account table reads an account store by: its portfolio
    /// context (the connection's portfolio manager, whose current group assigns the accounts to
    /// account groups) and the accounts' day figures (kept on the accounts themselves).
    /// </summary>
    public static class AccountRepositoryContext
    {
        /// <summary>
        /// The portfolio manager of the store's connection; for the aggregated store, the one of the
        /// session's active connection.
        /// </summary>
        public static App.Portfolio.PortfolioCache GetGlobalContext(this IAccountRepository repository)
        {
            DataCache2 cache = (repository as Accounts2.AccountCache)?.OwnerCache ?? Charting.UserSession.Current?.DCache;
            return cache?.DepthCache;
        }

        /// <summary>The accounts' status figures: the store itself (each account carries its own).</summary>
        public static IAccountRepository statuses(this IAccountRepository repository) => repository;

        /// <summary>The account of a login (its id when no login matches).</summary>
        public static Account GetAccount(this IAccountRepository repository, string login)
        {
            return repository.GetByAccountLogin(login) ?? repository.FindAccountById(login);
        }

        /// <summary>
        /// Today's return of the account in percent: today's realized P/L plus the open P/L, over the
        /// balance the day started with (the balance less today's realized P/L); NaN without an
        /// account or with a zero starting balance.
        /// </summary>
        public static double getReturnToday(this IAccountRepository repository, Account account)
        {
            if (account == null)
                return double.NaN;
            double startBalance = account.Balance - account.TodayRealizedPNL;
            if (startBalance == 0 || double.IsNaN(startBalance))
                return double.NaN;
            return (account.TodayRealizedPNL + account.Profit) / startBalance * 100.0;
        }
    }
}
