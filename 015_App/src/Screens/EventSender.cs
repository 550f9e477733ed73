using App.ConnectionSetup;

namespace Screens
{
    /// <summary>
    /// Shows an event's text in the program's message window (ConfirmationScreen in its message mode), as the
    /// status bar's deal-ticket panels do: an error as a message, anything else as an information.
    /// </summary>
    internal static class EventSender
    {
        public static ConfirmationScreen ShowMessage(string caption, string text, MessageSeverity severity, bool isTradeEvent)
        {
            MessageFormType kind = severity == MessageSeverity.Error ? MessageFormType.Message : MessageFormType.Information;
            return ConfirmationScreen.ShowMessage(caption, text, kind, isTradeEvent);
        }

        public static ConfirmationScreen ShowMessage(string caption, string text, MessageFormType kind, bool isTradeEvent)
        {
            return ConfirmationScreen.ShowMessage(caption, text, kind, isTradeEvent);
        }
    }
}
