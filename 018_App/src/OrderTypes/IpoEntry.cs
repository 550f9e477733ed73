namespace OrderTypes
{
    /// <summary>
    /// One notification message of the user (the server's message list): its id, and whether it
    /// is unread and shown as a pop-up.
    /// </summary>
    public class IpoEntry
    {
        public string MessageId;
        public bool IsUnread;
        public bool IsPopup;
    }
}
