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
        Notification,

        /// <summary>The kind a message takes when none is named (ConfirmationScreen.ShowMessage's default).</summary>
        Default = Information
    }
}
