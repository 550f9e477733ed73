/*
 * Holds one login's balance under a name and formats the three values as one line of text.
 */
namespace Accounts
{
    public partial class AccountBalance
    {
        public string Name;
        public string Login;
        public double Balance;

        public override string ToString()
        {
            return string.Format("Name: {0} Login: {1} Balance {2}", Name, Login, Balance);
        }
    }
}
