namespace GeneralSettings
{
    /// <summary>
    /// Whether the user is warned when an order uses leverage (program.ini general.WarnLeverageUsage);
    /// on until the user turns it off.
    /// </summary>
    public static class LeverageSettings
    {
        private static bool showWarning = true;

        public static bool IsShowWarning() { return showWarning; }

        public static void SetShowWarning(bool value) { showWarning = value; }
    }
}
