namespace App.ConnectionSetup
{
    /// <summary>
    /// The kind of message ConfirmationScreen.ShowMessage shows (an information by default; the
    /// status bar's deal-ticket panels show a ticket's text as a message or a notification).
    /// </summary>
    public enum MessageFormType
    {
        Information,
        Message,
        Notification
    }
}
