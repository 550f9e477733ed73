using App.ConnectionSetup;

namespace Screens
{
    /// <summary>
    /// Shows an event's text in the program's message window (ConfirmationScreen in its message mode), as the
    /// status bar's deal-ticket panels do: an error as a message, anything else as an information.
    /// </summary>
    internal static class EventSender
    {
        public static ConfirmationScreen ShowMessage(string caption, string text, OrderTypes.QuoteField2 severity, bool isTradeEvent)
        {
            MessageFormType kind = severity == OrderTypes.QuoteField2.Error ? MessageFormType.Message : MessageFormType.Information;
            return ConfirmationScreen.ShowMessage(caption, text, kind, isTradeEvent);
        }

        public static ConfirmationScreen ShowMessage(string caption, string text, MessageFormType kind, bool isTradeEvent)
        {
            return ConfirmationScreen.ShowMessage(caption, text, kind, isTradeEvent);
        }

        /// <summary>The event log's "send" of a one-line event: the line under the event's title, as an information.</summary>
        public static ConfirmationScreen SendSingle(string title, string text, ReportLayout layout, bool isTradeEvent)
        {
            return ShowMessage(title, text, MessageFormType.Information, isTradeEvent);
        }

        /// <summary>
        /// The event log's "send" of an event with several fields: its name/value pairs, one "name: value" a line
        /// (the values come formatted already; the event's id, the settings, the data cache and the instrument are
        /// not needed for the text).
        /// </summary>
        public static ConfirmationScreen SendMultiple(string title, string eventId, string[][] lines, global::TradeHistory.SessionSettings settings, TradeHistory.DataCache2 cache, Trading.Orders.IInstrument instrument, bool isTradeEvent)
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            if (lines != null)
            {
                foreach (string[] line in lines)
                {
                    if (line == null || line.Length == 0)
                    {
                        continue;
                    }
                    if (text.Length > 0)
                    {
                        text.AppendLine();
                    }
                    text.Append(line.Length > 1 ? line[0] + ": " + line[1] : line[0]);
                }
            }
            return ShowMessage(title, text.ToString(), MessageFormType.Information, isTradeEvent);
        }
    }
}
