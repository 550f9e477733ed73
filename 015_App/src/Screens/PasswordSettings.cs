namespace Screens
{
    /// <summary>
    /// Whether the password boxes of the terminal's password screens (change password, the recovery wizard's new
    /// password, the CA password) offer the button that shows the typed password. The password stays hidden until the
    /// user presses it; this terminal offers it, as the authenticator set-up's password step does.
    /// </summary>
    public static class PasswordSettings
    {
        public static bool IsShowPasswordEnabled()
        {
            return true;
        }
    }
}
