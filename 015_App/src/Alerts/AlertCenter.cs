namespace Alerts
{
    /// <summary>
    /// The alerts' notices as the main window shows them: their caption, kept in the current language (read anew
    /// when the language changes).
    /// </summary>
    public static class AlertCenter
    {
        private static string caption = Charting.Localization2.Translate("screen.Alerts");

        public static void LocalizeTexts()
        {
            caption = Charting.Localization2.Translate("screen.Alerts");
        }
    }
}
