using System.Security;
using TradeHistory;

namespace Screens
{
    /// <summary>
    /// The password a connection logged in with (its data cache's LoginInfo), as the change-password window reads and
    /// replaces it: the old password it checks the typed one against, and the new one it keeps after a change.
    /// </summary>
    public class SessionPasswordStore
    {
        private readonly DataCache2 cache;

        public SessionPasswordStore(DataCache2 cache)
        {
            this.cache = cache;
        }

        /// <summary>The login's password; null when none is kept.</summary>
        public SecureString GetPasswordSecure()
        {
            string password = cache?.LoginInfo?.Password;
            return password == null ? null : SecureStringHelper.ToSecureString(password);
        }

        /// <summary>The login's password as text (the success text may show it in its {0}).</summary>
        public string GetPasswordFromPm()
        {
            return cache?.LoginInfo?.Password;
        }

        public void SetPasswordFromPm(SecureString password)
        {
            cache?.LoginInfo?.SetPassword(password == null ? null : SecureStringHelper.ToUnsecureString(password));
        }
    }
}
