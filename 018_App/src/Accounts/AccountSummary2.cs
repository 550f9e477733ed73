/*
 * Plain holder of an account's name, login and balance, with ToString giving all three on one
 * line.
 */
namespace Accounts
{
    public class AccountSummary2
    {
        public string Name;
        public string Login;
        public double Balance;

        public override string ToString()
        {
            return string.Format("Name: {0} Login: {1} Balance {2}", this.Name, this.Login,this.Balance);
        }
    }
}
