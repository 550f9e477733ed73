using System;
using System.Collections.Generic;
using System.Text;
using com.TalnoNor.Trading;
using OrderTypes;

namespace Screens
{
    /// <summary>
    /// The change log of the user's trading settings (the types manager's defaults per instrument
    /// type): who may edit them and where each change is written. Entries go to the day's log file
    /// beside the event log's.
    /// </summary>
    internal static class SettingsAudit
    {
        /// <summary>
        /// The defaults are kept per user, so they can be edited while a user is logged in.
        /// </summary>
        public static bool CanEditTypesSettings()
        {
            var session = Charting.AppContext.Instance;
            return session != null && global::Charting.UserSession.Current != null;
        }

        /// <summary>
        /// Changes are logged for users whose rules give them the event log.
        /// </summary>
        public static bool IsChangeLogEnabled()
        {
            var session = Charting.AppContext.Instance;
            return session != null && global::Charting.UserSession.Current != null && global::Charting.UserSession.Current.IsFunctionAllowed(RulesSet.FUNCTION_EVENT_LOG);
        }

        /// <summary>
        /// Writes one line per tracked item: time, group, the item's FormatArgs (what changed and how), the
        /// localized caption, and the value. isSilent false: the lines are also written to the
        /// console trace.
        /// </summary>
        public static void LogChanges(List<PropertyItem> items, bool isSilent)
        {
            if (items == null || items.Count == 0)
                return;

            var sb = new StringBuilder();
            foreach (var item in items)
            {
                if (!item.IsTracked)
                    continue;
                string caption = Charting.Localization2.Translate(item.Name);
                // FormatArgs hold what the entry is about and what happened to it
                // (e.g. "FOREX", "changed").
                if (item.FormatArgs != null && item.FormatArgs.Length > 0)
                    caption = string.Join(" ", item.FormatArgs) + ": " + caption;
                sb.Append(DateTime.Now.ToString(EventLogger.FileDateFormat + " HH:mm:ss"))
                  .Append(' ').Append(item.Group).Append(": ")
                  .Append(caption).Append(" = ").Append(item.Value).Append(Environment.NewLine);
            }
            if (sb.Length == 0)
                return;

            if (!isSilent)
                System.Diagnostics.Trace.Write(sb.ToString());
            EventLogger.AppendToDailyFile(sb.ToString());
        }
    }
}
