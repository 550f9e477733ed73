/*
 * Keeps the login name, password and current user for one session. ApplyUser also passes the
 * user's primary account, and that account's spread plan, to application services.
 */
using System.Security;
using com.TalnoNor.Trading.cache;
using hv;

namespace Trading.Orders
{
    public class LoginSession
    {
        public User CurrentUser { get; private set; }
        public string Login { get; private set; }
        public SecureString Password { get; private set; }

        public void SetLogin(string login)
        {
            this.Login = login;
        }

        public void SetPassword(SecureString password)
        {
            this.Password = password;
        }

        public void ApplyUser(User user)
        {
            this.CurrentUser = user;
            // The null-conditionals mean a null user or account sends null onward instead of
            // throwing.
            Account primaryAccount = this.CurrentUser?.PrimaryAccount;
            AppContext.axjs.ugo.axnk.__na091bc38e6f34acbcfb3f715(primaryAccount);
            AppContext.axjs.ListService.wyn(primaryAccount?.SpreadPlan);
        }
    }
}
