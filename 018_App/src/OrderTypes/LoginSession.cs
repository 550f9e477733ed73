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
        /// Also pushes the user's account and its spread plan to the application session. A null
        /// user sets both to null.
        /// </summary>
        public void SetUser(User user)
        {            
            this.CurrentUser = user;

            var account = CurrentUser?.Account;
            TradeApplication.Instance.Session.SetAccount(account);
            TradeApplication.Instance.Session.SetSpreadPlan(account?.SpreadPlan);
        }
    }
}
