namespace GeneralSettings
{
    /// <summary>
    /// The user's choices of the copy-trading panel's notices (program.ini panel.CopyTrading.*): the
    /// confirmation label, the warning before copying and the warning after a relogin. Each is shown
    /// until the user turns it off.
    /// </summary>
    public static class CopyTradingSettings
    {
        private static bool showConfirmationLabel = true;
        private static bool showWarning = true;
        private static bool showAfterReloginWarning = true;

        public static bool IsShowConfirmationLabel() { return showConfirmationLabel; }

        public static void SetShowConfirmationLabel(bool value) { showConfirmationLabel = value; }

        public static bool IsShowWarning() { return showWarning; }

        public static void SetShowWarning(bool value) { showWarning = value; }

        public static bool IsShowAfterReloginWarning() { return showAfterReloginWarning; }

        public static void SetShowAfterReloginWarning(bool value) { showAfterReloginWarning = value; }
    }
}
