// Stand-in for the broker's trading server: the users' passwords as they change while it runs. A user logs in
// with the password the --users list gives it (any password without the list) until it changes it (64); from then
// on only with the new one. Its trading password (440) is its login password until it changes that one. The
// changes last while the stand-in runs.
using System.Collections.Generic;

namespace TradeServer
{
    internal static class UserPasswords
    {
        private static readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> tradingPasswords = new Dictionary<string, string>();

        public static bool Accepts(ServerOptions options, string user, string password)
        {
            lock (passwords)
            {
                if (user != null && passwords.TryGetValue(user, out string changed))
                    return changed == password;
            }
            return options.Accepts(user, password);
        }

        /// <summary>
        /// The user's password changed to the new one when the old one is its password; false otherwise.
        /// </summary>
        public static bool Change(ServerOptions options, string user, string oldPassword, string newPassword)
        {
            lock (passwords)
            {
                if (!Accepts(options, user, oldPassword))
                    return false;
                passwords[user] = newPassword;
                return true;
            }
        }

        /// <summary>
        /// The user's trading password changed to the new one when the old one is its trading password (its login
        /// password while it has set none); false otherwise.
        /// </summary>
        public static bool ChangeTrading(ServerOptions options, string user, string oldPassword, string newPassword)
        {
            lock (passwords)
            {
                bool right = tradingPasswords.TryGetValue(user, out string kept) ? kept == oldPassword : Accepts(options, user, oldPassword);
                if (!right)
                    return false;
                tradingPasswords[user] = newPassword;
                return true;
            }
        }
    }
}
