namespace Core2
{
    /// <summary>
    /// Whether the user is warned before an order is sent while the market is closed (program.ini
    /// settings.warning.offmarket.text); on until the user turns it off.
    /// </summary>
    public static class OffMarketWarning
    {
        private static bool needToShow = true;

        public static bool IsNeedToShow() { return needToShow; }

        public static void SetNeedToShow(bool value) { needToShow = value; }
    }
}
