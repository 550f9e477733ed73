namespace App.Messages
{
    /// <summary>
    /// What the contents of an InformationMessage (the client's information message to the
    /// server, ConfigMessage) are: a notification of the client, or the error reports (stack
    /// traces) ErrorLogger sends.
    /// </summary>
    public enum ContentRequestKind
    {
        Notification = 0,
        ErrorStackEvent = 1,
        /// <summary>ErrorLogger's name for the error reports.</summary>
        _ErrorStracceEvent = ErrorStackEvent
    }
}
