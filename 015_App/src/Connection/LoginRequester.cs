using System;

namespace Connection
{
    /// <summary>
    /// Who asks the user to log in again when a connection needs it: the main window registers its login prompt here
    /// at start (a second call replaces the handler).
    /// </summary>
    public static class LoginRequester
    {
        private static Func<bool> handler;

        public static void SetHandler(Func<bool> loginHandler)
        {
            handler = loginHandler;
        }
    }
}
