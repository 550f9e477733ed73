using System;

namespace Connections
{
    public static class LoginScreenHandler
    {
        public static Action DisplayLoginScreen;

        /// <summary>
        /// Replaces any earlier callback; DisplayLoginScreen is null until this is called.
        /// </summary>
        public static void SetLoginScreen(Action displayLoginScreen)
        {
            DisplayLoginScreen = displayLoginScreen;
        }
    }
}
