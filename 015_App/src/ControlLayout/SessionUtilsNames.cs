using com.TalnoNor.Trading.util;

namespace ControlLayout
{
    /// <summary>
    /// Two Utils names the inactivity monitor uses: whether the program runs in its mobile shell (FeatureToggles.
    /// IsMobile: the desktop terminal does not), and the switch it sets while its own logout form is shown, so that the
    /// login form is not forced to the front meanwhile.
    /// </summary>
    internal static class SessionUtilsNames
    {
        private static bool skipForceFrontViewLogin;

        extension(Utils)
        {

            public static bool skipForceFrontViewLogin
            {
                get { return SessionUtilsNames.skipForceFrontViewLogin; }
                set { SessionUtilsNames.skipForceFrontViewLogin = value; }
            }
        }
    }
}
