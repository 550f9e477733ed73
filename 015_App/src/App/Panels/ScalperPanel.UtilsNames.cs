using com.TalnoNor.Trading.util;

namespace App.Panels
{
    /// <summary>The terminal switch the ladder panel reads before it shows the account login in its toolbar.</summary>
    internal static class ScalperPanelUtilsNames
    {
        extension(Utils)
        {
            /// <summary>
            /// The account login is hidden while the terminal monitors other users' accounts; this build has no
            /// monitoring mode, so the login is shown.
            /// </summary>
            public static bool HideAccountLoginInMonitoring() => false;
        }
    }
}
