namespace Messages
{
    /// <summary>
    /// The kind of a report message as the notices tell it apart (DetailMessage.GetMessageType): by the report's
    /// level, information, warning or error.
    /// </summary>
    public enum MessageType
    {
        InformationMessage = 0,
        WarningMessage = 1,
        ErrorMessage = 2,
    }
}
