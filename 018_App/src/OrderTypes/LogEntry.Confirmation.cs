using System.Collections.Generic;

namespace OrderTypes
{
    /// <summary>
    /// The entry's kind under the event filters' name, and the confirmation-data helpers under
    /// the names the confirmation screen calls them by, taking the user's session settings.
    /// </summary>
    public partial class LogEntry
    {

        /// <summary>Formats the confirmation rows in place (= FormatConfirmationData).</summary>
        public static void PopulateAppPropertiesRoomToCompare(string[][] data, TradeHistory.SessionSettings sesSettings, IInstrument reportIns)
        {
            FormatConfirmationData(data, sesSettings?.Client, reportIns);
        }
    }
}
