using App.Messages2;

namespace Screens
{
    /// <summary>
    /// A server report (DetailMessage) under the names the report notice reads: its message type (the message's
    /// code, as every message carries it), its kind by level (the report's LogLevel: an error report is an error
    /// message), and whether it is the failed login-by-link notice (no report of this program is: the login by link
    /// is not part of it). The session's instrument lookup by tradable id and route is its instrument cache; an
    /// instrument's display name loses the market sector word a Bloomberg-style name ends with.
    /// </summary>
    internal static class ReportMessageNames
    {
        private static readonly string[] BloombergSectors = { "Equity", "Comdty", "Curncy", "Index", "Govt", "Corp", "Mtge", "Muni", "Pfd", "M-Mkt" };

        extension(DetailMessage report)
        {

            public Messages.MessageType GetMessageType()
            {
                switch (report.LogLevel)
                {
                    case ConnectionState.Error:
                        return Messages.MessageType.ErrorMessage;
                    case ConnectionState.Warning:
                        return Messages.MessageType.WarningMessage;
                    default:
                        return Messages.MessageType.InformationMessage;
                }
            }

            public bool IsUrlLoginFailedTooltip
            {
                get { return false; }
            }
        }

        extension(Charting.UserSession session)
        {
        }

        extension(Trading.Orders.CachedInstrument)
        {
            public static string RemoveBbgStrings(string displayName)
            {
                if (string.IsNullOrEmpty(displayName))
                {
                    return displayName;
                }
                string name = displayName.TrimEnd();
                foreach (string sector in BloombergSectors)
                {
                    if (name.Length > sector.Length && name.EndsWith(" " + sector, System.StringComparison.OrdinalIgnoreCase))
                    {
                        return name.Substring(0, name.Length - sector.Length - 1).TrimEnd();
                    }
                }
                return displayName;
            }
        }
    }
}
