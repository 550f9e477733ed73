using com.TalnoNor.Trading.cache;

namespace App.MutualClosing
{
    /// <summary>The key a report names an account by (its login; empty for no account).</summary>
    public static class AccountKeys
    {
        public static string GetKey(Account account)
        {
            return account == null ? string.Empty : account.AccountLogin ?? string.Empty;
        }
    }
}
