using System;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// A time zone's shown name, as the status bar's clock lists the zones: the zone's own text in the language
    /// ("screen.TimeZoneSelector.ZoneId." + its id, given the zone's UTC offset label), or the system's display
    /// name when the language has none.
    /// </summary>
    public partial class Utils
    {
        public static string GetTimeZoneDisplayName(TimeZoneInfo zone, string language)
        {
            if (zone == null)
            {
                return string.Empty;
            }
            string key = "screen.TimeZoneSelector.ZoneId." + zone.Id;
            string text = global::Localization.Localizer.GetString(key, new string[] { GetTimeZoneOffsetLabel(zone) }, language);
            return text == key ? zone.DisplayName : text;
        }

        /// <summary>" (UTC+01:00)": the display name up to its first ")"; UTC is " (UTC)".</summary>
        private static string GetTimeZoneOffsetLabel(TimeZoneInfo zone)
        {
            if (zone.Id == "UTC")
            {
                return " (UTC)";
            }
            return " " + zone.DisplayName.Substring(0, zone.DisplayName.IndexOf(')') + 1);
        }
    }
}
