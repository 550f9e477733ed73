using com.TalnoNor.Trading.cache;
using TradeHistory;

namespace OrderTypes
{
    /// <summary>
    /// Данные о подключении клиента
    /// </summary>
    public class LoginSession
    {
        private User currentUser;
        private string login;
        private string password;

        public User CurrentUser
        {
            get { return this.currentUser; }
            private set { this.currentUser = value; }
        }
        
        public string Login
        {
            get { return this.login; }
            private set { this.login = value; }
        }
        
        public string Password
        {
            get { return this.password; }
            private set { this.password = value; }
        }

        // The names other parts give the logged-in user and login.

        public User GetUser() => this.CurrentUser;

        public void SetLogin(string login)
        {
            this.Login = login;
        }

        public void SetPassword(string password)
        {
            this.Password = password;
        }

        /// <summary>
        /// Also pushes the user's account and its spread plan to the application session (a null
        /// user sets both to null), unless the login is the back tester's, whose user is not the
        /// terminal's.
        /// </summary>
        public void SetUser(User user, bool tester = false)
        {            
            this.CurrentUser = user;
            if (tester)
                return;

            var account = CurrentUser?.Account;
            TradeApplication.Instance.Session.SetAccount(account);
            TradeApplication.Instance.Session.SetSpreadPlan(account?.SpreadPlan);
        }
    }
}
