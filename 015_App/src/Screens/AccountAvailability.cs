using System;
using com.TalnoNor.Trading.cache;

namespace Screens
{
    /// <summary>
    /// Whether an account can be traded now, as the main window decides it (it registers its check at start; a
    /// second call replaces it).
    /// </summary>
    public static class AccountAvailability
    {
        private static Func<Account, bool> check;

        public static void Register(Func<Account, bool> isAccountAvailable)
        {
            check = isAccountAvailable;
        }
    }
}
