using com.TalnoNor.Trading.util;

namespace Dialogs
{
    /// <summary>
    /// The user's order confirmation switch as the depth table asks it.
    /// </summary>
    internal static class ConfirmationSettings
    {
        /// <summary>Whether the user turned the confirmation of new orders off (Utils.SilentConfirmation).</summary>
        public static bool IsDisabled()
        {
            return !Utils.SilentConfirmation;
        }
    }
}
