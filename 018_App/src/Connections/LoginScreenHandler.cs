using System;

namespace Connections
{
    public static class LoginScreenHandler
    {
        public static Action DisplayLoginScreen;

        /// <summary>
        /// The callback under the name the data cache invokes it by when the server ends the session.
        /// </summary>
        public static Action LoginRequested => DisplayLoginScreen;

        /// <summary>
        /// Replaces any earlier callback; DisplayLoginScreen is null until this is called.
        /// </summary>
        public static void SetLoginScreen(Action displayLoginScreen)
        {
            DisplayLoginScreen = displayLoginScreen;
        }
    }
}
