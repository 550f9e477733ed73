namespace Charting
{
    /// <summary>
    /// The user's time settings as the chart's renderers ask for them: whether the chosen time zone
    /// keeps daylight saving time.
    /// </summary>
    public static class SessionSettingsNames
    {
        extension(TradeHistory.SessionSettings settings)
        {
            /// <summary>The currency amounts are shown in: the current account's currency (null without an account).</summary>
            public string GetCurrencyCode()
            {
                return settings.CurAccount?.Currency;
            }

            public bool GetDaylightSaving()
            {
                System.TimeZoneInfo zone = settings.GetTimeZone();
                return zone != null && zone.SupportsDaylightSavingTime;
            }
        }
    }
}
